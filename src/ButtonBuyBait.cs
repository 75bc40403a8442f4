/*
 * Buy button for one purchase option of a bait. Setting product shows the currency icon, price and
 * bait amount, Reposition places the button in a row, and a click hands the stored product to
 * onClickHandler.
 */
using UnityEngine;
using System;
using Zenrilin.Model;
public class ButtonBuyBait : MonoBehaviour
{
    public UILabel labelPrice;
    public UILabel labelAmount;

    public GameObject iconNep;
    public GameObject iconTune;


    Product baitSales;

    public Action<Product> onClickHandler;

    void Start()
    {
    }

    void Update()
    {

    }

    /// <summary>
    /// Buttons sit 135 units apart on a fixed row at y -285; for example, count 2 gives x 270.
    /// </summary>
    public void Reposition(int count)
    {
        transform.localPosition = new Vector3(count*135, -285, 0);
    }

    #region getter, setter
    public Product product
    {
        get{return this.baitSales;}
        // The value is read without a null check, so a non-null Product is required; only the icon
        // matching its priceMoneyType (NEP or TUNE) stays active.
        set
        {
            this.baitSales = value;
            if(iconNep != null)
                iconNep.SetActive(baitSales.priceMoneyType == MoneyType.NEP);
            if(iconTune != null)
                iconTune.SetActive(baitSales.priceMoneyType == MoneyType.TUNE);
            if(labelPrice != null)
                labelPrice.text = string.Format("{0}", baitSales.price);
            if(labelAmount != null)
                labelAmount.text = string.Format(Localization.Localize("BAIT_COUNT"), baitSales.baitAmount);
        }
    }

    public void OnClickButton(){
        if (onClickHandler != null)
            onClickHandler(baitSales);
    }

    #endregion
}
