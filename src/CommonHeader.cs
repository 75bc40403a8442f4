/*
 * Shows the player's currency and point counters in a shared header bar, with back, close, main
 * and help buttons chosen by a HeaderOptions value. While enabled, the component listens for
 * player data changes, and each change writes new values into four PointPanel instances. Each
 * panel then counts from its previous value to the new one over one second, advanced from Update.
 * Assigning Options toggles panels and buttons and flags a table reposition that the next Update
 * performs once. Tune, essence and nep taps open their popups unless EnablePopup(false) was
 * called.
 */
using System;
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;

[AddComponentMenu("Zenrilin/Common/CommonHeader")]
public class CommonHeader : MonoBehaviour
{
    /// <summary>
    /// Visibility settings read by the Options setter; a fresh instance shows only the plain back
    /// button and hides every panel and extra button.
    /// </summary>
    [Serializable]
    public class HeaderOptions
    {
        public enum BackButtonType
        {
            NONE,
            BACK,
            BACK_AND_MENU,
            CLOSE
        }

        public BackButtonType BackButton = BackButtonType.BACK;
        public bool NepVisible;
        public bool TuneVisible;
        public bool EssenceVisible;
        public bool GachaVisible;
        public bool HelpVisible;
        public bool MainVisible;
    }

    /// <summary>
    /// One counter in the header: a label, an optional max label and slider, and the state needed
    /// to tween from the value before the last SetValue to the latest one.
    /// </summary>
    [Serializable]
    public class PointPanel
    {
        public GameObject Panel;

        public UILabel Label;
        public UILabel MaxLabel;

        public UISlider PercentSlider;

        public AudioClip audioEffect;

        /// <summary>
        /// prevValue and prevPercent hold the value shown before the latest SetValue and are the
        /// start points of the tween.
        /// </summary>
        int prevValue, currValue;
        float prevPercent, currPercent;

        bool animating;
        float animationStartTime, animationEndTime;
        private bool enableSoundEffect = true;

        public bool Visible
        {
            get { return Panel.activeSelf; }
            set { Panel.SetActive(value); }
        }

        /// <summary>
        /// Shifts the current value into prevValue before storing the new one, so two calls between
        /// frames leave prevValue at the middle value, not the one on screen.
        /// </summary>
        public void SetValue(int val)
        {
            prevValue = currValue;
            currValue = val;

            Label.text = val.ToString("N0");
        }

        /// <summary>
        /// The slider jumps to the new ratio here, and AnimateLastChange then puts it back at
        /// prevPercent to tween. For example, 30 of 120 gives 0.25.
        /// </summary>
        public void SetValue(int val, int max)
        {
            SetValue(val);

            prevPercent = currPercent;
            currPercent = (float)val / (float)max;

            MaxLabel.text = string.Format("Max {0:N0}", max);
            PercentSlider.sliderValue = currPercent;
        }

        /// <summary>
        /// Rewinds the label and slider to the previous values and starts a tween that OnUpdate
        /// advances; an unchanged value does nothing. The first value a panel receives follows a
        /// prevValue of 0, so it is shown directly without counting.
        /// </summary>
        public void AnimateLastChange(float duration)
        {
            // prevent animating from 0 to current
            if (currValue != prevValue && prevValue != 0)
            {
                animating = true;

                // add sound when measure increased
                if (audioEffect != null && enableSoundEffect)
                {
                    // Panels with a max label share one looping AudioSource found on the object
                    // named CommonHeader, started only if not already playing, so several panels
                    // tweening together give one loop. Panels without a max label play the clip
                    // once through NGUITools.
                    if (Constant.Configuration("sfx") == true)
                    {
                        AudioSource audioSource = GameObject.Find("CommonHeader").GetComponent<AudioSource>();

                        if (MaxLabel == null)
                        {
                            NGUITools.PlaySound(audioEffect);
                        }
                        else
                        {
                            if (audioSource != null)
                            {
                                if (audioSource.isPlaying == false)
                                {
                                    audioSource.loop = true;
                                    audioSource.clip = audioEffect;
                                    audioSource.Play();
                                }
                            }
                        }
                    }
                }

                animationStartTime = Time.time;
                animationEndTime = animationStartTime + duration;

                Label.text = prevValue.ToString("N0");
                if (PercentSlider != null)
                {
                    PercentSlider.sliderValue = prevPercent;
                }
            }
        }

