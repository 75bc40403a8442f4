/*
 * Shows the player's daily missions, reward points and the current and next reward cards, and
 * sends the list, refresh, upgrade, take and cancel requests. Show fetches the list, and each
 * server answer ends in OnLoadList. OnLoadList stores the result in missionResult and rebuilds the
 * labels, mission panes and reward cards from it. Refresh and upgrade show the returned list once
 * the player closes a notice. Take and cancel only get a bool back, so they patch missionResult
 * locally and then rebuild. selectedMissionPane links the opened pane to the confirm popups, so
 * take and cancel act on that pane.
 */
using UnityEngine;
using System;
using System.Collections;
using Zenrilin.Model;
using Zenrilin.Util;
using Zenrilin.Support;

public class DailyMissionPanel : PanelBase {
	
	public GameObject rewardCardPrefab;
	public TopInformation topInformation;
	public TopCounter topCounter;
	public UIImageButton buttonUpgrade;
	public GameObject buttonUpgradeGlow;
	
	public UIImageButton buttonRefresh;
	public UILabel buttonRefreshPrice;
	
	public GameObject buttonRewardGlow;
	
	public UILabel noPrevRewardLabel;
	public UILabel noNextRewardLabel;
	
	public UILabel bottomDescription;
	public GameObject currentCardParent;
	public GameObject nextCardParent;
	
	public AudioClip soundMonsterInformation;
	
	public GameObject rewardBoard;
	
	public UIDraggablePanel draggablePanel;
	public UITable table;
	
	public GameObject missionPanePrefab;
	public GameObject missionPaneMonsterPrefab;
	public GameObject missionPaneBaitPrefab;
	
	/// <summary>
	/// The last list shown. The take and cancel handlers edit it in place and render it again, and
	/// InitLabel reads it, so it must be set before rendering.
	/// </summary>
	private DailyMissionResult missionResult;
	
	private DailyMissionRewardCard currentCard;
	private DailyMissionRewardCard nextCard;
	/// <summary>
	/// The pane the take and cancel confirm popups act on. It is set to the last opened pane while
	/// panes are built, and to whichever pane the player clicks.
	/// </summary>
	private DailyMissionPane selectedMissionPane;
	
	void Awake() {
		// The reward board stays hidden until InitRewardCard fills it from the first loaded list.
		rewardBoard.SetActive(false);
	}
	
	public override void Show(params object[] param) {
		
		// OnLoadList hides this loading popup once the list arrives.
		SceneManager.Popup("LoadingPopup").Show();
			
		base.Show(param);
		
		StartCoroutine(ServerApiRequest());
	}
	
	IEnumerator ServerApiRequest() {
		
	 	yield return StartCoroutine(ApiRequestFactory.DailyMissionList().Send<DailyMissionResult>(OnLoadList));
	}
	
	IEnumerator RefreshList() {
		yield return StartCoroutine(ApiRequestFactory.DailyMissionRefresh().Send<DailyMissionResult>(onRefreshComplete));
	}
	
