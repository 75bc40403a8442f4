/*
 * Runs the main home screen. Show starts LoadMain, which waits for the home API request, fills the
 * status panel from the session player and restyles the background by the player's tier. It then
 * swaps the loading panel for the game panel and plays the background intro or loop. The other
 * methods toggle popup panels, load other scenes by name, or animate dots on the loading label.
 */
using UnityEngine;
using System.Collections;

using Zenrilin.Support;
using Zenrilin.Util;
using Zenrilin.Model;

public class MainManager : PanelBase
{
    public GameObject GamePanel;
    public GameObject LoadingPanel;
    public GameObject UIPanel;
    public GameObject TopMenuPanel;

    //Background, Decoration
    public UISprite HouseSprite;
    public UISprite HouseBackSprite;
    public UISprite SkySprite;
    public UISprite Cloud1Sprite;
    public UISprite Cloud2Sprite;

    //Status Panel
    public UILabel NameLabel;
    public UILabel LevelLabel;
    public UILabel LevelPercentLabel;
    public UISlider LevelProgressBar;
    public UILabel NepLabel;
    public UILabel TuneLabel;
    public UILabel EssLabel;
    public UISlider TuneProgressBar;
    public UISlider EssProgressBar;

    public UILabel LoadingLabel;
    public Animation BackgroundAnimation;
    public Animation Cloud1Animation;
    public Animation Cloud2Animation;

    public UISlider LoadingProgressBar;
	
	public GameObject InventoryPopupMenuPanel;

    private GameObject openPanel;
	public UIAtlas MainAtlas = null;
	public UIAtlas OldAtlas = null;

	/// <summary>
	/// Yields one frame at a time until SceneManager is assigned, so Start finishes only once that
	/// reference exists.
	/// </summary>
	System.Collections.IEnumerator Start()
	{
        do {
            yield return null;
        } while (SceneManager == null);
	}

	public override void Show(params object[] param)
	{
		// Only the first argument is used, and only as a string. A missing or non-string argument
		// becomes null, which skips the login intro in LoadMain.
		string parameter = param.Length > 0 ? param[0] as string : null;
		Debug.Log(param.Length);
		StartCoroutine(LoadMain(parameter));
	}

    /// <summary>
    /// Call Home API
    /// </summary>
    /// <returns></returns>
    IEnumerator HomeApiCall() {
        // Feeds the request's progress straight into the loading bar, and ForceUpdate makes the
        // slider refresh its visuals right away.
        return ApiRequestFactory.GetHome()
                                .Send<object>(null, null, (p) => {
                                    LoadingProgressBar.sliderValue = p;
                                    LoadingProgressBar.ForceUpdate();
                                });
    }

    IEnumerator LoadMain(string parameter)
    {
        // call home api
        yield return StartCoroutine("HomeApiCall");
        // The player is looked up only after the home request coroutine has completed, and nothing
        // here checks it for null.
        Player player = SessionUtil.FindPlayer();

        // Status
        NameLabel.text = player.nickname;
        LevelLabel.text = player.level.ToString();
        LevelPercentLabel.text = player.levelupProgressRate.ToString() + "%";
        // Progress rates are percentages, so they are divided by 100 to fit the 0 to 1 slider
        // range; a rate of 45 becomes 0.45.
        LevelProgressBar.sliderValue = player.levelupProgressRate / 100.0f;

        // The #,0 pattern adds group separators, so 1234567 prints as 1,234,567 in a culture that
        // uses commas.
        NepLabel.text = string.Format("{0:#,0}", player.nep);
        TuneLabel.text = string.Format("{0:#,0}", player.tune);
        EssLabel.text = string.Format("{0:#,0}", player.essence);
        TuneProgressBar.sliderValue = player.tunePercent / 100.0f;
        EssProgressBar.sliderValue = player.essencePercent / 100.0f;

		// The background is restyled only when both atlases are assigned; otherwise the sprites
		// keep their scene setup.
		if (MainAtlas != null && OldAtlas != null) {
			SkySprite.atlas = OldAtlas;
			
			this.HouseBackSprite.atlas = MainAtlas;
			this.HouseBackSprite.spriteName = "mbg_0001";
			this.HouseBackSprite.MakePixelPerfect();
			
			this.SkySprite.spriteName = "bg_sky1";
			this.SkySprite.transform.localPosition = new Vector3(0.0f, 356.0f, 0.0f);
			this.SkySprite.transform.localScale = new Vector3(2000.0f, 1000.0f, 1.0f);
			
			this.Cloud1Sprite.atlas = OldAtlas;
			this.Cloud1Sprite.spriteName = "bg_cloud1";
			this.Cloud1Sprite.depth = 1;
			this.Cloud1Sprite.transform.localPosition = new Vector3(0.0f, 0.0f, -50.0f);
			this.Cloud1Sprite.transform.localScale = new Vector3(718.0f, 106.0f, 0.0f);
			
			this.Cloud2Sprite.atlas = OldAtlas;
			this.Cloud2Sprite.spriteName = "bg_cloud2";
			this.Cloud2Sprite.depth = 1;
			this.Cloud2Sprite.transform.localPosition = new Vector3(0.0f, 0.0f, -50.0f);
			this.Cloud2Sprite.transform.localScale = new Vector3(622.0f, 254.0f, 0.0f);
			
			this.HouseSprite.atlas = MainAtlas;
			
			// Tiers 1 to 5 pick the matching house sprite, and any other tier falls back to
			// mbg_01. Only tiers 1 and 3 tint the back layer, and only tier 1 tints the sky; the
			// other tiers leave those colors as they were.
			switch (player.tier) {
			case 1:
				this.HouseSprite.spriteName = "mbg_01";
				HouseBackSprite.color = new Color(42.0f / 255.0f, 50.0f / 255.0f, 82.0f / 255.0f);
				SkySprite.color = new Color(79.0f / 255.0f, 77.0f / 255.0f, 114.0f / 255.0f);
				break;
			case 2:
				this.HouseSprite.spriteName = "mbg_02";
				break;
			case 3:
				this.HouseSprite.spriteName = "mbg_03";
				HouseBackSprite.color = new Color(42.0f / 255.0f, 77.0f / 255.0f, 82.0f / 255.0f);
				break;
			case 4:
				this.HouseSprite.spriteName = "mbg_04";
				break;
			case 5:
				this.HouseSprite.spriteName = "mbg_05";
				break;
			default:
				this.HouseSprite.spriteName = "mbg_01";
				break;
			}
			
			this.HouseSprite.transform.localPosition = new Vector3(0.0f, -319.0f, -100.0f);
			this.HouseSprite.MakePixelPerfect();
		}
		

        // The UI panel stays hidden until any intro has finished, so its menu cannot be used
        // during the intro.
        LoadingPanel.SetActive(false);
        GamePanel.SetActive(true);
        UIPanel.SetActive(false);

		Debug.Log(parameter);
		
        // Only the login parameter plays main_bg1 once, waiting each frame until it stops before
        // the looping clip takes over.
        if(!string.IsNullOrEmpty(parameter) && parameter == "login")
        {

            BackgroundAnimation.wrapMode = WrapMode.Once;
            BackgroundAnimation.animation.Play("main_bg1");

            while (BackgroundAnimation.isPlaying)
            {
                yield return null;
            }
        }
        
        BackgroundAnimation.wrapMode = WrapMode.Loop;
        BackgroundAnimation.Play("main_bg1_loop");
        UIPanel.SetActive(true);

        if (Cloud1Animation != null)
		{
			Cloud1Animation.Play();
		}
		
		if (Cloud2Animation != null)
		{
			Cloud2Animation.Play();
		}
    }