        public void EnableSoundEffect(bool enabled)
        {
            this.enableSoundEffect = enabled;
        }

        /// <summary>
        /// Called each frame from CommonHeader.Update. Between start and end the label shows
        /// Mathf.Lerp of the two values: going from 1000 to 1500 over one second, at 0.4 s p is 0.4
        /// and the label reads "1,200". Once the end time passes, the panel snaps to the final
        /// value and stops.
        /// </summary>
        public void OnUpdate()
        {
            if (animating)
            {
                if (Time.time >= animationEndTime)
                {
                    Label.text = currValue.ToString("N0");
                    if (PercentSlider != null)
                    {
                        PercentSlider.sliderValue = currPercent;
                    }
                    prevValue = currValue;

                    // if stop animation turn off loop mode
                    if (audioEffect != null && MaxLabel != null)
                    {
                        AudioSource audioSource = GameObject.Find("CommonHeader").GetComponent<AudioSource>();
                        if (audioSource != null)
                        {
                            // Turning off loop lets the clip's current pass end on its own instead
                            // of cutting it off.
                            audioSource.loop = false;
                        }
                    }

                    animating = false;
                }
                else
                {
                    float p = (Time.time - animationStartTime) / (animationEndTime - animationStartTime);

                    // prevent label going below "0" and becoming a negative value
                    float remain = Mathf.Lerp((float)prevValue, (float)currValue, p);
                    if (remain < 0 || float.IsNaN(remain))
                    {
                        remain = 0;
                    }
                    Label.text = remain.ToString("N0");

                    if (PercentSlider != null)
                    {
                        PercentSlider.sliderValue = Mathf.Lerp(prevPercent, currPercent, p);
                    }
                }
            }
        }
    }

    public GameObject BackPanel;
    public GameObject BackAndMenuPanel;
	public GameObject ClosePanel;

    public ZenrilinTable table;

    public PointPanel NepPanel;
    public PointPanel TunePanel;
    public PointPanel EssencePanel;
    public PointPanel GachaPanel;

    public GameObject HelpButton;
    public GameObject MainButton;

    public Action BackAction;
    public Action CloseAction;

    public GameObject coinAnimation = null;

    private bool isEnabled = true;

    /// <summary>
    /// Static, so pausing one header stops every header from taking player data; changes that
    /// arrive while paused are dropped, not replayed later.
    /// </summary>
    [HideInInspector]
    public static bool isPaused = false;
    private bool reposition = true;

    /// <summary>
    /// Setting null falls back to default options. Panels and buttons switch at once, but the table
    /// layout is rebuilt only on the next Update, so several assignments in one frame cost a single
    /// Reposition.
    /// </summary>
    public HeaderOptions Options
    {
        get
        {
            return options;
        }
        set
        {
            options = value ?? new HeaderOptions();

            NepPanel.Visible = options.NepVisible;
            TunePanel.Visible = options.TuneVisible;
            EssencePanel.Visible = options.EssenceVisible;
            GachaPanel.Visible = options.GachaVisible;

            BackPanel.SetActive(options.BackButton == HeaderOptions.BackButtonType.BACK);
            BackAndMenuPanel.SetActive(options.BackButton == HeaderOptions.BackButtonType.BACK_AND_MENU);
            ClosePanel.SetActive(options.BackButton == HeaderOptions.BackButtonType.CLOSE);
            MainButton.SetActive(options.MainVisible);
            HelpButton.SetActive(options.HelpVisible);

            reposition = true;
        }
    }

    HeaderOptions options = new HeaderOptions();

    public void PauseAnimation(bool enabled)
    {
        isPaused = enabled;
    }

    public void EnablePopup(bool enabled)
    {
        this.isEnabled = enabled;
    }

    void Start()
    {

    }

