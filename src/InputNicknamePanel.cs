/*
 * Lets a new player choose a nickname and an optional recommender, check the name with the server
 * and create the character. Coroutine callbacks only write nicknameStatus. Update compares it with
 * prevNickStatus and rewrites the warning label when it changes, so the label follows the latest
 * check. The confirm button is enabled only after a check ends in OK and is disabled while a check
 * or creation request runs. Creating a character always runs a fresh check first.
 */
using UnityEngine;
using System.Collections;

using Zenrilin.Support;
using Zenrilin.Util;
using Zenrilin.Model;

public class InputNicknamePanel : PanelBase {

    public UIInput nickname;
    public UIInput recommender;
    public UILabel labelWarning;
    public UIImageButton inputButton;
    public GameObject[] recommendObjects;

    /// <summary>
    /// Last status Update showed. It is kept apart from nicknameStatus so the label is redrawn only
    /// on a change.
    /// </summary>
    private Status prevNickStatus = 0;
    private Status nicknameStatus  = 0;

    private enum Status
    {
        NONE = 0,
        OK = 1,
        BAD = 2,
        BANNED = 3,
        DUP = 4,
    }

    void Awake()
    {
        inputButton.isEnabled = false;
    }

    void OnEnable()
    {
        // Both are reset together so Update sees no change and the label stays hidden as set
        // below.
        prevNickStatus = nicknameStatus = Status.NONE;
        nickname.text = null;
        recommender.text = null;
        labelWarning.gameObject.SetActive(false);
        foreach (GameObject obj in recommendObjects)
        {
            // The recommender inputs appear only when Constant.naverPlayer is set.
            obj.SetActive(Constant.naverPlayer != null);
        }
     }

    public override void Show(params object[] param)
    {
        base.Show(param);

        this.SceneManager.HeaderPanel.BackAction = () =>
        {
            this.SceneManager.ShowPanel("Panel2_SelectMethod");
        };
    }

    public void OnClickOK()
    {
        // Empty or null text becomes an empty string, so the later Trim calls and comparisons
        // never see null.
        string nick = string.IsNullOrEmpty(nickname.text) ? string.Empty :nickname.text.Trim();
        string recom = string.IsNullOrEmpty(recommender.text) ? string.Empty : recommender.text.Trim();

        inputButton.isEnabled = false;
        StartCoroutine(CreateNickname(nick, recom));
    }

    /// <summary>
    /// Each edit clears the status and disables the button until the new check finishes.
    /// </summary>
    void onChangeNickName()
    {
        inputButton.isEnabled = false;
        nicknameStatus = Status.NONE;

        string nick = nickname.text.Trim();
        StartCoroutine(CheckNickname(nick));
    }

    void Update()
    {
        if (prevNickStatus != nicknameStatus)
        {
            prevNickStatus = nicknameStatus;

            switch (nicknameStatus)
            {
                case Status.DUP:
                    labelWarning.text = Localization.Localize("LOGIN_NICK_ALREADY_USE");
                    labelWarning.gameObject.SetActive(true);
                    break;
                case Status.OK:
                    labelWarning.text = "[0000ff]" + Localization.Localize("LOGIN_NICK_GOOD") + "[-]";
                    labelWarning.gameObject.SetActive(true);
                    break;
                case Status.BAD:
                    labelWarning.text = Localization.Localize("LOGIN_NICK_BAD_NAME");
                    labelWarning.gameObject.SetActive(true);
                    break;
                case Status.BANNED:
                    labelWarning.text = Localization.Localize("LOGIN_NICK_BANNED_NAME");
                    labelWarning.gameObject.SetActive(true);
                    break;
                default :
                    labelWarning.gameObject.SetActive(false);
                    break;
            }
        }
    }

    bool isNicknameOK(string nick)
    {
        // Nothing
        return true;
    }

