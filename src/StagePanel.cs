/*
 * Shows the stage map for one theme. Start waits until Show has run, loads a per-theme background
 * from an asset bundle, fetches the theme and its stage list through loading popups, and places
 * stage items at fixed screen positions. Show reads the theme, the last combat result and the mode
 * from its parameters. InitStageList uses them and then plays a hard-mode or stage unlock
 * animation, reopens a stage for a retry, or fires smart advice once. Update applies mode toggles
 * by rebuilding the list from the cached result, and Restore undoes what SelectStage hides.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenrilin;
using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Model.SmartAdvice;
using Zenrilin.Util;

[AddComponentMenu("Zenrilin/Panel/StagePanel")]
public class StagePanel : PanelBase
{
    public ThemePanel.InventoryInformation inventoryInformation;
    public MainButton dailyMissionButton;

    public GameObject ThemeInfoPanel;
    public UILabel ThemeNameLabel;
    public UILabel ThemeDescLabel;

    public GameObject StageListPanel;
    public GameObject StageListItemPrefab;

    public GameObject DimBgSprite;
    public GameObject topToggleButton;

    public tk2dSpriteAnimator lockAnimator;
    public tk2dSpriteAnimator lockHighlightAnimator;
    public GameObject hardModeLock;

    public GameObject normalLayer;
    public GameObject hardLayer;

    public UISprite backgroundSprite;

    public GameObject upgradeEffectLayer;

    public AudioClip unlockSoundEfftect;
    public AudioClip unlockCompleteSoundEffect;

    public GameObject hardmodeTag;

    /// <summary>
    /// Falls back to theme 1 when Show passes no theme.
    /// </summary>
    int themeNum = 1;
    string bgSpriteName = "theme1";
    /// <summary>
    /// Both are set by Show; combatResult carries the mode and the retry flag, and Show's Theme
    /// branch stores both as the scene parameter.
    /// </summary>
    Theme theme;
    CombatResult combatResult;

    /// <summary>
    /// Show overwrites this only from combatResult.hard, so otherwise the mode carries over between
    /// Show calls.
    /// </summary>
    bool isHardMode = false;
    /// <summary>
    /// A toggle request that the next Update consumes.
    /// </summary>
    bool isToggled = false;

    /// <summary>
    /// The last fetched stage list; InitStageList falls back to it when called with no argument, as
    /// Update does.
    /// </summary>
    StageListContainer result;
    /// <summary>
    /// Items are reused across rebuilds: the item at index i receives the i-th stage of whichever
    /// list is active.
    /// </summary>
    List<StageListItem> items;

    // 직전 플레이 전부 클리어 상태에서 한번만 스마트 어드바이스를 발동하기 위함.
    bool smartAdviceCalled = false;
    /// <summary>
    /// Set at the end of Show; Start polls it because theme and combatResult are unknown until
    /// then.
    /// </summary>
    bool sceneManagerLoaded = false;

    void Awake()
    {
        // These stay hidden until an unlock animation turns them on.
        upgradeEffectLayer.SetActive(false);
        lockHighlightAnimator.gameObject.SetActive(false);
    }

    void OnEnable() { }

    IEnumerator Start()
    {
        while (!sceneManagerLoaded)
        {
            yield return null;
        }

        themeNum = theme == null ? 1 : theme.themeNum;
        // A retry in another theme clears theme so it is fetched again, and it takes themeNum from
        // the combat result.
        if (combatResult != null && combatResult.reStage == true)
        {
            if (theme.themeNum != combatResult.themeNum)
            {
                theme = null;
                themeNum = combatResult.themeNum;
            }
        }

        var assetBundle = AssetBundleManager.getAssetBundle("background1");
        if (assetBundle != null)
        {
            // Theme 3, for example, loads "BgTheme3" and shows the first sprite of its atlas; a
            // missing bundle or prefab only logs a warning.
            string prefabName = string.Format("BgTheme{0}", themeNum);
            GameObject prefab = assetBundle.Load(prefabName, typeof(GameObject)) as GameObject;
            if (prefab != null)
            {
                var atlas = prefab.GetComponent<UIAtlas>();

                backgroundSprite.atlas = atlas;
                backgroundSprite.spriteName = backgroundSprite.atlas.spriteList[0].name;
                backgroundSprite.gameObject.SetActive(true);
            }
            else
            {
                Debug.LogWarning("No stage background image prefab." + prefabName);
            }
        }
        else
        {
            Debug.LogWarning("No AssetBundle");
        }

        // If no fetched theme has this number, Find leaves theme null and SetThemeDescription
        // hides the info panel.
        if (theme == null)
        {
            yield return SceneManager.Popup("LoadingPopup").ShowProgress<List<Theme>>(
                ApiRequestFactory.GetThemeList(),
                r =>
                {
                    theme = r.Find(t => t.themeNum == themeNum);
                }
                );
        }

        SetThemeDescription();
        normalLayer.SetActive(!isHardMode);
        hardLayer.SetActive(isHardMode);
        hardmodeTag.SetActive(isHardMode);

        // InitStageList is the completion callback and receives the fetched container.
        yield return
            SceneManager.Popup("LoadingPopup").ShowProgress<StageListContainer>(
                ApiRequestFactory.GetStageList(themeNum),
                InitStageList);

        var player = SessionUtil.FindPlayer();
        inventoryInformation.Initialize(player, SceneManager.Inventory);
        // Hidden below level 5 and while returning for a retry.
        dailyMissionButton.gameObject.SetActive(player != null && player.level >= 5 && (combatResult == null || combatResult.reStage == false));

        // Cleared only after InitStageList has run above, so the retry reselects a stage once and
        // later toggles do not repeat it.
        if (combatResult != null) combatResult.reStage = false;

        if (result != null)
        {
            dailyMissionButton.SetCounter(result.remainDailyMissionCount, 3);
        }

        SceneManager.LoadComplete();
    }

    void SetThemeDescription()
    {
        if (theme != null)
        {
            ThemeNameLabel.text = theme.themeName;
            // Hard mode keeps the theme name but replaces the description with localized text.
            ThemeDescLabel.text = isHardMode ? Localization.Localize("STAGE_DESC_HARD") : theme.themeDescription;
            ThemeInfoPanel.SetActive(true);
        }
        else
        {
            ThemeInfoPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Five positions per theme, in theme order. Theme n uses entries (n-1)*5 through (n-1)*5+4, so
    /// theme 2 starts at index 5, and the 25 entries cover themes 1 to 5.
    /// </summary>
    Vector3[] listItemPos =
    {
        new Vector3(-408, -229, 0),
        new Vector3(-209, -80, 0),
        new Vector3(0, -187, 0),
        new Vector3(210, -133, 0),
        new Vector3(425, -60, 0),
       
        new Vector3(-444, -193, 0),
        new Vector3(-266, -60, 0),
        new Vector3(53, -153, 0),
        new Vector3(243, -112, 0),
        new Vector3(431, -92, 0),

        new Vector3(-429, -247, 0),
        new Vector3(-200, -166, 0),
        new Vector3(17, -110, 0),
        new Vector3(235, -170, 0),
        new Vector3(434, -90, 0),

        new Vector3(-441, -206, 0),
        new Vector3(-218, -123, 0),
        new Vector3(25, -198, 0),
        new Vector3(237, -123, 0),
        new Vector3(435, -151, 0),

        new Vector3(-409, -207, 0),
        new Vector3(-214, -135, 0),
        new Vector3(-4, -119, 0),
        new Vector3(201, -188, 0),
        new Vector3(410, -108, 0)

    };

    void InitStageList(StageListContainer container = null)
    {
        // A null container keeps the previous result, which lets a mode toggle rebuild without a
        // new request.
        result = container ?? result;

        var player = SessionUtil.FindPlayer();
        if (result == null || player == null)
            return;

        hardModeLock.SetActive(!result.hardOpen);

        // 어두운 색상으로 변경
        backgroundSprite.color = (isHardMode) ? new Color(1f, 169f / 255f, 169f / 255f) : Color.white;

        // listItemPos[n] 값 참조를 위한 index.
        int listItemPosIdx = (themeNum - 1) * 5;

        // The mode selects both the stage list and the player's unlock markers that are compared
        // below.
        var stages = isHardMode ? result.hardStages : result.stages;
        int unlockStageNum = isHardMode ? player.unlockHardStageNum : player.unlockStageNum;
        int unlockThemeNum = isHardMode ? player.unlockHardThemeNum : player.unlockThemeNumToEffectStage;
        int mapEffectStageNum = 0;

        // Only a win in this same theme marks a stage for the map effect.
        if (combatResult != null
            && combatResult.themeNum == themeNum
            && combatResult.IsWinning())
        {
            mapEffectStageNum = combatResult.stageNum;
        }

        if (items == null) items = new List<StageListItem>();

        int count = 0;
        foreach (var stage in stages)
        {
            GameObject item = null;
            StageListItem script = null;

            // Reused items keep the position set when they were created; only new items take the
            // next listItemPos entry.
            if (items != null && items.Count > count)
            {
                item = items[count].gameObject;
                script = items[count];
            }
            else
            {
                // The first item is the prefab object itself, activated in place; later items are
                // clones added under StageListPanel.
                if (count == 0)
                {
                    item = StageListItemPrefab;
                    item.SetActive(true);
                }
                else
                {
                    item = NGUITools.AddChild(StageListPanel, StageListItemPrefab);
                }

                // For theme 2, the third newly created item takes index 5+2 = 7.
                item.transform.localPosition = listItemPos[listItemPosIdx++];
                script = item.GetComponent<StageListItem>();
            }

            // 스테이지 해금 연출과 해당 맵효과 애니메이션을 분리하기 위함.
            // StageListItem에서 선선행 조건을 체크하려면 prev가 fasle가 되어야 하는데,
            // 이 시점에 inventory에 선선행 스테이지 클리어 정보가 없으니 컨트롤 - 클리어된 정보가 없으니 오픈 못함.
            if (themeNum == unlockThemeNum && stage.stageNum == unlockStageNum)
            {
                stage.completePrecedeStage = false;
            }

            stage.isHardMode = isHardMode;

            // possibleCombat 이 false라면 도전 제한 UI를 표시해준다.
            // 그 상태에서 필살기 이팩트는 표현이 안돼야 한다.
            stage.needMapEffect = (stage.stageNum == mapEffectStageNum);
            stage.possibleCombat = result.possibleCombat;
            script.Stage = stage;

            // Only newly created items are added, so items grows to the longest list seen and
            // never shrinks.
            if (items.Count <= count) items.Add(script);

            count += 1;
        }

        // Init and the click handler are reapplied to every item on each rebuild.
        foreach (var item in items)
        {
            item.Init();
            item.ClickAction = s =>
            {
                SelectStage(s.Stage);
            };
        }

        // Priority order: the hard-mode unlock (normal mode, hard open, and the hard unlock marker
        // at stage 1 of this theme), then the stage unlock in this theme, then the retry, and
        // otherwise smart advice.
        if (isHardMode == false && result.hardOpen
            && player.unlockHardThemeNum == themeNum && player.unlockHardStageNum == 1)
        {
            StartCoroutine(PlayerUnlockHardModeAnimation());
        }
        else if (unlockStageNum != 0 && unlockThemeNum != 0
            && themeNum == unlockThemeNum)
        {
            StartCoroutine(PlayerUnlockAnimation(unlockStageNum));
        }
        else if (combatResult != null && combatResult.reStage == true)
        {
            if (themeNum != combatResult.themeNum)
                return;

            var stage = stages.Find(s => s.stageNum == combatResult.stageNum);
            if (stage != null) SelectStage(stage);
        }
        else
        {
            // Smart advice runs at most once for this panel instance, even across toggles.
            if (smartAdviceCalled != true)
            {
                smartAdviceCalled = true;
                SceneManager.onCloseSmartAdviceGameObject = OnCloseSmartAdviceGameObject;
                SceneManager.SmartAdviceOnEnter();
            }
        }
    }

    /// <summary>
    /// Clears the hard unlock markers first so a later rebuild does not replay this. It blocks
    /// clicks, highlights for 2 seconds, shows a banner and plays the lock animation until it
    /// stops. It then sets isToggled when in normal mode, so the next Update switches to hard mode.
    /// Theme 1 also triggers a smart advice checkpoint.
    /// </summary>
    IEnumerator PlayerUnlockHardModeAnimation()
    {
        var player = SessionUtil.FindPlayer();
        if (player != null)
        {
            player.unlockHardStageNum = 0;
            player.unlockHardThemeNum = 0;
        }

        SceneManager.EnableClick(false);

        hardModeLock.SetActive(true);
        lockHighlightAnimator.gameObject.SetActive(true);
        lockHighlightAnimator.Play();

        yield return new WaitForSeconds(2f);

        lockHighlightAnimator.gameObject.SetActive(false);
        SceneManager.Popup<BannerText>("BannerText").ShowBanner(Localization.Localize("STAGE_HARD_OPEN"), false);

        lockAnimator.gameObject.SetActive(true);
        lockAnimator.Play();
        if (unlockSoundEfftect != null)
        {
            NGUITools.PlaySound(unlockSoundEfftect);
        }

        while (lockAnimator.Playing == true) yield return null;

        lockAnimator.gameObject.SetActive(false);
        hardModeLock.SetActive(false);
        if (unlockCompleteSoundEffect != null)
        {
            NGUITools.PlaySound(unlockCompleteSoundEffect);
        }

        SceneManager.EnableClick(true);

        if (isHardMode == false)
        {
            isToggled = true;
        }

        if (themeNum == 1)
        {
            SceneManager.SmartAdviceOnAny(CheckPoint.RESERVED_1);
        }

        yield return null;
    }

    /// <summary>
    /// Clears both normal and hard unlock markers and blocks clicks. It waits 1 second and runs the
    /// matching item's UnLock coroutine; if no item has that stage number, clicks are re-enabled at
    /// once.
    /// </summary>
    IEnumerator PlayerUnlockAnimation(int unlockStageNum)
    {
        var player = SessionUtil.FindPlayer();
        if (player != null)
        {
            player.unlockStageNum = 0;
            player.unlockThemeNumToEffectStage = 0;

            player.unlockHardStageNum = 0;
            player.unlockHardThemeNum = 0;
        }

        SceneManager.EnableClick(false);


        upgradeEffectLayer.SetActive(true);

        var item = items.Find(i => i.Stage.stageNum == unlockStageNum);
        if (item != null)
        {
            yield return new WaitForSeconds(1f);
            yield return StartCoroutine(item.UnLock());
        }

        SceneManager.EnableClick(true);

        upgradeEffectLayer.SetActive(false);

        yield return null;
    }

    /// <summary>
    /// Hides the top controls, which Restore shows again, and opens the ready panel with the stage,
    /// the mode and true.
    /// </summary>
    void SelectStage(Stage stage)
    {
        if (topToggleButton != null)
        {
            topToggleButton.SetActive(false);
        }

        if (inventoryInformation.root != null)
        {
            inventoryInformation.root.SetActive(false);
        }

        if (dailyMissionButton != null)
        {
            dailyMissionButton.gameObject.SetActive(false);
        }
        else
        {
            Debug.Log("dailyMissionButton is null");
        }

        SceneManager.ShowPanel("StageReadyPanel", new object[] { stage, isHardMode, true });
    }

    void OnClickDeck()
    {
        SceneManager.GoToScene("deck", isHardMode);
    }

    void OpenInventoryPopupMenu()
    {
        SceneManager.GoToScene("inventory");
    }

    void OnClickDailyMission()
    {
        SceneManager.GoToScene("dailyMission");
    }

    /// <summary>
    /// Accepts three shapes. A two-element object[] holds theme and combatResult, and the mode
    /// comes from the result. A bare Theme gets a new CombatResult with the current mode, stored as
    /// the scene parameter so a return arrives in the two-element form. Anything else goes to the
    /// theme scene. With no parameters, theme and combatResult stay null and Start fetches theme 1.
    /// </summary>
    public override void Show(params object[] param)
    {
        theme = null;
        combatResult = null;

        if (param.Length > 0)
        {
            if (param[0] is object[] && ((object[])param[0]).Length == 2)
            {
                theme = ((object[])param[0])[0] as Theme;
                combatResult = ((object[])param[0])[1] as CombatResult;
                if (combatResult != null)
                {
                    isHardMode = combatResult.hard;
                }
            }
            else if (param[0] is Theme)
            {
                theme = param[0] as Theme;
                combatResult = new CombatResult { hard = isHardMode };
                SceneManager.SetSceneParameter(new object[] { theme, combatResult });
            }
            else
            {
                SceneManager.GoToScene("theme");
            }
        }

        base.Show(param);

        // The handler is registered before the flag releases Start.
        SceneManager.onCloseSmartAdviceGameObject = OnCloseSmartAdviceGameObject;
        sceneManagerLoaded = true;
    }

    /// <summary>
    /// Handles only the "extendSlot" parameter and ignores others. Extending needs 50 NEP; without
    /// it, a charge popup opens and calls this method again after charging, so the money check
    /// repeats.
    /// </summary>
    void OnCloseSmartAdviceGameObject(SmartAdvice a)
    {
        var player = SessionUtil.FindPlayer();
        if (player == null)
            return;

        if (a.parameterObject != null && a.parameterObject is string)
        {
            switch ((string)a.parameterObject)
            {
                case "extendSlot":
                    if (!player.HasMoney(MoneyType.NEP, 50))
                    {
                        SceneManager.PopupChargeMoney(MoneyType.NEP,
                            () => { OnCloseSmartAdviceGameObject(a); });
                        return;
                    }
                    else
                    {
                        SceneManager.InventoryData.ExtendInventory();
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Going back deactivates the panel; covering it with another panel only dims the background.
    /// </summary>
    public override void Hide(bool onGoBack)
    {
        if (onGoBack)
        {
            gameObject.SetActive(false);
        }
        else
        {
            DimBgSprite.SetActive(true);
        }
    }

    /// <summary>
    /// Shows the daily mission button for level 5 and above regardless of retry state, unlike
    /// Start.
    /// </summary>
    public override void Restore(object param)
    {
        var player = SessionUtil.FindPlayer();

        if (topToggleButton != null)
        {
            topToggleButton.SetActive(true);
        }

        if (inventoryInformation.root != null)
        {
            inventoryInformation.root.SetActive(true);
        }

        if (dailyMissionButton != null && player != null && player.level >= 5)
        {
            dailyMissionButton.gameObject.SetActive(true);
        }

        DimBgSprite.SetActive(false);
        base.Restore(param);
    }

    /// <summary>
    /// While hard mode is locked, this shows a popup and leaves the mode unchanged; otherwise
    /// Update applies the toggle on the next frame.
    /// </summary>
    void OnClickToggleMode()
    {
        if (!result.hardOpen)
        {
            SceneManager.Popup("CommonPopup").
                Show(CommonPopup.ButtonType.OK,
                    "HARDMODE_LOCKED");
            return;
        }

        isToggled = true;
    }

    /// <summary>
    /// Syncs combatResult.hard so the scene parameter keeps the new mode, then rebuilds from the
    /// cached result.
    /// </summary>
    void Update()
    {
        if (isToggled)
        {
            isToggled = false;
            isHardMode = !isHardMode;
            normalLayer.SetActive(!isHardMode);
            hardLayer.SetActive(isHardMode);
            hardmodeTag.SetActive(isHardMode);
            SetThemeDescription();

            if (combatResult != null) combatResult.hard = isHardMode;

            InitStageList();
        }
    }

    public override void OnSyncInventoryData(ResultModifyContainer data)
    {
        // Inserted and modified baits are handled the same way.
        UpdateBaitAmount(data.insertBaits);
        UpdateBaitAmount(data.modifyBaits);
    }

    /// <summary>
    /// Copies each bait's amount, cast to short, into every bait product with the same baitNum on
    /// every item's stage.
    /// </summary>
    void UpdateBaitAmount(List<Bait> baits)
    {
        if (baits != null)
        {
            foreach (var bait in baits)
            {
                foreach (var item in items)
                {
                    if (item.Stage.baitProducts != null)
                        item.Stage.baitProducts.ForEach(p =>
                        {
                            if (p.baitNum == bait.baitNum) p.amount = (short)bait.amount;
                        });
                }
            }
        }
    }
}
