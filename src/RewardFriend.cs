/*
 * Shows four referral reward tiers and claims the unlocked, unclaimed ones. Initialize colours
 * each tier by whether its level, (index+1)*10, is in recommenderLevelList. When the tab is
 * selected and any tier is claimable, Initialize starts TakeGift. TakeGift requests each tier in
 * turn, waits for each reply, marks taken tiers through onClosePopup, and shows the total money in
 * one popup at the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Support;

public class RewardFriend : MonoBehaviour {
	[Serializable]
	public class GiftReward {
		public UISprite bg;
		public UISprite nepIcon;
		public UILabel titleLabel;
		public UILabel countLabel;
		public GameObject alreadyGot;
	}
	
	public GiftReward[] gifts;
	public UILabel userCount;
	private FriendsList friendList;
	private bool selected;
	
	private Color disabledColor1 = new Color(118 / 255f, 118 / 255f, 118 / 255f, 255);
	private Color disabledColor2 = new Color(142 / 255f, 142 / 255f, 142 / 255f, 255);
	
	private Color disabledLabelColor1 = new Color(152 / 255f, 152 / 255f, 152 / 255f, 255);
	private Color disabledLabelColor2 = new Color(141 / 255f, 141 / 255f, 141 / 255f, 255);
	private Color enabledLabelColor1 = new Color(247 / 255f, 210 / 255f, 96 / 255f, 255);
	private Color enabledLabelColor2 = new Color(255 / 255f, 238 / 255f, 8 / 255f, 255);
	
	private List<GatcharResult> giftTaken = new List<GatcharResult>();

	/// <summary>
	/// Tier i is claimable when recommendCount reaches levelsPerCount[i] and level (i+1)*10 is not
	/// in the list; claimed tiers are drawn in the disabled colours.
	/// </summary>
	public void Initialize(FriendsList list) {
		friendList = list;
		int[] levelsPerCount = { 1, 10, 20, 40 };
		if (list != null) {
			userCount.text = list.recommendCount.ToString("N0");
			
			bool newReward = false;
			
			for (int i = 0; i < gifts.Length; ++i) {
				int rewardLevel = (i + 1) * 10;
				bool already = list.recommenderLevelList != null && list.recommenderLevelList.Contains(rewardLevel);
				if (list.recommendCount >= levelsPerCount[i]
					&& !already) {
					newReward = true;
				}

				gifts[i].alreadyGot.SetActive(already);

				gifts[i].bg.color = (already) ? disabledColor1 : Color.white;
				gifts[i].nepIcon.color = (already) ? disabledColor2 : Color.white;
				gifts[i].titleLabel.color = (already) ? disabledLabelColor1 : enabledLabelColor1;
				gifts[i].countLabel.color = (already) ? disabledLabelColor2 : enabledLabelColor2;
			}
			
			// Claiming starts only for a selected tab; otherwise only the colours are updated.
			if (isSelected) {
				gameObject.SetActive(true);
				if (newReward) {
					StartCoroutine(TakeGift());
				}
			}
		} else {
			gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Clicks stay disabled for the whole sequence and are turned back on after the last tier.
	/// </summary>
	private IEnumerator TakeGift() {
		giftTaken.Clear();
		
		SceneManager.Instance.EnableClick(false);
		for (int i = 0; i < 4; ++i) {
			int selected = OnClickGift(i + 1);
			
			if (selected > 0) {
				bool taken = false;
				
				// Yielding on the request's coroutine makes the loop read taken only after the
				// reply. taken is true only when the reply holds at least one result.
				yield return StartCoroutine(ApiRequestFactory.RequestReward(selected)
					.Send<List<GatcharResult>>( r => {
					    if (r != null) {
							giftTaken.AddRange(r);
							taken = (r.Count > 0);
						}
				}, onError));

				if (taken) {
					onClosePopup(i + 1);
					yield return new WaitForSeconds(0.5f);
				}
			}
		}
		SceneManager.Instance.EnableClick(true);

		if (giftTaken.Count > 0) {
			int moneyAmount = 0;
			giftTaken.ForEach(g => moneyAmount += g.resultMoneyAmount);
			
			SceneManager.Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, string.Format(Localization.Localize("FRD_REWARD_TAKE_COMPLETE"), moneyAmount));
		}
	}
	
	/// <summary>
	/// Returns the level to request, or 0 when there is no list, the tier is claimed, or it is not
	/// reached. Example: with 15 referrals, idx 2 needs 10 and returns 20, while idx 3 needs 20 and
	/// returns 0.
	/// </summary>
	private int OnClickGift(int idx) {
		int[] levelsPerCount = { 1, 10, 20, 40 };

		if (friendList != null) {
			int rewardLevel = idx * 10;
			bool already = friendList.recommenderLevelList != null && friendList.recommenderLevelList.Contains(rewardLevel);
			if (already)
				return 0;
			
			if (friendList.recommendCount < levelsPerCount[idx - 1])
				return 0;
			
			return rewardLevel;
		}
		
		return 0;
	}
	
	/// <summary>
	/// Marks a tier claimed on screen and adds its level to the cached list, so OnClickGift and the
	/// panel's badge check skip it afterwards. Only indexes 1 to 4 that exist in gifts are
	/// accepted.
	/// </summary>
	private void onClosePopup(int requestedIndex) {
		if (Mathf.Clamp (requestedIndex, 1, 4) == requestedIndex && requestedIndex <= gifts.Length)	{
			gifts[requestedIndex - 1].alreadyGot.SetActive(true);
			
			gifts[requestedIndex - 1].bg.color = disabledColor1;
			gifts[requestedIndex - 1].nepIcon.color = disabledColor2;
			gifts[requestedIndex - 1].titleLabel.color = disabledLabelColor1;
			gifts[requestedIndex - 1].countLabel.color = disabledLabelColor2;
			
			if (friendList != null) {
				int rewardLevel = requestedIndex * 10;
				if (friendList.recommenderLevelList == null) {
					friendList.recommenderLevelList = new List<int>();
				}
				if (!friendList.recommenderLevelList.Contains(rewardLevel)) {
					friendList.recommenderLevelList.Add(rewardLevel);
				}
			}
		}
		requestedIndex = 0;
	}
	
	private bool onError(int code, string msg) {
		SceneManager.Instance.EnableClick(true);
		return false;
	}
	
	public bool isSelected {
		get {
			return selected;
		}
		set {
			selected = value;
			if (!selected) {
				gameObject.SetActive(false);
			}
		}
	}
}
