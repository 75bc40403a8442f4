/*
 * Shows one reward tier's required points and amount, with an optional monster card, and forwards
 * clicks and monster presses as events. Assigning dailyMissionReward builds the whole card, so
 * dragPanel and forceSound must be set before it.
 */
using UnityEngine;
using System;
using Zenrilin.Model;

public class DailyMissionRewardCard : MonoBehaviour {
	
	public event EventHandler OnPressMonster; //Card
	public event EventHandler OnLongPressMonster; //Card
	public event EventHandler OnClickCard; //Card
	
	public UILabel labelPoint;
	public UILabel labelAmount;
	public GameObject monsterCardParent;
	public GameObject monsterCardPrefab;
	public AudioClip soundOnClick;
	
	public GameObject bgFrame;
	
	public bool forceSound = true;
	
	[HideInInspector]
	public UIDraggablePanel dragPanel;
	
	bool isSelected;
	DailyMissionReward reward;
	
	public DailyMissionReward dailyMissionReward {
		get { return reward;}
		set { 
			reward = value; 
			InitLabel();
			SetState();
		}
	}
	
	void InitLabel() {
		labelPoint.text = reward.requiredPoint.ToString();	
		labelAmount.text = reward.amount.ToString();	
		Select = false;
		if (reward.monster != null) {
			// These flags are set on the reward's own monster data before the monster card reads
			// it.
			reward.monster.captureFighterType = true;
			reward.monster.captureWorkerType = false;
			MonsterCard card = NGUITools.AddChild(monsterCardParent, monsterCardPrefab).GetComponent<MonsterCard>();
			if (dragPanel != null) {
				card.SetDraggablePanel(dragPanel);
			}
			// A reward not yet earned shows a dimmed monster. SetState switches the card's
			// StateColor parts by the same flag.
			card.Dimmed = !reward.reward;
			card.MonsterCollectionData = reward.monster;
			card.LongPressAction = delegate(MonsterCard item) {
				if (OnLongPressMonster != null) {
					OnLongPressMonster(item, EventArgs.Empty);
				}
			};
			card.ClickAction = delegate(MonsterCard item) {
				if (OnPressMonster != null) {
					OnPressMonster(item, EventArgs.Empty);
				}
			};
		}
	}
	
	void SetState() {
		foreach (StateColor item in GetComponentsInChildren<StateColor>(true)) {
			item.Enable(reward.reward);
		}
	}

	
	public bool Select {
		get { return isSelected; }
		set { 
			isSelected = value; 
			// bgFrame marks the selection, and InitLabel clears it.
			bgFrame.SetActive(isSelected); 
		}
	}
	
	void OnClickButton() {
		if (soundOnClick != null) {
			// The sound plays on every click unless forceSound is off, in which case it plays only
			// for earned rewards. The event fires either way.
			if (forceSound || reward.reward) {
				NGUITools.PlaySound(soundOnClick);
			}
		}
		
		if (OnClickCard != null) {
			OnClickCard(this, EventArgs.Empty);
		}
	}
}
