/*
 * Lists the reward tiers of one mission grade and lets the player claim an earned reward of their
 * current grade. Show takes the DailyMissionResult from the mission panel, whose points and grade
 * fill the top bar. It then requests the tiers for that grade, and prev and next request the
 * neighbouring grades. Each response is stored, and the cards are built on the following Update. A
 * claim goes through card selection, an inventory check, a confirm popup, the request, a notice
 * and then a reload of the dailyMission scene.
 */
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Support;
using System.Collections;
using System;
using Zenrilin.Util;

public class DailyMissionRewardPanel : PanelBase {
	
	public GameObject rewardCardPrefab;
	
	public DailyMissionPanel.TopInformation topInformation;
	
	public UILabel topGradeLabel;
	public UIImageButton buttonPrev;
	public UIImageButton buttonNext;
	public UIImageButton buttonTake;
	
	public UIGrid grid;
	public UIDraggablePanel dragPanel;
	
	public AudioClip soundMonsterInformation;
	
	/// <summary>
	/// The grade being browsed. It starts at the player's grade and moves with prev and next.
	/// </summary>
	short grade;
	DailyMissionResult missionResult;
	DailyMissionRewardResult rewardList;
	
	DailyMissionRewardCard selectedCard;
	
	/// <summary>
	/// OnLoadList sets this so that Update rebuilds the cards once.
	/// </summary>
	bool flagInitCard = false;
	
	/// <summary>
	/// Without a DailyMissionResult the panel goes back without sending a request.
	/// </summary>
	public override void Show(params object[] param) {
		
		SceneManager.Popup("LoadingPopup").Show();
		
		base.Show(param);
		
		if (param.Length > 0 && param[0] is DailyMissionResult) {
			missionResult = param[0] as DailyMissionResult;
			grade = missionResult.missionGrade;
		}
		
		if (missionResult == null) {
			SceneManager.Popup("LoadingPopup").Hide();
			SceneManager.GoBack();
			return;
		}
		
		StartCoroutine(ServerApiRequest(grade));
	}
	
	IEnumerator ServerApiRequest(short grade) {
		
	 	yield return StartCoroutine(ApiRequestFactory.DailyMissionRewardList(grade).Send<DailyMissionRewardResult>(OnLoadList));
	}
	
	IEnumerator TakeCard() {
		// With no card selected, no request is sent.
		if (selectedCard == null) {
			yield break;
		}
		// The server identifies the tier by its required point value.
		yield return StartCoroutine(ApiRequestFactory.DailyMissionReward(selectedCard.dailyMissionReward.requiredPoint).Send<bool>(OnTakeCard));
	}
	
