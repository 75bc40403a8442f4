/*
 * Popup for charging one money type, chargeType, which is either TUNE or ESSENCE, using a product
 * from the shop. ShopPopup refuses to open when the player is already full and shows a max
 * message. Otherwise it shows the popup and either uses the given shop or fetches it, after which
 * Initialize picks the matching product and fills in the price. The charge button checks the
 * player's NEP balance against the price, offering NepPopup when it is short. If not, it hides the
 * popup and runs the charge request through LoadingPopup, whose completion animates the headers
 * and shows a completion message.
 */
using UnityEngine;
using System;
using System.Collections;
using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;

public class MoneyPopup : CommonPopup
{
    public MoneyType chargeType;
    public UILabel priceLabel;
    public GameObject CommonHeaderPrefab;
    public CommonHeader.HeaderOptions headerOption;

    Shop shop;
    Product product;

    CommonHeader header;

    /// <summary>
    /// Puts the popup at z -50 and its optional header at local z -3, keeping them in front of
    /// other widgets.
    /// </summary>
    void Awake()
	{
        Vector3 p = transform.localPosition;
        p.z = -50;
        transform.localPosition = p;

        if (CommonHeaderPrefab != null)
        {
            header = NGUITools.AddChild(gameObject, CommonHeaderPrefab).GetComponent<CommonHeader>();
            p = header.transform.localPosition;
            p.z = -3;
            header.transform.localPosition = p;
            header.Options = headerOption;
        }
	}

    public void ShopPopup(Shop s = null, Action okAction = null, Action cancelAction = null)
    {
        Player player = SessionUtil.FindPlayer();
        if (player == null) {return;}
        // When the player is already full, only TUNE and ESSENCE have a max message; any other
        // chargeType returns silently.
        if (player.HasFullMoney(chargeType))
        {
            string message = null;
            switch (chargeType)
            {
                case MoneyType.TUNE : message = "POPUP_MAX_TUNE";break;
                case MoneyType.ESSENCE : message = "POPUP_MAX_ESSENCE";break;
            }
            if (!string.IsNullOrEmpty(message) && SceneManager.Instance != null)
            {
                SceneManager.Instance.ShowMessage(message);
            }
            return;
        }

        shop = s;
        // The popup is shown before the shop is known, so it appears while LoadShop is still
        // fetching.
        Show(okAction, cancelAction);

        if (shop == null)
        {
            StartCoroutine(LoadShop());
        }
        else
        {
            Initialize();
        }
    }

	/// <summary>
	/// Keeps the loading popup up for at least 0.3 s from the start. For example, if the request
	/// takes 0.1 s, the loop waits about 0.2 s more; a slower request skips the wait.
	/// </summary>
	IEnumerator LoadShop ()
    {
        float time = Time.time + 0.3f;

        if (SceneManager.Instance != null)
            SceneManager.Instance.Popup("LoadingPopup").Show(null);

	    yield return StartCoroutine(ApiRequestFactory.GetShopInformation()
	                                .Send<Shop>(r => shop = r));

        // Skipped if the request failed and shop is still null.
        if (shop != null)
            Initialize();

	    while (Time.time < time)
	    {
	        yield return null;
	    }

        if (SceneManager.Instance != null)
            SceneManager.Instance.Popup("LoadingPopup").Hide();
	}

    private void Initialize()
    {
        // Product stays null for any chargeType other than TUNE or ESSENCE, which also blocks
        // OnClickChargeButton.
        product = null;
        switch (chargeType)
        {
            case MoneyType.TUNE:
                product = shop.tuneProduct;
                break;
            case MoneyType.ESSENCE:
                product = shop.essenceProduct;
                break;
        }

        if (product != null && priceLabel != null)
        {
            // N0 adds group separators and no decimals; for example, 1200 shows as 1,200 in an
            // English culture.
            priceLabel.text = product.price.ToString("N0");
        }
    }

	private void OnClickChargeButton()
	{
        Player player = SessionUtil.FindPlayer();
        // Nothing happens without a player or product, when the player is already full, or without
        // a SceneManager instance.
        if (player == null || player.HasFullMoney(chargeType) || SceneManager.Instance == null || product == null) {return;}
        var manager = SceneManager.Instance;


        string message = null;

        // For example, a price of 100 NEP with 50 owned opens a confirmation; OK opens NepPopup
        // with this popup's shop, and cancel hides this popup.
        if (product.priceMoneyType == MoneyType.NEP && player.nep < product.price)
        {
            SceneManager.Instance.Popup("CommonPopup").Show(ButtonType.OK_CANCEL, "POPUP_LACK_OF_NEP",
                new Action(OnClickNep),
                new Action(() => Hide()));
            return;
        }
		

        if (!string.IsNullOrEmpty(message))
        {
            Hide();
            manager.ShowMessage(message);
        }
        else
        {
            // This popup is hidden before the charge request starts; the loading popup shows its
            // progress.
            Hide();
            switch (chargeType)
            {
                case MoneyType.TUNE:
                    ChargeTune(product);
                    break;
                case MoneyType.ESSENCE:
                    ChargeEssence(product);
                    break;
            }
        }
	}

    void OnClickNep()
    {
        if (SceneManager.Instance != null)
            SceneManager.Instance.Popup<NepPopup>("NepPopup")
                .ShopPopup(shop);
    }

    public void ChargeEssence(Product product)
    {
        SceneManager.Instance.Popup("LoadingPopup")
            .ShowProgress(ApiRequestFactory.ChargeEssence(product.productNum),
            () =>
            {
                Player p = SessionUtil.FindPlayer();
                p = SessionUtil.FindPlayer();
                // Animation amount grows with how empty the player was: 40 of 100 essence gives
                // 1.5 × 0.6 = 0.9, and a full bar gives 0. The float casts keep the ratio
                // fractional.
                float r = 1.5f * (1f - (float)p.essence / (float)p.maxEssence);

                // The scene header animates, and this popup's own header too when Awake created
                // one.
                SceneManager.Instance.HeaderPanel.AnimateLastChange(r);
                if (header != null)
                    header.AnimateLastChange(r);

                Hide();
                SceneManager.Instance.ShowMessage("POPUP_COMPLETE_ESSENCE");
            }, null);
    }

    public void ChargeTune(Product product)
    {
        SceneManager.Instance.Popup("LoadingPopup")
            .ShowProgress(ApiRequestFactory.ChargeTune(product.productNum),
            () =>
            {
                Player p = SessionUtil.FindPlayer();
                p = SessionUtil.FindPlayer();
                // Same scaling as essence: 30 of 60 tune gives 1.5 × 0.5 = 0.75.
                float r = 1.5f * (1f - (float)p.tune / (float)p.maxTune);

                SceneManager.Instance.HeaderPanel.AnimateLastChange(r);
                if (header != null)
                    header.AnimateLastChange(r);

                Hide();
				
                SceneManager.Instance.ShowMessage("POPUP_COMPLETE_TUNE");
            }, null);
    }

    /// <summary>
    /// Error handler: it closes this popup and the loading popup, shows the server's message and
    /// returns true.
    /// </summary>
    private bool OnErrorCharge(int code, string msg)
    {
        Hide();
        SceneManager.Instance.Popup("LoadingPopup").Hide();
		SceneManager.Instance.ShowMessage(msg);
        return true;
    }
}
