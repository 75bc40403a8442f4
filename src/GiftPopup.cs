using UnityEngine;
using System;
using Zenrilin.Model;
using System.Collections.Generic;


public class GiftPopup : CommonPopup {

	public GameObject tutorialGacha;
	public GameObject TalroLiaGift;
	
	static Dictionary<string, int> air;


    /// <summary>
    /// Only "tutorial" and "talrolia" set the two panels; any other type leaves both panels in
    /// their previous state and still shows the popup.
    /// </summary>
    public void ShowGift(string type, Action onCloseAction)
	{
		switch(type){

		case "tutorial":
			tutorialGacha.SetActive (true);
			TalroLiaGift.SetActive (false);
			break;

		case "talrolia":
			tutorialGacha.SetActive (false);
			TalroLiaGift.SetActive (true);
			break;
		}



		Show (onCloseAction, null);
	}
}
