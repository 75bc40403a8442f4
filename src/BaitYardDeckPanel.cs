/*
 * Lets the player pick a bait for the bait yard and apply a worker deck to it. Show takes an
 * optional BaitYardDetail, seeds the theme/stage filter from the player's recent stage, and starts
 * LoadYardBaitList. That coroutine fetches the baits from the server and hands them to
 * InitBaitList, which splits them into four sorted lists. Clicking a bait card goes through
 * OnFocus, which keeps a single focused card and calls UpdateBaitInfo to fill the worker slots,
 * the info sub-panels and the apply button. Clicking a worker opens the monster inventory, and the
 * chosen monster comes back through Restore into OnWorkerSelect. OnClickApply and UpdateDeck then
 * send the deck to the inventory data.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;

[AddComponentMenu("Zenrilin/Panel/BaitYardDeckPanel")]
public class BaitYardDeckPanel : PanelBase
{
    /// <summary>
    /// Inspector-configured sub-panel for non-theme baits, holding a monster card, name and
    /// description labels, and a small bait card preview. Init must run before Show, because Show
    /// writes to MonsterCard.
    /// </summary>
    [Serializable]
    public class MonsterBaitPanel
    {
        public GameObject Panel;

        public GameObject MonsterCardPos;
        public GameObject MonsterCardPrefab;

        public UILabel baitName;
        public UILabel baitDescription;

        public GameObject baitCardParent;
        public GameObject baitCardPrefab;

        public UITweener animation;

        [HideInInspector]
        public MonsterCard MonsterCard;

        /// <summary>
        /// Creates the MonsterCard child; Start calls this once, before the panel's own Init.
        /// </summary>
        public void Init()
        {
            MonsterCard = NGUITools.AddChild(MonsterCardPos, MonsterCardPrefab).GetComponent<MonsterCard>();
        }

        public void Show(YardBait bait)
        {
            // A null bait clears the monster card, which is how UpdateBaitInfo shows an empty
            // panel when no bait is focused.
            MonsterCard.MonsterCollectionData = bait == null ? null : bait.effectiveMonster;
            // FrameVisible off
            MonsterCard.FrameVisible = false;
            // The long-press handler is reassigned on every Show, and it opens the book entry only
            // for a card whose monster number is positive.
            MonsterCard.LongPressAction = item =>
            {
                if (item.MonsterCollectionData != null && item.MonsterCollectionData.monsterNum > 0)
                {
                    SceneManager.Instance.ShowPanel("BookMonsterInfoPanel", item.MonsterCollectionData);
                }
            };

            if (bait != null)
            {
                if (baitName != null)
                {
                    baitName.text = bait.baitName;
                }

                if (baitDescription != null)
                {
                    baitDescription.text = bait.baitDescription;
                }

                if (baitCardParent != null && baitCardPrefab != null)
                {
                    // Removes bait cards left by a previous Show, inactive ones included, so the
                    // parent ends up holding only the card added next.
                    foreach (BaitCard card in baitCardParent.GetComponentsInChildren<BaitCard>(true))
                    {
                        NGUITools.Destroy(card.gameObject);
                    }

                    GameObject BaitCardObject = NGUITools.AddChild(baitCardParent, baitCardPrefab);
                    BaitCard baitCard = BaitCardObject.GetComponent<BaitCard>();
                    if (baitCard != null)
                    {
                        baitCard.framed = false;
                        baitCard.YardBait = bait;
                    }

                    // A fixed offset and half scale place the unframed preview card inside the
                    // sub-panel.
                    BaitCardObject.transform.localPosition = new Vector3(-104f, -7, 0);
                    BaitCardObject.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
                }
            }

            if (animation != null)
            {
                // Reset before Play(true) restarts the tween from its start on every Show.
                animation.Reset();
                animation.Play(true);
            }
            Panel.SetActive(true);
        }

        public void Hide()
        {
            Panel.SetActive(false);
        }
    }

    /// <summary>
    /// List view that creates one EffectThemeItem for each ThemeStageInfo in a theme bait's
    /// effectThemes, plus the same labels and preview card as MonsterBaitPanel.
    /// </summary>
    [Serializable]
    public class GroupBaitPanel : ListView<EffectThemeItem, ThemeStageInfo>
    {
        public GameObject Panel;
        public UILabel baitName;
        public UILabel baitDescription;
        public GameObject baitCardParent;
        public GameObject baitCardPrefab;
        public UITweener animation;
        protected override void InitItem(EffectThemeItem item, ThemeStageInfo stage)
        {
            item.EffectTheme = stage;
        }

        public void Show(YardBait bait) {
            // A null bait passes a null list to InitList; the label code below still reads the
            // bait's fields.
            InitList(bait == null ? null : bait.effectThemes);
            if (baitName != null)
            {
                baitName.text = bait.baitName;
            }

            if (baitDescription != null)
            {
                baitDescription.text = bait.baitDescription;
            }

            if (baitCardParent != null && baitCardPrefab != null)
            {
                foreach (BaitCard card in baitCardParent.GetComponentsInChildren<BaitCard>(true))
                {
                    NGUITools.Destroy(card.gameObject);
                }

                GameObject BaitCardObject = NGUITools.AddChild(baitCardParent, baitCardPrefab);
                BaitCard baitCard = BaitCardObject.GetComponent<BaitCard>();
                if (baitCard != null)
                {
                    baitCard.framed = false;
                    baitCard.YardBait = bait;
                }

                BaitCardObject.transform.localPosition = new Vector3(-104f, -7, 0);
                BaitCardObject.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
            }

            if (animation != null)
            {
                animation.Reset();
                animation.Play(true);
            }
            Panel.SetActive(true);
            ResetPosition();
        }
        public void Hide()
        {
            // Items are cleared before the panel is deactivated, so the next Show rebuilds the
            // list from scratch.
            ClearItems();
            Panel.SetActive(false);
        }
    }

    /// <summary>
    /// Sorted list of bait cards; each card receives its YardBait. Four instances hold the baits
    /// grouped by show type.
    /// </summary>
    [Serializable]
    public class BaitListPanel : SortedListView<BaitCard, YardBait>
    {
        protected override void InitItem(BaitCard card, YardBait bait)
        {
            card.YardBait = bait;
        }        
    }

    public GameObject MonsterCardPrefab;
    public GameObject BaitCardPrefab;

    public MonsterBaitPanel MonsterBaitInfo;
    public GroupBaitPanel GroupBaitInfo;

    public BaitListPanel BaitListCommon;
    public BaitListPanel BaitListTheme;
    public BaitListPanel BaitListMonster;
    public BaitListPanel BaitListStage;

    public UITable BaitListTable;

    public UILabel FilterLabel;
    public UILabel DescLabel;
    public StringFormat ProductivityLabel;
    public GameObject X2Sprite;
    public GameObject[] WorkerSlotPos;
    public UIImageButton ApplyButton;
    public GameObject tierLockObject;
    public UILabel tierLockLabel;

    public AudioClip baitSelectSound;
    public AudioClip baitApplySound;

    /// <summary>
    /// Yard state passed to Show; null when Show got no parameter. Its baitNum chooses the
    /// initially focused bait, its baitProductState decides whether applying needs confirmation,
    /// and the apply button stays disabled while it is null.
    /// </summary>
    BaitYardDetail baitYardDetail;

    /// <summary>
    /// Fetched only on the first load, then used for the filter label and passed to
    /// StageSelectPopup.
    /// </summary>
    List<Theme> themeList;

    /// <summary>
    /// One card per WorkerSlotPos entry, created in Init; UpdateBaitInfo addresses indexes 0 to 2.
    /// </summary>
    MonsterCard[] workerMonsterCards;
    BaitCard focused;
    /// <summary>
    /// Slot whose monster is being replaced while the inventory panel is open; Restore clears it.
    /// </summary>
    MonsterCard selectedWorker;

    /// <summary>
    /// Collects the monsters in slot order and skips empty slots, so slots [A, null, C] yield [A,
    /// C].
    /// </summary>
    List<Zenrilin.Model.Monster> Deck
    {
        get
        {
            List<Zenrilin.Model.Monster> deck = new List<Zenrilin.Model.Monster>();

            foreach (MonsterCard card in workerMonsterCards)
            {
                if (card.Monster != null)
                {
                    deck.Add(card.Monster);
                }
            }
            return deck;
        }
    }

    /// <summary>
    /// Filters default to 1; a zero is replaced with 1 before every request.
    /// </summary>
    int filterTheme = 1, filterStage = 1;

	/// <summary>
	/// Waits frame by frame until SceneManager is set. MonsterBaitInfo.Init must precede Init,
	/// because Init's UpdateBaitInfo with no focus calls MonsterBaitInfo.Show(null), which needs
	/// the monster card.
	/// </summary>
	IEnumerator Start () {
        while (SceneManager == null)
        {               
            yield return null;
        }
        MonsterBaitInfo.Init();

        Init();
    }

    void Init()
    {
        List<MonsterCard> cardList = new List<MonsterCard>();

        // Slots are numbered from 1 in WorkerSlotPos order.
        int slotNumber = 1;
        foreach (GameObject pos in WorkerSlotPos)
        {
            MonsterCard card = NGUITools.AddChild(pos, MonsterCardPrefab).GetComponent<MonsterCard>();
            card.ClickAction = OnClickWorker;
            card.LongPressAction = OnLongPressWorker;
            
            card.SlotNumber = slotNumber++;
            cardList.Add(card);
        }

        workerMonsterCards = cardList.ToArray();

        UpdateBaitInfo();
    }

    List<YardBait> yardBaitList;

    /// <summary>
    /// Shows the loading popup and waits for each request coroutine to finish. Only when onStart is
    /// true does it fetch the theme list, set the filter label and check for advice.
    /// </summary>
    IEnumerator LoadYardBaitList(bool onStart = false)
    {
        // For example, a filter of (0, 3) is sent as theme 1, stage 3.
        if (filterTheme == 0)
        {
            filterTheme = 1;
        }

        if (filterStage == 0)
        {
            filterStage = 1;
        }

        SceneManager.Popup("LoadingPopup").Show(null, null);

        if (onStart)
        {

            yield return StartCoroutine(ApiRequestFactory.GetThemeList().Send<List<Theme>>(l => {
                themeList = l;
            }));

            FilterLabel.text = StageSelectPopup.GetFilterName(themeList, filterTheme, filterStage);
        }

        yield return StartCoroutine(ApiRequestFactory.GetYardBaits(filterTheme, filterStage).Send<List<YardBait>>(r =>
        {
            // InitBaitList rebuilds all four lists and stores the list that the check below reads.
            InitBaitList(r);
        }));
        
        if (onStart && yardBaitList != null)
        {
            bool canProduct = false;
            foreach (YardBait bait in yardBaitList)
            {
                // Only a bait that is both tier-unlocked and producible counts.
                if (bait.unlockTier && bait.possibleProduct)
                {
                    canProduct = true;
                    break;
                }
            }

            // 생산가능한 미끼가 없는 경우 조언
            if (!canProduct)
            {
                SceneManager.SmartAdviceOnAny(Zenrilin.Model.SmartAdvice.CheckPoint.RESERVED_1);
            }
        }

        // Hidden only after both requests have finished.
        SceneManager.Popup("LoadingPopup").Hide();
    }

    /// <summary>
    /// Needs a focused bait. The apply button that leads here is enabled only while one is focused,
    /// and the request also carries that bait's number.
    /// </summary>
    void UpdateDeck()
    {
        UpdateYardDeckData deckData = UpdateYardDeckData.FromMonsterList(DeckType.BAIT_YARD, Deck);
        deckData.targetBaitNum = focused.YardBait.baitNum;

        // Renumbers the slots from 1 in list order, so deck [A, C] gets deckNum 1 and 2; gaps left
        // by empty slots close up.
        int idx = 1;
        foreach (MonsterDeckSlot slot in deckData.deckUpdates)
        {
            slot.deckNum = (short)idx++;
        }

        if (baitApplySound != null)
        {
            NGUITools.PlaySound(baitApplySound);
        }
        
        SceneManager.InventoryData.UpdateBaitYardDeck(deckData, r =>
        {
            // The panel goes back with the update result once the inventory call reports it.
            SceneManager.GoBack(r);
        });
    }

    /// <summary>
    /// The name, theme and stage chosen in the popup go to SetFilter.
    /// </summary>
    void OnClickFilter()
    {
        SceneManager.Popup<StageSelectPopup>("StageSelectPopup")
            .Show(themeList, (n, t, s) =>
            {
                SetFilter(n, t, s);
            }, openBookmark : false, isRoot : true);
    }

    void OnClickApply()
    {
        // When the yard is in any production state other than NOT_PRODUCT, a confirmation is shown
        // before applying; otherwise the deck is applied at once.
        if (baitYardDetail.baitProductState != BaitProductState.NOT_PRODUCT)
        {
            SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, "CONFIRM_UPDATE_BAIT_YARD_DECK", () => { UpdateDeck(); }, null);
        } else
        {
            UpdateDeck();
        }
    }

    /// <summary>
    /// An owned monster (nonzero playerMonsterNum) opens its full info. Any other monster with a
    /// positive monsterNum opens a book entry built from that number alone.
    /// </summary>
    void OnLongPressWorker(MonsterCard card)
    {
        if (card.Monster != null)
        {
            if(card.Monster.playerMonsterNum != 0)
            {
                SceneManager.ShowPanel("MonsterInfoPanel", card.Monster);
            } else if(card.Monster.monsterNum > 0)
            {
                var data = new MonsterCollectionData(){monsterNum = (short)card.Monster.monsterNum};
                global::SceneManager.Instance.ShowPanel("BookMonsterInfoPanel", data);
            }
        }
    }

    void OnClickWorker(MonsterCard card)
    {
        // A slot that is empty, or whose frame is hidden by MonsterFrameVisible, cannot be
        // swapped.
        if (card.Monster == null || card.FrameVisible == false)
        {
            SceneManager.Popup("AlertPopup").Show(CommonPopup.ButtonType.OK, "ALERT_NO_MONSTER");
            return;
        }
        // Remembers the slot before opening the inventory, because the pick returns later through
        // Restore.
        selectedWorker = card;
        SceneManager.ShowPanel("MonsterInventoryPanel", MonsterInventoryMode.BAIT_YARD_SINGLE_SELECT, 
            new MonsterInventoryParams
            {
                focus = card.Monster, 
                monsterNum = card.Monster.monsterNum
            });
    }

    /// <summary>
    /// Puts the returned monster into the remembered slot and recomputes its band and dim state,
    /// treating it as owned.
    /// </summary>
    void OnWorkerSelect(Zenrilin.Model.Monster monster)
    {
        selectedWorker.Monster = monster;
        selectedWorker.DeckBand = MonsterDeckband(monster);
        selectedWorker.Dimmed = MonsterDimmed(monster, true);
        // Rechecks the apply conditions across all slots, not just the one that changed.
        ApplyButton.isEnabled = focused != null &&
            focused.YardBait.unlockTier && focused.YardBait.possibleProduct &&
            baitYardDetail != null &&
            !workerMonsterCards.Any(c => c.Dimmed);

        // The double sprite is shown only when every slot holds an S-grade monster; grades S, S, A
        // hide it. This replaces the bait's doubleProduct value set by UpdateBaitInfo.
        bool isSX2 = true;
        foreach (MonsterCard card in workerMonsterCards)
        {
            if (card.Monster == null || card.Monster.monsterGrade != MonsterGrade.S)
            {
                isSX2 = false;
                break;
            }
        }
        X2Sprite.SetActive(isSX2);
    }

    /// <summary>
    /// Stores the new filter, clears focus and all lists, and reloads without the first-load steps.
    /// </summary>
    void SetFilter(string filterName, short themeNum, short stageNum)
    {
        filterTheme = themeNum;
        filterStage = stageNum;

        FilterLabel.text = filterName;

        Clear();

        StartCoroutine(LoadYardBaitList());
    }

    void Clear()
    {
        // Focus is dropped first so the info area resets before the cards are cleared.
        OnFocus(null);
        BaitListCommon.ClearItems();
        BaitListTheme.ClearItems();
        BaitListMonster.ClearItems();
        BaitListStage.ClearItems();
    }

    /// <summary>
    /// Shows the band for a non-free monster that does not belong to the bait yard deck; null gives
    /// false.
    /// </summary>
    private bool MonsterDeckband(Zenrilin.Model.Monster m)
    {
        return m != null &&
            !m.isFreeMonster &&
            !m.isBelongTo(DeckType.BAIT_YARD);
    }

    /// <summary>
    /// A monster that is not owned is always dimmed. An owned one is dimmed only when it is
    /// non-free and not in the bait yard deck. A null monster is never dimmed.
    /// </summary>
    private bool MonsterDimmed(Zenrilin.Model.Monster m, bool owned)
    {
        return m != null &&
            (!owned || // 소유하고 있지 않은 것으로부터 온 정보
            (!m.isFreeMonster &&
            !m.isBelongTo(DeckType.BAIT_YARD))); // 대기중인 덱에 들어있음
    }

    /// <summary>
    /// The frame is hidden only for a present monster that is not owned but has been collected;
    /// every other case, null included, shows it.
    /// </summary>
    private bool MonsterFrameVisible(Zenrilin.Model.Monster m, bool owned, bool collected)
    {
        return !(m != null &&
            !owned &&
            collected);
    }

    /// <summary>
    /// Fills the info area from the focused bait, or resets it when nothing is focused.
    /// </summary>
    void UpdateBaitInfo()
    {
        if (focused != null)
        {
            // 미끼 선택됨
            YardBait bait = focused.YardBait;

            X2Sprite.SetActive(bait.doubleProduct);
            DescLabel.text = bait.baitDescription ?? string.Empty;
            // The second value converts hours to minutes, so runHour 2 gives 120.
            ProductivityLabel.Format(bait.productionAmount,
                bait.runHour * 60
                );

            // Each of the three slots takes the bait's own worker monster, and its band, dim and
            // frame state come from that worker's owned and collected flags.
            workerMonsterCards[0].Monster = bait.firstWorkerMonster;
            workerMonsterCards[0].DeckBand = MonsterDeckband(bait.firstWorkerMonster);
            workerMonsterCards[0].Dimmed = MonsterDimmed(bait.firstWorkerMonster, bait.firstWorkerMonsterOwned);
            workerMonsterCards[0].FrameVisible = MonsterFrameVisible(bait.firstWorkerMonster, bait.firstWorkerMonsterOwned, bait.firstWorkerMonsterCollected);
            workerMonsterCards[0].StatField = MonsterField.MONSTER_NAME;
            workerMonsterCards[1].Monster = bait.secondWorkerMonster;
            workerMonsterCards[1].DeckBand = MonsterDeckband(bait.secondWorkerMonster);
            workerMonsterCards[1].Dimmed = MonsterDimmed(bait.secondWorkerMonster, bait.secondWorkerMonsterOwned);
            workerMonsterCards[1].FrameVisible = MonsterFrameVisible(bait.secondWorkerMonster, bait.secondWorkerMonsterOwned, bait.secondWorkerMonsterCollected);
            workerMonsterCards[1].StatField = MonsterField.MONSTER_NAME;

            workerMonsterCards[2].Monster = bait.thirdWorkerMonster;
            workerMonsterCards[2].DeckBand = MonsterDeckband(bait.thirdWorkerMonster);
            workerMonsterCards[2].Dimmed = MonsterDimmed(bait.thirdWorkerMonster, bait.thirdWorkerMonsterOwned);
            workerMonsterCards[2].FrameVisible = MonsterFrameVisible(bait.thirdWorkerMonster, bait.thirdWorkerMonsterOwned, bait.thirdWorkerMonsterCollected);
            workerMonsterCards[2].StatField = MonsterField.MONSTER_NAME;

            // The owned flag is copied onto each monster after it is assigned, so other code
            // reading the monster sees it.
            if (workerMonsterCards[0].Monster != null) { workerMonsterCards[0].Monster.owned = bait.firstWorkerMonsterOwned; }
            if (workerMonsterCards[1].Monster != null) { workerMonsterCards[1].Monster.owned = bait.secondWorkerMonsterOwned; }
            if (workerMonsterCards[2].Monster != null) { workerMonsterCards[2].Monster.owned = bait.thirdWorkerMonsterOwned; }
            
            // THEME baits use the group sub-panel; every other bait type uses the monster
            // sub-panel, and the other sub-panel is hidden.
            if (bait.baitType == BaitType.THEME)
            {
                MonsterBaitInfo.Hide();
                GroupBaitInfo.Show(bait);
            }
            else
            {
                GroupBaitInfo.Hide();
                MonsterBaitInfo.Show(bait);
            }

            // Formats minTier and (minTier - 1) * 10, so minTier 3 gives 3 and 20. The lock
            // overlay appears only while the tier is locked.
            tierLockLabel.text = string.Format(Localization.Localize("YARD_BAIT_LOCK"), bait.minTier, (bait.minTier - 1) * 10);
            tierLockObject.SetActive(!bait.unlockTier);
            
            // Enabled only for an unlocked, producible bait with yard detail present and none of
            // the three slots dimmed.
            ApplyButton.isEnabled = bait.unlockTier && bait.possibleProduct &&
                baitYardDetail != null &&
                !workerMonsterCards[0].Dimmed &&
                !workerMonsterCards[1].Dimmed &&
                !workerMonsterCards[2].Dimmed;
        }
        else
        {
            // 미끼 선택 해제됨
            DescLabel.text = string.Empty;

            X2Sprite.SetActive(false);
            ProductivityLabel.Format(0, 0);

            GroupBaitInfo.Hide();
            MonsterBaitInfo.Show(null);
            

            // Empties and undims every slot so no stale workers stay on screen.
            foreach (MonsterCard card in workerMonsterCards) {
                card.Monster = null;
                card.Dimmed = false;
            }

            ApplyButton.isEnabled = false;

            tierLockObject.SetActive(false);
        }
        
    }

    /// <summary>
    /// Does nothing when the same card, or null again, is passed. Otherwise it moves the Focused
    /// flag from the old card to the new one, plays the select sound only for a non-null card, and
    /// refreshes the info area.
    /// </summary>
    void OnFocus(BaitCard card)
    {
        if (focused != card)
        {
            if (focused != null)
            {
                focused.Focused = false;
            }

            if (card != null)
            {
                card.Focused = true;
            }

            focused = card;

            if (focused != null)
            {
                if (baitSelectSound != null)
                {
                    NGUITools.PlaySound(baitSelectSound);
                }
            }
            UpdateBaitInfo();
        }
    }

    void InitBaitList(List<YardBait> yardBaitList)
    {
        // Drops the old focus before the old cards are replaced.
        OnFocus(null);
        
        this.yardBaitList = yardBaitList;

        List<YardBait> commons = new List<YardBait>();
        List<YardBait> themes = new List<YardBait>();
        List<YardBait> monsters = new List<YardBait>();
        List<YardBait> stages = new List<YardBait>();

        // Baits with a show type outside these four cases go into none of the lists.
        foreach (YardBait bait in yardBaitList)
        {
            switch (bait.baitShowType)
            {
                case BaitShowType.COMMON:
                    commons.Add(bait);
                    break;
                case BaitShowType.THEME:
                    themes.Add(bait);
                    break;
                case BaitShowType.STAGE:
                    stages.Add(bait);
                    break;
                case BaitShowType.MONSTER:
                    monsters.Add(bait);
                    break;
            }
        }

        BaitCard firstFocusedCard = null;

        BaitListCommon.OnClickItem = item => OnFocus(item);
        BaitListCommon.OnAddItem = (item, value) => {

            // firstFocusedCard is shared by all four handlers, so the very first card added in
            // Common, Theme, Stage, Monster order gets focus. A later card whose baitNum matches
            // the yard's current bait takes focus over it.
            if ((baitYardDetail != null && baitYardDetail.baitNum == value.baitNum) || firstFocusedCard == null)
            {
                OnFocus(item);
                firstFocusedCard = item;
            }
        };
        BaitListCommon.InitList(commons);
        StartCoroutine(BaitListCommon.ResetScrollPosition());

        // A section's parent is hidden when its list is empty; all four sections are set again
        // below.
        NGUITools.SetActive(BaitListCommon.GridGameObject.transform.parent.gameObject, commons.Count > 0);

        BaitListTheme.OnClickItem = item => OnFocus(item);
        BaitListTheme.OnAddItem = (item, value) => {
            if ((baitYardDetail != null && baitYardDetail.baitNum == value.baitNum) || firstFocusedCard == null)
            {
                OnFocus(item);
                firstFocusedCard = item;
            }
        };
        BaitListTheme.InitList(themes);
        StartCoroutine(BaitListTheme.ResetScrollPosition());

        BaitListStage.OnClickItem = item => OnFocus(item);
        BaitListStage.OnAddItem = (item, value) => {
            if ((baitYardDetail != null && baitYardDetail.baitNum == value.baitNum) || firstFocusedCard == null)
            {
                OnFocus(item);
                firstFocusedCard = item;
            }
        };
        BaitListStage.InitList(stages);
        StartCoroutine(BaitListStage.ResetScrollPosition());

        BaitListMonster.OnClickItem = item => OnFocus(item);
        BaitListMonster.OnAddItem = (item, value) => {
            if ((baitYardDetail != null && baitYardDetail.baitNum == value.baitNum) || firstFocusedCard == null)
            {
                OnFocus(item);
                firstFocusedCard = item;
            }
        };
        BaitListMonster.InitList(monsters);
        StartCoroutine(BaitListMonster.ResetScrollPosition());

        NGUITools.SetActive(BaitListTheme.GridGameObject.transform.parent.gameObject, themes.Count > 0);
        NGUITools.SetActive(BaitListCommon.GridGameObject.transform.parent.gameObject, commons.Count > 0);
        NGUITools.SetActive(BaitListStage.GridGameObject.transform.parent.gameObject, stages.Count > 0);
        NGUITools.SetActive(BaitListMonster.GridGameObject.transform.parent.gameObject, monsters.Count > 0);

        // Asks the UITable to lay out the sections again after their visibility changed.
        BaitListTable.repositionNow = true;
    }

    public override void Show(params object[] param)
    {
        // A missing parameter, or one that is not a BaitYardDetail, leaves the detail null.
        baitYardDetail = param.Length == 0 ? null : param[0] as BaitYardDetail;

        base.Show();

        Player player = SessionUtil.FindPlayer();
        if (player != null)
        {
            // A zero recent theme or stage falls back to 1.
            filterTheme = player.recentThemeNum == 0 ? 1 : player.recentThemeNum;
            filterStage = player.recentStageNum == 0 ? 1 : player.recentStageNum;
        }

        // The search below runs over cards already in the grids and checks Common, Theme, Monster
        // and Stage in turn, focusing the first match and returning.
        StartCoroutine(LoadYardBaitList(true));

        if (baitYardDetail != null)
        {
            if (BaitListCommon != null)
            {
                foreach (BaitCard card in BaitListCommon.Grid.GetComponentsInChildren<BaitCard>(true))
                {
                    if (card.YardBait != null && card.YardBait.baitNum == baitYardDetail.baitNum)
                    {
                        OnFocus(card);
                        return;
                    }
                }
            }

            if (BaitListTheme != null)
            {
                foreach (BaitCard card in BaitListTheme.Grid.GetComponentsInChildren<BaitCard>(true))
                {
                    if (card.YardBait != null && card.YardBait.baitNum == baitYardDetail.baitNum)
                    {
                        OnFocus(card);
                        return;
                    }
                }
            }

            if (BaitListMonster != null)
            {
                foreach (BaitCard card in BaitListMonster.Grid.GetComponentsInChildren<BaitCard>(true))
                {
                    if (card.YardBait != null && card.YardBait.baitNum == baitYardDetail.baitNum)
                    {
                        OnFocus(card);
                        return;
                    }
                }
            }

            if (BaitListStage != null)
            {
                foreach (BaitCard card in BaitListStage.Grid.GetComponentsInChildren<BaitCard>(true))
                {
                    if (card.YardBait != null && card.YardBait.baitNum == baitYardDetail.baitNum)
                    {
                        OnFocus(card);
                        return;
                    }
                }
            }
        }
    }

    public override void Restore(object param)
    {
        // 몬스터 선택후 복귀시 monster를 리턴함.
        if (param != null && param is Zenrilin.Model.Monster)
        {
            // OnWorkerSelect writes into selectedWorker, so it must run before selectedWorker is
            // cleared.
            OnWorkerSelect(param as Zenrilin.Model.Monster);
        }
        
        // 캡쳐한 씬이 올아왔기 때문에, 이전의 선택된 워커가 알고있으면 안된다.
        selectedWorker = null;

        base.Restore(null);

        // A null parameter reloads the list with the current filter.
        if (param == null)
        {
            // 새로고침
            StartCoroutine(LoadYardBaitList());
        }
    }
}