	void onRefreshComplete(DailyMissionResult r) {
		SceneManager.Popup("LoadingPopup").Hide();
		
		// The refreshed list is shown only after the player confirms the notice. Until then the
		// old panes stay on screen.
		SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "DAILYMISSION_REFRESH_COMPLETE", delegate {
			OnLoadList(r);	
		});
	}
	
	IEnumerator MissionUpgrade() {
		yield return StartCoroutine(ApiRequestFactory.DailyMissionUpgrade().Send<DailyMissionResult>(onUpgradeComplete));
	}
	
	void onUpgradeComplete(DailyMissionResult r) {		
		SceneManager.Popup("LoadingPopup").Hide();
		
		SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "DAILYMISSION_UPGRADE_COMPLETE", delegate {
			OnLoadList(r);	
		});
	}
	
	IEnumerator TakeMission(DailyMissionPane pane) {
		PlayerDailyMission mission = pane.mission;
		
		yield return StartCoroutine(ApiRequestFactory.DailyMissionPerform(mission.longNum).Send<bool>(OnCompleteTakeMission));
	}
	
	IEnumerator CancelMission(DailyMissionPane pane) {
		PlayerDailyMission mission = pane.mission;
		
		yield return StartCoroutine(ApiRequestFactory.DailyMissionCancel(mission.longNum).Send<bool>(OnCompleteCancelMission));
	}
	
	void OnCompleteTakeMission(bool result) {
		// On success the server returns only a flag, so the list is patched here. The matching
		// mission becomes PERFORM and one fewer mission remains. A failed request still renders
		// the unchanged list again.
		if (result && selectedMissionPane != null) {
			foreach (PlayerDailyMission mission in missionResult.playerDailyMissions) {
				if (selectedMissionPane.mission.longNum == mission.longNum) {
					missionResult.remainMissionCount--;
					mission.status = MissionStatus.PERFORM;
					break;
				}
			}
		}
		
		OnLoadList(missionResult);
	}
	
	void OnCompleteCancelMission(bool result) {
		if (result && selectedMissionPane != null) {
			foreach (PlayerDailyMission mission in missionResult.playerDailyMissions) {
				if (selectedMissionPane.mission.longNum == mission.longNum) {
					// Cancelling sets the mission back to RECEIVE. The remaining count is not
					// given back.
					mission.status = MissionStatus.RECEIVE;
					break;
				}
			}
		}
		
		OnLoadList(missionResult);
	}
	
	void OnLoadList(DailyMissionResult result) {
		// This is stored first because InitLabel and AddMissionPane read missionResult rather than
		// their argument.
		missionResult = result;
		
		InitLabel(result);
		InitPane(result);
		InitRewardCard(result);
		
		SceneManager.Popup("LoadingPopup").Hide();
	}
	
	void InitPane(DailyMissionResult result) {
		
		// Panes are rebuilt from scratch on each load. Inactive panes are included so none are
		// left behind.
		foreach (DailyMissionPane pane in table.GetComponentsInChildren<DailyMissionPane>(true)) {
			NGUITools.Destroy(pane.gameObject);
		}
		
		// The comparison ranks x after y when x is PERFORM or y is COMPLETE, and before y in the
		// mirrored case. Ascending order therefore puts COMPLETE missions first and PERFORM
		// missions last. The Reverse below flips this, so a performing mission leads and completed
		// ones trail.
		result.playerDailyMissions.Sort(new Comparison<PlayerDailyMission>(delegate(PlayerDailyMission x, PlayerDailyMission y) {
			if (x.status == MissionStatus.PERFORM || y.status == MissionStatus.COMPLETE) {
				return 1;
			}
			if (y.status == MissionStatus.PERFORM || x.status == MissionStatus.COMPLETE) {
				return -1;
			}
			return 0;
		}));
		
		result.playerDailyMissions.Reverse();
		
		bool alreadyPerform = result.playerDailyMissions.Find(obj => obj.status == MissionStatus.PERFORM) != null;
		// A mission can start open only while none is being performed and missions remain. The
		// loop keeps open true for the next mission only after a COMPLETE one. For example, with
		// the order RECEIVE, RECEIVE the first gets true and the second gets false.
		bool open = alreadyPerform == false && result.remainMissionCount > 0;
		foreach (PlayerDailyMission mission in result.playerDailyMissions) {
			AddMissionPane(mission, alreadyPerform, open);
			if (mission.status == MissionStatus.COMPLETE && open)
				open = true;
			else
				open = false;
		}
		
		// Asks the table to lay out the new rows.
		table.repositionNow = true;
	}
	
	void AddMissionPane(PlayerDailyMission mission, bool alreadyPerform, bool open) {
		
		DailyMissionPane obj = null;
		
		// A displayType outside these three cases leaves obj null, and no pane is added.
		switch (mission.displayType) {
		case MissionDisplyType.BAIT:
			obj = NGUITools.AddChild(table.gameObject, missionPaneBaitPrefab).GetComponent<DailyMissionPane>();
			break;
		case MissionDisplyType.MONSTER:
			obj = NGUITools.AddChild(table.gameObject, missionPaneMonsterPrefab).GetComponent<DailyMissionPane>();
			break;
		case MissionDisplyType.NORMAL:
			obj = NGUITools.AddChild(table.gameObject, missionPanePrefab).GetComponent<DailyMissionPane>();
			break;
		}
		
		if (obj != null) {
			
			obj.topInformation = topInformation;
			// A pane is enabled when no mission is running, missions remain and points are below
			// the maximum. It is also enabled when it holds the running mission, so that mission
			// can be cancelled.
			obj.isEnable = ((!alreadyPerform && missionResult.remainMissionCount > 0 && missionResult.maxRewardPoint > missionResult.rewardPoint) || mission.status == MissionStatus.PERFORM);
			// A pane opens only when the caller marks it open, its mission is not COMPLETE and
			// points are below the maximum. A running mission's pane is opened in every case.
			obj.isOpened = (open && mission.status != MissionStatus.COMPLETE && missionResult.maxRewardPoint > missionResult.rewardPoint) || mission.status == MissionStatus.PERFORM;
			obj.mission = mission;
			obj.OnReposition += new EventHandler(OnReposition);
			obj.OnClickMissionButton += new EventHandler(OnClickMissionButton);
			obj.OnClickPane += new EventHandler(OnClickMissionPane);
			
			UIDragPanelContents panelContents = obj.GetComponent<UIDragPanelContents>();
			panelContents.draggablePanel = draggablePanel;
			
			NGUITools.SetActive(obj.gameObject, true);
			
			// If several panes open, the last one built becomes the selection.
			if (obj.isOpened) {
				selectedMissionPane = obj;
			}
		}
	}
	
	void OnClickMissionPane(object sender, EventArgs e) {
		selectedMissionPane = sender as DailyMissionPane;
		// The search covers the whole panel, not only the table, and closes every pane except the
		// clicked one.
		foreach (DailyMissionPane pane in GetComponentsInChildren<DailyMissionPane>(true)) {
			if (pane != selectedMissionPane) {
				pane.ClosePane();
			}
		}
	}
	
	void OnClickMissionButton(object sender, EventArgs e) {
		
		DailyMissionPane pane = sender as DailyMissionPane;
		
		// A click counts only while some pane is selected and opened. The confirm callbacks act on
		// selectedMissionPane, not on sender.
		if (pane == null || selectedMissionPane == null || selectedMissionPane.isOpened == false) {
			return;
		}
		
		// A running mission's button asks to cancel it. Otherwise the button asks to take the
		// mission, or reports that the daily count is used up, with missionCount formatted into
		// the message.
		bool cancelRequest = (pane.mission.status == MissionStatus.PERFORM);
		
		if (cancelRequest) {
			SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, "DAILY_MISSION_CANCEL_CONFIRM", OnCancelMission);
		} else {
			if (missionResult.remainMissionCount <= 0) {
				SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, string.Format(Localization.Localize("DAILY_MISSION_DONE"), missionResult.missionCount));
			} else {
				SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, "DAILY_MISSION_CONFIRM", OnTakeMission);
			}
		}
		
	}
	
	void InitLabel(DailyMissionResult result) {
		
		topInformation.mypoint.text = result.rewardPoint.ToString();
		topInformation.totalpoint.text = string.Format("/{0}", result.maxRewardPoint);
		topInformation.grade.text = result.missionGrade.ToString();
		
		topCounter.count.text = result.remainMissionCount.ToString();
		topCounter.totalCount.text = string.Format("/{0}", result.missionCount);

		// While any mission is running, upgrade and refresh are both disabled.
		bool alreadyPerform = result.playerDailyMissions.Find(obj => obj.status == MissionStatus.PERFORM) != null;
		
		buttonRefreshPrice.text = result.refreshPrice.ToString();
		
		buttonUpgrade.isEnabled = !alreadyPerform && result.dailyMissionGradeUp;
		buttonUpgradeGlow.SetActive(buttonUpgrade.isEnabled);
		
		// Refresh also needs missions left and points below the maximum. The bottom text switches
		// between the two localized descriptions along with this state.
		buttonRefresh.isEnabled = !alreadyPerform && result.remainMissionCount > 0 && missionResult.maxRewardPoint > missionResult.rewardPoint;
		if (buttonRefresh.isEnabled == false) {
			bottomDescription.text = Localization.Localize("DAILY_MISSION_DESC2");
		} else {
			bottomDescription.text = Localization.Localize("DAILY_MISSION_DESC1");
		}
	}
	
	void InitRewardCard(DailyMissionResult result) {
		// Old cards are destroyed first, so each load shows at most one current card and one next
		// card.
		if (currentCard != null) {
			NGUITools.Destroy(currentCard.gameObject);
			currentCard = null;
		}
		if (nextCard != null) {
			NGUITools.Destroy(nextCard.gameObject);
			nextCard = null;
		}
		
		if (result.currentReward != null)
			currentCard = AddRewardCard(currentCardParent, result.currentReward);
		// The placeholder label shows only when there is no current reward.
		if (noPrevRewardLabel != null)
			noPrevRewardLabel.gameObject.SetActive(result.currentReward == null);
		
		if (result.nextReward != null)
			nextCard = AddRewardCard(nextCardParent, result.nextReward);
		
		// The reward button glows once points reach the maximum, for example 100 of 100.
		buttonRewardGlow.SetActive(result.rewardPoint >= result.maxRewardPoint);
		
		rewardBoard.SetActive(true);
	}
	
	DailyMissionRewardCard AddRewardCard(GameObject parent, DailyMissionReward reward) {
		DailyMissionRewardCard card = NGUITools.AddChild(parent, rewardCardPrefab).GetComponent<DailyMissionRewardCard>();
		card.dailyMissionReward = reward;
		// Clicking either card opens the full reward list. Pressing its monster opens the monster
		// info.
		card.OnClickCard += delegate(object sender, EventArgs e) { OnClickRewardList(); };
		card.OnLongPressMonster += new EventHandler(OnPressMonsterCard);
		card.OnPressMonster += new EventHandler(OnPressMonsterCard);
		return card;
	}
	
	void OnPressMonsterCard(object sender, EventArgs e) {
		// The reward card passes its MonsterCard as sender, and other senders are ignored. The top
		// bar stays hidden while the info panel is shown, and Restore turns it back on.
		if (sender is MonsterCard) {
			
			topInformation.layer.SetActive(false);
			
			if (soundMonsterInformation != null) {
				NGUITools.PlaySound(soundMonsterInformation);
			}
			
			SceneManager.ShowPanel("BookMonsterInfoPanel", ((MonsterCard)sender).MonsterCollectionData);
		}
	}
	
	void OnClickRefresh() {
		// A refresh needs a session player, a loaded list and enough NEP to pay refreshPrice. If
		// the player is short of money, the charge popup opens instead.
		Player player = SessionUtil.FindPlayer();
		if (player == null) {
			SceneManager.ShowAlert("NO_PLAYER_INFORMATION");	
			return;
		}
		
		if (missionResult == null) {
			return;
		}
			
		if (!player.HasMoney(MoneyType.NEP, missionResult.refreshPrice)) {
			SceneManager.PopupChargeMoney(MoneyType.NEP, null, null);
			return;
		}
		
		if (missionResult != null) {		
			SceneManager.Popup("CommonPopup").Show(
				CommonPopup.ButtonType.OK_CANCEL
				, string.Format(Localization.Localize("DAILY_REFRESH_CONFIRM"), missionResult.refreshPrice)
				, OnRefresh
			);
		} else {
			SceneManager.ShowAlert("DAILY_COULDNT_REFRESH");
		}
	}
	
	void OnClickUpgrade() {
		if (missionResult != null && missionResult.dailyMissionGradeUp) {
			SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, "DAILY_UPGRADE_CONFIRM", OnUpgrade);
		} else {
			SceneManager.ShowAlert("DAILY_COULDNT_UPGRADE");
		}
	}
	
	void OnClickRewardList() {
		// The whole result is handed over, and the reward panel reads the grade and points from
		// it.
		SceneManager.ShowPanel("DailyMissionRewardPanel", missionResult);
	}
	
	void OnRefresh() {
		
		SceneManager.Popup("LoadingPopup").Show();
		
		StartCoroutine(RefreshList());
	}
	
	void OnUpgrade() {
		
		SceneManager.Popup("LoadingPopup").Show();
		
		StartCoroutine(MissionUpgrade());
	}
	
	public override void Restore(object param) {
		
		// Coming back from the monster info panel, this shows the top bar that OnPressMonsterCard
		// hid.
		base.Restore(param);	
		
		topInformation.layer.SetActive(true);
	}
	
	void OnCancelMission() {
		
		// Without a selected pane nothing is sent, and the loading popup is not shown.
		if (selectedMissionPane == null) {
			return;
		}
		
		SceneManager.Popup("LoadingPopup").Show();
		
		StartCoroutine(CancelMission(selectedMissionPane));
	}
	
	void OnTakeMission() {
		
		if (selectedMissionPane == null) {
			return;
		}
		
		SceneManager.Popup("LoadingPopup").Show();
		
		StartCoroutine(TakeMission(selectedMissionPane));
	}
	
	[Serializable]
#region TopInformation
	public class TopInformation {
		public GameObject layer;
		public UILabel grade;
		public UILabel mypoint;
		public UILabel totalpoint;
	}
#endregion
	[Serializable]
#region TopCounter
	public class TopCounter {
		public UILabel count;
		public UILabel totalCount;
	}
#endregion
	
	void Update() {
	}
	
	void OnReposition(object sender, EventArgs e) {
		// Any pane's OnReposition makes the table lay out again on its next update.
		table.repositionNow = true;
	}
}