    void Update()
    {

    }

    void TogglePopupPanel()
    {
        // Shows the top menu if it is hidden, otherwise hides it.
        if(TopMenuPanel.activeSelf == false)
        {
            TopMenuPanel.SetActive(true);
            return;
        }

        TopMenuPanel.SetActive(false);
    }
	
	void OpenInventoryPopupMenu()
	{
		InventoryPopupMenuPanel.SetActive(true);
	}
	
	void CloseInventoryPopupMenu()
	{
		InventoryPopupMenuPanel.SetActive(false);
	}
	
	#region MenuButtonCallback
	
	/// <summary>
	/// Each callback replaces the current scene by name through Application.LoadLevel, so every
	/// name must match a scene in the build settings.
	/// </summary>
	void MoveInventory()
	{
        Application.LoadLevel("inventory");
    }
	
	void MoveGrow()
	{
        Application.LoadLevel("grow");
    }
	
	void MoveUpgrade()
	{
        Application.LoadLevel("upgrade");
    }
	
	void MoveMix()
	{
        Application.LoadLevel("mix");
    }
	
	void MoveStage()
	{
        Application.LoadLevel("stage");
    }
	
	void MoveTheme()
	{
        Application.LoadLevel("theme");
    }
	
	void MoveGachar()
	{
        Application.LoadLevel("gacher");
    }

    void MoveYard()
    {
        Application.LoadLevel("yard");
    }

    void MoveShop()
    {
        Application.LoadLevel("shop");
    }

    void MoveGacha()
    {
        Application.LoadLevel("gacha");
    }
	
	void MoveLogin()
	{
        Application.LoadLevel("login");
	}
    void MoveMonsterBook()
    {
        Application.LoadLevel("monsterBook");
    }

    void ClosePopupMenu()
    {
    }
	
	void OnClickTempButton()
	{
		Application.LoadLevel("myinfo");
	}
	
	#endregion
	
	void MoveMyInfo()
	{
		Application.LoadLevel("myinfo");
	}

    /// <summary>
    /// Appends one dot every 0.7 seconds. If the original text holds no dots, the gap between the
    /// first and last dot exceeds 6 once eight dots are shown, and the text then resets to the
    /// original plus one dot, so it cycles from one to eight dots until the coroutine is stopped.
    /// </summary>
    IEnumerator LoadingText()
    {
        string originalText = LoadingLabel.text;
        int startIndex = 0;
        int lastIndex = 0;
        while (true)
        {
            startIndex = LoadingLabel.text.IndexOf(".");
            lastIndex = LoadingLabel.text.LastIndexOf(".");

            if ((lastIndex - startIndex) > 6)
            {
                LoadingLabel.text = originalText + ".";
            }
            else
            {
                LoadingLabel.text = LoadingLabel.text + ".";
            }

            yield return new WaitForSeconds(0.7f);
        }
    }
}
