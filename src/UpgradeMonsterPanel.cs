/*
 * Runs a monster upgrade screen: one target card slot and several source slots are filled from an
 * inventory panel, and its picks return through Restore. Refresh then drops sources that NORMAL
 * mode disallows and recomputes the cost from a fee table fetched in Start. Confirming an upgrade
 * runs PlayAnimation, which pauses achievement popups, plays staged fill, drain and loop effects
 * and sends the request. OnSyncInventoryData reacts to inventory changes by starting
 * AnimateUpgrade or AnimateFail. The animating flag blocks target reselection during the success
 * effect, and monsterPopupClosed carries a closed info popup into the next Show or Restore.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zenrilin;
using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;
using UnityEngine;

[AddComponentMenu("Zenrilin/Panel/UpgradeMonsterPanel")]
public class UpgradeMonsterPanel : PanelBase
{
    /// <summary>
    /// One card position: a MonsterCard created once under Panel, a TouchButton shown while the
    /// slot is empty and enabled, and optional fill and drain effects whose completion is forwarded
    /// to onCompleteFill and onCompleteDrain.
    /// </summary>
    [Serializable]
    public class CardSlot
    {
        public GameObject Panel;
        public GameObject TouchButton;
        private MonsterCard card;
        public tk2dSpriteAnimator fillAnimation;
        public tk2dSpriteAnimator drainAnimation;

        public EventHandler onCompleteFill;
        public EventHandler onCompleteDrain;

        /// <summary>
        /// When false, the TouchButton stays hidden even for an empty slot; HideMonster clears it,
        /// and AnimateUpgrade turns it off and back on around the success effect.
        /// </summary>
        private bool enabled = true;

        /// <summary>
        /// Hides both effects and binds their completion callbacks. It is called from the panel's
        /// Init and again from CleanEffect after each upgrade, so the effects start hidden.
        /// </summary>
        public void Init()
        {
            if (fillAnimation != null)
            {
                fillAnimation.gameObject.SetActive(false);
                fillAnimation.AnimationCompleted = OnCompleteFillAnimation;
            }

            if (drainAnimation != null)
            {
                drainAnimation.gameObject.SetActive(false);
                drainAnimation.AnimationCompleted = OnCompleteDrainAnimation;
            }
        }

        public void StartFillAnimation()
        {
            if (fillAnimation == null)
            {
                return;
            }
            
            // Activating the object makes the effect visible; Play with no arguments starts the
            // animator's default clip.
            fillAnimation.gameObject.SetActive(true);
            fillAnimation.Play();
        }

        public void StartDrainAnimation()
        {
            // The fill effect is hidden before the drain starts, so the two do not overlap.
            fillAnimation.gameObject.SetActive(false);

            if (drainAnimation == null)
            {
                return;
            }

            drainAnimation.gameObject.SetActive(true);
            drainAnimation.Play();
        }

        private void OnCompleteFillAnimation( tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip )
        {
            if(onCompleteFill != null)
            {
                onCompleteFill(this, EventArgs.Empty);
            }
        }

        private void OnCompleteDrainAnimation(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
        {
            // The drain object hides itself once finished, unlike the fill, which stays visible
            // until StartDrainAnimation.
            drainAnimation.gameObject.SetActive(false);
            if(onCompleteDrain != null)
            {
                onCompleteDrain(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Creates the card only on the first call, so repeated Show calls reuse the same card;
        /// clicking it routes back to the parent panel with this slot.
        /// </summary>
        public void CreateCard(UpgradeMonsterPanel parent, GameObject prefab, bool frameVisible = true)
        {
            if (card == null)
            {
                card = NGUITools.AddChild(Panel, prefab).GetComponent<MonsterCard>();
                card.FrameVisible = frameVisible;
                card.ClickAction = (c) => { parent.OnClickCardSlot(this); };
                // Starts hidden; the Monster setter shows it once a monster is assigned.
                card.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Both accessors go through the card, so CreateCard must have run first.
        /// </summary>
        public Monster Monster
        {
            get { return card.Monster; }
            set
            {
                card.Monster = value;
                TouchButton.SetActive(value == null);
                card.gameObject.SetActive(value != null);
            }
        }

        /// <summary>
        /// Used when the slot's monster is consumed by an upgrade: the card is hidden but its
        /// Monster value is kept, so SourceMonsters still lists it for the server request.
        /// </summary>
        public void HideMonster()
        {
            Enabled = false;
            if (card != null)
            {
                card.gameObject.SetActive(false);
            }
        }
        
        public void ShowMonster()
        {
        }

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                enabled = value;
                // Reads card.Monster, so this setter also needs CreateCard first.
                TouchButton.SetActive(card.Monster == null && enabled);
            }
        }
    }

    /// <summary>
    /// Central upgrade effect, played in the order fill, loop, then success or fail; bgBox is
    /// enabled for the sequence in PlayAnimation and disabled again by CleanEffect.
    /// </summary>
    [Serializable]
    public class EffectInformation
    {
        

        public BoxCollider bgBox;
        
        public UISlider slider;
        
        public tk2dSpriteAnimator aniFill;
        
        public tk2dSpriteAnimator aniLoop;
        
        public tk2dSpriteAnimator aniFail;
        
        public tk2dSpriteAnimator aniSuccess;
        
        public AudioClip toilet1;
        public AudioClip toilet2;
        public AudioClip success;
        public AudioClip fail;

        /// <summary>
        /// Single listener for whichever step is playing; each caller replaces it before starting a
        /// step.
        /// </summary>
        public EventHandler onCompleteAnimation;

        public void Init()
        {
            aniFill.gameObject.SetActive(false);
            aniLoop.gameObject.SetActive(false);
            aniFail.gameObject.SetActive(false);
            aniSuccess.gameObject.SetActive(false);
        }

        /// <summary>
        /// Each step assigns a fresh AnimationCompleted handler to its own animator that forwards
        /// completion to onCompleteAnimation. Names other than the four cases do nothing.
        /// </summary>
        public void StartAnimation(string animationName)
        {
            switch (animationName)
            {
                case "fill":
                    
                    aniFill.AnimationCompleted = (arg1, arg2) =>
                        {
                            if(onCompleteAnimation != null)
                            {
                                onCompleteAnimation(this, EventArgs.Empty);
                            }
                       
                        }; 
                        

                    aniFill.gameObject.SetActive(true);
                    aniFill.Play();
                    break;
                case "loop":
                    //Stop fill
                    aniFill.gameObject.SetActive(false);
                    //Set and Start loop
                    aniLoop.AnimationCompleted = (arg1, arg2) =>
                        {
                            if (onCompleteAnimation != null)
                            {
                                onCompleteAnimation(this, EventArgs.Empty);
                            }
                        };

                    aniLoop.gameObject.SetActive(true);
                    aniLoop.Play();
                    break;
                case "success":
                    //Stop loop
                    aniLoop.Stop();
                    aniLoop.gameObject.SetActive(false);
                    //Play success
                    aniSuccess.AnimationCompleted = (arg1, arg2) =>
                        {
                            if (onCompleteAnimation != null)
                            {
                                onCompleteAnimation(this, EventArgs.Empty);
                            }
                        };
                        
                    aniSuccess.gameObject.SetActive(true);
                    aniSuccess.Play();
                    break;
                case "fail":
                    //Stop loop
                    aniLoop.Stop();
                    aniLoop.gameObject.SetActive(false);
                    //Stop Success
                    aniSuccess.gameObject.SetActive(false);
                    //Play failure
                    aniFail.AnimationCompleted = (arg1, arg2) =>
                        {
                            if (onCompleteAnimation != null)
                            {
                                onCompleteAnimation(this, EventArgs.Empty);
                            }
                        };
                    //Set and Play
                    aniFail.gameObject.SetActive(true);
                    aniFail.Play();
                    break;
                
            }
        }
    }

    /// <summary>
    /// NORMAL charges ESSENCE and PREMIUM charges NEP; only NORMAL restricts sources, through
    /// Refresh and CheckSourceCardExists.
    /// </summary>
    public enum UpgradeMode
    {
        NORMAL, PREMIUM
    }

    public GameObject TargetCardPrefab, SourceCardPrefab;
    public CardSlot TargetCardSlot;
    public CardSlot[] SourceCardSlot;
    public EffectInformation effectInformation;
    public GameObject NormalModeToggle, PremiumModeToggle;
    public UILabel CostLabel;
    public GameObject NepIcon, EssenceIcon;
    public UIImageButton UpgradeButton, MultiSelectButton;
    public UILocalize TipLocalize;
    
    /// <summary>
    /// Defaults to NORMAL as the first enum value; set it through Mode so the UI and header follow.
    /// </summary>
    private UpgradeMode mode;
    /// <summary>
    /// Slot awaiting a pick from the inventory panel; OnSingleSelect writes into it, and Restore
    /// clears it afterwards.
    /// </summary>
    private CardSlot selectedSlot;
    /// <summary>
    /// Null until the request in Start returns; both costs read 0 until then.
    /// </summary>
    private InventoryFee inventoryFee;
    /// <summary>
    /// True while AnimateUpgrade runs; ShowTargetInventory does nothing meanwhile.
    /// </summary>
    private bool animating;
    /// <summary>
    /// When true, the effect coroutines skip their remaining visual steps and waits.
    /// </summary>
    private bool skipped;
    /// <summary>
    /// Set by the info popup's close action from ShowNoMoreUpgrade; Show or Restore read it and
    /// reset it.
    /// </summary>
    private bool monsterPopupClosed = false;
    public UISprite backgroundSprite;

    /// <summary>
    /// Swaps the background atlas from the bundle when it is available, then requests the fee table
    /// behind a loading popup; SetInventoryFee receives the result.
    /// </summary>
    private void Start()
    {
        AssetBundle bundle = AssetBundleManager.getAssetBundle("background2");
        if(bundle != null)
        {
            GameObject texPrefab = bundle.Load("MonsterEnhance", typeof(GameObject)) as GameObject;
            if(texPrefab != null)
            {
                UIAtlas atlas = texPrefab.GetComponent<UIAtlas>();
                if (atlas != null && backgroundSprite != null)
                {
                    backgroundSprite.atlas = atlas;
                }
            }
        }
        SceneManager.Popup("LoadingPopup").ShowProgress<InventoryFee>(ApiRequestFactory.GetInventoryFee(), SetInventoryFee);
    }

    /// <summary>
    /// Refresh makes the cost label and upgrade button reflect the fee once it arrives.
    /// </summary>
    private void SetInventoryFee(InventoryFee inventoryFee)
    {
        this.inventoryFee = inventoryFee;
        Refresh();
    }

    /// <summary>
    /// The target card is created without a frame; source slots also get Init so their effects
    /// start hidden.
    /// </summary>
    private void Init()
    {
        TargetCardSlot.CreateCard(this, TargetCardPrefab, false);

        foreach (CardSlot slot in SourceCardSlot)
        {
            slot.Init();
            slot.CreateCard(this, SourceCardPrefab);
        }
    }

    public Monster TargetMonster
    {
        get { return TargetCardSlot.Monster; }
    }

    /// <summary>
    /// Collects non-empty source slots in slot order, skipping gaps, into a new list on each call.
    /// </summary>
    public List<Monster> SourceMonsters
    {
        get
        {
            List<Monster> monsters = new List<Monster>();
            foreach (CardSlot slot in SourceCardSlot)
            {
                if (slot.Monster != null)
                {
                    monsters.Add(slot.Monster);
                }
            }
            return monsters;
        }
    }

    /// <summary>
    /// Switching mode updates the toggles, currency icons, tip text, header currency visibility and
    /// background, then calls Refresh, which in NORMAL mode can drop sources chosen under PREMIUM.
    /// </summary>
    public UpgradeMode Mode
    {
        get { return mode; }
        set
        {
            bool normalEnabled = value == UpgradeMode.NORMAL, premiumEnabled = value == UpgradeMode.PREMIUM;
            mode = value;

            NormalModeToggle.SetActive(normalEnabled);
            PremiumModeToggle.SetActive(premiumEnabled);
            NepIcon.SetActive(premiumEnabled);
            EssenceIcon.SetActive(normalEnabled);

            TipLocalize.key = normalEnabled ? "TIP_NORMAL_UPGRADE" : "TIP_PREMIUM_UPGRADE";
            TipLocalize.Localize();

            HeaderOptions.EssenceVisible = normalEnabled;
            HeaderOptions.NepVisible = premiumEnabled;
            SceneManager.HeaderPanel.Options = HeaderOptions;
            SceneManager.Background.GetComponent<UpgradeMonsterBG>().Mode = normalEnabled ?
                UpgradeMonsterBG.BgMode.NORMAL : UpgradeMonsterBG.BgMode.PREMIUM;
            
            Refresh();
        }
    }

    /// <summary>
    /// In NORMAL mode a source is kept only if it has the target's monsterNum, or is a
    /// useUpgradeSource monster of the target's rarity; with no target every source is cleared. For
    /// example, a target with monsterNum 12 and rarity R keeps another monsterNum 12 or a
    /// useUpgradeSource monster of rarity R, and drops a useUpgradeSource monster of another
    /// rarity. PREMIUM keeps all sources.
    /// </summary>
    private void Refresh()
    {
        if (Mode == UpgradeMode.NORMAL)
        {
            Monster focus = TargetMonster;
            foreach (CardSlot slot in SourceCardSlot)
            {
                if (slot.Monster != null &&
                    (focus == null || (focus.monsterNum != slot.Monster.monsterNum &&
                    (!slot.Monster.useUpgradeSource || slot.Monster.rarity != focus.rarity))))
                {
                    slot.Monster = null;
                }
            }
        }
        
        CostLabel.text = Cost.ToString("N0");
        // Since && binds tighter than ||, NORMAL needs a positive cost and PREMIUM is always
        // enabled.
        UpgradeButton.isEnabled = Mode == UpgradeMode.NORMAL && Cost > 0 || Mode == UpgradeMode.PREMIUM;
    }

    /// <summary>
    /// Returns 0 when there is no target, the target is not upgradable, or the fee table has not
    /// arrived; otherwise the fee table prices the target against the current sources.
    /// </summary>
    private int NormalCost
    {
        get
        {
            Monster monster = TargetMonster;
            if (monster == null || !monster.upgradable || inventoryFee == null)
            {
                return 0;
            }
            return inventoryFee.CalcNormalUpgradeCost(monster, SourceMonsters);
        }
    }

    private int PremiumCost
    {
        get
        {
            Monster monster = TargetMonster;
            if (monster == null || !monster.upgradable || inventoryFee == null)
            {
                return 0;
            }
            return inventoryFee.CalcPremiumUpgradeCost(monster, SourceMonsters);
        }
    }

    /// <summary>
    /// Chosen by mode; both the cost label and OnClickUpgrade's balance check use this value.
    /// </summary>
    private int Cost
    {
        get { return Mode == UpgradeMode.NORMAL ? NormalCost : PremiumCost; }
    }

    private void OnClickToggleMode()
    {
        Mode = Mode == UpgradeMode.NORMAL ? UpgradeMode.PREMIUM : UpgradeMode.NORMAL;
    }

    /// <summary>
    /// A source card click empties that slot instead of opening the inventory; source picking goes
    /// through OnClickSourceSlot1 to 5.
    /// </summary>
    private void OnClickCardSlot(CardSlot slot)
    {
        if (slot == TargetCardSlot)
        {
            ShowTargetInventory();
        }
        else
        {
            slot.Monster = null;
            Refresh();
        }
    }

    /// <summary>
    /// Called from Restore when the inventory returns one monster; ignored if no slot was selected.
    /// </summary>
    private void OnSingleSelect(Monster monster)
    {
        if (selectedSlot != null)
        {
            selectedSlot.Monster = monster;
            Refresh();
        }
    }

    /// <summary>
    /// Fills slots in order and clears the rest: with 2 monsters and 5 slots, slots 0 and 1 get
    /// them and slots 2 to 4 become empty. Monsters beyond the slot count are dropped.
    /// </summary>
    private void OnMultiSelect(List<Monster> monsters)
    {
        int i = 0;
        foreach (CardSlot slot in SourceCardSlot)
        {
            slot.Monster = i >= monsters.Count ? null : monsters[i++];
        }
        Refresh();
    }

    /// <summary>
    /// Source slots whose player monster was deleted are emptied and set playFail. If the modified
    /// monsters include the target, the success effect plays with the updated record; if there are
    /// modifications but none for the target, achievement popups are only unpaused. With no
    /// modifications but deleted sources, the fail effect plays.
    /// </summary>
    public override void OnSyncInventoryData(ResultModifyContainer data)
    {
        bool playFail = false;
        if (data.deleteMonsterNums != null)
        {
            foreach (CardSlot slot in SourceCardSlot)
            {
                if (slot.Monster != null && data.deleteMonsterNums.Contains(slot.Monster.playerMonsterNum))
                {
                    slot.Monster = null;
                    playFail = true;
                }
            }
            Refresh();
        }

        if (data.modifyMonsters != null)
        {
            if (TargetMonster != null)
            {
                Monster updated = data.modifyMonsters.Find(m => m.playerMonsterNum == TargetMonster.playerMonsterNum);
                if (updated != null)
                {
                    StartCoroutine(AnimateUpgrade(TargetMonster, updated));
                }
                else
                {
                    SceneManager.AchievementPopup.Unpause();
                }
            }
        }
        else if (playFail)
        {
            SceneManager.AchievementPopup.Unpause();
            StartCoroutine(AnimateFail());
        }
        // Re-enabled here in every case; AnimateUpgrade disables it again one frame later for its
        // duration.
        MultiSelectButton.isEnabled = true;
    }

    private void OnCloseMonsterPopup()
    {
        Debug.Log("monsterPopupClosed");
        monsterPopupClosed = true;
    }

    /// <summary>
    /// Calls RemoveHistory before opening the info panel as a popup; its close action sets
    /// monsterPopupClosed for the next Show or Restore.
    /// </summary>
    private void ShowNoMoreUpgrade(Monster monster)
    {
        SceneManager.RemoveHistory();
        SceneManager.ShowPanel("MonsterInfoPanel", monster,
            new MonsterInfoPanel.Options { PopupMode = true, parameter = "upgrade", CloseAction = () => { OnCloseMonsterPopup(); } });
    }

    /// <summary>
    /// Resets skipped, hides all effects and disables bgBox; runs at the end of both result
    /// coroutines.
    /// </summary>
    private void CleanEffect()
    {
        skipped = false;
        effectInformation.Init();

        foreach (CardSlot slot in SourceCardSlot)
        {
            slot.Init();
        }
        effectInformation.bgBox.enabled = false;
    }

    /// <summary>
    /// Waits for the fail effect unless skipped, while the banner shows either way. Slots are not
    /// touched here, since OnSyncInventoryData already emptied the deleted sources.
    /// </summary>
    private IEnumerator AnimateFail()
    {
        bool playing = true;

        if (!skipped)
        {
            effectInformation.onCompleteAnimation = (sender, e) => { playing = false; };
            effectInformation.StartAnimation("fail");
            NGUITools.PlaySound(effectInformation.fail);
        }
        SceneManager.Popup<BannerText>("BannerText")
            .ShowBanner(Localization.Localize("BANNER_UPGRADE_FAIL"), true);

        while (playing && !skipped)
        {
            yield return null;
        }

        CleanEffect();
        skipped = false;
        effectInformation.Init();
    }

    /// <summary>
    /// After one frame, locks the source slots and multi-select, shows the upgraded target m1 and
    /// refreshes, then waits for the success effect. It then unpauses achievements, opens the info
    /// popup if m1 cannot be upgraded further, and unlocks controls; the upgrade button follows
    /// m1.upgradable rather than the cost rule.
    /// </summary>
    private IEnumerator AnimateUpgrade(Monster m0, Monster m1)
    {
        bool playing = true;

        if (!skipped)
        {
            effectInformation.onCompleteAnimation = (sender, e) => { playing = false; };
            effectInformation.StartAnimation("success");
            NGUITools.PlaySound(effectInformation.success);
        }

        animating = true;
        // Yielding lets OnSyncInventoryData run to its end first, so its MultiSelectButton
        // re-enable is overridden just below.
        yield return null;
        
        foreach (CardSlot slot in SourceCardSlot)
        {
            slot.Enabled = false;
        }
        MultiSelectButton.isEnabled = false;
        
        TargetCardSlot.Monster = m1;
        Refresh();

        while (playing && !skipped)
        {
            yield return null;
        }

        CleanEffect();
        skipped = false;
        effectInformation.Init();
        
        SceneManager.AchievementPopup.Unpause();

        if (!m1.upgradable)
        {
            ShowNoMoreUpgrade(m1);
        }

        foreach (CardSlot slot in SourceCardSlot)
        {
            slot.Enabled = true;
        }
        
        MultiSelectButton.isEnabled = true;
        UpgradeButton.isEnabled = m1.upgradable;
        animating = false;
    }

    /// <summary>
    /// Checks the player's balance in the mode's currency and opens the charge popup on a
    /// shortfall, then asks for confirmation before starting PlayAnimation. Both branches start the
    /// same coroutine; only the message differs.
    /// </summary>
    private void OnClickUpgrade()
    {
        Player player = SessionUtil.FindPlayer();
        if (player == null)
        {
            return;
        }

        MoneyType moneyType = MoneyType.ESSENCE;
        if (mode != UpgradeMode.NORMAL)
        {
            moneyType = MoneyType.NEP;
        }

        if (!player.HasMoney(moneyType, Cost))
        {
            SceneManager.PopupChargeMoney(moneyType);
            return;
        }

        string confirmStr = string.Empty;
        string moneyMsg = null;

        switch (moneyType)
        {
            case MoneyType.NEP:
                // The [ffff00]...[-] pair is NGUI color markup, and N0 adds group separators, so a
                // cost of 12000 shows as 12,000 in an English culture.
                moneyMsg = string.Format("[ffff00][nep:{0:N0}] {1}[-]", Cost, Localization.Localize("%NEP"));
                break;
            case MoneyType.ESSENCE:
                moneyMsg = string.Format("[ffff00][essence:{0:N0}] {1}[-]", Cost, Localization.Localize("%E"));
                break;
        }


        // The stronger confirmation is used when any source has rarity or grade of at least R, or
        // level 30 or more.
        if (SourceMonsters.Find(m => { return m.rarity >= MonsterRarity.R || m.monsterGrade >= MonsterGrade.R || m.level >= 30; }) != null)
        {
            confirmStr = string.Format(Localization.Localize("CONFIRM_UPGRADE"), moneyMsg);
            SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, confirmStr,
                                               () => { StartCoroutine(PlayAnimation()); }, null);
        }
        else
        {
            confirmStr = string.Format(Localization.Localize("CONFIRM_UPGRADE_NORMAL"), moneyMsg);
            SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, confirmStr,
                                               () => { StartCoroutine(PlayAnimation()); }, null);
        }
    }

    /// <summary>
    /// excludeTarget hides the target from the list and, in NORMAL mode, passes its monsterNum;
    /// otherwise the target is passed as focus. disableSource marks the current sources disabled
    /// and tags each one with its 1-based slot number, so a monster in SourceCardSlot[2] gets the
    /// template formatted with 3. selectSource, used only when disableSource is false, preselects
    /// the sources instead.
    /// </summary>
    private MonsterInventoryParams CreateMonsterInventoryParams(bool excludeTarget, bool disableSource, bool selectSource)
    {
        Monster focus = null;
        List<Monster> excluded = null;
        List<Monster> disabled = null;
        List<Monster> selected = null;
        Dictionary<long, string> tags = null;
        int? monsterNum = null;

        if (TargetMonster != null)
        {
            if (excludeTarget)
            {
                excluded = new List<Monster>();
                excluded.Add(TargetMonster);
                if (Mode == UpgradeMode.NORMAL)
                {
                    monsterNum = TargetMonster.monsterNum;
                }
            }
            else
            {
                focus = TargetMonster;
            }
        }
        

        if (disableSource)
        {
            string tpl = Localization.instance.Get("BAND_SELECTED_FMT");
            disabled = SourceMonsters;
            tags = new Dictionary<long, string>();

            for (int i = 0; i < SourceCardSlot.Length; i++)
            {
                Monster m = SourceCardSlot[i].Monster;
                if (m != null)
                {
                    tags.Add(m.playerMonsterNum, string.Format(tpl, i + 1));
                }
            }
        }
        else if (selectSource)
        {
            selected = SourceMonsters;
        }

        // upgradeMonsterRarity is null when there is no target.
        return new MonsterInventoryParams()
        {
            focus = focus, disabled = disabled, excluded = excluded, selected = selected, tags = tags, monsterNum = monsterNum,
            upgradeMonsterRarity = TargetMonster == null ? default(MonsterRarity?) : TargetMonster.rarity
        };
    }

    /// <summary>
    /// Opens the inventory for choosing the target with current sources disabled; the choice
    /// returns through Restore into selectedSlot.
    /// </summary>
    private void ShowTargetInventory()
    {
        if (!animating)
        {
            selectedSlot = TargetCardSlot;
            SceneManager.ShowPanel("MonsterInventoryPanel",
                Mode == UpgradeMode.NORMAL ? MonsterInventoryMode.UPGRADE_TARGET_NORMAL : MonsterInventoryMode.UPGRADE_TARGET_PREMIUM,
                CreateMonsterInventoryParams(false, true, false));
        }
    }

    /// <summary>
    /// Returns false without a popup if the scene manager, inventory or target is missing. In
    /// NORMAL mode it also needs at least one free monster that is either another instance with the
    /// target's monsterNum or a useUpgradeSource monster of the target's rarity, matching what
    /// Refresh keeps. PREMIUM skips that test.
    /// </summary>
    private bool CheckSourceCardExists()
    {
        if (SceneManager == null || SceneManager.Inventory == null || TargetMonster == null)
        {
            return false;
        }

        // UpgradeMode가 NORMAL이고 동일한 몬스터 카드가 없으면 선택 불가
        if (mode == UpgradeMode.NORMAL && SceneManager.Inventory.monsters.FindAll(r => (r.playerMonsterNum != TargetMonster.playerMonsterNum &&
                r.monsterNum == TargetMonster.monsterNum && r.isFreeMonster) ||
                 (r.useUpgradeSource && r.rarity == TargetMonster.rarity && r.isFreeMonster))
                .Count <= 0)
        {
            SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "UPGRADE_NO_SOURCE", null, null);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Records the slot so the single pick handled in Restore lands there.
    /// </summary>
    private void ShowSourceInventory(CardSlot slot)
    {
        if( CheckSourceCardExists())
        {
            selectedSlot = slot;
            SceneManager.ShowPanel("MonsterInventoryPanel", 
                MonsterInventoryMode.UPGRADE_SOURCE_SINGLE_SELECT, CreateMonsterInventoryParams(true, true, false));
        }
    }

    /// <summary>
    /// Multi-select leaves selectedSlot unset; OnMultiSelect refills all slots from the returned
    /// list, with the current sources preselected.
    /// </summary>
    private void OnClickMultiSelect()
    {
        if (CheckSourceCardExists())
        {
            SceneManager.ShowPanel("MonsterInventoryPanel",
                MonsterInventoryMode.UPGRADE_SOURCE_MULTI_SELECT, CreateMonsterInventoryParams(true, false, true));
        }
    }

    /// <summary>
    /// The fixed indices require at least five assigned source slots.
    /// </summary>
    private void OnClickSourceSlot1()
    {
        ShowSourceInventory(SourceCardSlot[0]);
    }

    private void OnClickSourceSlot2()
    {
        ShowSourceInventory(SourceCardSlot[1]);
    }

    private void OnClickSourceSlot3()
    {
        ShowSourceInventory(SourceCardSlot[2]);
    }

    private void OnClickSourceSlot4()
    {
        ShowSourceInventory(SourceCardSlot[3]);
    }

    private void OnClickSourceSlot5()
    {
        ShowSourceInventory(SourceCardSlot[4]);
    }

    private void OnClickTargetSlot()
    {
        ShowTargetInventory();
    }

    /// <summary>
    /// When no monster in the inventory is upgradable, shows an alert whose OK goes back, and
    /// returns false.
    /// </summary>
    private bool CheckUpgradableMonster()
    {
        if(SceneManager.Inventory != null)
        {
            if (SceneManager.Inventory.monsters.FindAll(m => m.upgradable).Count == 0)
            {
                SceneManager.Popup("AlertPopup").Show(CommonPopup.ButtonType.OK, "ALERT_NO_UPGRADABLE_MONSTER", () =>
                {
                    SceneManager.GoBack();
                });
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Creates the cards, takes the target from the first parameter when it is a Monster, and
    /// refreshes. Without any combat monster, a popup sends the player back. With no target, it
    /// opens the target inventory, first showing a message when returning from the no-more-upgrade
    /// popup; base.Show runs only when a target is set.
    /// </summary>
    public override void Show(params object[] param)
    {
        Init();
        TargetCardSlot.Monster = param.Length == 0 ? null : param[0] as Monster;        
        Refresh();

        if(SceneManager.Inventory != null)
        {
            if(SceneManager.Inventory.monsters.FindAll(m => m.isCombatMonster).Count <= 0)
            {
                SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "NO_COMBAT_MONSTER", () =>
                {
                    SceneManager.GoBack();
                });

                return;
            }
        }

        if (TargetCardSlot.Monster == null)
        {
            if (CheckUpgradableMonster())
            {
                if (monsterPopupClosed)
                {
                    monsterPopupClosed = false;
                    SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "MSG_NO_MORE_UPGRADE", () =>
                    {
                        TargetCardSlot.Monster = null;
                        ShowTargetInventory(); 
                    });
                }
                else
                {
                    ShowTargetInventory();
                }
            }                      
        }
        else
        {
            base.Show();
        }
    }

    /// <summary>
    /// Handles results from other panels: a Monster fills selectedSlot, a list fills all source
    /// slots, and the two strings switch to PREMIUM or go back. After a selection, no target means
    /// going back; otherwise the panel is restored and, if the info popup was just closed, the
    /// target inventory reopens.
    /// </summary>
    public override void Restore(object param)
    {
        if (param != null)
        {
            if (param is Monster)
            {
                OnSingleSelect(param as Monster);
            }
            else if (param is List<Monster>)
            {
                OnMultiSelect(param as List<Monster>);
            }
            else if (param is string)
            {
                switch ((string)param)
                {
                    case "switchPremium":
                        base.Restore(null);
                        //선택된 몬스터가 유지되도록 처리.
                        Mode = UpgradeMode.PREMIUM;
                        ShowTargetInventory();
                        return;
                    case "fromMonsterInfoPanel":
                        SceneManager.GoBack();
                        return;
                }
            }
        }

        // Cleared after any selection result, so a later Monster result with no new slot choice is
        // ignored by OnSingleSelect.
        selectedSlot = null;
        if (TargetMonster == null)
        {
            SceneManager.GoBack();
        }
        else
        {
            base.Restore();

            if (CheckUpgradableMonster())
            {
                if (monsterPopupClosed)
                {
                    monsterPopupClosed = false;
                    ShowTargetInventory();
                }
            }
        }
    }

    /// <summary>
    /// Pauses achievement popups and locks input, then runs stages that wait on slotCount: each
    /// started effect adds one and its completion handler subtracts one. With three filled sources,
    /// the fill stage waits for 3 completions and the shock stage for 4, which is three drains plus
    /// the central fill. The loop effect is left running when the request is sent; the success and
    /// fail steps stop it.
    /// </summary>
    private IEnumerator PlayAnimation()
    {
        SceneManager.AchievementPopup.Pause();
        effectInformation.bgBox.enabled = true;
        MultiSelectButton.isEnabled = false;
        UpgradeButton.isEnabled = false;

        int slotCount = 0;

        // fill
        if (!skipped)
        {
            foreach (CardSlot slot in SourceCardSlot)
            {
                if (slot.Monster != null)
                {
                    slotCount++;
                    slot.onCompleteFill += (sender, e) => { slotCount--; };
                    slot.StartFillAnimation();
                }
            }
            NGUITools.PlaySound(effectInformation.toilet1);
        }

        while (slotCount > 0 && !skipped)
        {
            yield return null;
        }

        // shock
        if (!skipped)
        {
            slotCount = 0;
            foreach (CardSlot slot in SourceCardSlot)
            {
                if (slot.Monster != null)
                {
                    slot.HideMonster();
                    slotCount++;
                    slot.onCompleteDrain += (sender, e) => { slotCount--; };
                    slot.StartDrainAnimation();
                }
            }

            // The extra count is for the central fill effect started just below.
            slotCount++;
            effectInformation.onCompleteAnimation = (sender, e) => { slotCount--; };
            effectInformation.StartAnimation("fill");
            NGUITools.PlaySound(effectInformation.toilet2);
        }

        while (slotCount > 0 && !skipped)
        {
            yield return null;
        }

        // loop
        if (!skipped)
        {
            effectInformation.StartAnimation("loop");
        }
        

        // call server
        SceneManager.InventoryData.UpgradeMonster(Mode == UpgradeMode.PREMIUM, 
            TargetMonster, SourceMonsters, null);
        yield return null;
    }

    private void OnClickBG()
    {
    }
}
