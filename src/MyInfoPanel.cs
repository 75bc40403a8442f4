/*
 * Runs the player info screen and its tier-up flow. Start waits for SceneManager, fetches
 * PlayerInfo, shows the normal or upgraded character, fills the ReportPrinter and the upgrade
 * labels, then reports load complete. The upgrade handlers read the playerInfo set there. Upgrade
 * opens the popup while the printer retracts, OK checks money and sends the TierUp request, and
 * its completion leads to the main scene with tierupComplete.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenrilin;
using Zenrilin.Support;
using Zenrilin.Model;
using Zenrilin.Model.SmartAdvice;
using Zenrilin.Util;

public class MyInfoPanel : PanelBase {
	
	[System.Serializable]
    public class UpgradeLabels
    {
		public UILabel nextTune;
		public UILabel nextEssence;
		public UILabel themeName;
		public UILabel upgradePrice;
    }
	
	public GameObject normalCharacter;
	public GameObject upgradeCharacter;
	
	public GameObject upgradePopup;
	public GameObject upgradeButton;
	
	public UpgradeLabels upgradeLabels;
	public AudioClip upgradeCompleteSound;
	
	
	private ReportPrinter reportPrinter;
	
    private PlayerInfo playerInfo;
	
#region Actions
    void Awake()
    {
		// Expects a child named ReportPrinter that carries this component.
		reportPrinter = transform.FindChild("ReportPrinter").GetComponent<ReportPrinter>();
    }

    IEnumerator Start()
    {
		Debug.Log("start");
		// Polls once per frame until the base class exposes SceneManager.
		while (SceneManager == null) {
			yield return null;
		}
		
        yield return StartCoroutine(
            ApiRequestFactory.GetPlayerInformation().Send<PlayerInfo>(
            r =>
            {
                playerInfo = r;
            })
        );
		
		// Exactly one of the two characters is active, chosen by tierUp.
		NGUITools.SetActive(normalCharacter, !playerInfo.tierUp);
		NGUITools.SetActive(upgradeCharacter, playerInfo.tierUp);
		
		yield return StartCoroutine(reportPrinter.SetInformation(playerInfo));
		yield return StartCoroutine(SetUpgradePopup());
		SceneManager.LoadComplete();
		SceneManager.SmartAdviceOnEnter();
    }
	
	public override void Show(params object[] param)
	{
		base.Show(param);
	}
	
	void OnClickUpgrade() {
		if(!playerInfo.tierUp) return;
		StartCoroutine(ShowUpgradePopup());
	}
	
	void OnClickCancel() {
		StartCoroutine(HideUpgradePopup());
	}
	
	void OnClickOk() {
		Player player = SessionUtil.FindPlayer();
		if(player == null) return;
		
		// Without enough of the tier-up currency, the charge popup for that money type opens and
		// no request is sent.
		if(!player.HasMoney(playerInfo.tierUpMoneyType, playerInfo.tierUpCost)) {
			SceneManager.PopupChargeMoney(playerInfo.tierUpMoneyType);
			return;
		}
		
		SceneManager.Popup("LoadingPopup").Show();
		StartCoroutine(ApiRequestFactory.TierUp().Send<object>(OnCompleteTierUp));
	}
	
	void OnCompleteTierUp(object ret) {
		SceneManager.Popup("LoadingPopup").Hide();
		if(upgradeCompleteSound != null) NGUITools.PlaySound(upgradeCompleteSound);
		// Whether smart advice or the alert follows, closing it leads to the same scene change;
		// the alert is used only when SmartAdviceOnAny returns false.
		SceneManager.onCloseSmartAdviceEvent += (SmartAdvice advice) => {
			SceneManager.GoToScene("main", "tierupComplete");
		};
		
		if(!SceneManager.SmartAdviceOnAny(CheckPoint.COMPLETE_TIER_UP))
		{
			SceneManager.ShowAlert("MYINFO_TIERUP", () => {
				SceneManager.GoToScene("main", "tierupComplete");
			});
		}
	}
#endregion
	
#region Events
#endregion
	
	IEnumerator SetUpgradePopup() {
		Player player = SessionUtil.FindPlayer();
		
		// N0 adds group separators and drops decimals, so 12000 and 15000 give 12,000 ▶ 15,000
		// (culture permitting), with the second value wrapped in NGUI color markup.
		upgradeLabels.nextTune.text = string.Format("{0:N0} ▶ [f9d762]{1:N0}", player.maxTune, playerInfo.nextTierMaxTune);
		upgradeLabels.nextEssence.text = string.Format("{0:N0} ▶ [f9d762]{1:N0}", player.maxEssence, playerInfo.nextTierEssenceTune);
		upgradeLabels.themeName.text = string.Format("{0}", playerInfo.openThemeName);
		upgradeLabels.upgradePrice.text = string.Format("{0:N0}", playerInfo.tierUpCost);
		
		yield break;
	}
	
	/// <summary>
	/// Retracts the printer, hides the upgrade button and plays every tweener on the popup forward;
	/// HideUpgradePopup plays them in reverse and restores both.
	/// </summary>
	IEnumerator ShowUpgradePopup() {		
		reportPrinter.Popdown();
		NGUITools.SetActive(upgradeButton, false);
		
		foreach (var tw in upgradePopup.GetComponents<UITweener>())
		{
			tw.enabled = true;
			tw.Play(true);
		}
		NGUITools.SetActive(upgradePopup, true);
		yield break;
	}
	
	IEnumerator HideUpgradePopup() {
		foreach (var tw in upgradePopup.GetComponents<UITweener>())
			{
				tw.enabled = true;
				tw.Play(false);
			}
		NGUITools.SetActive(upgradeButton, true);
		reportPrinter.Popup();
		
		yield break;
	}
	
}
