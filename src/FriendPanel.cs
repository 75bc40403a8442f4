/*
 * Runs a four-tab friends screen. Tab one lists friends, tab two shows referral rewards, tab three
 * shows invites, and tab four lists recommended or searched players. Every server call goes
 * through the LoadingPopup's ShowProgress with a success callback and onErrorApi, and clicks are
 * disabled before each call and turned back on in the callback. Row buttons raise events that land
 * in handlers here. The bar that started an action is kept in friendbarLastAccess or
 * friendSearchBarLastAccess until its reply arrives. Loaded lists are cached in friendsList and
 * friendRecommends, handed to the child tab components, and then rebuilt as rows under listGrid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;

public class FriendPanel : PanelBase {
	/// <summary>
	/// Seconds that must pass before clicking tab four fetches recommendations again instead of
	/// reusing the cached list.
	/// </summary>
	private const float RefreshThreshold = 5;
	
	public UIDraggablePanel listDragPanel;
	public UIGrid listGrid;
	public GameObject friendBarPrefab;
	public GameObject friendSearchBarPrefab;
	
	public UICheckbox[] checkboxes;
	public GameObject newRewardObject;
	
	public ManageFriend manageFriend;
	public RewardFriend rewardFriend;
	public InviteFriend inviteFriend;
	public SearchFriend searchFriend;
	
	public GameObject noFriendsObject;
	
	private FriendsList friendsList;
	/// <summary>
	/// Friend row whose action is waiting for a server reply or a popup answer; each reply handler
	/// and onErrorApi set it back to null.
	/// </summary>
	private FriendBar friendbarLastAccess;
	
	private List<FriendRecommends> friendRecommends;
	private FriendSearchBar friendSearchBarLastAccess;
	/// <summary>
	/// Time.time of the last forced recommendation fetch; zero means none has happened yet.
	/// </summary>
	private float lastRecommendRefreshTime;
	
	private int prevTabIndex;

	/// <summary>
	/// Waits one frame at a time until SceneManager is available, because the first refresh calls
	/// into it; then it hooks the search event and opens tab one.
	/// </summary>
	private IEnumerator Start() {
		while (SceneManager == null) yield return null;
		
		searchFriend.onSearchNickname += onSearchNickname;
		
		// OnClickTab1 only acts while this box is checked, so the box is set first.
		checkboxes[0].isChecked = true;
		OnClickTab1();
	}
	
	public override void Show (params object[] param) {
		base.Show (param);
	}

    private void OnChangeTab(int index) {
		if (index != this.prevTabIndex) {
		}
	}
	
	/// <summary>
	/// When a tab is unchecked, its rows are destroyed so they do not stay visible under the next
	/// tab.
	/// </summary>
	private void OnActivateTab1(bool isChecked) {
		if (isChecked) {
			this.OnChangeTab(1);
			manageFriend.isSelected = true;
		} else {
			noFriendsObject.SetActive(false);
			manageFriend.isSelected = false;
			ClearFriendList();
		}
	}
	
	private void OnActivateTab2(bool isChecked) {
		if (isChecked) {
			this.OnChangeTab(2);
			rewardFriend.isSelected = true;
			
			// With force false, the cached list is reused if one is loaded, so a server request is
			// only made when nothing is cached.
			RefreshFriendsList(false);
			
			newRewardObject.SetActive(false);
		} else {
			rewardFriend.isSelected = false;
		}
	}
	
	private void OnActivateTab3(bool isChecked) {
		if (isChecked) {
			this.OnChangeTab(3);
			inviteFriend.isSelected = true;
		} else {
			inviteFriend.isSelected = false;
		}
	}
	
	private void OnActivateTab4(bool isChecked) {
		if (isChecked) {
			this.OnChangeTab(4);
			searchFriend.isSelected = true;
		} else {
			searchFriend.isSelected = false;
			ClearFriendList();
		}
	}
	
	/// <summary>
	/// Tab one always reloads the friend list from the server, even when a list is cached.
	/// </summary>
	private void OnClickTab1() {
		if (checkboxes[0].isChecked) {
			ClearFriendList();
			RefreshFriendsList(true);
		}
	}

	private void OnClickTab4() {
		if (checkboxes[3].isChecked) {
			ClearFriendList();
			// Example with a threshold of 5: a fetch at 12.0 and a click at 15.0 gives 3, so the
			// cache is replayed; a click at 17.5 gives 5.5, so a new fetch runs and 17.5 is
			// stored. The <= 0 test covers the first visit.
			if(this.lastRecommendRefreshTime <= 0 || Time.time - this.lastRecommendRefreshTime >= RefreshThreshold) {
				this.lastRecommendRefreshTime = Time.time;
				RefreshRecommendList(true);
			} else {
				RefreshRecommendList(false);
			}
		}
	}
	
	/// <summary>
	/// Children are destroyed from the last index down, so each index stays valid whatever happens
	/// to the child count during the loop.
	/// </summary>
	private void ClearFriendList() {
		for (int i = listGrid.transform.childCount - 1; i >= 0; --i)
			Destroy(listGrid.transform.GetChild(i).gameObject);
	}
	
	/// <summary>
	/// A null cache leaves the grid empty with the no-friends object hidden. After the rows are
	/// added, the grid is laid out, the scroll is reset, and a further reposition is requested for
	/// the grid's next update.
	/// </summary>
	private void InitializeRecommendList() {
		noFriendsObject.SetActive(false);
		
		if (this.friendRecommends == null)
			return;
		
		foreach (FriendRecommends f in this.friendRecommends) {
			AddRecommendFriend(f);
		}
		
		listGrid.Reposition();
		
		listDragPanel.ResetPosition();
		listGrid.repositionNow = true;
	}
	
	/// <summary>
	/// Rebuilds friend rows from the cached friendsList and sets the reward badge and the
	/// no-friends object.
	/// </summary>
	private void InitializeFriendList() {
		if (friendsList == null)
			return;
		
		int[] levelsPerCount = { 1, 10, 20, 40 };
		int recommendCount = friendsList.recommendCount;
		bool newReward = false;
		
		// Tier i unlocks at levelsPerCount[i] referrals and counts as claimed when (i+1)*10 is in
		// recommenderLevelList. Example: recommendCount 12 with list {10}: tier 0 is claimed, and
		// tier 1 needs 10 with level 20 unclaimed, so the badge shows. RewardFriend uses the same
		// table.
		for (int i = 0; i < levelsPerCount.Length; ++i) {
			int level = (i + 1) * 10;
			if (recommendCount >= levelsPerCount[i] && (friendsList.recommenderLevelList == null || !friendsList.recommenderLevelList.Contains(level))) {
				newReward = true;
				break;
			}
		}
		newRewardObject.SetActive(newReward);
		
		// A null list counts as empty here.
		noFriendsObject.SetActive((friendsList.friendsList == null || friendsList.friendsList.Count <= 0) && (friendsList.pendingList == null || friendsList.pendingList.Count <= 0) && (friendsList.deleteList == null || friendsList.deleteList.Count <= 0));
		
		// Rows go in the order deleting, pending, then normal. Each entry's status is overwritten
		// by the list it came from, and onClickConfirm and onClickDelete branch on that status.
		if (friendsList.deleteList != null) {
			foreach (Friends f in friendsList.deleteList) {
				f.status = FriendStatus.DELETING;
				AddFriend(f);
			}
		}
		
		if (friendsList.pendingList != null) {
			foreach (Friends f in friendsList.pendingList) {
				f.status = FriendStatus.PENDING;
				AddFriend(f);
			}
		}
		
		if (friendsList.friendsList != null) {
			foreach (Friends f in friendsList.friendsList) {
				f.status = FriendStatus.NORMAL;
				AddFriend(f);
			}
		}
		
		listDragPanel.ResetPosition();
		listGrid.Reposition();
	}
	
	/// <summary>
	/// Search input is ignored unless tab four is checked.
	/// </summary>
	private void onSearchNickname(string nick) {
		if (!checkboxes[3].isChecked)
			return;
		
		ClearFriendList();
		SearchFriends(nick);
	}
	
	private void AddRecommendFriend(FriendRecommends friend) {
		FriendSearchBar bar = NGUITools.AddChild(listGrid.gameObject, friendSearchBarPrefab).GetComponent<FriendSearchBar>();
		bar.SetRecommendInfomation(friend);
		bar.onClickInformation += onClickRecommendInformation;
		bar.onClickConfirm += onClickRecommendConfirm;
		bar.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// The bar stays inactive while its data and handlers are set, and is activated only at the
	/// end.
	/// </summary>
	private void AddFriend(Friends friend) {
		FriendBar bar = NGUITools.AddChild(listGrid.gameObject, friendBarPrefab).GetComponent<FriendBar>();
		bar.gameObject.SetActive(false);
		bar.SetFriendInfo(friend);
		bar.onClickInformation += onClickInformation;
		bar.onClickSendGacha += onClickSendGacha;
		bar.onClickConfirm += onClickConfirm;
		bar.onClickDelete += onClickDelete;
		bar.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Keeps the row for onConfirmAddFriend, which sends the request only when OK is pressed.
	/// </summary>
	private void onClickRecommendConfirm(FriendSearchBar f) {
		if (f != null && f.friend != null) {
			this.friendSearchBarLastAccess = f;
			SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL,
				string.Format(Localization.Localize("FRD_CONFIRM_ADD_FRIEND"), f.friend.nickname),	onConfirmAddFriend);
		}
	}
	
	private void onConfirmAddFriend() {
		if (this.friendSearchBarLastAccess != null && this.friendSearchBarLastAccess.friend != null) {
			SceneManager.EnableClick(false);
			SceneManager.Popup("LoadingPopup").ShowProgress(ApiRequestFactory.RequestFriend(this.friendSearchBarLastAccess.friend.playerNum), onRequestFriend, onErrorApi);
		}
	}
	
	/// <summary>
	/// A positive int reply means the request was sent, and the row's add button is disabled. Any
	/// other int goes to PopupMessage. A reply that is not an int shows nothing.
	/// </summary>
	private void onRequestFriend(object o) {
		SceneManager.EnableClick(true);
		if (this.friendSearchBarLastAccess != null && this.friendSearchBarLastAccess.friend != null && o is int && (int)o > 0) {
			this.friendSearchBarLastAccess.MakeDisable();
		} else if (o is int){
			PopupMessage((int)o);
		}
		this.friendSearchBarLastAccess = null;
	}
	
	/// <summary>
	/// Maps server failure codes to message keys; any code not listed leaves message null, so no
	/// popup appears.
	/// </summary>
	private void PopupMessage(int o) 
	{
		string message = null;
		switch((int)o)
		{
			case -1003:
				message = "FRD_FAIL_REASON_1";
				break;
			case -1007:
				message = "FRD_FAIL_REASON_7";
				break;
			case -1002:
				message = "FRD_FAIL_REASON_2";
				break;
			case -1001:
				message = "FRD_FAIL_REASON_3";
				break;
			case -1004:
				message = "FRD_FAIL_REASON_4";
				break;
			case -1005:
				message = "FRD_FAIL_REASON_5";
				break;
			case -1006:
				message = "FRD_FAIL_REASON_6";
				break;
		}
		if(!string.IsNullOrEmpty(message))
		{
			SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, message);
		}
	}
	
	private void onClickRecommendInformation(FriendSearchBar f) {
		if (f != null && f.friend != null) {
			FriendInformationPopup(f.friend.playerNum);
		}
	}
	
	private void onClickInformation(FriendBar f) {
		if (f != null && f.friend != null) {
			FriendInformationPopup(f.friend.playerNum);
		}
	}
	
	private void FriendInformationPopup(int friendNum) {
		SceneManager.EnableClick(false);
		SceneManager.Popup("LoadingPopup").ShowProgress(ApiRequestFactory.FriendInfo(friendNum), onInformationFriend, onErrorApi);
	}
	
	/// <summary>
	/// A null result simply turns clicks back on and opens nothing.
	/// </summary>
	private void onInformationFriend(FriendSearch fs) {
		SceneManager.EnableClick(true);
		if (fs == null) {
			return;
		}
		
		SceneManager.ShowPanel("FriendInformationPopup", fs);
	}

	/// <summary>
	/// The confirm button's meaning depends on status: PENDING accepts the request, DELETING
	/// completes the removal through DeleteFriendReal, and NORMAL does nothing.
	/// </summary>
	private void onClickConfirm(FriendBar f) {
		if (f != null && f.friend != null) {
			if (f.friend.status == FriendStatus.PENDING) {
				SceneManager.EnableClick(false);
				this.friendbarLastAccess = f;
				SceneManager.Popup("LoadingPopup").ShowProgress(ApiRequestFactory.AcceptFriend(f.friend.playerNum), onAcceptFriend, onErrorApi);
			} else if (f.friend.status == FriendStatus.DELETING) {
				SceneManager.EnableClick(false);
				this.friendbarLastAccess = f;
				SceneManager.Popup("LoadingPopup").ShowProgress(ApiRequestFactory.DeleteFriendReal(f.friend.playerNum), onDeleteReal, onErrorApi);
			}
		}
	}
	
	/// <summary>
	/// A NORMAL friend cannot be deleted when a deletion already happened today by local date and
	/// this friend's updateDtm is under 7 days old. Example: deleted earlier today and the friend
	/// was updated 3 days ago, so the popup blocks it; if updated 10 days ago, it goes ahead. A
	/// positive reviveCount picks a different confirm text. PENDING rows are rejected instead.
	/// </summary>
	private void onClickDelete(FriendBar f) {
        if (f != null && f.friend != null) {
            if (f.friend.status == FriendStatus.NORMAL)
            {
                DateTime updateDate = f.friend.updateDtm.JavaTimeStampToDateTime();
                TimeSpan dateDiff = System.DateTime.Now - updateDate;

                DateTime lastDeleteDate = Zenrilin.Util.FunctionUtil.JavaTimeStampToDateTime(this.friendsList.friendDeleteDtm);
                if (lastDeleteDate.Date == DateTime.Today && dateDiff.TotalDays < 7)
                {
                    SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "FRD_DELETE_A_FRIEND_A_DAY");
                }
                else
                {
                    this.friendbarLastAccess = f;
                    string key = "FRD_CONFIRM_DELETE_FRIEND";
                    if (f.friend.reviveCount > 0)
                    {
                        key = "FRD_CONFIRM_DELETE_FRIEND_REINCARNATION";
                    }
                    SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL,
                        string.Format(Localization.Localize(key), f.friend.nickname), onConfirmDeleteFriend);
                }
			} else if (f.friend.status == FriendStatus.PENDING) {
				this.friendbarLastAccess = f;
				SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL,
					string.Format(Localization.Localize("FRD_CONFIRM_REJECT_FRIEND"), f.friend.nickname),	onConfirmRejectFriend);
			}
		}
	}
	
	/// <summary>
	/// The status is checked again when OK is pressed, so the call only goes out for a row still in
	/// the NORMAL state.
	/// </summary>
	private void onConfirmDeleteFriend() {
		if (this.friendbarLastAccess != null && this.friendbarLastAccess.friend != null
			&& this.friendbarLastAccess.friend.status == FriendStatus.NORMAL) {
			SceneManager.EnableClick(false);
			SceneManager.Popup("LoadingPopup").ShowProgress(ApiRequestFactory.DeleteFriend(this.friendbarLastAccess.friend.playerNum), onDeleteFriend, onErrorApi);
		}
	}
	
	/// <summary>
	/// Rejecting a pending request calls DeleteFriendReal but replies through onDeleteFriend, so on
	/// success the list is reloaded without the completion popup that onDeleteReal shows.
	/// </summary>
	private void onConfirmRejectFriend() {
		if (this.friendbarLastAccess != null && this.friendbarLastAccess.friend != null
			&& this.friendbarLastAccess.friend.status == FriendStatus.PENDING) {
			SceneManager.EnableClick(false);
			SceneManager.Popup("LoadingPopup").ShowProgress(ApiRequestFactory.DeleteFriendReal(this.friendbarLastAccess.friend.playerNum), onDeleteFriend, onErrorApi);
		}
	}
	
	/// <summary>
	/// Only a true bool reply reloads the list; anything else just releases the stored row.
	/// </summary>
	private void onDeleteFriend(object o) {
		SceneManager.EnableClick(true);
		if (this.friendbarLastAccess != null && this.friendbarLastAccess.friend != null && o is bool && (bool)o) {
			ClearFriendList();
			RefreshFriendsList(true);
		}
		this.friendbarLastAccess = null;
	}
	
	/// <summary>
	/// Sending is allowed only for NORMAL friends whose leftTime is zero or less.
	/// </summary>
	private void onClickSendGacha(FriendBar f) {
		if (f != null && f.friend != null && f.friend.status == FriendStatus.NORMAL && f.friend.leftTime <= 0) {
			SceneManager.EnableClick(false);
			this.friendbarLastAccess = f;
			SceneManager.Popup("LoadingPopup").ShowProgress(ApiRequestFactory.SendFriendGacha(f.friend.playerNum), onSendGacha, onErrorApi);
		}
	}
	
	private void SearchFriends(string name) {
		SceneManager.EnableClick(false);
		SceneManager.Popup("LoadingPopup").ShowProgress(ApiRequestFactory.SearchFriend(name), onLoadSearchList, onErrorApi);
	}
	
	/// <summary>
	/// A forced or empty cache is cleared and then fetched again. Otherwise the cache is replayed
	/// through the same callback, so both paths render the same way.
	/// </summary>
	private void RefreshRecommendList(bool force) {
		if (force || friendRecommends == null) {
			this.friendRecommends = null;
			SceneManager.EnableClick(false);
			SceneManager.Popup("LoadingPopup").ShowProgress(ApiRequestFactory.RecommendedFriends(), onLoadRecommendList, onErrorApi);
		} else {
			onLoadRecommendList(this.friendRecommends);
		}
	}
	
	/// <summary>
	/// Same cache-or-fetch rule as RefreshRecommendList, applied to the friend list.
	/// </summary>
	private void RefreshFriendsList(bool force) {
		if (force || friendsList == null) {
			this.friendsList = null;
			SceneManager.EnableClick(false);
			SceneManager.Popup("LoadingPopup").ShowProgress(ApiRequestFactory.GetFriendList(), onLoadFriendList, onErrorApi);
		} else {
			onLoadFriendList(friendsList);
		}
	}
	
	/// <summary>
	/// The nickname is read for the success popup before friendbarLastAccess is cleared at the end.
	/// Any reply other than true, including false, shows the failure popup.
	/// </summary>
	private void onDeleteReal(object o) {
		SceneManager.EnableClick(true);
		if (this.friendbarLastAccess != null && this.friendbarLastAccess.friend != null && o is bool && (bool)o) {
			ClearFriendList();
			RefreshFriendsList(true);
			SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK,
				string.Format(Localization.Localize("FRD_DELETE_REAL_COMPLETE"), this.friendbarLastAccess.friend.nickname));
		} else {
			SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "FRD_DELETE_REAL_FAIL");
		}
		this.friendbarLastAccess = null;
	}
	
	/// <summary>
	/// Only an int reply of exactly 1 counts as accepted; other ints are passed to PopupMessage.
	/// </summary>
	private void onAcceptFriend(object o) {
		SceneManager.EnableClick(true);
		if (this.friendbarLastAccess != null && this.friendbarLastAccess.friend != null && o is	int && (int)o == 1) {
			ClearFriendList();
			RefreshFriendsList(true);
			SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK,
				string.Format(Localization.Localize("FRD_ACCEPT_SUCCESS"), this.friendbarLastAccess.friend.nickname));
		} else if(o is int){
			PopupMessage((int)o);
		}
		this.friendbarLastAccess = null;
	}
	
	private void onSendGacha(object o) {
		SceneManager.EnableClick(true);
		if (this.friendbarLastAccess != null && this.friendbarLastAccess.friend != null && o is	bool && (bool)o) {
			Friends f = this.friendbarLastAccess.friend;
			// Setting leftTime above zero makes onClickSendGacha refuse this row until a reloaded
			// list replaces the value.
			f.leftTime = 1439;
			this.friendbarLastAccess.SetFriendInfo(f);
		} else {
			SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "FRND_FAIL_SEND_GACHA");
		}
		this.friendbarLastAccess = null;
	}
	
	/// <summary>
	/// An empty list shows the no-results popup but is still passed on, so the cache and rows
	/// become empty. Matches are tagged SEARCH so their rows show the search label.
	/// </summary>
	private void onLoadSearchList(List<FriendRecommends> result) {
		if (result != null) {
			if (result.Count <= 0) {
				SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "FRD_SEARCH_NO_FRIEND");
			}
			else {
				foreach (FriendRecommends r in result) {
					r.searchType = FriendSearchType.SEARCH;
				}
				result.Sort((x, y) => (x.recommend == y.recommend) ? 0 : ((x.recommend) ? -1 : 1));
			}
		}
		onLoadRecommendList(result);
	}
	
	/// <summary>
	/// Search results also arrive here and replace the cached recommendations. A null result is
	/// stored as well, so the next non-forced refresh fetches again.
	/// </summary>
	private void onLoadRecommendList(List<FriendRecommends> result) {
		SceneManager.EnableClick(true);
		if (result != null) {
			// Recommended entries come first, and entries of the same kind are ordered by nickname.
			result.Sort((x,y) => ((x.recommend == y.recommend) ? x.nickname.CompareTo(y.nickname) : ((x.recommend) ? -1 : 1)));
		}
		this.friendRecommends = result;
		searchFriend.Initialize(this.friendRecommends);
		// Rows are built only when tab four is still checked once the reply arrives.
		if (checkboxes[3].isChecked) {
			InitializeRecommendList();
		}
		StartCoroutine(gridReposition());
	}
	
	/// <summary>
	/// Waits for the end of two frames before laying out the grid, so rows destroyed earlier are
	/// gone and the new rows are in place.
	/// </summary>
	private IEnumerator gridReposition () {
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		listGrid.Reposition();
	}
	
	/// <summary>
	/// The result is passed to the manage and reward tabs even when null; both hide themselves on
	/// null, and the reward tab may start claiming rewards.
	/// </summary>
	private void onLoadFriendList(FriendsList result) {
		SceneManager.EnableClick(true);
		friendsList = result;
		manageFriend.Initialize(friendsList);
		rewardFriend.Initialize(friendsList);
		if (checkboxes[0].isChecked) {
			InitializeFriendList();
		}
	}
	
	/// <summary>
	/// Only the friend row is released here; clicks are turned back on so the screen does not stay
	/// locked.
	/// </summary>
	private bool onErrorApi(int code, string msg) {
		this.friendbarLastAccess = null;
		SceneManager.EnableClick(true);
		return false;
	}
}
