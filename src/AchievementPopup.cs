/*
 * Shows server-side achievement and daily-mission confirmations as a stack of popup panes whenever
 * player data changes. OnPlayerDataChanged starts CheckPopup, which runs one pass at a time. In
 * each pass ShowAchievementPopup fetches the unconfirmed items and adds one pane per item through
 * AddPane. Closing a pane makes CompleteMissions send the confirmation requests and then decrement
 * pendingPanes. The pass ends only when that count reaches zero. While Pause is in effect,
 * fetching waits until Unpause is called.
 */
using UnityEngine;
using Zenrilin.Model;
using System.Collections;
using System.Collections.Generic;
using Zenrilin.Support;
using Zenrilin.Util;

public class AchievementPopup : MonoBehaviour
{
	/// <summary>
	/// Only WAITING is tested, in CheckPopup; PENDING is set while a fetch waits out a pause, and
	/// FETCH is set while it runs.
	/// </summary>
	private enum status
	{
		WAITING,
		PENDING,
		FETCH,
		DISPLAY,
	}

	private enum popupType
	{
		ACHIEVEMENT,
		DAILY_MISSION,
	}

	public GameObject childObject;
	public GameObject achievementPane;
	private bool isPaused;

	private List<UnConfirmAchievement> list;
	private PlayerDailyMission dailyMission;

	private status workStatus;
	/// <summary>
	/// Slot index for the next pane. It is reset at the start of each pass and fixes the pane's
	/// vertical offset.
	/// </summary>
	private int paneCount;
	/// <summary>
	/// Count of panes shown but not yet confirmed. AddPane increments it, and CompleteMissions
	/// decrements it only after its server calls return.
	/// </summary>
	private int pendingPanes;
	
	private void OnEnable()
	{
		Player player = SessionUtil.FindPlayer();
		// During the tutorial, fetches are held until Unpause is called.
		if (player != null && player.tutorialStatus != TutorialStatus.COMPLETE) {
			this.Pause();
		}
	}

	private void OnPlayerDataChanged(Player prev, Player current)
	{
		if (current == null) return;
		StartCoroutine(CheckPopup(current));
	}

	private IEnumerator CheckPopup(Player player)
	{
		bool isOK = true;
		// Before the tutorial is complete, popups are allowed only in the "gacha" scene.
		if (player.tutorialStatus != TutorialStatus.COMPLETE) {
			isOK = false;
			switch (Application.loadedLevelName) {
			case "gacha":
				isOK = true;
				break;
			default:
				break;
			}
		}
		// workStatus is set to PENDING by ShowAchievementPopup and set back to WAITING here once
		// the pass's panes are confirmed, so only one pass runs at a time.
		if (isOK && this.workStatus == status.WAITING) {
			this.paneCount = 0;
			if (player.needConfirmAchievement) {
				yield return StartCoroutine(ShowAchievementPopup(popupType.ACHIEVEMENT));
			}
			// paneCount is not reset between the two fetches, so the daily-mission pane stacks
			// below any achievement panes.
			if (player.needConfirmDailyMission) {
				yield return StartCoroutine(ShowAchievementPopup(popupType.DAILY_MISSION));
			}
			StartAnimation();
			while (this.pendingPanes > 0) {
				yield return null;
			}
			this.workStatus = status.WAITING;
		}
	}

	private void StartAnimation()
	{
	}

	private IEnumerator ShowAchievementPopup(popupType type)
	{
		this.workStatus = status.PENDING;
		while (this.isPaused) {
			yield return null;
		}
		this.workStatus = status.FETCH;

		this.list = null;
		this.dailyMission = null;
		if (type == popupType.ACHIEVEMENT) {
			yield return StartCoroutine(ApiRequestFactory.GetUnconfirmedAchievementList().Send<System.Collections.Generic.List<UnConfirmAchievement>>
			(delegate(List<UnConfirmAchievement> r) {
				list = r;
			}, null, null));

			// Staggers the pane animations: three achievements start at 0, 0.2 and 0.4 seconds.
			float delay = 0;
			foreach (UnConfirmAchievement achievement in this.list) {
				AchievementPopupPane pane = this.AddPane(paneCount++);
				pane.UnConfirmAchievement = achievement;
				pane.Show(delay);
				delay += 0.2f;
			}
		} else {
			yield return StartCoroutine(ApiRequestFactory.DailyMissionPopupList().Send<PlayerDailyMission>
			(delegate(PlayerDailyMission r) {
				dailyMission = r;
			}, null, null));
			AchievementPopupPane pane = this.AddPane(paneCount++);
			pane.dailyMission = dailyMission;
			pane.Show(0);
		}
	}

	private AchievementPopupPane AddPane(int paneCount)
	{
		AchievementPopupPane pane = NGUITools.AddChild(this.childObject, this.achievementPane).GetComponent<AchievementPopupPane>();
		pane.onClosePane = this.onClosePopupPane;
		// The pane stays hidden until its Show call.
		pane.gameObject.SetActive(false);
		pendingPanes++;
		// Each slot sits 80 units lower than the last: slot 0 is at y 0 and slot 2 at y -160.
		pane.transform.localPosition = new Vector3(-400, - (paneCount * 80), -30);
		return pane;
	}

	private void onClosePopupPane(AchievementPopupPane p)
	{
		StartCoroutine(CompleteMissions(p));
	}

	private IEnumerator CompleteMissions(AchievementPopupPane p)
	{
		// Completion is reported only for combat missions, and the popup confirmation follows it.
		// Achievement panes clear the whole unconfirmed list in one request.
		if (p.dailyMission != null) {
			if (p.dailyMission.combatDailyMissionType != null) {
				yield return StartCoroutine(ApiRequestFactory.DailyMissionNotifyComplete(p.dailyMission.missionId, p.dailyMission.clearCount).Send(null, null, null));
			}
			yield return StartCoroutine(ApiRequestFactory.DailyMissionPopupConfirm().Send<bool>(null, null, null));
		}
		if (p.UnConfirmAchievement != null) {
			yield return StartCoroutine(ApiRequestFactory.ClearUnconfirmedAchievementList().Send<bool>(null, null, null));
		}
		pendingPanes--;
	}

	/// <summary>
	/// Adds a pane at slot 0 outside any pass. It still raises pendingPanes, so a running pass also
	/// waits for this pane to close.
	/// </summary>
	public void ShowDailyMissionPopup(PlayerDailyMission mission)
	{
		AchievementPopupPane pane = this.AddPane(0);
		pane.onClosePane = this.onClosePopupPane;
		pane.dailyMission = mission;
		pane.Show(0);
		StartAnimation();
	}

	public void Pause()
	{
		this.isPaused = true;
	}
	public void Unpause()
	{
		this.isPaused = false;
	}

	private void Awake() {
		this.workStatus = status.WAITING;
		SessionUtil.RegisterPlayerDataChangeAction(OnPlayerDataChanged);
	}

	private void OnDisable() {
		SessionUtil.UnregisterPlayerDataChangeAction(OnPlayerDataChanged);
	}
}