	void OnTakeCard(bool result) {
		// A failed claim only hides the loading popup and leaves the panel as it is.
		SceneManager.Popup("LoadingPopup").Hide();
		
		if (!result) {
			return;
		}

		SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "REWARD_TAKEN", delegate {
			// When SmartAdviceOnAny returns false, the scene loads at once. Otherwise the close
			// callback set here loads it.
			SceneManager.onCloseSmartAdviceGameObject = delegate (Zenrilin.Model.SmartAdvice.SmartAdvice advice) {
				SceneManager.GoToScene("dailyMission");
			};
		
			if (!SceneManager.SmartAdviceOnAny(Zenrilin.Model.SmartAdvice.CheckPoint.RESERVED_4)) {
				SceneManager.GoToScene("dailyMission");
			}
		});
	}
	
	void OnLoadList(DailyMissionRewardResult result) {
		rewardList = result;
		
		InitLabel(result);
		
		flagInitCard = true;
		
		SceneManager.Popup("LoadingPopup").Hide();
	}
	
	void InitLabel(DailyMissionRewardResult result) {
		// The points and grade in the top bar come from the player's result, while topGradeLabel
		// shows the grade being browsed.
		topInformation.mypoint.text = missionResult.rewardPoint.ToString();
		topInformation.totalpoint.text = string.Format("/{0}", missionResult.maxRewardPoint);
		topInformation.grade.text = missionResult.missionGrade.ToString();
		
		if (topGradeLabel != null) {
			topGradeLabel.text = result.missionGrade.ToString();
		}
		
		// The server's flags decide whether the neighbouring grades can be reached. Take stays off
		// until an earned card of the player's grade is picked.
		buttonNext.isEnabled = result.nextGradeMission;
		buttonPrev.isEnabled = result.prevGradeMission;
		buttonTake.isEnabled = false;
	}
	
	void Update() {
		if (flagInitCard) {
			flagInitCard = false;
			InitCards(rewardList);
			
			// After the new cards are built, the drag panel's scroll position is reset.
			dragPanel.ResetPosition();
		}
	}
			
	void InitCards(DailyMissionRewardResult result) {
		// The old selection is dropped together with the cards it belonged to.
		selectedCard = null;
		foreach (DailyMissionRewardCard component in grid.GetComponentsInChildren<DailyMissionRewardCard>(true)) {
			NGUITools.Destroy(component.gameObject);
		}
		
		foreach (DailyMissionReward reward in result.dailyMissionRewards) {
			AddRewardCard(grid.gameObject, reward);
		}
		
		grid.Reposition();
	}
		
	DailyMissionRewardCard AddRewardCard(GameObject parent, DailyMissionReward reward) {
		
		DailyMissionRewardCard card = NGUITools.AddChild(parent, rewardCardPrefab).GetComponent<DailyMissionRewardCard>();
		// Clicks on these cards sound only for earned rewards. dragPanel is set before the reward
		// because assigning the reward builds the monster card.
		card.forceSound = false;
		card.dragPanel = dragPanel;
		card.dailyMissionReward = reward;
		card.OnClickCard += new EventHandler(OnClickRewardCard);
		card.OnLongPressMonster += new EventHandler(OnPressMonsterCard);
		card.OnPressMonster += new EventHandler(OnPressMonsterCard);
		return card;
	}
	
	void OnClickRewardCard(object sender, EventArgs e) {
		
		DailyMissionRewardCard card = sender as DailyMissionRewardCard;
		
		if (card == null) {
			return;
		}
		
		// Cards for unearned rewards cannot be selected.
		if (!card.dailyMissionReward.reward) {
			return;
		}
		
		if (selectedCard != null && selectedCard != card) {
			selectedCard.Select = false;
		}
		
		selectedCard = card;
		selectedCard.Select = true;
		
		// Earned cards from another grade can be selected but not claimed. For example, browsing
		// grade 3 as a grade 2 player leaves take disabled.
		buttonTake.isEnabled = card.dailyMissionReward.reward && card.dailyMissionReward.missionGrade == missionResult.missionGrade;
	}
	
	void OnPressMonsterCard(object sender, EventArgs e) {
		if (sender is MonsterCard) {
			
			topInformation.layer.SetActive(false);
			
			if (soundMonsterInformation != null) {
				NGUITools.PlaySound(soundMonsterInformation);
			}
			
			SceneManager.ShowPanel("BookMonsterInfoPanel", ((MonsterCard)sender).MonsterCollectionData);
		}
	}
	
	public override void Restore(object param) {
		
		base.Restore(param);
		
		topInformation.layer.SetActive(true);
	}
	
	void OnClickPrev() {
		// Grades below 1 are never requested. The field changes before the request, so the next
		// click steps on from the new value.
		if (grade > 1) {
			
			SceneManager.Popup("LoadingPopup").Show();
			
			StartCoroutine(ServerApiRequest(--grade));
		}
	}

	void OnClickNext() {
		
		SceneManager.Popup("LoadingPopup").Show();
		
		// There is no upper bound here. buttonNext is enabled only when the server reports a next
		// grade.
		StartCoroutine(ServerApiRequest(++grade));
	}
	
	void OnTake() {
		
		SceneManager.Popup("LoadingPopup").Show();
		
		StartCoroutine(TakeCard());
	}
	
	void OnClickTake() {
		if (selectedCard == null) {
			return;
		}
		
		// When the monster inventory is full, the check gets a callback that opens the inventory
		// scene, and the claim stops.
		if (InventoryData.CheckMonsterInventoryFull(
			()=>SceneManager.GoToScene("inventory")
			)) 
		{
			return;	
		}			
		
		SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, "DAILY_TAKE_CONFIRM", OnTake);
	}
}
