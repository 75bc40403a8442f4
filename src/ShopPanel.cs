/*
 * Drives the shop menu panel. Start waits for SceneManager, fetches shop information behind a
 * loading popup, then Init writes the tune and essence prices and toggles their event badges. The
 * buttons open the currency popups with the fetched shop, or switch to the bait shop panel.
 * ChargeEssence sends an essence charge and animates the header change.
 */
using UnityEngine;
using System.Collections;
using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;


public class ShopPanel : PanelBase {

	public GameObject TuneEventPanel;
	public GameObject EssenceEventPanel;
	public GameObject BaitEventPanel;
	public GameObject NepEventPanel;

	public UILabel TunePriceLabel;
	public UILabel EssencePriceLabel;

	private Shop shop;


	// Use this for initialization
	IEnumerator Start () {
		// SceneManager may not be set when Start begins, so the coroutine waits frame by frame
		// until it is.
		while(SceneManager == null) {
			yield return null;
		}

		SceneManager.Popup("LoadingPopup").Show();

		yield return StartCoroutine(LoadShop());

		SceneManager.Popup("LoadingPopup").Hide();

		Init();
	}

	private void Init() {
		if(shop != null) {
			if(TunePriceLabel != null) {
				// The N0 format adds group separators and no decimals, so 12345 is shown as
				// "12,345" in an English culture.
				TunePriceLabel.text = string.Format("{0:N0}", shop.tuneProduct.price);
			}
			if(EssencePriceLabel != null) {
				EssencePriceLabel.text = string.Format("{0:N0}", shop.essenceProduct.price);
			}

			// These two panels are not null-checked, so they must be assigned. The bait and nep
			// badges below are always hidden.
			TuneEventPanel.SetActive(shop.tuneProduct.eventFlag);
			EssenceEventPanel.SetActive(shop.essenceProduct.eventFlag);
		}

		#region Temporary allocation
		BaitEventPanel.SetActive(false);
		NepEventPanel.SetActive(false);
		#endregion
	}

	/// <summary>
	/// The request's enumerator is returned directly. Start yields it through StartCoroutine, so
	/// shop is set before Init runs.
	/// </summary>
	private IEnumerator LoadShop() {
		return ApiRequestFactory.GetShopInformation().Send<Shop>((r) => {
			shop = r;
		});
	}

	#region [Tune Button Click]
	private void OnClickTuneButton() {
		SceneManager.Popup<MoneyPopup>("TunePopup").ShopPopup(shop);
	}
	#endregion

	#region [Essence Button Click]
	private void OnClickEssenceButton() {
		SceneManager.Popup<MoneyPopup>("EssencePopup").ShopPopup(shop);
	}
	#endregion

	#region [Nep Button Click]
	private void OnClickNepButton() {
		SceneManager.Popup<NepPopup>("NepPopup").ShopPopup(shop);
	}
	#endregion

	#region [Bait Button Click]
	private void OnClickBaitButton() {
		SceneManager.ShowPanel("BaitShopPanel");
	}
	private bool OnErrorCharge(int code, string msg) {
		SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, msg);
		return true;
	}
	#endregion
	#region Charge

	private IEnumerator ChargeEssence() {
		SceneManager.Popup("LoadingPopup").Show();
		Player player = SessionUtil.FindPlayer();
		// The animation length scales with the missing essence. For example, 30 of 100 gives 1.5 ×
		// 0.7 = 1.05 s, and a full bar gives 0 s.
		float duration = 1.5f * (1f - (float)player.essence / (float)player.maxEssence); 
		yield return StartCoroutine(ApiRequestFactory.ChargeEssence(shop.essenceProduct.productNum).Send(
			() => {
				SceneManager.HeaderPanel.AnimateLastChange(duration);
				SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "CHARGE_ESSENCE_SUCCESS");
			}, OnErrorCharge
		));

		// The popups are hidden only at the end of the frame after the request finishes.
		yield return new WaitForEndOfFrame();

		SceneManager.Popup("LoadingPopup").Hide();
		SceneManager.Popup("EssencePopup").Hide();
	}

	#endregion
	
}
