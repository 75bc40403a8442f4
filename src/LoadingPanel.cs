/*
 * Shows a loading screen with a random tip and a bait icon, records the scene to enter in the
 * scene history and loads that scene asynchronously. Show picks the target scene from its first
 * parameter and starts LoadLevel. Update then lets the scene activate only once it is ready and at
 * least two seconds have passed, using the shared operation, minTime and loading fields. An
 * airplane sound loop plays meanwhile when background music is enabled.
 */
using UnityEngine;
using System.Collections;
using Zenrilin;
using Zenrilin.Support;

public class LoadingPanel : PanelBase
{
    /// <summary>
    /// Tip keys are numbered from 1 up to this bound.
    /// </summary>
    const int TipLength = 14;

    // sound of loadingpanel
    public AudioClip soundAirplane1 = null;
    public AudioClip soundAirplane2 = null;        

    // lobby objects
    public UILabel tipLabel;
    public UISprite bait;
    private AudioSource sourceAirplane1 = null;
    private AudioSource sourceAirplane2 = null;
    private double nextTime = 0.0;    
    public GameObject flight;

    private StageStartParam stageStartParam;
    private Zenrilin.Model.TowerInTheSkyInformation towerInTheSkyInformation;

    void Awake()
    {
        nextTime = AudioSettings.dspTime + 5.0;
        sourceAirplane1 = gameObject.AddComponent<AudioSource>();
        sourceAirplane2 = gameObject.AddComponent<AudioSource>();
        sourceAirplane1.volume = 0.5f;
        sourceAirplane2.volume = 0.5f;
    }

    /// <summary>
    /// Target scene for LoadLevel; a stage parameter or tower information replaces it in Show.
    /// </summary>
    private string nextSceneName = "main";

    public override void Show(params object[] param)
    {
        string sceneName = null;

        InitializeTip();

        // 파라미터 확인하여 Param에 따른 state 변경
        if (param.Length > 0)
        {
            // Only the first parameter is examined. A stage parameter sets the bait icon from its
            // BaitNum, and any other value hides the icon.
            if (param[0] is StageStartParam)
            {
                stageStartParam = param[0] as StageStartParam;
                SetBait(stageStartParam.BaitNum);
            }
            else if (param[0] is string)
            {
                sceneName = param[0] as string;
                SetBait(0);
            }
            else if (param[0] is Zenrilin.Model.TowerInTheSkyInformation)
            {
                towerInTheSkyInformation = param[0] as Zenrilin.Model.TowerInTheSkyInformation;                
                SetBait(0);
            }
            else
            {
                SetBait(0);
            }
        }

        if (this.stageStartParam != null)
        {
            // Essence and essence practice go to essenceDungeonIngame, raid goes to raidIngame,
            // and any other type goes to ingame.
            switch (this.stageStartParam.dungeonType)
            {
                case StageStartParam.DungeonType.ESSENCE:
                case StageStartParam.DungeonType.ESSENCE_PRACTICE:
                    this.nextSceneName = "essenceDungeonIngame";
                    break;
                case StageStartParam.DungeonType.RAID:
                    this.nextSceneName = "raidIngame";
                    break;
                case StageStartParam.DungeonType.NORMAL:                
                default:
                    this.nextSceneName = "ingame";
                    break;
            }

            if (!string.IsNullOrEmpty(this.nextSceneName))
            {
                SceneManager.InsertHistory(this.nextSceneName, stageStartParam);
            }
        }
        else if (this.towerInTheSkyInformation != null)
        {
            this.nextSceneName = "ingame";
            SceneManager.InsertHistory(this.nextSceneName, towerInTheSkyInformation);
        }
        else
        {
            // Without a stage parameter or tower information, main is loaded directly.
            Application.LoadLevel("main");
        }

        base.Show(param);

        // battle lobby bgm
        if (Constant.Configuration("bgm"))
        {
            StartCoroutine(PlayBackgroundSound());
        }

        // 최소 Start 시간 Set
        minTime = Time.time + 2f;

        // Run Loading Routine
        StartCoroutine(LoadLevel());
    }

    private void InitializeTip()
    {
        int tip = NGUITools.RandomRange(1, TipLength);
        // The number is zero-padded to three digits, so 7 gives the key TIP_007.
        tipLabel.text = Localization.Localize(string.Format("TIP_{0:000}", tip));
        Debug.Log(tipLabel.text);
    }

    IEnumerator LoadLevel()
    {
        // 딜레이를 한 번 줌
        yield return null;
        
        // Low background priority lets the async load take less time per frame, which keeps the
        // loading screen responsive.
        Application.backgroundLoadingPriority = ThreadPriority.Low;

        // Async method
        operation = Application.LoadLevelAsync(this.nextSceneName);

        Application.backgroundLoadingPriority = ThreadPriority.Low;
        // 자동 로딩을 끔
        operation.allowSceneActivation = false;
        // loading is set only after operation exists, so Update starts checking a real operation.
        loading = true;

        yield return operation;
    }

    float minTime;
    AsyncOperation operation;
    private bool loading = false;
    void Update()
    {
        if (loading == false)
        {
            return;
        }

        // Unity holds an async load at 0.9 progress while allowSceneActivation is false, so 0.9
        // means ready. Activation also waits for minTime, two seconds after Show.
        if (Time.time > minTime && operation != null && operation.progress >= 0.9f)
        {            
            loading = false;
            operation.allowSceneActivation = true;
        }
    }

    IEnumerator PlayBackgroundSound()
    {
        // play sound 1 ( main )
        sourceAirplane1.clip = soundAirplane1;
        sourceAirplane1.loop = false;

        // play sound 2( flying )
        sourceAirplane2.clip = soundAirplane2;
        sourceAirplane2.loop = false;

        // Middle of loop
        while (true)
        {
            yield return null;           

            // Integer Random.Range excludes the upper bound, so sound 1 plays two or three times
            // per round.
            int playTimes = UnityEngine.Random.Range (2, 4);

            while (playTimes > 0)
            {
                // play
                sourceAirplane1.time = 0.2f;
                // Each play starts 0.2 s into the clip, and the next play begins 1.79 s before the
                // clip's length is up, so the plays overlap; a 3 s clip restarts after 1.21 s.
                sourceAirplane1.Play();

                // wait playing ( 소리 combine )
                yield return new WaitForSeconds (soundAirplane1.length - 1.79f);

                // 반복
                playTimes--;
            }

            // play sound 2 while the last sound 1 is still sounding
            sourceAirplane2.Play();
            // Waits the full length of sound 2 before the next round.
            yield return new WaitForSeconds (soundAirplane2.length);
        }
    }

    private void SetBait(int? num)
    {
        // Null and 0 hide the icon. Other values pick a sprite name padded to two digits, so 7
        // gives bait_icon_07 and 12 gives bait_icon_12.
        if (num == null || (num == 0 && num != null))
        {
            bait.gameObject.SetActive(false);
        }
        else
        {
            string spriteName;
            if (num != null && num < 10)
            {
                spriteName = "bait_icon_0" + num;
            }
            else
            {
                spriteName = "bait_icon_" + num;
            }

            bait.spriteName = spriteName;
        }
    }
}
