/*
 * Shows one gacha product as a banner button and reports clicks to a configured target. Assigning
 * GatcharProductSales stores the product and updates the currency icons and labels, so it has to
 * happen before Start. Start then loads the banner image from the product's URL, or shows the
 * default banner when the URL is empty. A click sends the held product to target's functionName
 * without requiring a receiver.
 */
using System.Collections;
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Support;

public class NepGachaBannerButton : MonoBehaviour
{
	public GameObject target;
	public string functionName;
	public UILabel descriptionLabel;
	public UILabel priceLabel;
	public GameObject spriteNep;
	public GameObject spriteGacha;
	public GameObject banner;
	public GameObject defaultBanner;

	// holding product
	Product product;
	public Product GatcharProductSales
	{
		get { return product; }
		set
		{
			product = value;
			// Only the icon that matches the product's currency is shown; other money types leave
			// both icons hidden.
			NGUITools.SetActive(spriteNep, product.priceMoneyType == MoneyType.NEP);
			NGUITools.SetActive(spriteGacha, product.priceMoneyType == MoneyType.GATCHAR_POINT);
			descriptionLabel.text = string.Format("{0}", product.name);
			priceLabel.text = string.Format("{0}", product.price);
		}
	}

	IEnumerator Start()
	{
		if (product != null)
		{
			if (!string.IsNullOrEmpty(product.imgUrl))
			{
				StartCoroutine(ApiRequestFactory.GetBannerImage(product.imgUrl).GetBinary(onLoadBinary, null, null));
			}
			defaultBanner.SetActive(string.IsNullOrEmpty(product.imgUrl));
		}
		yield return null;
	}

	void onLoadBinary(byte[] data)
	{
		var tex = new Texture2D(435, 182, TextureFormat.ARGB32, false);
		// LoadImage replaces the initial 435x182 size with the size of the decoded image.
		tex.LoadImage(data);
		banner.renderer.material.mainTexture = tex;
		banner.renderer.material.shader = Shader.Find("Unlit/Premultiplied Colored");
	}

	// Gacha button clicked
	public void OnClickButton()
	{
		if (target != null && !string.IsNullOrEmpty(functionName))
		{
			target.SendMessage(functionName, product, SendMessageOptions.DontRequireReceiver);
		}
	}
}
