/*
 * Shows the shop's bait products for one theme/stage filter, split into four sections by show
 * type, with a detail panel and buy buttons for whichever card is focused. Start waits for
 * SceneManager, takes the player's recent theme and stage as the filter, loads the theme list to
 * label the filter, creates the monster card and then requests the bait list. Each successful
 * bait-list response lands in baitList and triggers Init, which rebuilds every section and
 * restores focus to the same baitNum when it is still listed. Focus changes go through OnFocus to
 * UpdateBaitInfo, which swaps the detail panel and buy buttons. A finished purchase refreshes card
 * amounts from the inventory, and a new filter from the popup reloads the whole list.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;

public class BaitShopPanel : PanelBase
{
    /// <summary>
    /// Detail panel for any bait that is not GROUP_BAIT; Init must run before Show or Hide, because
    /// Show writes to the MonsterCard that Init creates.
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

        public void Init()
        {
            MonsterCard = NGUITools.AddChild(MonsterCardPos, MonsterCardPrefab).GetComponent<MonsterCard>();
        }
        public void Show(BaitProduct bait)
        {
            // A null bait clears the monster card, but the name, description and bait card below
            // are skipped, so they keep whatever was shown last.
            MonsterCard.MonsterCollectionData = (bait != null) ? bait.effectiveMonster : null;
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
                    // Passing true also finds inactive cards, so every earlier card is destroyed
                    // and exactly one card remains after each Show.
                    BaitCard[] cards = baitCardParent.GetComponentsInChildren<BaitCard>(true);
                    foreach (BaitCard card in cards)
                    {
                        NGUITools.Destroy(card.gameObject);
                    }

                    GameObject obj = NGUITools.AddChild(baitCardParent, baitCardPrefab);
                    BaitCard c = obj.GetComponent<BaitCard>();
                    if (c != null)
                    {
                        c.framed = false;
                        c.BaitProduct = bait;
                    }
                    // Fixed offset and 0.8 scale for the single preview card inside its parent.
                    obj.transform.localPosition = new Vector3(-104f, -7f, 0f);
                    obj.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
                }
            }

            if (animation != null)
            {
                // Reset before Play(true) restarts the tween from its start on every Show instead
                // of continuing from where it stopped.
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
    /// Detail panel for GROUP_BAIT products, listing one EffectThemeItem for each ThemeStageInfo in
    /// the bait's effectiveStages.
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
        public void Show(BaitProduct bait)
        {
            InitList((bait != null) ? bait.effectiveStages : null);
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
                BaitCard[] cards = baitCardParent.GetComponentsInChildren<BaitCard>(true);
                foreach (BaitCard card in cards)
                {
                    NGUITools.Destroy(card.gameObject);
                }

                GameObject obj = NGUITools.AddChild(baitCardParent, baitCardPrefab);
                BaitCard c = obj.GetComponent<BaitCard>();
                if (c != null)
                {
                    c.framed = false;
                    c.BaitProduct = bait;
                }
                obj.transform.localPosition = new Vector3(-104f, -7f, 0f);
                obj.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
            }

            if (animation != null)
            {
                animation.Reset();
                animation.Play(true);
            }

            Panel.SetActive(true);
            // Called only after the panel is active again, so the list position is reset while it
            // is visible.
            ResetPosition();
        }
        public void Hide()
        {
            // Items are cleared on every Hide, so each Show rebuilds the stage list from the bait
            // it is given.
            ClearItems();
            Panel.SetActive(false);
        }
    }
    /// <summary>
    /// Sorted list of BaitCards, each bound to one BaitProduct through InitItem.
    /// </summary>
    [Serializable]
    public class BaitListPanel : SortedListView<BaitCard, BaitProduct>
    {
        protected override void InitItem(BaitCard card, BaitProduct bait)
        {
            card.BaitProduct = bait;
        }
    }

    public MonsterBaitPanel MonsterBaitInfo;
    public GroupBaitPanel GroupBaitInfo;

    public BaitListPanel BaitListCommon;
    public BaitListPanel BaitListTheme;
    public BaitListPanel BaitListMonster;
    public BaitListPanel BaitListStage;
    public UITable BaitListTable;

    public UILabel FilterLabel;

    /// <summary>
    /// Filled by the request in Start; used for the filter label and passed to the filter popup.
    /// </summary>
    List<Zenrilin.Model.Theme> themeList;
    /// <summary>
    /// Default filter of 1/1, replaced by the player's recent theme and stage in Start and by
    /// SetFilter; both values are sent with every bait-shop request.
    /// </summary>
    int filterTheme = 1;
    int filterStage = 1;

    /// <summary>
    /// Card currently highlighted; it decides the detail panel and buy buttons, and Init uses its
    /// baitNum to restore focus after a reload.
    /// </summary>
    private BaitCard focused;
    private List<BaitProduct> baitList;

    public GameObject buttonBuyBaitPrefab;
    public GameObject buttonBuyBaitParent;

    public AudioClip baitSelectSound;

    /// <summary>
    /// Order matters: the theme list must arrive before the filter label is built, and
    /// MonsterBaitInfo.Init must run before LoadBaitShop, because the resulting Init calls OnFocus,
    /// which shows the monster panel.
    /// </summary>
    IEnumerator Start()
    {
        while (SceneManager == null)
        {
            yield return null;
        }

        Player player = SessionUtil.FindPlayer();
        if (player != null)
        {
            filterTheme = player.recentThemeNum;
            filterStage = player.recentStageNum;
        }
        
        yield return StartCoroutine(ApiRequestFactory.GetThemeList()
                                    .Send<List<Zenrilin.Model.Theme>>(l => themeList = l));

        FilterLabel.text = StageSelectPopup.GetFilterName(themeList, filterTheme, filterStage);

        MonsterBaitInfo.Init();

        yield return StartCoroutine(LoadBaitShop());
    }

    private IEnumerator LoadBaitShop()
    {
        // Init runs inside the response callback, so the lists are rebuilt only when Send delivers
        // a result and baitList is set first.
        yield return StartCoroutine(ApiRequestFactory.GetBaitShopList(filterTheme, filterStage)
                                    .Send<List<BaitProduct>>(r => {baitList = r;Init();}));
    }

    /// <summary>
    /// Copies owned amounts from the inventory into the cards after a purchase. Cards are matched
    /// by baitNum, and only when the amounts differ is the product written back through the card's
    /// BaitProduct property. For example, an inventory amount of 5 against a card showing 3 sets
    /// the card to 5. With no inventory loaded, no card changes.
    /// </summary>
    void UpdateBaitAmount()
    {
        BaitListPanel[] baitLists = new BaitListPanel[] {
            BaitListCommon,
            BaitListTheme,
            BaitListStage,
            BaitListMonster,
        };

        BaitCard targetCard = null;

        if (InventoryData.Inventory != null)
        {
            foreach (BaitListPanel panel in baitLists)
            {
                foreach (BaitCard card in panel.Items)
                {
                    if (card.BaitProduct != null)
                    {
                        Bait found = InventoryData.Inventory.baits.Find(b => 
                                                                        b.baitNum == card.BaitProduct.baitNum);
                        if (found != null && found.amount != card.BaitProduct.amount)
                        {
                            BaitProduct p = card.BaitProduct;
                            p.amount = found.amount;
                            card.BaitProduct = p;
                        }
                    }
                }
            }
        }

        // Focus is set again on the focused card after the amount updates, so the highlight stays
        // on it.
        if (focused != null)
        {
            focused.Focused = true;
        }
    }

    /// <summary>
    /// Rebuilds all four sections from baitList and chooses the card to focus. Each OnAddItem
    /// callback takes the first card added overall, and it switches to a later card only if that
    /// card's baitNum matches the previous focus. Sections are filled in the order common, theme,
    /// monster, stage. For example, with prevBaitNum 7, common cards 3 and 5 and a theme card 7,
    /// firstCard becomes 3 and then 7. If 7 is gone, card 3 is kept.
    /// </summary>
    private void Init()
    {
        int prevBaitNum = -1;
        if (focused != null)
        {
            prevBaitNum = focused.BaitProduct.baitNum;
        }

        // Clearing focus first hides the old detail panel and makes focused null, so the later
        // OnFocus(firstCard) always counts as a change and is applied.
        OnFocus(null);

        BaitCard firstCard = null;
        List<BaitProduct> common = new List<BaitProduct>();
        List<BaitProduct> theme = new List<BaitProduct>();
        List<BaitProduct> monster = new List<BaitProduct>();
        List<BaitProduct> stage = new List<BaitProduct>();

        foreach (BaitProduct b in baitList)
        {
            b.shopBait = true;
            // Products whose baitShowType matches none of the four cases are not placed in any
            // section.
            switch (b.baitShowType)
            {
                case BaitShowType.COMMON :
                    common.Add(b);
                    break;
                case BaitShowType.MONSTER:
                    monster.Add(b);
                    break;
                case BaitShowType.STAGE:
                    stage.Add(b);
                    break;
                case BaitShowType.THEME:
                    theme.Add(b);
                    break;
            }
        }

        BaitListCommon.OnPressItem = OnFocus;
        BaitListCommon.OnAddItem = (item, value) => { if (firstCard == null || (item.BaitProduct.baitNum == prevBaitNum)) {firstCard = item;};};
        BaitListCommon.InitList(common);
        StartCoroutine(BaitListCommon.ResetScrollPosition());
        // The whole section, the grid's parent, is hidden when it has no products.
        NGUITools.SetActive(BaitListCommon.GridGameObject.transform.parent.gameObject, common.Count > 0);

        BaitListTheme.OnPressItem = OnFocus;
        BaitListTheme.OnAddItem = (item, value) => { if (firstCard == null || (item.BaitProduct.baitNum == prevBaitNum)) {firstCard = item;};};
        BaitListTheme.InitList(theme);
        StartCoroutine(BaitListTheme.ResetScrollPosition());
        NGUITools.SetActive(BaitListTheme.GridGameObject.transform.parent.gameObject, theme.Count > 0);

        // The monster and stage lists are rebuilt only when they have products; when empty they
        // keep their previous items, and only their section is hidden below.
        if (monster.Count > 0)
        {
            BaitListMonster.OnPressItem = OnFocus;
            BaitListMonster.OnAddItem = (item, value) => { if (firstCard == null || (item.BaitProduct.baitNum == prevBaitNum)) {firstCard = item;};};
            BaitListMonster.InitList(monster);
            StartCoroutine(BaitListMonster.ResetScrollPosition());
        }
        NGUITools.SetActive(BaitListMonster.GridGameObject.transform.parent.gameObject, monster.Count > 0);

        if (stage.Count > 0)
        {
            BaitListStage.OnPressItem = OnFocus;
            BaitListStage.OnAddItem = (item, value) => { if (firstCard == null || (item.BaitProduct.baitNum == prevBaitNum)) {firstCard = item;};};
            BaitListStage.InitList(stage);
            StartCoroutine(BaitListStage.ResetScrollPosition());
        }
        NGUITools.SetActive(BaitListStage.GridGameObject.transform.parent.gameObject, stage.Count > 0);

        // Section visibility may have changed, so the table is told to lay its sections out again.
        BaitListTable.repositionNow = true;

        if (firstCard != null)
        {
            OnFocus(firstCard);
        }
    }
    
    /// <summary>
    /// Does nothing when the card is already focused; otherwise it moves the highlight, plays the
    /// select sound only for a non-null card and refreshes the detail area.
    /// </summary>
    private void OnFocus(BaitCard card)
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

            if (card != null && baitSelectSound != null)
            {
                NGUITools.PlaySound(baitSelectSound);
            }

            UpdateBaitInfo();
        }
    }

    /// <summary>
    /// ClearBaitPanel first removes all buy buttons and hides both panels; then only the panel
    /// matching the focused bait's type is shown. One buy button is added per product, placed by
    /// index. With no focus, the monster panel is shown empty.
    /// </summary>
    private void UpdateBaitInfo()
    {
        ClearBaitPanel();

        if (focused != null)
        {
            BaitProduct bait = focused.BaitProduct;
            switch (bait.BaitType)
            {
                case BaitType.GROUP_BAIT :
                    MonsterBaitInfo.Hide();
                    GroupBaitInfo.Show(bait);
                    break;
                default:
                    GroupBaitInfo.Hide();
                    MonsterBaitInfo.Show(bait);
                    break;
            }

            int i = 0;
            if (bait.products != null)
            {
                foreach (Product r in bait.products)
                {
                    ButtonBuyBait button = NGUITools.AddChild(buttonBuyBaitParent, buttonBuyBaitPrefab).GetComponent<ButtonBuyBait>();
                    button.product = r;
                    // The lambda captures this bait, so a click passes both the bait and the
                    // button's product to the buy popup.
                    button.onClickHandler = o => OnClickBuyBaitButton(bait, o);
                    // i++ places buttons at indices 0, 1, 2…, which ButtonBuyBait turns into x
                    // positions 0, 135, 270.
                    button.Reposition(i++);
                }
            }
        }
        else
        {
            GroupBaitInfo.Hide();
            MonsterBaitInfo.Show(null);
        }
    }

    void Update()
    {
    }

    /// <summary>
    /// Clears focus and only the common and theme lists.
    /// </summary>
    private void Clear()
    {
        OnFocus(null);

        BaitListCommon.ClearItems();
        BaitListTheme.ClearItems();
    }

    private void ClearBaitPanel()
    {

        // Passing true also finds inactive buttons, so none are left over from the previous bait.
        ButtonBuyBait[] cards = buttonBuyBaitParent.transform.GetComponentsInChildren<ButtonBuyBait>(true);
        foreach (ButtonBuyBait card in cards)
        {
            NGUITools.Destroy(card.gameObject);
        }

        MonsterBaitInfo.Hide();
        GroupBaitInfo.Hide();
    }

    private void OnClickFilter()
    {
        // The popup hands back the filter name and theme/stage numbers, which go straight to
        // SetFilter.
        SceneManager.Popup<StageSelectPopup>("StageSelectPopup")
            .Show(themeList, (n,t,s) => SetFilter(n,t,s), false, false);
    }

    private void OnClickBuyBaitButton(BaitProduct baitProduct, Product baitSales){
        var popup = SceneManager.Popup<PopupBuyBait>("BuyBaitPopup");
        // The popup reports a completed purchase to OnCompleteBuy, which refreshes the cards'
        // amounts.
        popup.onCompleteBuyBait = OnCompleteBuy;
        popup.ShowPopup(baitProduct, baitSales);
    }

    private void OnCompleteBuy(BaitProduct baitProduct, Product product)
    {
        // Assets are unloaded and memory collected after the purchase popup, before the card
        // amounts are refreshed from the inventory.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        
        UpdateBaitAmount();
    }

    /// <summary>
    /// The short theme and stage numbers widen into the int filter fields. The reload then reruns
    /// Init, which keeps focus on the same baitNum if the new list still contains it.
    /// </summary>
    private void SetFilter(string filterName, short themeNum, short stageNum)
    {
        filterTheme = themeNum;
        filterStage = stageNum;
        FilterLabel.text = filterName;
        StartCoroutine(LoadBaitShop());
    }
}