    void Update()
    {
        if (reposition)
        {
            Reposition();
            reposition = false;
        }

        NepPanel.OnUpdate();
        TunePanel.OnUpdate();
        EssencePanel.OnUpdate();
        GachaPanel.OnUpdate();
    }

    /// <summary>
    /// Built once and kept, so OnDisable unregisters the same delegate instance that OnEnable
    /// registered; a new lambda each time would compare unequal.
    /// </summary>
    Action<Player, Player> playerDataChangeAction;

    void OnEnable()
    {
        if (playerDataChangeAction == null) {
            playerDataChangeAction += (prev, curr) => OnPlayerDataChange(prev, curr);
        }

        // Pulls the current player at once, with null as the previous one, so the header shows
        // values before the first change notification.
        OnPlayerDataChange(null, SessionUtil.FindPlayer());
        SessionUtil.RegisterPlayerDataChangeAction(playerDataChangeAction);
    }

    public void EnableSoundEffect(bool enabled)
    {
        NepPanel.EnableSoundEffect(enabled);
        TunePanel.EnableSoundEffect(enabled);
        EssencePanel.EnableSoundEffect(enabled);
        GachaPanel.EnableSoundEffect(enabled);
    }

    void OnDisable()
    {
        SessionUtil.UnregisterPlayerDataChangeAction(playerDataChangeAction);
    }

    void Reposition()
    {
        if (table != null)
        {
            table.Reposition();
        }
    }

    void OnClickBack()
    {
        if (BackAction != null)
        {
            BackAction();
        }
    }

    void OnClickClose()
    {
        if (CloseAction != null)
        {
            CloseAction();
        }
    }

    void OnClickMain()
    {
        if (SceneManager.Instance != null)
        {
            SceneManager.Instance.GoToScene("main");
        }
    }

    void OnClickHelp()
    {
        if (SceneManager.Instance != null)
        {
            SceneManager.Instance.OnPanelChanged(SceneManager.Instance.currentPanel, true);
        }
    }

    /// <summary>
    /// In the "ingame" and "login" levels the labels update without counting. NepPanel gets no
    /// maximum, so its max label and slider stay untouched.
    /// </summary>
    public void OnPlayerDataChange(Player prev, Player player)
    {
        if (player != null && !isPaused)
        {
            NepPanel.SetValue(player.nep);
            TunePanel.SetValue(player.tune, player.maxTune);
            EssencePanel.SetValue(player.essence, player.maxEssence);
            GachaPanel.SetValue(player.gatcharPoint, player.maxGatcharPoint);

            if (Application.loadedLevelName != "ingame" && Application.loadedLevelName != "login")
            {
                AnimateLastChange(1f);
            }
        }
    }

    public void AnimateLastChange(float duration = 1f)
    {
        NepPanel.AnimateLastChange(duration);
        TunePanel.AnimateLastChange(duration);
        EssencePanel.AnimateLastChange(duration);
        GachaPanel.AnimateLastChange(duration);
    }
	
    public void MoneyAnimation(GameObject start, GameObject end)
    {
		
	}
	
    public void MoneyAnimation(float sx, float sy, float dx, float dy)
    {
		
	}

    private void GoToMainScene()
    {
        if (SceneManager.Instance != null)
        {
            SceneManager.Instance.GoToScene("main");
        }
    }

    /// <summary>
    /// Tune, essence and nep are the only taps gated by isEnabled; back, close, main and help work
    /// regardless.
    /// </summary>
    void OnClickTune()
    {
        if (isEnabled)
        {
            if (SceneManager.Instance != null)
            {
                SceneManager.Instance.Popup<MoneyPopup>("TunePopup").ShopPopup(null, null);
            }
        }
    }

    void OnClickEssence()
    {
        if (isEnabled)
        {
            if (SceneManager.Instance != null)
            {
                SceneManager.Instance.Popup<MoneyPopup>("EssencePopup").ShopPopup(null, null);
            }
        }
    }

    void OnClickNep()
    {
        if (isEnabled)
        {
            if (SceneManager.Instance != null)
            {
                SceneManager.Instance.Popup<NepPopup>("NepPopup").ShopPopup(null, null);
            }
        }
    }
}
