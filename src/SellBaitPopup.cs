/*
 * Lets the player choose how many units of one bait to sell and hands that number to a callback.
 * Start creates the header and bait card from prefabs on first activation. Show stores the bait
 * and callback, fills the labels and resets Count to 0. Every change from the buttons or slider
 * goes through the Count setter, which keeps the value within 0..bait.amount and refreshes the
 * label, slider, price text and sell button. Selling may first ask for confirmation when the
 * proceeds would overflow the player's tune.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Util;

[AddComponentMenu("Zenrilin/Popup/SellBaitPopup")]
public class SellBaitPopup : MonoBehaviour {

    public GameObject HeaderPrefab;
    public GameObject BaitCardPrefab;
    public CommonHeader.HeaderOptions HeaderOptions;
    public GameObject HeaderPanel;
    public GameObject BaitCardPanel;
    public UILabel BaitNameLabel;
    public UILabel BaitDescLabel;
    public UILabel CountLabel;
    public UILabel MaxCountLabel;
    public UILabel TuneLabel;
    public UISlider CountSlider;
    public UIImageButton SellButton;

    private CommonHeader header;
    private BaitCard baitCard;

    private List<Zenrilin.Model.Monster> monsters;
    private Action<int> okAction;
    private int count;
    private Zenrilin.Model.Bait bait;

    // Use this for initialization
    void Start () {
        this.header = NGUITools.AddChild(this.HeaderPanel, this.HeaderPrefab).GetComponent<CommonHeader>();
        header.Options = this.HeaderOptions;
        header.CloseAction = () =>
        {
            Hide();
        };

        this.baitCard = NGUITools.AddChild(BaitCardPanel, BaitCardPrefab).GetComponent<BaitCard>();
        this.baitCard.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
        this.baitCard.Bait = this.bait;
        this.baitCard.Focused = true;
    }
    
    private void OnClickCancel()
    {
        Hide();
    }

    private void OnClickSell()
    {
        if(Count > 0) {
            var p = SessionUtil.FindPlayer();
            // Confirmation appears when the proceeds exceed the remaining tune room, e.g. maxTune
            // 1000, tune 900, sellPrice 50, count 3 gives 100 < 150. With no player found, the
            // sale goes ahead without asking.
            if (p != null && 
                p.maxTune - p.tune < bait.sellPrice * count)
            {
                SceneManager.Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, "SELL_BAIT_CONFIRM",
                    () => {
                        this.doAction();
                    }, null);
            }
            else
            {
                this.doAction();
            }
        }
    }

    private void doAction()
    {

        // Copied to a local because Hide clears the field before the callback runs.
        var okAction = this.okAction;
        Hide();
        if (okAction != null)
        {
            okAction(Count);
        }
    }

    public int Count
    {
        get { return this.count; }
        set {
            // Values out of range are silently dropped, so Count-- at 0 or Count++ at bait.amount
            // changes nothing. The setter reads bait, so Show must set it before assigning Count.
            if (value >= 0 && value <= bait.amount)
            {
                this.count = value;
                this.UpdateCount();
            }
        }
    }

    private void OnClickDec()
    {
        Count--;
    }

    private void OnClickInc()
    {
        Count++;
    }

    private void OnSliderChange()
    {
        // Maps the slider fraction back to a unit count, e.g. 0.4 of 7 units gives RoundToInt(2.8)
        // = 3.
        Count = Mathf.RoundToInt(CountSlider.sliderValue * bait.amount);
    }

    private void UpdateCount()
    {
        CountLabel.text = count.ToString();
        CountSlider.sliderValue = (float)count / (float)bait.amount;
        // Shows the total proceeds with group separators, e.g. 3 units at 1500 each shows +4,500.
        TuneLabel.text = count == 0 ? "0" : string.Format("+{0:N0}", this.bait.sellPrice * this.count);
        SellButton.isEnabled = this.Count > 0;

    }

    private void OnBackButtonPressed()
    {
        Hide();
    }

    public void Show(Zenrilin.Model.Bait bait, Action<int> okAction = null)
    {
        this.bait = bait;
        this.okAction = okAction;
        BaitNameLabel.text = bait.baitName ?? string.Empty;
        BaitDescLabel.text = bait.baitDescription ?? string.Empty;
        MaxCountLabel.text = string.Format(Localization.instance.Get("MAX_COUNT_FMT"), bait.amount);
        if (this.baitCard != null)
        {
            this.baitCard.Bait = bait;
        }
        Count = 0;
        this.gameObject.SetActive(true);
    }
    public void Hide()
    {
        this.gameObject.SetActive(false);
        this.okAction = null;
    }
}
