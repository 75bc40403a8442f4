/*
 * Runs the screen where one target monster is grown by sacrificing the monsters placed in the
 * source slots. Each time a slot changes, Refresh recomputes the sacrificed XP, the projected
 * level bar and the essence cost. The XP numbers and the effect bar are eased toward their targets
 * every frame in Update. Pressing grow asks for confirmation, then PlayAnimation plays the fill
 * and drain effects and sends the grow request. The server's reply arrives in OnSyncInventoryData,
 * which clears the consumed sources and starts AnimateGrow to count up the levels and show the
 * stat gains. A background tap sets skipped, and every waiting loop ends once it sees that flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenrilin;
using Zenrilin.Model;
using Zenrilin.Support;

[AddComponentMenu("Zenrilin/Panel/GrowMonsterPanel")]
public class GrowMonsterPanel : PanelBase
{
    /// <summary>
    /// One monster slot: a card that is created once, a touch button that shows while the slot is
    /// empty, and optional fill and drain animators that raise events when their clips finish.
    /// </summary>
    [System.Serializable]
    public class CardSlot
    {
        public GameObject Panel = null;
        public GameObject TouchButton = null;

        /// <summary>
        /// Created by CreateCard. Monster and Enabled dereference this field, so CreateCard must
        /// run before either of them is used.
        /// </summary>
        private MonsterCard card = null;

        public tk2dSpriteAnimator fillAnimation;
        public tk2dSpriteAnimator drainAnimation;
        /// <summary>
        /// PlayAnimation subscribes to these events with += so it can count how many slots have
        /// finished their clip.
        /// </summary>
        public System.EventHandler onCompleteFill;
        public System.EventHandler onCompleteDrain;

        /// <summary>
        /// Only controls whether the touch button can show. HideMonster clears it and AnimateGrow
        /// sets it back to true.
        /// </summary>
        private bool enabled = true;

        /// <summary>
        /// Hides both overlays and hooks their completion callbacks. The callbacks are assigned
        /// with = rather than added, so repeated calls from CleanEffect replace them instead of
        /// stacking them.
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
            fillAnimation.gameObject.SetActive(true);
            fillAnimation.Play();
        }
        /// <summary>
        /// Hides the fill overlay first so that it and the drain overlay are never visible
        /// together.
        /// </summary>
        public void StartDrainAnimation()
        {
            fillAnimation.gameObject.SetActive(false);
            if (drainAnimation == null)
            {
                return;
            }

            drainAnimation.gameObject.SetActive(true);
            drainAnimation.Play();
        }
        private void OnCompleteFillAnimation(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
        {
            if (onCompleteFill != null)
            {
                onCompleteFill(this, System.EventArgs.Empty);
            }
        }
        /// <summary>
        /// The drain overlay hides itself before listeners are told, so the slot is already clean
        /// when the counter in PlayAnimation drops.
        /// </summary>
        private void OnCompleteDrainAnimation(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
        {
            drainAnimation.gameObject.SetActive(false);

            if (onCompleteDrain != null)
            {
                onCompleteDrain(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Only the first call instantiates the card, so Show, which calls Init each time, does not
        /// add duplicate children. The card's click and long-press are forwarded to the panel with
        /// this slot rather than the card. The target slot passes frameVisible false.
        /// </summary>
        public void CreateCard(GrowMonsterPanel parent, GameObject prefab, bool frameVisible = true)
        {
            if (card == null)
            {
                card = NGUITools.AddChild(Panel, prefab).GetComponent<MonsterCard>();
                card.FrameVisible = frameVisible;
                card.ClickAction = (MonsterCard c) => parent.OnClickCardSlot(this);
                card.LongPressAction = (MonsterCard c) => parent.OnLongPressCardSlot(this);

                card.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The setter swaps between the touch button for an empty slot and the card for a filled
        /// one. It does not consult Enabled.
        /// </summary>
        public Monster Monster
        {
            get
            {
                return card.Monster;
            }
            set
            {
                card.Monster = value;

                TouchButton.SetActive(value == null);
                card.gameObject.SetActive(value != null);
            }
        }

        /// <summary>
        /// Hides the card but keeps its monster assigned. SourceMonsters therefore still reports
        /// the monster when PlayAnimation sends the grow request after the drain.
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

        /// <summary>
        /// The touch button shows only when the slot is both empty and enabled. For example, an
        /// empty slot that is disabled during a grow stays without a button.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                enabled = value;

                TouchButton.SetActive(card.Monster == null && enabled);
            }
        }
    }

    /// <summary>
    /// The central grow effect: four staged animators, a slider that Update drives, and a
    /// background collider that is enabled only while an effect runs. All stages report through the
    /// single onCompleteAnimation callback.
    /// </summary>
    [System.Serializable]
    public class EffectInformation
    {
        public BoxCollider bgBox;
        public UISlider slider;
        public tk2dSpriteAnimator aniFill;
        public tk2dSpriteAnimator aniLoop;
        public tk2dSpriteAnimator aniFail;
        public tk2dSpriteAnimator aniSuccess;
        public System.EventHandler onCompleteAnimation;

        public void Init()
        {
            aniFill.gameObject.SetActive(false);
            aniLoop.gameObject.SetActive(false);
            aniFail.gameObject.SetActive(false);
            aniSuccess.gameObject.SetActive(false);
        }

        /// <summary>
        /// Each stage hides the previous stage's animator and rebinds its own completion handler to
        /// raise onCompleteAnimation. Names other than the four cases do nothing. PlayAnimation
        /// uses fill then loop, and AnimateGrow uses success then fail.
        /// </summary>
        public void StartAnimation(string animationName)
        {
            switch (animationName)
            {
                case "fill":
                    aniFill.AnimationCompleted = (arg1, arg2) => {
                        if (onCompleteAnimation != null)
                        {
                            onCompleteAnimation(this, System.EventArgs.Empty);
                        }
                    };
                    aniFill.gameObject.SetActive(true);
                    aniFill.Play();
                    break;
                case "loop":
                    aniFill.gameObject.SetActive(false);
                    aniLoop.AnimationCompleted = (arg1, arg2) => {
                        if (onCompleteAnimation != null)
                        {
                            onCompleteAnimation(this, System.EventArgs.Empty);
                        }
                    };
                    aniLoop.gameObject.SetActive(true);
                    aniLoop.Play();
                    break;
                case "success":
                    // The loop clip is stopped explicitly before it is hidden, since it was
                    // started as the repeating stage.
                    aniLoop.Stop();
                    aniLoop.gameObject.SetActive(false);
                    aniSuccess.AnimationCompleted = (arg1, arg2) => {
                        if (onCompleteAnimation != null)
                        {
                            onCompleteAnimation(this, System.EventArgs.Empty);
                        }
                    };
                    aniSuccess.gameObject.SetActive(true);
                    aniSuccess.Play();
                    break;
                case "fail":
                    aniSuccess.gameObject.SetActive(false);
                    aniFail.AnimationCompleted = (arg1, arg2) => {
                        if (onCompleteAnimation != null)
                        {
                            onCompleteAnimation(this, System.EventArgs.Empty);
                        }
                    };
                    aniFail.gameObject.SetActive(true);
                    aniFail.Play();
                    break;
            }
        }
    }

    [System.Serializable]
    public class SoundInformation
    {
        public AudioClip toilet1;
        public AudioClip toilet2;
        public AudioClip expUp;
        public AudioClip levelUp;
        public AudioClip complete;
    }

    public SoundInformation soundInfo;
    public GameObject TargetCardPrefab = null;
    public GameObject SourceCardPrefab = null;
    public CardSlot TargetCardSlot = null;
    /// <summary>
    /// The source-slot click handlers index 0 to 4, so the array needs at least five entries for
    /// them.
    /// </summary>
    public CardSlot[] SourceCardSlot = null;
    public EffectInformation effectInformation;
    public UILabel CostLabel = null;
    public UILabel ExpLabel = null;
    public UISprite ExpSprite = null;
    public Color ExpFromColor;
    public Color ExpToColor;
    public MonsterItem MonsterStat = null;
    public GameObject LevelUpProgressLabels = null;
    public UISlider LevelProgressSlider = null;
    public UISlider LevelUpSlider = null;
    public UIImageButton GrowButton = null;
    public UIImageButton MultiSelectButton = null;
    /// <summary>
    /// AnimateGrow looks this curve up with the remaining fraction of the level gain to scale the
    /// counting speed. The default keys run from (0,0) to (1,1).
    /// </summary>
    public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 0.5f), new Keyframe(1f, 1f, 1f, 0f));
    public GameObject LevelUp = null;
    public GameObject HpUp = null;
    public GameObject ApUp = null;
    public GameObject CriticalRateUp = null;
    public GameObject CriticalFactorUp = null;
    public GameObject DiligencyUp = null;
    public UILabel HpUpLabel = null;
    public UILabel ApUpLabel = null;
    public UILabel CriticalRateUpLabel = null;
    public UILabel CriticalFactorUpLabel = null;
    public UILabel DiligencyUpLabel = null;

    public GameObject EventObject = null;

    /// <summary>
    /// The value shown on the effect slider and its target. Update moves the shown value toward the
    /// target at xpBarSpeed per second, and CleanEffect restores the 0.5 resting value.
    /// </summary>
    private float prevXpBar = .5f;
    private float xpBar = .5f;

    private CardSlot selectedSlot = null;
    private InventoryFee inventoryFee = null;

    /// <summary>
    /// animating is true while AnimateGrow counts levels, and it blocks the back button and the
    /// target picker. animatingUp is true when the level rose, and StopUpAnimation clears it.
    /// </summary>
    private bool animating;
    private bool animatingUp;

    /// <summary>
    /// The target XP total, the value currently shown, and the count rate per second. The rate is
    /// set to the gap, so the count takes about one second.
    /// </summary>
    private int sacrificeXp;
    private int prevSacrificeXp;
    private float xpAnimationSpeed;
    private float xpBarSpeed;

    /// <summary>
    /// Set by OnClickBG and reset by CleanEffect at the end of AnimateGrow. If it is set during
    /// PlayAnimation, it also skips the success stages that follow.
    /// </summary>
    private bool skipped;

    /// <summary>
    /// Grow stays disabled until Refresh finds a cost above zero.
    /// </summary>
    private void Awake()
    {
        GrowButton.isEnabled = false;
        EventObject.SetActive(false);
    }

    public Monster TargetMonster
    {
        get
        {
            return TargetCardSlot.Monster;
        }
    }

    /// <summary>
    /// Builds a new list on each call in slot order, skipping empty slots.
    /// CreateMonsterInventoryParams keeps the returned list as its disabled or selected set.
    /// </summary>
    public List<Monster> SourceMonsters
    {
        get
        {
            List<Monster> monsters = new List<Monster>();
            foreach (var slot in SourceCardSlot)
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
    /// Show calls this each time, and CreateCard does nothing after the first call. Only the source
    /// slots get their animators reset here.
    /// </summary>
    void Init()
    {
        TargetCardSlot.CreateCard(this, TargetCardPrefab, false);
        foreach (var slot in SourceCardSlot)
        {
            slot.Init();
            slot.CreateCard(this, SourceCardPrefab);
        }

    }

    /// <summary>
    /// Zero when there is no target, when the target cannot grow, or when the fee table has not
    /// loaded yet. Refresh uses zero to disable the grow button.
    /// </summary>
    private int Cost
    {
        get
        {
            Monster monster = TargetMonster;
            if (monster == null || !monster.growable || inventoryFee == null)
            {
                return 0;
            }

            return inventoryFee.CalcGrowCost(monster, SourceMonsters);
        }
    }

    void Start()
    {
        HpUpLabel.gameObject.SetActive(false);
        ApUpLabel.gameObject.SetActive(false);
        CriticalRateUpLabel.gameObject.SetActive(false);
        CriticalFactorUpLabel.gameObject.SetActive(false);
        DiligencyUpLabel.gameObject.SetActive(false);
        EventObject.SetActive(false);
    }

    /// <summary>
    /// Waits for the fee request behind the loading popup, which stores the result through
    /// SetInventoryFee. It then refreshes so Cost can use that result, and opens the target picker
    /// if no target was passed in.
    /// </summary>
    IEnumerator InitPanel()
    {
        yield return SceneManager.Popup("LoadingPopup").ShowProgress<InventoryFee>(ApiRequestFactory.GetInventoryFee(), SetInventoryFee);
        Refresh();

        if (TargetCardSlot.Monster == null)
        {
            ShowTargetInventory();
        }
    }

    void SetInventoryFee(InventoryFee inventoryFee)
    {
        this.inventoryFee = inventoryFee;
    }

    /// <summary>
    /// Recomputes every display that depends on the slots. It is called after each slot change and
    /// again after a grow completes.
    /// </summary>
    void Refresh()
    {
        // The stat view is rebound only when the target changed, and it is hidden when there is no
        // target.
        if (TargetCardSlot.Monster != MonsterStat.Monster)
        {
            MonsterStat.Monster = TargetCardSlot.Monster;
            MonsterStat.gameObject.SetActive(MonsterStat.Monster != null);
        }

        int sourceXp = 0;
        foreach (var slot in SourceCardSlot)
        {
            sourceXp += (slot.Monster == null)
                ? 0
                : slot.Monster.sacrificeXp;
        }

        // 이벤트 조건 추가~
        DailyEvent dailyEvent = Constant.dailyEvent;
        if (dailyEvent != null && dailyEvent.isInTime && dailyEvent.eventType == Constant.EventType.DOUBLE_GROWTH)
        {
            // For example, sources of 100 and 250 give 350, which becomes CeilToInt(525.0) = 525
            // during the event.
            sourceXp = Mathf.CeilToInt(sourceXp * 1.5f);
        }

        // 경험치 애니메이션 실행
        StartSacrificeXpAnimation(sourceXp);

        // 전체바 적용
        Monster targetMonster = TargetMonster;
        // levelupProgressRate is a percentage, so 40 becomes 0.4 on the slider.
        LevelProgressSlider.sliderValue = (targetMonster == null)
            ? 0
            : targetMonster.levelupProgressRate / 100f;

        if (targetMonster == null || !targetMonster.growable)
        {
            LevelUpSlider.sliderValue = 0;
        }
        else
        {
            // The projected fill of the current level is clamped to 1. With levelXp 200,
            // levelupRemainXp 800 and 350 sacrificed, the value is 550/1000 = 0.55. With 900
            // sacrificed, the value is 1100/1000, clamped to 1.
            LevelUpSlider.sliderValue = Mathf.Min((float)(targetMonster.levelXp + sourceXp) / (targetMonster.levelXp + targetMonster.levelupRemainXp), 1);
        }

        LevelUpProgressLabels.SetActive(targetMonster != null && targetMonster.growable);
        CostLabel.text = Cost.ToString("N0");
        GrowButton.isEnabled = Cost > 0;
    }

    /// <summary>
    /// Empty slots ignore long-press.
    /// </summary>
    void OnLongPressCardSlot(CardSlot slot)
    {
        if (slot.Monster != null)
        {
            SceneManager.ShowPanel("MonsterInfoPanel", slot.Monster, new MonsterInfoPanel.Options());
        }
    }

    /// <summary>
    /// Cards only receive clicks while they show a monster, so clicking a source card removes its
    /// monster. Clicking the target card reopens the target picker instead.
    /// </summary>
    void OnClickCardSlot(CardSlot slot)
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
    /// The single-pick result arrives through Restore and goes to whichever slot opened the picker.
    /// It is ignored when no slot did.
    /// </summary>
    void OnSingleSelect(Monster monster)
    {
        if (selectedSlot != null)
        {
            selectedSlot.Monster = monster;
            Refresh();
        }
    }

    /// <summary>
    /// Fills the slots in list order, and i advances only when a monster is placed. With 3 monsters
    /// and 5 slots, slots 0 to 2 are filled and slots 3 and 4 are cleared. Monsters beyond the slot
    /// count are dropped.
    /// </summary>
    void OnMultiSelect(List<Monster> monsters)
    {
        int i = 0;
        foreach (var slot in SourceCardSlot)
        {
            slot.Monster = monsters.Count <= i
                ? null
                : monsters[i++];
        }
        Refresh();

    }

    /// <summary>
    /// Runs when the fully grown monster's popup closes. The target is cleared and the picker
    /// reopens so another target can be chosen.
    /// </summary>
    void OnCloseMonsterPopup()
    {
        TargetCardSlot.Monster = null;
        ShowTargetInventory();
    }

    /// <summary>
    /// Removes the current history entry before showing the info popup in grow mode.
    /// </summary>
    void ShowNoMoreGrowth(Monster monster)
    {
        SceneManager.RemoveHistory();
        SceneManager.ShowPanel("MonsterInfoPanel", monster, new MonsterInfoPanel.Options
        {
            PopupMode = true,
            parameter = "grow",
            CloseAction = () => OnCloseMonsterPopup()
        });
    }

    /// <summary>
    /// Back is ignored while AnimateGrow is counting levels.
    /// </summary>
    public override void OnBackButtonPressed()
    {
        if (!animating)
        {
            base.OnBackButtonPressed();
        }
    }

    /// <summary>
    /// Acts only when a stat-up display is up. Clearing animatingUp also ends the 1.5 second
    /// display loop in AnimateGrow early. Hide, Restore and AnimateGrow itself call this.
    /// </summary>
    private void StopUpAnimation()
    {
        if (animatingUp)
        {
            animatingUp = false;

            LevelUp.SetActive(false);
            HpUp.SetActive(false);
            ApUp.SetActive(false);
            CriticalRateUp.SetActive(false);
            CriticalFactorUp.SetActive(false);
            DiligencyUp.SetActive(false);

            EventObject.SetActive(false);
        }
    }

    /// <summary>
    /// Handles the server result of the grow request. It restores clicks that PlayAnimation turned
    /// off, clears the consumed sources, then animates the old target into the new one.
    /// </summary>
    public override void OnSyncInventoryData(ResultModifyContainer data)
    {
        SceneManager.EnableClick(true);

        // 판매 적용 체크
        if (data.deleteMonsterNums != null)
        {
            // Any slot whose monster number is in the deleted list is emptied. These are the
            // sacrificed monsters.
            foreach (var slot in SourceCardSlot)
            {
                if (slot.Monster != null && data.deleteMonsterNums.Contains(slot.Monster.playerMonsterNum))
                {
                    slot.Monster = null;
                }
            }
            Refresh();
        }

        // 강화 결과 모션;
        if (data.modifyMonsters != null && TargetMonster != null)
        {
            // The key saved by PlayAnimation is no longer needed once the result has arrived.
            MonsterSaver.Clear();
            Monster newMonster = data.modifyMonsters.Find(m => m.playerMonsterNum == TargetMonster.playerMonsterNum);
            if (newMonster != null)
            {
                // Started by name, which takes a single argument, so old and new are packed into
                // one array. TargetMonster is still the old object here, and AnimateGrow swaps it
                // in later.
                StartCoroutine("AnimateGrow", new Monster[] { TargetMonster, newMonster });
            }
            else
            {
                SceneManager.AchievementPopup.Unpause();
            }
        }
    }

    /// <summary>
    /// Needs a target and at least one source. Both buttons are disabled against repeated taps.
    /// Refresh in AnimateGrow re-enables grow, and the end of AnimateGrow re-enables multi-select.
    /// </summary>
    void GrowMonster()
    {
        if (TargetMonster == null || SourceMonsters.Count <= 0)
        {
            return;
        }

        // 연타 방지
        GrowButton.isEnabled = false;
        MultiSelectButton.isEnabled = false;

        StartCoroutine(PlayAnimation());
    }

    /// <summary>
    /// Requires at least Cost in ESSENCE, and otherwise offers the charge popup. Either
    /// confirmation runs GrowMonster on OK.
    /// </summary>
    void OnClickGrow()
    {
        Player player = Zenrilin.Util.SessionUtil.FindPlayer();
        if (player == null)
        {
            return;
        }

        if (!player.HasMoney(MoneyType.ESSENCE, Cost))
        {
            SceneManager.PopupChargeMoney(MoneyType.ESSENCE);
            return;
        }

        // The stronger confirmation text is chosen when any source has rarity 3 or more, grade 3
        // or more, or level 30 or more.
        bool luxury = SourceMonsters.Find(m => (int)m.rarity >= 3 || (int)m.monsterGrade >= 3 || m.level >= 30) != null;
        if (luxury)
        {
            SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, "CONFIRM_GROW", () => GrowMonster());
        }
        else
        {
            SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, "CONFIRM_GROW_NORMAL", () => GrowMonster());
        }
    }

    /// <summary>
    /// Builds the picker filter. Returns null when the inventory is not loaded. The target is
    /// hidden when excludeTarget is set and focused otherwise. The current sources are disabled and
    /// tagged when disableSource is set, and preselected when only selectSource is set.
    /// </summary>
    private MonsterInventoryParams CreateMonsterInventoryParams(bool excludeTarget, bool disableSource, bool selectSource)
    {
        if (SceneManager == null || SceneManager.Inventory == null || SceneManager.Inventory.monsters == null)
        {
            return null;
        }

        Monster focus = null;
        List<Monster> excluded = null;
        List<Monster> disabled = null;
        List<Monster> selected = null;
        Dictionary<long, string> tags = null;

        if (TargetMonster != null)
        {
            if (excludeTarget)
            {
                excluded = new List<Monster>();
                excluded.Add(TargetMonster);
            }
            else
            {
                focus = TargetMonster;
            }
        }

        if (disableSource)
        {
            string format = Localization.instance.Get("BAND_SELECTED_FMT");
            disabled = SourceMonsters;
            tags = new Dictionary<long, string>();
            for (int i = 0; i < SourceCardSlot.Length; ++i)
            {
                Monster monster = SourceCardSlot[i].Monster;
                if (monster != null)
                {
                    // Tags carry 1-based slot numbers. Dictionary.Add throws on a duplicate key,
                    // so a monster may occupy only one slot.
                    tags.Add(monster.playerMonsterNum, string.Format(format, i + 1));
                }
            }

            if (!excludeTarget)
            {
                string tag = Localization.Localize("GROW_MAX_BAND");
                foreach (Monster monster in SceneManager.Inventory.monsters)
                {
                    // This only applies when picking a target. Monsters that cannot grow get the
                    // max tag, and the ContainsKey check keeps an existing slot tag and avoids a
                    // duplicate key.
                    if (!monster.growable && !tags.ContainsKey(monster.playerMonsterNum))
                    {
                        tags.Add(monster.playerMonsterNum, tag);
                    }
                }
            }
        }
        else if (selectSource)
        {
            selected = SourceMonsters;
        }

        return new MonsterInventoryParams
        {
            focus = focus,
            disabled = disabled,
            excluded = excluded,
            selected = selected,
            tags = tags
        };
    }

    /// <summary>
    /// Ignored while levels are counting. selectedSlot routes the single-pick result from Restore
    /// to the target.
    /// </summary>
    void ShowTargetInventory()
    {
        if (animating)
        {
            return;
        }

        selectedSlot = TargetCardSlot;
        SceneManager.ShowPanel("MonsterInventoryPanel", MonsterInventoryMode.GROW_TARGET_SELECT, CreateMonsterInventoryParams(false, true, false));
    }

    void ShowSourceInventory(CardSlot slot)
    {
        selectedSlot = slot;
        SceneManager.ShowPanel("MonsterInventoryPanel", MonsterInventoryMode.GROW_SOURCE_SINGLE_SELECT, CreateMonsterInventoryParams(true, true, false));
    }

    /// <summary>
    /// selectedSlot is not set here because the result comes back as a list, which Restore passes
    /// to OnMultiSelect.
    /// </summary>
    void OnClickMultiSelect()
    {
        SceneManager.ShowPanel("MonsterInventoryPanel", MonsterInventoryMode.GROW_SOURCE_MULTI_SELECT, CreateMonsterInventoryParams(true, false, true));
    }


    void OnClickSourceSlot1()
    {
        ShowSourceInventory(SourceCardSlot[0]);
    }

    void OnClickSourceSlot2()
    {
        ShowSourceInventory(SourceCardSlot[1]);
    }

    void OnClickSourceSlot3()
    {
        ShowSourceInventory(SourceCardSlot[2]);
    }

    void OnClickSourceSlot4()
    {
        ShowSourceInventory(SourceCardSlot[3]);
    }

    void OnClickSourceSlot5()
    {
        ShowSourceInventory(SourceCardSlot[4]);
    }

    void OnClickTargetSlot()
    {
        ShowTargetInventory();
    }

    /// <summary>
    /// Init runs first because the Monster setter below dereferences the card. Then the optional
    /// initial target is applied, the inventory is reloaded if an earlier grow saved a key, the
    /// panel leaves when there is no combat monster, the back action is installed, and the fee is
    /// loaded.
    /// </summary>
    public override void Show(params object[] param)
    {
        Init();

        base.Show();

        TargetCardSlot.Monster = param.Length == 0 ? null : (param[0] as Monster);

        // A positive key means an earlier grow saved its target, so the inventory object is
        // reloaded and the key is cleared.
        long key = MonsterSaver.Get();
        if (key > 0)
        {
            SceneManager.LoadInventoryObject();
            MonsterSaver.Clear();
        }

        // 편성몬스터가 없으면 선택할 수 없으므로 이전으로 돌아감
        if (SceneManager.Inventory != null)
        {
            List<Monster> combatMonsters = SceneManager.Inventory.monsters.FindAll(m => m.isCombatMonster);
            if (combatMonsters.Count <= 0)
            {
                SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "NO_COMBAT_MONSTER", () => SceneManager.GoBack());
                return;
            }
        }

        // SceneManager 가 아직 초기화 되지 않았다면 건너뜀.
        if (SceneManager.HeaderPanel != null)
        {
            // Applies only when no other panel is on top. It asks before leaving only when a
            // target and at least one source are both set. For example, a target plus a filled
            // second slot leaves confirm false, so the popup shows.
            SceneManager.HeaderPanel.BackAction = () =>
                {
                    if (SceneManager.GetCurrentPanel() == null)
                    {
                        // 인벤토리 변경흔적이 있으면 컨펌 받고 나가기
                        bool confirm = true;
                        foreach (var slot in SourceCardSlot)
                        {
                            if (slot.Monster != null)
                            {
                                confirm = false;
                                break;
                            }
                        }
                        confirm = confirm || TargetCardSlot.Monster == null;

                        if (!confirm)
                        {
                            SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, "CONFIRM_GROW_EXIT", () => SceneManager.GoBack());
                        }
                        else
                        {
                            SceneManager.GoBack();
                        }
                    }
                    else
                    {
                        SceneManager.GoBack();
                    }
                };
        }

        StartCoroutine(InitPanel());
    }

    /// <summary>
    /// Clears any stat-up display before the panel hides.
    /// </summary>
    public override void Hide(bool onGoBack)
    {
        StopUpAnimation();

        base.Hide(onGoBack);
    }

    /// <summary>
    /// Runs on return from the picker or the info panel. A Monster result is a single pick and a
    /// list result is a multi-pick. The stat labels are hidden every time, and selectedSlot is
    /// dropped after use.
    /// </summary>
    public override void Restore(object param)
    {
        HpUpLabel.gameObject.SetActive(false);
        ApUpLabel.gameObject.SetActive(false);
        CriticalRateUpLabel.gameObject.SetActive(false);
        CriticalFactorUpLabel.gameObject.SetActive(false);
        DiligencyUpLabel.gameObject.SetActive(false);
        EventObject.SetActive(false);

        if (param != null)
        {
            StopUpAnimation();

            if (param is Monster)
            {
                OnSingleSelect(param as Monster);
            }
            else if (param is List<Monster>)
            {
                OnMultiSelect(param as List<Monster>);
            }
        }

        selectedSlot = null;

        // TargetMonster 가 없으면 나가야 함
        if (TargetMonster == null)
        {
            // The picker closed without giving a target, and the panel cannot work without one.
            SceneManager.GoBack();
        }
        else
        {
            base.Restore(null);
        }
    }

    /// <summary>
    /// Two independent easings run here: the XP count label and the effect slider. Each moves
    /// toward its target at its own speed and snaps once it is within two steps.
    /// </summary>
    void Update()
    {
        if (prevSacrificeXp != sacrificeXp)
        {
            float addXp = xpAnimationSpeed * Time.deltaTime;
            // A rising count steps at least 1 so that small rates still progress. FloorToInt makes
            // a falling step at least -1. For example, counting from 0 to 525 at 525/s with a
            // frame time of 0.016 gives addXp 8.4 and a step of 8.
            prevSacrificeXp += addXp > 0 ? Mathf.Max(1, Mathf.FloorToInt(addXp)) : Mathf.FloorToInt(addXp);
            if (Mathf.Abs(prevSacrificeXp - sacrificeXp) <= Mathf.Abs(addXp * 2))
            {
                prevSacrificeXp = sacrificeXp;
            }
            ExpLabel.text = prevSacrificeXp == 0
                ? "0"
                : string.Format("+{0:N0}", prevSacrificeXp);
        }

        if (prevXpBar != xpBar)
        {
            // Moves the slider by xpBarSpeed per second toward xpBar, and snaps when the remaining
            // gap is no more than two frames' movement.
            float add = xpBarSpeed * Time.deltaTime * (prevXpBar > xpBar ? -1 : 1);
            prevXpBar += add;
            if (Mathf.Abs(xpBar - prevXpBar) <= Time.deltaTime * xpBarSpeed * 2)
            {
                prevXpBar = xpBar;
            }
            effectInformation.slider.sliderValue = prevXpBar;
        }
    }

    void StartSacrificeXpAnimation(int xp)
    {
        if (sacrificeXp == xp)
        {
            return;
        }

        sacrificeXp = xp;
        // The rate equals the gap, so counting from 350 to 525 runs at 175/s and takes about one
        // second. The call is a no-op when the target is unchanged.
        xpAnimationSpeed = sacrificeXp - prevSacrificeXp;
    }

    /// <summary>
    /// Resets the panel for the next grow: clears the skip flag, hides the effect and slot
    /// overlays, and returns the bar to 0.5 at speed 2.
    /// </summary>
    private void CleanEffect()
    {
        skipped = false;
        effectInformation.Init();
        foreach (var slot in SourceCardSlot)
        {
            slot.Init();
        }
        xpBarSpeed = 2f;
        xpBar = .5f;
        effectInformation.bgBox.enabled = false;
    }

    /// <summary>
    /// Disables clicks and pauses achievement popups until OnSyncInventoryData or AnimateGrow undo
    /// this. Phase one fills the bar slowly and waits for every filled slot's fill clip. Phase two
    /// drains the cards and the XP count. Phase three loops the effect and sends the request.
    /// </summary>
    IEnumerator PlayAnimation()
    {
        SceneManager.EnableClick(false);
        SceneManager.AchievementPopup.Pause();
        effectInformation.bgBox.enabled = true;

        // Eases the bar up to full over about 1.25 s while the slot fills play.
        xpBarSpeed = 0.4f;
        xpBar = 1f;

        int slotCount = 0;
        if (!skipped)
        {
            foreach (var slot in SourceCardSlot)
            {
                if (slot.Monster != null)
                {
                    slotCount++;
                    slot.onCompleteFill += (object sender, System.EventArgs e) =>
                    {
                        slotCount--;
                    };
                    slot.StartFillAnimation();
                }
            }
            NGUITools.PlaySound(soundInfo.toilet1);
        }

        // slotCount counts the fill clips still running, and skip ends the wait early.
        while (slotCount > 0 && !skipped)
        {
            yield return null;
        }

        if (!skipped)
        {
            xpBarSpeed = 1f;
            xpBar = 0f;
            // The rate is set negative before the target is zeroed, so Update counts the shown XP
            // down to 0 in about one second.
            xpAnimationSpeed = -sacrificeXp;
            sacrificeXp = 0;
            slotCount = 0;
            foreach (var slot in SourceCardSlot)
            {
                if (slot.Monster != null)
                {
                    slot.HideMonster();
                    slotCount++;
                    slot.onCompleteDrain += (object sender, System.EventArgs e) =>
                    {
                        slotCount--;
                    };
                    slot.StartDrainAnimation();
                }
            }
            // The extra count is for the central fill effect, which is decremented through
            // onCompleteAnimation.
            slotCount++;
            // Assigned rather than added, so this replaces any earlier effect handler.
            effectInformation.onCompleteAnimation = (object sender, System.EventArgs e) =>
            {
                slotCount--;
            };
            effectInformation.StartAnimation("fill");
            NGUITools.PlaySound(soundInfo.toilet2);
        }

        while (slotCount > 0 && !skipped)
        {
            yield return null;
        }

        if (!skipped)
        {
            effectInformation.StartAnimation("loop");
        }

        DailyEvent dailyEvent = Constant.dailyEvent;
        if (dailyEvent != null && dailyEvent.isInTime && dailyEvent.eventType == Constant.EventType.DOUBLE_GROWTH)
        {
            EventObject.SetActive(true);
            // HideObjects is invoked by name to hide the event banner after 2 s.
            Invoke("HideObjects", 2f);
        }

        // The key is read in Show after returning, so the grown monster is selected again.
        if (TargetMonster != null && TargetMonster.playerMonsterNum > 0)
        {
            // 강화 후 다시 돌아왔을 때, 변경된 몬스터를 선택되게 함. SceneManager.LoadInventoryObject
            MonsterSaver.Save(TargetMonster.playerMonsterNum);
        }

        // The sources are still held by their slots because HideMonster kept them, so
        // SourceMonsters lists them here.
        SceneManager.InventoryData.GrowMonster(TargetMonster, SourceMonsters, null);
        yield return null;
    }

    void HideObjects()
    {
        EventObject.SetActive(false);
    }

    /// <summary>
    /// monsters[0] is the target before the grow and monsters[1] the server's version. Progress is
    /// measured as level plus fraction. For example, level 5 at 40% is 5.4 and level 7 at 10% is
    /// 7.1, so initXp is 1.7.
    /// </summary>
    IEnumerator AnimateGrow(Monster[] monsters)
    {
        bool playing = true;
        if (!skipped)
        {
            effectInformation.onCompleteAnimation = (object sender, System.EventArgs e) =>
            {
                playing = false;
            };
            effectInformation.StartAnimation("success");
        }
        while (playing && !skipped)
        {
            yield return null;
        }

        if (!skipped)
        {
            // The handler set above still clears playing, so the final wait ends when the
            // fail-stage clip finishes.
            playing = true;
            effectInformation.StartAnimation("fail");
        }

        Monster m0 = monsters[0];
        Monster m1 = monsters[1];

        animating = true;
        // Set from the same level comparison that the stat-up display checks later.
        animatingUp = m0.level < m1.level;

        MultiSelectButton.isEnabled = false;

        float xp0 = m0.levelupProgressRate / 100f + m0.level;
        float xp1 = m1.levelupProgressRate / 100f + m1.level;
        float initXp = xp1 - xp0;

        float levelXp = xp0;
        LevelUpSlider.sliderValue = 0;
        LevelUpProgressLabels.SetActive(false);

        // Start Sound
        AudioSource audioSource = GetComponent<AudioSource>();
        if (audioSource != null && !skipped)
        {
            if (Constant.Configuration("sfx"))
            {
                audioSource.loop = true;
                audioSource.clip = soundInfo.expUp;
                audioSource.Play();
            }
        }

        while (xp0 < xp1)
        {
            yield return null;
            // The remaining fraction runs from 1 down to 0, and the 0.5 floor stops the count
            // stalling near the end. At full factor it advances 3 levels per second.
            float factor = Mathf.Max(0.5f, animationCurve.Evaluate((xp1 - xp0) / initXp));
            xp0 += Time.deltaTime * 3f * factor;
            LevelProgressSlider.sliderValue = xp0 - Mathf.Floor(xp0);
            MonsterStat.UI.Level.text = Mathf.Floor(xp0).ToString("N0");

            // The sound plays each time progress passes one whole level since the last sound,
            // which is not exactly at level boundaries.
            if (xp0 - levelXp > 1)
            {
                levelXp = xp0;
                NGUITools.PlaySound(soundInfo.levelUp, 0.6f);
            }

            // Skipping jumps straight to the final value, ending the loop after this frame.
            if (skipped)
            {
                xp0 = xp1;
            }
        }

        MonsterStat.UI.Level.text = xp1.ToString("N0");

        // Stop Sound
        if (audioSource != null)
        {
            audioSource.Stop();
        }

        // Refresh now sees the new target and only the surviving sources, and re-enables grow if
        // the cost is above zero.
        TargetCardSlot.Monster = m1;
        Refresh();

        // Undoes HideMonster on every slot.
        foreach (var slot in SourceCardSlot)
        {
            slot.Enabled = true;
        }

        animating = false;
        NGUITools.PlaySound(soundInfo.complete);

        // 강화업 연출
        if (animatingUp && !skipped)
        {
            // Each indicator shows only for a stat that rose. Rates and factors use two decimals,
            // and the other stats use whole numbers.
            LevelUp.SetActive(m0.level < m1.level);
            HpUp.SetActive(m0.monsterStat.hp < m1.monsterStat.hp);
            ApUp.SetActive(m0.monsterStat.attackPower < m1.monsterStat.attackPower);
            CriticalRateUp.SetActive(m0.monsterStat.criticalAttackRate < m1.monsterStat.criticalAttackRate);
            CriticalFactorUp.SetActive(m0.monsterStat.criticalAttackFactor < m1.monsterStat.criticalAttackFactor);
            DiligencyUp.SetActive(m0.monsterStat.diligency < m1.monsterStat.diligency);

            if (m0.level < m1.level)
            {
                HpUpLabel.text = string.Format("+{0:N0}", m1.monsterStat.hp - m0.monsterStat.hp);
                ApUpLabel.text = string.Format("+{0:N0}", m1.monsterStat.attackPower - m0.monsterStat.attackPower);
                CriticalRateUpLabel.text = string.Format("+{0:N2}", m1.monsterStat.criticalAttackRate - m0.monsterStat.criticalAttackRate);
                CriticalFactorUpLabel.text = string.Format("+{0:N2}", m1.monsterStat.criticalAttackFactor - m0.monsterStat.criticalAttackFactor);
                DiligencyUpLabel.text = string.Format("+{0:N0}", m1.monsterStat.diligency - m0.monsterStat.diligency);

                HpUpLabel.gameObject.SetActive(m0.monsterStat.hp < m1.monsterStat.hp);
                ApUpLabel.gameObject.SetActive(m0.monsterStat.attackPower < m1.monsterStat.attackPower);
                CriticalRateUpLabel.gameObject.SetActive(m0.monsterStat.criticalAttackRate < m1.monsterStat.criticalAttackRate);
                CriticalFactorUpLabel.gameObject.SetActive(m0.monsterStat.criticalAttackFactor < m1.monsterStat.criticalAttackFactor);
                DiligencyUpLabel.gameObject.SetActive(m0.monsterStat.diligency < m1.monsterStat.diligency);
            }

            // The gains stay visible for up to 1.5 s, until skipped, or until StopUpAnimation
            // clears animatingUp.
            float time = 1.5f;
            while (animatingUp && time > 0 && !skipped)
            {
                yield return null;
                time -= Time.deltaTime;
            }

            StopUpAnimation();
        }

        // Success 가 끝날때까지 blocking 하기
        while (playing && !skipped)
        {
            yield return null;
        }

        // Reached only after the fail-stage clip ends or a skip. The panel then resets, and offers
        // a new target when the grown monster cannot grow further.
        MultiSelectButton.isEnabled = true;
        CleanEffect();

        SceneManager.AchievementPopup.Unpause();

        if (!m1.growable)
        {
            ShowNoMoreGrowth(m1);
        }
    }

    void OnClickBG()
    {

        // Every waiting loop in PlayAnimation and AnimateGrow checks this flag and stops waiting
        // on its next frame.
        skipped = true;
    }
}
