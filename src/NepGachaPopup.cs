/*
 * Slide-in list of NEP gacha banners. SetProducts adds one banner button per product to the grid,
 * each wired to call OnClickButton here, which relays the product to the parent's OnClickGacha.
 * Hide plays the tween backward. When the popup is hidden, OnFinishAnimation destroys all banners
 * and deactivates the object, so each new showing needs another SetProducts.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;

public class NepGachaPopup : MonoBehaviour
{
	public GameObject bannerPrefab;
	public GameObject GridPanel;
	public GameObject DragablePanel;
	bool isShow = false;
	Vector3 prevPosition;
	void Start()
	{
		prevPosition = DragablePanel.transform.localPosition;
	}

	public void SetProducts(List<Product> productSales)
	{
		foreach (Product product in productSales)
		{
			GetBanner(product);
		}

		UIGrid grid = GridPanel.GetComponent<UIGrid>();
		// Asks the grid to lay out on its next update instead of at once.
		grid.repositionNow = true;
	}

	private GameObject GetBanner(Product product)
	{
		GameObject obj = NGUITools.AddChild(GridPanel, bannerPrefab);
		NepGachaBannerButton btn = obj.GetComponent<NepGachaBannerButton>();
		btn.target = this.gameObject;
		btn.functionName = "OnClickButton";
		// Set last, because the setter fills the banner's labels right away.
		btn.GatcharProductSales = product;

		return obj;
	}

	// 네프젬가챠 버튼을 클릭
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

	public void OnFinishAnimation()
	{
		// Does nothing after the show direction; only the hide direction clears the banners.
		if (isShow == false)
		{
			foreach (NepGachaBannerButton obj in GridPanel.GetComponentsInChildren<NepGachaBannerButton>())
			{
				NGUITools.Destroy(obj.gameObject);
			}
			gameObject.SetActive(false);
		}
	}

	public void OnClickButton(object obj)
	{
		transform.parent.gameObject.SendMessage("OnClickGacha", obj, SendMessageOptions.RequireReceiver);
	}
}
