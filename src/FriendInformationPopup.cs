/*
 * Shows a read-only profile of another player from a FriendSearch passed as the first Show
 * parameter, covering play and raid counts, stage, level, revive star, and the deck with summed
 * stats. Show calls SceneManager.GoBack when no FriendSearch is available. Initialize fills the
 * labels, then drives the nested MonsterDeckInfo in a fixed order: it creates the card objects,
 * places monsters into slots, and then totals their stats. Pressing a skill opens the shared
 * SkillInfoPopup and releasing it hides that popup; pressing a card opens MonsterInfoPanel.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Zenrilin.Util;
using Zenrilin.Model;

public class FriendInformationPopup : PanelBase {

	public UILabel huntCountLabel;
	public UILabel levelLabel;
	public UILabel nicknameLabel;
	public UISprite starSprite;
	public UILabel raidCountLabel;
	public UILabel raidDamageLabel;
	public UILabel stageLabel;
	public UISprite themeSprite;

	FriendSearch friendSearch;

	public MonsterDeckInfo monsterDeckInfo;
	[System.Serializable]
	public class MonsterDeckInfo {
		public UILabel deckNumber;
		public UILabel costCounter;
		public UILabel hp;
		public UILabel attack;
		public UILabel critFactor;
		public UILabel critRate;
		public MonsterItem[] monsters;
		public GameObject CardPrefab;
		public System.Action<Monster> onPressMonsterCard;
		
		/// <summary>
		/// Totals start from the player's base HP and attack and add each placed monster's stats.
		/// With baseHP 100 and monsters of 50 and 30 HP, the label reads 180. critRate is a
		/// fraction, so 0.25 prints as 25%. This method reads Deck, so it must run after Deck is
		/// assigned. A null fs leaves every label unchanged.
		/// </summary>
		public void Initialize(FriendSearch fs)
		{
			if (fs != null)
			{
				int hp = fs.baseHP;
				int attack = fs.baseAttackPower;
				int cost = 0;
				double critFactor = 0;
				double critRate = 0;
				this.Deck.ForEach((Monster m) => {
					cost += m.deckCost;
					hp += m.monsterStat.hp;
					attack += m.monsterStat.attackPower;
					critFactor += m.monsterStat.criticalAttackFactor;
					critRate += m.monsterStat.criticalAttackRate;
				});
				// The [cccccc] NGUI color tag tints the slash and the maximum cost.
				costCounter.text = string.Format("{0}[cccccc]/{1}", cost, fs.maxDeckCost);
				this.hp.text = hp.ToString("N0");
				this.attack.text = attack.ToString("N0");
				this.critFactor.text = critFactor.ToString("N2");
				this.critRate.text = string.Format("{0:N0}%", critRate * 100.0);
			} 
		}

		#region Monster Card Management
		public System.Collections.Generic.List<Zenrilin.Model.Monster> Deck
		{
			get
			{
				System.Collections.Generic.List<Zenrilin.Model.Monster> ret = new System.Collections.Generic.List<Zenrilin.Model.Monster>();
				foreach (MonsterItem item in monsters)
				{
					if (item.Monster != null)
					{
						ret.Add(item.Monster);
					}
				}
				return ret;
			}
			// Each slot gets the monster whose slot number, for the first monster's deck type,
			// matches the slot; on duplicates Find keeps the first match. A slot with no match is
			// emptied and its card hidden. A null or empty list, or a first monster with no deck
			// type, empties every slot. CreateCard must run first because this setter touches
			// item.UI.Card.
			set
			{
				if (value != null && value.Count > 0 && value[0].FirstDeckType() != null)
				{
					Zenrilin.Model.DeckType deckType = value[0].FirstDeckType().Value;
					foreach (MonsterItem item in monsters)
					{
						Zenrilin.Model.Monster m = value.Find(x => x.GetSlotNumber(deckType) == item.slotNumber);
						item.Monster = m;
						item.UI.Card.gameObject.SetActive(m != null);
						// These handlers read onPressMonsterCard only when they fire, so assigning
						// that field after this setter still takes effect.
						item.UI.Card.LongPressAction = delegate(MonsterCard i) {
							if (onPressMonsterCard != null)
							{
								onPressMonsterCard(i.Monster);
							}
						};
						item.LongPressAction = delegate(MonsterItem i) {
							if (onPressMonsterCard != null)
							{
								onPressMonsterCard(i.Monster);
							}
						};
						item.ClickAction = delegate(MonsterItem i)
						{
							if (onPressMonsterCard != null)
							{
								onPressMonsterCard(i.Monster);
							}
						};
					}
				}
				else
				{
					foreach (MonsterItem item in monsters)
					{
						item.Monster = null;
						item.UI.Card.gameObject.SetActive(false);
					}
				}
			}
		}
		
		/// <summary>
		/// 덱의 몬스터 카드를 생성한다.
		/// </summary>
		public void CreateCard()
		{
			foreach (MonsterItem item in monsters)
			{
				// Cards are created only for slots that lack one, so showing the popup again
				// reuses the existing cards.
				if (item.UI.Card == null)
				{
					item.UI.Card = NGUITools.AddChild(item.transform.FindChild("Card").gameObject, CardPrefab).GetComponent<MonsterCard>();
					item.UI.Card.EnableSkillIcon = true;
					item.AttachCardAction();
					item.UI.Card.LongPressAction = delegate(MonsterCard card)
					{
						if (onPressMonsterCard != null)
						{
							onPressMonsterCard(card.Monster);
						}
					};
				}
			}
		}
		#endregion
	}

	public override void Show (params object[] param)
	{
		if (param != null && param.Length > 0) {
			// With no parameter, the FriendSearch from an earlier Show is kept and reused.
			this.friendSearch = param [0] as FriendSearch;
		}
		if (this.friendSearch != null) {
			Initialize ();
			base.Show (param);
		} else {
			SceneManager.GoBack ();
		}
	}

	void Initialize () {
		foreach (MonsterItem item in monsterDeckInfo.monsters)
		{
			item.PressSkillAction = PressSkillAction;
		}
		if (friendSearch != null) {
			if (friendSearch.deckInfo != null)
			{
				// Clears myMonster on every deck monster before they are displayed.
				foreach (Monster monster in friendSearch.deckInfo)
				{
					monster.myMonster = false;
				}
			}

			huntCountLabel.text = string.Format("{0:N0} / {1:N0}", friendSearch.clearCount, friendSearch.playCount);
			raidCountLabel.text = friendSearch.raidCount.ToString("N0");
			raidDamageLabel.text = friendSearch.raidDamage.ToString("N0");
			stageLabel.text = string.Format("{0}-{1}", friendSearch.themeNum, friendSearch.stageNum);
			levelLabel.text = string.Format("Lv.{0}", friendSearch.level);
			nicknameLabel.text = friendSearch.nickname;
			// Only revive counts 1 to 5 select a star sprite; any other value hides the star.
			if (friendSearch.reviveCount > 0 && friendSearch.reviveCount < 6)
			{
				starSprite.spriteName = "icon_card_s_star_" + friendSearch.reviveCount;
				starSprite.gameObject.SetActive(true);
			}
			else
			{
				starSprite.gameObject.SetActive(false);
			}
			monsterDeckInfo.CreateCard();
			monsterDeckInfo.Deck = friendSearch.deckInfo;
			monsterDeckInfo.Initialize(friendSearch);
			monsterDeckInfo.onPressMonsterCard = new System.Action<Monster>(onPressMonsterCard);
			themeSprite.spriteName = string.Format("theme{0}", friendSearch.themeNum);
		}
	}

	private void PressSkillAction(MonsterItem item, bool pressed)
	{
		// A press opens the skill popup only for a monster that has a combat skill; a release
		// hides the popup whether or not it was opened.
		if (pressed)
		{
			if (item != null && item.Monster != null && item.Monster.combatSkill != null)
			{
				SkillInfoPopup siPopup = (SkillInfoPopup)SceneManager.Popup<SkillInfoPopup>("SkillInfoPopup");
				siPopup.Show(item.Monster.combatSkill);
			}
		}
		else
		{
			SkillInfoPopup siPopup = (SkillInfoPopup)SceneManager.Popup<SkillInfoPopup>("SkillInfoPopup");
			siPopup.Hide();
		}
	}

	void onPressMonsterCard(Monster m)
	{
		SceneManager.ShowPanel("MonsterInfoPanel", m, new MonsterInfoPanel.Options());
	}

	void OnClickOk () {
		SceneManager.GoBack ();
	}
}
