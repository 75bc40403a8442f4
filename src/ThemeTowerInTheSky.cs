/*
 * Shows the sky tower entry in one of three states and counts down its remaining time while open.
 * Initialize picks the state from the player's tier and the tower info. In the open state it calls
 * UpdateTowerLeftTime every 0.2 seconds, which refreshes the time label and switches to CLOSED
 * once the time runs out. Tapping a locked or closed tower shows a message popup, and tapping an
 * open tower raises OnClick.
 */
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Util;

public class ThemeTowerInTheSky : MonoBehaviour {

	/// <summary>
	/// 오픈되는 tier
	/// </summary>
	private const int TOWER_IN_THE_SKY_TIER = 5;

	public GameObject layerLocked;
	public GameObject layerClosed;
	public GameObject layerOpen;

	public UILabel timeLeftLabel;

	private TowerInTheSkyStatus towerInTheSkyStatus;

	[HideInInspector] public System.Action OnClick;

	private TowerInTheSkyInformation towerInformation;

	private void Awake() {
	}

	public void Initialize(TowerInTheSkyInformation info) {
		towerInformation = info;
		Player p = SessionUtil.FindPlayer();
		// A tier below 5, or a missing player or info, gives LOCKED. Otherwise the state is OPEN
		// only when info.open is set and leftSeconds is above 0, and CLOSED in every other case.
		if (p != null && info != null) {
			// 오픈됨
			Status = (p.tier >= TOWER_IN_THE_SKY_TIER ? (info.open ? (info.leftSeconds > 0 ? TowerInTheSkyStatus.OPEN : TowerInTheSkyStatus.CLOSED) : TowerInTheSkyStatus.CLOSED) : TowerInTheSkyStatus.LOCKED);
		}
		else {
			Status = TowerInTheSkyStatus.LOCKED;
		}
		// 오픈되었다면 계산 프로세스 실행
		if (towerInTheSkyStatus == TowerInTheSkyStatus.OPEN) {
			InvokeRepeating("UpdateTowerLeftTime", 0f, 0.2f);
		}
	}

	private TowerInTheSkyStatus Status {
		set {
			towerInTheSkyStatus = value;
			// LOCKED also turns on the closed layer, so a locked tower shows both the locked and
			// closed layers.
			layerOpen.SetActive(towerInTheSkyStatus == TowerInTheSkyStatus.OPEN);
			layerLocked.SetActive(towerInTheSkyStatus == TowerInTheSkyStatus.LOCKED);
			layerClosed.SetActive(towerInTheSkyStatus == TowerInTheSkyStatus.CLOSED || towerInTheSkyStatus == TowerInTheSkyStatus.LOCKED);
		}
	}

	private void UpdateTowerLeftTime() {
		// 오픈되고 있는 중이면 계산하고 끝남
		Player p = SessionUtil.FindPlayer();
		if (towerInTheSkyStatus == TowerInTheSkyStatus.OPEN && p != null && towerInformation != null && towerInformation.leftSeconds > 0) {
			if (towerInformation.UpdateLeftSeconds()) {
				// 시간이 수정되었다면 시간 다시셋팅
				timeLeftLabel.text = towerInformation.GetTimeString();
			}
		}
		else if (towerInTheSkyStatus == TowerInTheSkyStatus.OPEN) {
			// 종료됨
			towerInTheSkyStatus = TowerInTheSkyStatus.CLOSED;
		}
		// This is reapplied on every tick so the layers follow a switch to CLOSED made above.
		Status = towerInTheSkyStatus;
	}

	private void OnClickTower() {
		string msg = null;
		switch (towerInTheSkyStatus) {
		case TowerInTheSkyStatus.LOCKED:
			msg = "TOWER_IN_THE_SKY_LOCKED";
			break;
		case TowerInTheSkyStatus.CLOSED:
			msg = "TOWER_IN_THE_SKY_CLOSED";
			break;
		}
		if (!string.IsNullOrEmpty(msg)) {
			SceneManager.Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, msg, null, null);
		}
		else {
			if (OnClick != null) {
				OnClick();
			}
		}
	}

}
