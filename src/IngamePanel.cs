/*
 * Prepares the combat scene from the arguments it is shown with, and for the tower mode it fetches
 * stage data before handing off to the deck selection panel. Show branches on the first argument.
 * Anything other than TowerInTheSkyInformation configures the concrete manager type from a
 * StageStartParam or from defaults, then calls base.Show. Tower information instead starts
 * WaitStageInfo, which runs CallStageInfo, lets InitStageList fill the shared stageParam, and then
 * opens CombatDeckSelectPanel. The Start coroutine records when SceneManager becomes available.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Support;

public class IngamePanel : PanelBase
{
    public CombatPlayManager ingameManager;

    /// <summary>
    /// 헤더 설정.
    /// </summary>
    public GameObject CommonHeaderPrefab; //include headerPrefab on the inspector
    public CommonHeader.HeaderOptions headerOption;
    public CommonHeader header;
    /// <summary>
    /// Settings handed to the next panel. Each non-empty Show call replaces it, and on the tower
    /// path InitStageList writes stage data into it.
    /// </summary>
    public StageStartParam stageParam;
    public bool sceneManagerLoaded = false;

    /// <summary>
    /// Set to true only by the non-tower path of Show, after the manager has been configured.
    /// </summary>
    public bool panelInit = false;
    /// <summary>
    /// Tower information taken from Show and held until WaitStageInfo attaches it to stageParam
    /// after the stage request completes.
    /// </summary>
    private TowerInTheSkyInformation paramTower;

    public override void Show(params object[] param)
    {
        // An empty argument list also falls into the else branch, which leaves for the main scene.
        // This branch therefore handles every other first argument except tower information.
        if (param.Length != 0 && !(param[0] is TowerInTheSkyInformation))
        {
            // The manager's runtime type selects the setup. A manager matching none of the three
            // types gets only the advice callback and panelInit below.
            if (ingameManager is IngameManager)
            {
                // The as-cast yields null when the first argument is not a StageStartParam, and
                // that null sends control to the defaults below.
                var startParam = param.Length == 0 ? null : param[0] as StageStartParam;
                stageParam = startParam;

                if (startParam != null)
                {
                    // Only this branch copies the tutorial flag from the argument. The essence
                    // branch forces it off and the raid branch leaves it as it was.
                    ingameManager.isTutorial = startParam.tutorial;
                    ingameManager.configBGM = startParam.configBGM;
                    ingameManager.configSFX = startParam.configSFX;
                    ingameManager.configVibrate = startParam.configVibrate;
                }
                else
                {
                    // The default is theme 1, stage 1 on COMBAT1 with no bait, elixirs or hard
                    // mode, with BGM and SFX on and vibration off. The ThemeNum, StageNum and
                    // BaitNum writes are dropped by StageStartParam's empty setters, so the theme
                    // and stage numbers come from the stage fields set right after.
                    stageParam = new StageStartParam();
                    stageParam.stage = new Stage();
                    stageParam.ThemeNum = 1;
                    stageParam.StageNum = 1;
                    stageParam.stage.themeNum = 1;
                    stageParam.stage.stageNum = 1;
                    stageParam.BaitNum = 0;
                    stageParam.elixirHp = false;
                    stageParam.elixirPower = false;
                    stageParam.elixirShield = false;
                    stageParam.elixirTime = false;
                    stageParam.hard = false;
                    stageParam.deckType = DeckType.COMBAT1;

                    ingameManager.configBGM = true;
                    ingameManager.configSFX = true;
                    ingameManager.configVibrate = false;
                    ingameManager.isTutorial = false;
                }
            }
            else if (ingameManager is EssenceDungeonManager)
            {
                var essenceStartParam = param.Length == 0 ? null : param[0] as StageStartParam;
                stageParam = essenceStartParam;

                if (essenceStartParam != null)
                {
                    ingameManager.configBGM = essenceStartParam.configBGM;
                    ingameManager.configSFX = essenceStartParam.configSFX;
                    ingameManager.configVibrate = essenceStartParam.configVibrate;

                    ingameManager.isTutorial = false;
                }
                else
                {
                    // Only the deck type is set here, so stage stays null and reading ThemeNum or
                    // StageNum on this parameter would throw.
                    stageParam = new StageStartParam();
                    stageParam.deckType = DeckType.COMBAT1;

                    ingameManager.configBGM = true;
                    ingameManager.configSFX = true;
                    ingameManager.configVibrate = false;
                    ingameManager.isTutorial = false;
                }
            }
            else if (ingameManager is RaidCombatManager)
            {
                var raidParam = param.Length == 0 ? null : param[0] as StageStartParam;
                stageParam = raidParam;

                if (raidParam != null)
                {
                    ingameManager.configBGM = raidParam.configBGM;
                    ingameManager.configSFX = raidParam.configSFX;
                    ingameManager.configVibrate = raidParam.configVibrate;
                  }
                else
                {
                    // The raid defaults match the essence defaults but leave isTutorial as it was.
                    stageParam = new StageStartParam();
                    stageParam.deckType = DeckType.COMBAT1;

                    ingameManager.configBGM = true;
                    ingameManager.configSFX = true;
                    ingameManager.configVibrate = false;
                }
            }

            // Assigned on every non-tower Show, replacing any earlier handler. Closing the advice
            // object clears smartAdvicePop and raises smartAdvicePopEnd on the manager.
            SceneManager.onCloseSmartAdviceGameObject = (obj) =>
            {
                ingameManager.smartAdvicePop = false;
                ingameManager.smartAdvicePopEnd = true;
                Debug.Log("AdviceClose");
            };
            panelInit = true;
        }
        else
        {
            if (param == null || param.Length == 0)
            {
                SceneManager.GoToScene("main");
                return;
            }
            paramTower = param[0] as TowerInTheSkyInformation;
            // The object is activated before StartCoroutine because Unity will not start a
            // coroutine on an inactive object.
            gameObject.SetActive(true);
            stageParam = new StageStartParam();
            stageParam.hard = true;
            stageParam.dungeonType = StageStartParam.DungeonType.TOWER;
            // SetTowerBg is reached through an IngameManager cast, so the tower path requires that
            // manager type.
            var myManager = ingameManager as IngameManager;
            myManager.SetTowerBg();
            // Started by name, so renaming WaitStageInfo breaks this call at runtime rather than
            // at compile time. This path returns without calling base.Show and without setting
            // panelInit.
            StartCoroutine("WaitStageInfo");
            return;
        }
        base.Show(param);

    }
    private IEnumerator WaitStageInfo()
    {
        // Waits for the stage request to finish, so stageParam.stage is filled (or left unset on
        // error) before the deck selection panel receives the parameter.
        yield return StartCoroutine("CallStageInfo");
        ingameManager.loadingPanel.SetActive(false);
        stageParam.towerInformation = paramTower;
        SceneManager.ShowPanel("CombatDeckSelectPanel", stageParam);
        // Panel history is cleared first, and then the header back button is pointed at the theme
        // scene, so back from deck selection goes to the theme scene.
        SceneManager.ResetPanelHistory();
        SceneManager.HeaderPanel.BackAction = () =>
        {
            SceneManager.GoToScene("theme");
        };
    }

    private IEnumerator CallStageInfo()
    {
        // Returns the request's enumerator so WaitStageInfo can yield on it. A StageContainer
        // success goes to InitStageList and errors go to GetStageError.
        return ApiRequestFactory.GetStage(101, 101, true)
            .Send<StageContainer>
            (
            (r) =>
            {
                InitStageList(r);
            },
            GetStageError, null
            );
    }

    private bool GetStageError(int code, string msg)
    {
        // Only code 3500 is handled here: it shows the server message in an OK popup and returns
        // true. Every other code returns false.
        switch (code)
        {
            case 3500:
                {
                    SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, msg, null);
                    return true;
                }
        }
        return false;
    }

    private void InitStageList(StageContainer container = null)
    {
        // A missing container or a missing stage leaves stageParam.stage untouched.
        if (container == null)
        {
            return;
        }

        if (container.stage == null)
        {
            return;
        }
        container.stage.possibleCombat = container.possibleCombat;

        if (container.playerHoleHistory != null)
        {
            // Fees are stored negated, so a history tune of 300 becomes a playFee of -300. Nep is
            // treated the same way.
            container.stage.playFee = -(int)container.playerHoleHistory.tune;
            container.stage.playFeeNep = -(int)container.playerHoleHistory.nep;
            stageParam.joinCount = (int)container.playerHoleHistory.joinCount;
        }
        // The container's stage object itself is placed on the parameter, after its fields have
        // been updated.
        stageParam.stage = container.stage;
    }

    private IEnumerator Start()
    {
        // Polls once per frame until SceneManager is available, then sets the flag.
        while (SceneManager == null)
        {
            yield return null;
        }
        sceneManagerLoaded =true;
    }
}
