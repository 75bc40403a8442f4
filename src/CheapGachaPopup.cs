/*
 * Drives a slide-in gacha popup with a single-pull button and an optional multi-pull button, both
 * reporting a pull count to the parent object through an OnClickGacha message. SetButton lays out
 * the buttons from the available gacha amount and the product price. Show and Hide play the
 * TweenPosition forward or back, and OnFinishAnimation deactivates the object only after a hide.
 */
using UnityEngine;
using Zenrilin.Model;

public class CheapGachaPopup : MonoBehaviour {

	int gachaMin = 1;
	int gachaMax = 1;

	private bool isShow = false;

	/// <summary>
	/// Button1's layout position, captured the first time Button2 is hidden so it can be restored
	/// when Button2 comes back.
	/// </summary>
	private Vector3? button1Position = null;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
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
		if(false == isShow)
			gameObject.SetActive(false);
	}

	public void SetButton(int gacha, Product product)
	{
		if(null == product)
			throw new System.Exception("null product");

		int price = product.price;

		Transform button1 = transform.FindChild("Button1/Label");
		button1.GetComponent<UILabel>().text = price.ToString("N0");

		// Fewer than two pulls affordable leaves only Button1, moved to the centre, e.g. gacha 250
		// with price 150 gives 250 < 300.
		if(gacha < price * 2)
		{
			transform.FindChild("Button2").gameObject.SetActive(false);
			if(null == button1Position)
				button1Position = transform.FindChild("Button1").localPosition;
			transform.FindChild("Button1").localPosition = new Vector3(0, -151, -5);
			return ;
		}

		transform.FindChild("Button2").gameObject.SetActive(true);
		if(null != button1Position)
			transform.FindChild("Button1").localPosition = button1Position.Value;

		// Integer division capped at 10: gacha 1000 with price 150 gives 6 pulls costing 900, and
		// gacha 5000 gives 10.
		int multiple = gacha / price;
		multiple = Mathf.Min(10, multiple);

		int totalPrice = multiple * price;

		Transform button2 = transform.FindChild("Button2/Label");
		button2.GetComponent<UILabel>().text = totalPrice.ToString("N0");

		Transform button2Label = transform.FindChild("Button2/LabelCaption");
		button2Label.GetComponent<UILabel>().text = 
			string.Format(Localization.instance.Get("GACHA_NORMAL_AUTO"), multiple);

		gachaMax = multiple;
	}

	public void OnClickButton1()
	{
		OnClickButton(1);
	}

	public void OnClickButton2()
	{
		OnClickButton(gachaMax);
	}

	public void OnClickButton(object obj)
	{
		gameObject.transform.parent.gameObject.SendMessage("OnClickGacha", obj);
	}
}
