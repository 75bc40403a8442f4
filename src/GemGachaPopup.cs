/*
 * Fills a slide-in gacha panel with up to four purchase buttons from a GatcharProduct and forwards
 * button clicks upward. SetButton must run before any click handler, because it stores the point
 * balance, the gacha-point product and the price-sorted NEP products that the handlers read. Each
 * click builds a GemPurchaseForm and sends it to the parent object's OnClickGacha through
 * SendMessage, which requires a receiver. Show and Hide run the attached TweenPosition forward or
 * backward.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;

public class GemGachaPopup : MonoBehaviour
{

	bool isShow = false;

	int gachaPoint;
	// gacha button product
	Product gachaGemProduct;
	// vip gatchar product
	List<Product> premiumGemProducts;
	/// <summary>
	/// Quantity for the multi-pull button; it stays 1 unless SetButton shows Button2.
	/// </summary>
	int gachaMax = 1;

	public void Show()
	{
		isShow = true;
		gameObject.SetActive(true);
		GetComponent<TweenPosition>().Play(true);
	}

	public void Hide()
	{
		isShow = false;
		GetComponent<TweenPosition>().Play(false);
	}

	public void SetProducts()
	{

	}

	public void SetButton(int gacha, GatcharProduct product)
	{
		if (product == null)
		{
			throw new Exception("?");
		}
		gachaPoint = gacha;
		int count = product.gemGatchars.Count;

		if (product.gemGatchars != null)
		{
			// Takes the first product priced in gacha points; if none is found and none was set
			// before, the method returns below without touching any label.
			if (product.gemGatchars.Find(m => m.priceMoneyType == MoneyType.GATCHAR_POINT) != null)
			{
				gachaGemProduct = product.gemGatchars.Find(m => m.priceMoneyType == MoneyType.GATCHAR_POINT);
			}
		}

		if (gachaGemProduct == null) return;

		count++; // it consist gem gatchar button + premium gatchar button
		int gachaPrice = gachaGemProduct.price;
		transform.FindChild("Grid/Button1/Label").GetComponent<UILabel>().text = gachaPrice.ToString("N0");
		// The multi-pull Button2 appears only when the balance covers at least two pulls;
		// otherwise it is hidden and taken out of the visible-button count.
		if (gacha < gachaPrice * 2)
		{
			transform.FindChild(string.Format("Grid/Button2")).gameObject.SetActive(false);
			count--;
			transform.FindChild("Grid/Button1/LabelCount").GetComponent<UILabel>().text = gachaGemProduct.description + " " + string.Format(Localization.instance.Get("BAIT_COUNT"), gachaGemProduct.amount);
		}
		else
		{
			// Caps the multi-pull at 10: with 2500 points and a price of 300, cnt = min(10, 8) =
			// 8, and the label shows 2,400.
			int cnt = Mathf.Min(10, gacha / gachaPrice);
			int totalPrice = cnt * gachaPrice;
			transform.FindChild("Grid/Button2/Label").GetComponent<UILabel>().text = totalPrice.ToString("N0");
			transform.FindChild("Grid/Button2/LabelCount").GetComponent<UILabel>().text = gachaGemProduct.description + " " + string.Format(Localization.instance.Get("BAIT_COUNT"), cnt);
			transform.FindChild(string.Format("Grid/Button2")).gameObject.SetActive(true);
			gachaMax = cnt;
		}

		if (product.gemGatchars.FindAll(m => m.priceMoneyType == MoneyType.NEP) != null)
		{
			premiumGemProducts = product.gemGatchars.FindAll(m => m.priceMoneyType == MoneyType.NEP);
			// Ascending by price, so Button3 gets the cheapest NEP product and Button4 the next;
			// the indexing below needs at least two NEP products.
			premiumGemProducts.Sort((a, b) => { return (a.price < b.price) ? -1 : ((a.price == b.price) ? 0 : 1); });
		}
		transform.FindChild("Grid/Button3/Label").GetComponent<UILabel>().text = premiumGemProducts[0].price.ToString("N0");
		transform.FindChild("Grid/Button3/LabelCount").GetComponent<UILabel>().text = premiumGemProducts[0].description;
		transform.FindChild("Grid/Button4/Label").GetComponent<UILabel>().text = premiumGemProducts[1].price.ToString("N0");
		transform.FindChild("Grid/Button4/LabelCount").GetComponent<UILabel>().text = premiumGemProducts[1].description;

		transform.FindChild("Grid").GetComponent<UIGrid>().Reposition();
		// Moves the grid by the number of visible buttons: with three products and Button2 shown,
		// count is 4 and y is 120; with Button2 hidden, count is 3 and y is 60.
		transform.FindChild("Grid").transform.localPosition = new Vector3(0, 60 * count - 120, 0);
	}

	void OnClickGachaButton1()
	{
		// Checks the stored balance against one pull and shows the NOT_ENOUGH_GACHA dialog instead
		// of sending when it is short.
		if (gachaPoint < gachaGemProduct.price)
		{
			SceneManager.Instance.Popup<CommonPopup>("CommonPopup").Show(CommonPopup.ButtonType.OK, "NOT_ENOUGH_GACHA");
			return;
		}
		OnClickGemNormalGacha(new GemPurchaseForm()
		{
			product = gachaGemProduct,
			amount = 1
		});
	}

	void OnClickGachaButton2()
	{
		// There is no balance check here, because Button2 is visible only after SetButton found
		// points for at least two pulls.
		OnClickGemNormalGacha(new GemPurchaseForm()
		{
			product = gachaGemProduct,
			amount = gachaMax
		});
	}

	void OnClickGemNormalGacha(object obj)
	{
		transform.parent.gameObject.SendMessage("OnClickGacha", obj, SendMessageOptions.RequireReceiver);
	}

	void OnClickNepButton1()
	{
		// Sends the cheaper sorted NEP product, index 0, with amount 1; the second NEP button
		// sends index 1.
		transform.parent.gameObject.SendMessage("OnClickGacha", new GemPurchaseForm()
		{
			product = premiumGemProducts[0],
			amount = 1
		}, SendMessageOptions.RequireReceiver);
	}

	void OnClickNepButton2()
	{
		transform.parent.gameObject.SendMessage("OnClickGacha", new GemPurchaseForm()
		{
			product = premiumGemProducts[1],
			amount = 1
		}, SendMessageOptions.RequireReceiver);
	}
}
