/*
 * Shows one player row in the recommendation or search list. SetRecommendInfomation fills the
 * labels from a FriendRecommends, including a relative last-connection time. The info and add
 * buttons raise events that pass the row itself to the panel. MakeDisable greys the row and
 * removes the add button's collider once a request has been sent.
 */
using System;
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Util;

public class FriendSearchBar : MonoBehaviour {
	public event Action<FriendSearchBar> onClickInformation;
	public event Action<FriendSearchBar> onClickConfirm;
	
	public UILabel recommendTypeLabel;
	public UILabel nicknameLabel;
	public UILabel friendTypeLabel;
	public UILabel connectTimeLabel;
	public UILabel starLabel;
	public UILabel buttonLabel;
	public GameObject addButton;
	public GameObject infoButton;
	public UISprite backgroundSprite;
	
	public FriendRecommends friend;
	
	public void SetRecommendInfomation(FriendRecommends value) {
		friend = value;
		
		// The revive tag is written only for counts 1 to 5; otherwise the label keeps whatever
		// text it had.
		if (starLabel != null && friend.reviveCount > 0 && friend.reviveCount < 6) {
			starLabel.text = "[R" + friend.reviveCount + ":]";
		}
		
		nicknameLabel.text = friend.nickname;
		friendTypeLabel.text = Localization.Localize(friend.recommend ? "FRD_TYPE_RECOMMENDER" : "FRD_TYPE_NORMAL");
		recommendTypeLabel.text = Localization.Localize((friend.searchType == FriendSearchType.SYSTEM) ? "FRD_RESULT_SYSTEM" : "FRD_RESULT_SEARCH");
		
        // A negative timestamp shows the unknown-time text.
        if (value.updateDtm >= 0)
        {
            DateTime updateDate = value.updateDtm.JavaTimeStampToDateTime();
            TimeSpan dateDiff = System.DateTime.Now - updateDate;

            // A time in the future or within the last 60 seconds shows the "now" text.
            if (dateDiff.Ticks <= 0 || dateDiff.TotalSeconds <= 60)
            {
                connectTimeLabel.text = Localization.Localize("FRD_TIME_NOW");
            }
            else
            {
                //1일 이상 지남.
                if (dateDiff.Days > 0)
                {
                    // Example: 1 day 5 hours 30 minutes gives the floored day count 1, the hour
                    // component 5, and the description text.
                    connectTimeLabel.text = String.Format("{0}{1} {2}",
                                                          String.Format("{0:N0}{1} ", Mathf.FloorToInt((float)dateDiff.TotalDays), Localization.Localize("FRD_TIME_DAY")),
                                                          String.Format("{0}{1}", dateDiff.Hours, Localization.Localize("FRD_TIME_HOUR")),
                                                          Localization.Localize("FRD_TIME_DESC")
                                                          );
                }
                else
                {
                    // Example: 2h15m gives the hours part "2" and minutes 15; 45 minutes gives an
                    // empty hours part, so only minutes are shown.
                    connectTimeLabel.text = String.Format("{0}{1} {2}",
                                                          ((dateDiff.TotalHours >= 1) ? String.Format("{0:N0}{1} ", Mathf.FloorToInt((float)dateDiff.TotalHours), Localization.Localize("FRD_TIME_HOUR")) : String.Empty),
                                                          String.Format("{0}{1}", dateDiff.Minutes, Localization.Localize("FRD_TIME_MIN")),
                                                          Localization.Localize("FRD_TIME_DESC")
                                                          );
                }
            }
        }
        else
        {
            connectTimeLabel.text = Localization.Localize("FRD_TIME_UNKNOWN");
        }
	}
	
	public void MakeDisable() {
		buttonLabel.text = Localization.Localize("FRD_INVITE_COMPLETE");
		Color c = new Color(0.7372549f, 0.7372549f, 0.7372549f, 255);
		backgroundSprite.color = c;
		buttonLabel.color = c;
		// Removing the collider stops the add button from receiving further clicks.
		BoxCollider bc = addButton.GetComponent<BoxCollider>();
		if (bc != null) {
			Destroy (bc);
		}
	}
	
	/// <summary>
	/// The event is raised only when data is set and at least one handler is attached.
	/// </summary>
	private void onClickInfoButton() {
		if (friend != null && onClickInformation != null) {
			onClickInformation(this);
		}
	}
	
	private void onClickConfirmButton() {
		if (friend != null && onClickConfirm != null) {
			onClickConfirm(this);
		}
	}
}
