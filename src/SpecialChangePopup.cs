/*
 * Popup for one advice entry. ShowProduct activates it and requests that advice's product; on
 * success the labels and layers are filled and the banner image is downloaded, and on failure the
 * popup closes. Buying checks the player's balance and opens a charge popup if the balance is
 * short; otherwise it runs the purchase behind a loading popup and then shows the gacha results.
 * Each path that destroys the popup first invokes onCloseGameObject with the advice, if one is
 * set.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Zenrilin;
using Zenrilin.Model;
using Zenrilin.Model.SmartAdvice;
using Zenrilin.Support;
using Zenrilin.Util;

public class SpecialChangePopup : CommonPopup 
{
    public UILabel labelOriginalPrice;
    public UILabel labelPrice;
    public UILabel labelProductName;
    public UILabel labelProductDesc;
    public GameObject productLayer;

    public GameObject bottomLayer;
    public GameObject infoLayer;
    public GameObject bannerImageLayer;

    public AudioClip popupSound;
    public GameObject CommonHeaderPrefab;
    public CommonHeader.HeaderOptions headerOption;
    private CommonHeader header;

    [HideInInspector]
    public SceneManager sceneManager;

    Zenrilin.Model.SmartAdvice.SmartAdvice advice;
    Zenrilin.Model.Product product = null;
    public Action<Zenrilin.Model.SmartAdvice.SmartAdvice> onCloseGameObject;

    /// <summary>
    /// Product, bottom and info layers stay hidden until SetProductData and onLoadBinary switch
    /// them on.
    /// </summary>
    void Awake()
    {
        productLayer.SetActive(false);
        bottomLayer.SetActive(false);
        infoLayer.SetActive(false);

        Vector3 tempV = transform.localPosition;
        tempV.z = -250;
        transform.localPosition = tempV;

        if (CommonHeaderPrefab != null)
        {
            header = NGUITools.AddChild(gameObject, CommonHeaderPrefab).GetComponent<CommonHeader>();
            tempV = header.transform.localPosition;
            tempV.z = -10;
            header.transform.localPosition = tempV;
            header.Options = headerOption;
        }
    }

    /// <summary>
    /// Must be set before ShowProduct, which does nothing while advice is null.
    /// </summary>
    public Zenrilin.Model.SmartAdvice.SmartAdvice smartAdvice
    {
        set
        {
            advice = value;
        }
        get
        {
            return advice;
        }
    }

    public void ShowProduct()
    {
        if (advice == null)
        {
            return;
        }

        gameObject.SetActive(true);
        StartCoroutine(RequestProduct());
    }

    IEnumerator RequestProduct()
    {
        // product is assigned only inside the result callback, so if it is still null after the
        // request, no product arrived and the popup closes itself.
        yield return StartCoroutine(ApiRequestFactory.GetAdviceProducts(advice.id)
            .Send<Zenrilin.Model.Product>(p => 
        {
            product = p;
        }, null, null));

        if ( product != null )
        {
            SetProductData(product);
        }
        else
        {
            if ( onCloseGameObject != null )
            {
                onCloseGameObject(advice);
            }
            Hide();
            Destroy(gameObject);
        }
    }    
    
    void SetProductData(Zenrilin.Model.Product prd)
    {
        product = prd;
        // The original price label is shown only when discountRate is positive; for example, a
        // price of 12000 with N0 formatting reads "12,000" in an English culture.
        labelOriginalPrice.text = string.Format(Localization.Localize("PRODUCT_POPUP_ORG_PRICE"), prd.originalPrice);
        labelOriginalPrice.gameObject.SetActive((prd.discountRate > 0));
        labelPrice.text = prd.price.ToString("N0");
        labelProductName.text = prd.name;
        labelProductDesc.text = prd.description;

        bottomLayer.SetActive(true);
        infoLayer.SetActive(true);

        this.fromBundle = false;

        // productLayer is activated only in onLoadBinary, so a product without an image URL never
        // shows that layer.
        if (!string.IsNullOrEmpty(prd.imgUrl))
        {
            StartCoroutine(DownloadImage(prd));
        }
    }

    IEnumerator DownloadImage(Zenrilin.Model.Product prd)
    {
        yield return StartCoroutine(ApiRequestFactory.GetBannerImage(prd.imgUrl).GetBinary(onLoadBinary, null, null));
    }

    void onLoadBinary(byte[] data)
    {
        // The quad's scale comes from the product's declared size in units, so imgWidth 600 and
        // imgHeight 200 give a 600 by 200 banner; LoadImage may resize the texture to the decoded
        // image.
        Texture2D tex2D = new Texture2D(product.imgWidth, product.imgHeight, TextureFormat.ARGB32, false);
        tex2D.LoadImage(data);

        bannerImageLayer.transform.localScale = new Vector3(product.imgWidth, product.imgHeight, 1.0f);
        bannerImageLayer.renderer.material.mainTexture = tex2D;
        bannerImageLayer.renderer.material.shader = Shader.Find("tk2d/BlendVertexColor");

        productLayer.SetActive(true);
    
        if (popupSound != null)
        {
            NGUITools.PlaySound(popupSound);
        }
    }

    void onCompletePurchase(List<GatcharResult> results)
    {
        // With a SceneManager present, destruction waits for the gacha popup's close callback;
        // otherwise the popup is destroyed at once.
        Hide();

        if (SceneManager.Instance != null)
        {
            UnityEngine.Debug.Log("okok popup");
            SceneManager.Instance.Popup<PopupGacha>("PopupGacha")
                .Show(results, () => {
                
                    if ( onCloseGameObject != null )
                    {
                        onCloseGameObject(advice);
                    }
                    Destroy(gameObject);
                }, null);
        }
        else
        {
            if ( onCloseGameObject != null )
            {
                onCloseGameObject(advice);
            }
            Destroy(gameObject);
        }
    }

    void OnClickClose()
    {
        if ( onCloseGameObject != null )
        {
            onCloseGameObject(advice);
        }

        Hide();
        Destroy(gameObject);
    }

    /// <summary>
    /// Returns silently if the player, the product or the scene manager is missing, including
    /// before the product request has finished.
    /// </summary>
    void OnClickBuy()
    {
        Zenrilin.Model.Player p = SessionUtil.FindPlayer();

        if ( p == null || product == null || SceneManager.Instance == null )
            return;

        // If the balance is too low, the charge popup opens instead of the purchase.
        if (!p.HasMoney(product.priceMoneyType, product.price))
        {
            SceneManager.Instance.PopupChargeMoney(product.priceMoneyType, null, null);
            return;
        }

        // The purchase request uses productNum, and the loading popup passes the resulting gacha
        // list to onCompletePurchase.
        SceneManager.Instance.Popup ("LoadingPopup")
         .ShowProgress<List<GatcharResult>>(ApiRequestFactory.PurchaseProducts(product.productNum), 
                                            r => {
            onCompletePurchase(r);
        }, null);
    }
}
