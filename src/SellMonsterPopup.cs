/*
 * Confirms selling a set of monsters and shows what the sale will yield in each currency. Show
 * sums sellPrice separately for tune, essence and gacha points, clamps each sum to the player's
 * remaining capacity and never below 0, and shows the clamped gains. When any sum exceeds its
 * capacity, the exceedMoney layer is rebuilt with one icon for each overflowing currency, showing
 * the amount that would be lost. Sell hides the popup and invokes a parameterless callback; the
 * monster list is not passed back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Util;

[AddComponentMenu("Zenrilin/Popup/SellMonsterPopup")]
public class SellMonsterPopup : MonoBehaviour {

    public GameObject HeaderPrefab;
    public CommonHeader.HeaderOptions HeaderOptions;
    public GameObject HeaderPanel;
    public UILabel CountLabel;
    public UILabel TuneLabel;
    public UILabel EssenceLabel;
    public UILabel GachaLabel;

    /// <summary>
    /// References for the overflow display: the layer to toggle, the table that holds the icons,
    /// and its centering component.
    /// </summary>
    public ExceedMoney exceedMoney;

    [System.Serializable]
    public class ExceedMoney
    {
        public GameObject layer;
        public UI_CenterChildren centerAlign;
        public UITable table;
        public GameObject moneyLabelPrefab;
    }

    private CommonHeader header;

    private List<Zenrilin.Model.Monster> monsters;
    private Action okAction;

    // Use this for initialization
    void Start () {
        this.header = NGUITools.AddChild(this.HeaderPanel, this.HeaderPrefab).GetComponent<CommonHeader>();
        header.Options = this.HeaderOptions;
        header.CloseAction = () =>
        {
            Hide();
        };
    }
    
    private void OnClickCancel()
    {
        Hide();
    }


    private void OnBackButtonPressed()
    {
        Hide();
    }

    private void OnClickSell()
    {
        var okAction = this.okAction;
        Hide();
        if (okAction != null)
        {
            okAction();
        }
    }
    
    public void Show(List<Zenrilin.Model.Monster> monsters, Action okAction = null)
    {
        // The player is dereferenced below without a check, so Show requires a current player.
        Player player = SessionUtil.FindPlayer();
        int totalSellTune = 0;
        int totalSellEssence = 0;
        int totalSellGacha = 0;
        this.monsters = monsters;
        this.okAction = okAction;
        CountLabel.text = monsters.Count.ToString();
        monsters.FindAll(m => m.sellMoneyType == MoneyType.TUNE).ForEach(m => totalSellTune += m.sellPrice);
        monsters.FindAll(m => m.sellMoneyType == MoneyType.ESSENCE).ForEach(m => totalSellEssence += m.sellPrice);
        monsters.FindAll(m => m.sellMoneyType == MoneyType.GATCHAR_POINT).ForEach(m => totalSellGacha += m.sellPrice);

        // For example, totalSellTune 5000 with remainTuneCapacity 3000 gives tune 3000 and an
        // overflow of 2000. A negative capacity clamps to 0, so the whole sum counts as overflow.
        int tune = Mathf.Max(Mathf.Min(totalSellTune, player.remainTuneCapacity), 0);
        int essence = Mathf.Max(Mathf.Min(totalSellEssence, player.remainEssenceCapacity), 0);
        int gacha = Mathf.Max(Mathf.Min(totalSellGacha, player.remainGachaCapacity), 0);

        // The two zero placeholders pad single digits, so 5000 shows as +5,000 and 7 shows as +07.
        TuneLabel.text = tune == 0 ? "0" : tune.ToString("+0,0");
        EssenceLabel.text = essence == 0 ? "0" : essence.ToString("+0,0");
        GachaLabel.text = gacha == 0 ? "0" : gacha.ToString("+0,0");

        if (tune < totalSellTune || essence < totalSellEssence || gacha < totalSellGacha) {
            // clear previous children
            var oldChildren = this.exceedMoney.table.GetComponentsInChildren<PopupIcon>(true);
            foreach (PopupIcon child in oldChildren)
            {
                Destroy(child.gameObject);
            }

            if (tune < totalSellTune) {
                this.AddMoneyLabel(MoneyType.TUNE, totalSellTune - tune, 1);
            }
            if (essence < totalSellEssence) {
                this.AddMoneyLabel(MoneyType.ESSENCE, totalSellEssence - essence, 2);
            }
            if (gacha < totalSellGacha) {
                this.AddMoneyLabel(MoneyType.GATCHAR_POINT, totalSellGacha - gacha, 3);
            }
            // Asks both layout components to lay out again now that the set of icons has changed.
            this.exceedMoney.table.repositionNow = true;
            this.exceedMoney.centerAlign.repositionNow = true;

            this.exceedMoney.layer.SetActive(true);
        } else
        {
            // Without overflow, earlier icons are left in place but hidden with the layer.
            this.exceedMoney.layer.SetActive(false);
        }

        
        this.gameObject.SetActive(true);
    }

    void AddMoneyLabel(MoneyType type, int diff, int index)
    {
        PopupIcon icon = NGUITools.AddChild(this.exceedMoney.table.gameObject, this.exceedMoney.moneyLabelPrefab).GetComponent<PopupIcon>();
        // Prefixing the index gives a fixed tune, essence, gacha order when the table's children
        // are ordered by name.
        icon.gameObject.name = string.Format("{0}_{1}", index, icon.gameObject.name);
        icon.SetValue(type, diff);
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
        this.okAction = null;
    }
}