    IEnumerator CheckNickname(string nick)
    {
        // The trimmed name is written back into the input so the name checked matches the name
        // shown.
        nick = nick.Trim();

        // 텍스트박스와 싱크
        nickname.text = nick;

        // 공백 체크
        if(string.IsNullOrEmpty(nick) == true)
        {
            // An empty name shows a prompt and leaves the status unchanged, so after a reset the
            // button stays disabled.
            this.SceneManager.Popup<CommonPopup>().Show(CommonPopup.ButtonType.OK, "INPUT_NICKNAME", null, null);
        }
        // BAD WORD 체크
        else if (isNicknameOK(nick) == false)
        {
            nicknameStatus = Status.BAD;
        }
        else
        {
            // 닉네임 중복 체크 요청 및 확인
            yield return StartCoroutine(ApiRequestFactory.CheckNickname(nick).Send((r) =>
            {
                if (r is bool)
                {
                    // A true reply means the name is free; false or any non-bool reply is treated
                    // as a duplicate.
                    this.nicknameStatus = (bool)r ? Status.OK : Status.DUP;
                }
                else
                {
                    this.nicknameStatus = Status.DUP;
                }
            },
            (code, msg) =>
            {
                // Each known code sets its status and returns true to mark the error handled.
                // Other codes return false and leave the status as it was.
                switch (code)
                {
                    case 2500: // ApiStatusCode.BAD_NICKNAME
                        this.nicknameStatus = Status.BAD;
                        return true;

                    case 2501: // ApiStatusCode.BANNED_NICKNAME
                        this.nicknameStatus = Status.BANNED;
                        return true;

                    case 2502: // ApiStatusCode.DUPLICATED_NICKNAME
                        this.nicknameStatus = Status.DUP;
                        return true;
                }

                return false;
            }));
        }

        // Runs after every branch, so the button reflects the final status of this check.
        inputButton.isEnabled = nicknameStatus == Status.OK;        
    }

    IEnumerator CreateNickname(string nick, string recom)
    {
        // 추천인 == 닉네임 체크
        if (nick.Trim().ToLower() == recom.Trim().ToLower())
        {
            // The comparison ignores case and surrounding spaces, so " Tom" and "tom" count as the
            // same name.
            this.SceneManager.Popup<CommonPopup>().Show(CommonPopup.ButtonType.OK, "CREATE_NICK_SAME_RECOMMEND_H", null, null);
            yield break;
        }

        // 닉네임 확인후
        yield return StartCoroutine(CheckNickname(nick));

        // Stops unless the check returned OK; CheckNickname has already set the button for that
        // case.
        if (nicknameStatus != Status.OK)
        {
            yield break;
        }

        object result = null;
        if (string.IsNullOrEmpty(recom) == true)
        {
            recom = string.Empty;
        }

        // Only a bool true reply moves on to the notice panel. Any other result, or a handled
        // error, leaves the player here with the button enabled again.
        yield return StartCoroutine(ApiRequestFactory.CreateCharacter(nick, recom).Send((r) => { result = r; }, onApiError));
        if (result != null && result is bool && (bool)result == true)
        {
            this.SceneManager.ShowPanel("Panel9_PopupNotice"); // 바로 접속
        }

        inputButton.isEnabled = true;        
    }

    bool onApiError(int code, string msg)
    {
        // Code 2503 means the recommender was not found; other codes are returned unhandled.
        inputButton.isEnabled = true;

        switch (code)
        {
            case 2503: // ApiStatusCode.RECOMMENDER_NOT_FOUND:
                this.SceneManager.Popup<CommonPopup>().Show(CommonPopup.ButtonType.OK, "LOGIN_NO_RECOMMENDER", null, null);
                return true;
        }

        return false;
    }

    /// <summary>
    /// Loads the inventory and builds the monster card atlas on this object, reusing an existing
    /// component. It then picks the next scene from the player's tutorial scene name, which
    /// defaults to "main" when no player is found.
    /// </summary>
    IEnumerator LoadInventory()
    {
        yield return StartCoroutine(this.SceneManager.LoadInventory());

        // 토탈 인벤토리 첫 로딩 후 아틀라스 생성...
        if (this.SceneManager.Inventory != null)
        {
            MonsterCardAtlas atlas = GetComponent<MonsterCardAtlas>();
            if (atlas == null)
            {
                atlas = gameObject.AddComponent<MonsterCardAtlas>();
            }

            atlas.CreateMonsterAtlas(this.SceneManager.Inventory.monsters);
        }

        Player player = SessionUtil.FindPlayer();

        string tutorialSceneName = "main";
        if (player != null)
        {
            tutorialSceneName = player.TutorialSceneName;
        }

        // A tutorial scene of "ingame" goes to the loading scene with a tutorial stage parameter
        // built from the music, sound and vibration settings; any other name goes to main with
        // "login".
        if (tutorialSceneName == "ingame")
        {
            inputButton.isEnabled = false;

            // 임시 처리
            var param = new StageStartParam
            {
                configBGM = Constant.Configuration("bgm"),
                configSFX = Constant.Configuration("sfx"),
                configVibrate = Constant.Configuration("vibrate"),

                tutorial = true
            };

            this.SceneManager.GoToScene("loading", param);
            
            yield break;
        }

        inputButton.isEnabled = false;
        this.SceneManager.GoToScene("main", "login"); 
    }
}
