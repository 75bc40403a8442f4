/*
 * Drives a screen for editing one of the player's combat decks, up to three monster slots per
 * deck, and saving it to the inventory. On start the panel waits for the scene manager and
 * inventory, picks a deck and snapshots it into originalDeck; every slot edit then changes the
 * monsters' deck-type marks and calls UpdateDeckStats, which compares the deck with that snapshot
 * to enable Save and Rollback. Leaving, rolling back or confirming a deck switch undoes unsaved
 * marks through RollbackDeck. Static fields carry the last edited deck and unsaved edits across
 * panel instances. An auto-organize feature builds a deck from the inventory by a greedy search
 * over one-, two- and three-card sets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenrilin.Model;
using Zenrilin.Util;
using Zenrilin.Model.SmartAdvice;

[AddComponentMenu("Zenrilin/Panel/CombatDeckSettingPanel")]
public class CombatDeckSettingPanel : PanelBase {
	[System.Serializable]
	public class DeckInfo {
		public MonsterItem.LabelDiff labelHP;
		public MonsterItem.LabelDiff labelAD;
		public MonsterItem.LabelDiff labelCritFactor;
		public MonsterItem.LabelDiff labelCritRate;

		public Color incForeground;
		public Color incBackground;
		public Color decForeground;
		public Color decBackground;
		public Color notForeground;
		public Color notBackground;

		public DeckInfo() {

		}

		/// <summary>
		/// Builds stat totals for the edited deck and the snapshot deck, then gives each optional
		/// label both values plus colors chosen by comparing them, e.g. HP 1200 against 1000 picks
		/// the increase colors.
		/// </summary>
		public void Update(List<Monster> monsters, List<Monster> original) {
			MonsterStat stat = CalculateMonsterStat(monsters);
			MonsterStat orig = CalculateMonsterStat(original);

			if (labelHP != null) labelHP.SetValue(
					stat.hp, orig.hp, GetForegroundColor(stat.hp, orig.hp), GetBackgroundColor(stat.hp, orig.hp)
			);
			if (labelAD != null) labelAD.SetValue(
					stat.attackPower, orig.attackPower, GetForegroundColor(stat.attackPower, orig.attackPower), GetBackgroundColor(stat.attackPower, orig.attackPower)
			);
			if (labelCritFactor != null) labelCritFactor.SetValue(
					stat.criticalAttackFactor, orig.criticalAttackFactor, GetForegroundColor(stat.criticalAttackFactor, orig.criticalAttackFactor), GetBackgroundColor(stat.criticalAttackFactor, orig.criticalAttackFactor)
			);
			if (labelCritRate != null) labelCritRate.SetValue(
					stat.criticalAttackRate, orig.criticalAttackRate, GetForegroundColor(stat.criticalAttackRate, orig.criticalAttackRate), GetBackgroundColor(stat.criticalAttackRate, orig.criticalAttackRate)
			);
		}

		/// <summary>
		/// Returns increase, unchanged or decrease color by comparing current with prev; equality
		/// is an exact double comparison.
		/// </summary>
		private Color GetForegroundColor(double current, double prev) {
			if (current > prev) return incForeground;
			if (current == prev) return notForeground;
			return decForeground;
		}
		private Color GetBackgroundColor(double current, double prev) {
			if (current > prev) return incBackground;
			if (current == prev) return notBackground;
			return decBackground;
		}

		public void Init() {

		}

		/// <summary>
		/// Totals start from the player's base HP and attack power (zero when no player is found),
		/// and each non-null monster's stat is added on top, so an empty deck yields the bare
		/// player stats.
		/// </summary>
		private MonsterStat CalculateMonsterStat(List<Monster> monsters) {
			Player player = SessionUtil.FindPlayer();
			MonsterStat stat = new MonsterStat() {
				hp = player != null ? (short)player.baseHp : (short)0,
				attackPower = player != null ? (short)player.baseAttackPower : (short)0
			};
			foreach (Monster m in monsters) {
				if (m == null) continue;
				stat += m.monsterStat;
			}
			return stat;
		}
	}

	[System.Serializable]
	public class AutoOrganizationInfo {
		public GameObject layer;
		public tk2dSpriteAnimator card1;
		public tk2dSpriteAnimator card2;
		public tk2dSpriteAnimator card3;
		public AudioClip spinSound;
		public UICheckbox checkbox;

		public AutoOrganizationInfo() {

		}

		public void Init() {
			layer.SetActive(false);
		}

		/// <summary>
		/// Re-enables all three card animators before showing the layer, so cards hidden earlier
		/// appear again on each spin.
		/// </summary>
		public void StartSpin() {
			card1.gameObject.SetActive(true);
			card2.gameObject.SetActive(true);
			card3.gameObject.SetActive(true);
			layer.SetActive(true);
		}

		public void StopSpin() {
			layer.SetActive(false);
		}
	}

	public enum AutoOrganizationType {
		AttackPower,
		HP,
		Balance
	}

	[System.Serializable]
	public class CacheOriginalCombatDeck {
		public class CombatDeckEntry {
			public int deckNum;
			public Monster monster;
		}
		public DeckType deckType;
		private List<CombatDeckEntry> combatDeckEntry;

		public CacheOriginalCombatDeck() {
			combatDeckEntry = new List<CombatDeckEntry>();
		}

		public void Clear() {
			combatDeckEntry.Clear();
		}
		public int Count {
			get {
				return combatDeckEntry.Count;
			}
		}

		/// <summary>
		/// Re-adds the deck-type mark for every stored monster at its stored slot; callers first
		/// strip the marks from the current deck so only the snapshot remains marked. Slot numbers
		/// below 1 are rejected with an exception.
		/// </summary>
		public void Rollback() {
			foreach (CombatDeckEntry entry in combatDeckEntry) {
				if (entry.monster != null) {
					if (entry.deckNum < 1)
						throw new UnityEngine.UnityException("no--slot");
					entry.monster.AddDeckType(deckType, entry.deckNum);
				}
			}
		}

		/// <summary>
		/// The guard throws only when more than three entries are already held; duplicate slot
		/// numbers are not checked.
		/// </summary>
		public void AddMonster(int deckNum, Monster monster) {
			if (combatDeckEntry.Count > 3) {
				throw new System.Exception("too many monsters");
			}
			combatDeckEntry.Add(new CombatDeckEntry() {
				deckNum = deckNum,
				monster = monster
			});
		}

		/// <summary>
		/// Looks the stored monster up again in the current inventory by playerMonsterNum, so the
		/// returned object is the inventory's instance rather than the stored one; null when the
		/// scene manager, inventory or slot entry is missing.
		/// </summary>
		public Monster GetMonster(int deckNum) {
			if (global::SceneManager.Instance == null || global::SceneManager.Instance.Inventory == null) return null;
			CombatDeckEntry entry = combatDeckEntry.Find(e => e.deckNum == deckNum);
			if (entry != null) {
				return global::SceneManager.Instance.Inventory.monsters.Find(m => m.playerMonsterNum == entry.monster.playerMonsterNum);
			}
			return null;
		}

		/// <summary>
		/// Returns a three-element array indexed by slot number minus one, with null for empty
		/// slots.
		/// </summary>
		public Monster[] GetMonsters() {
			Monster[] a = new Monster[3];
			for (int i = 1; i <= 3; i++) {
				CombatDeckEntry entry = combatDeckEntry.Find(e => e.deckNum == i);
				if (entry != null) {
					a[i - 1] = entry.monster;
				} else {
					a[i - 1] = null;
				}
			}
			return a;
		}

		/// <summary>
		/// Entries come back in the order they were added, not by slot.
		/// </summary>
		public List<Monster> GetMonsterList() {
			List<Monster> monsters = new List<Monster>();
			combatDeckEntry.ForEach(e => monsters.Add(e.monster));
			return monsters;
		}

		/// <summary>
		/// Two snapshots match when they have the same entry count and each entry of x matches
		/// exactly one entry of y with the same slot number and the same monster reference; the
		/// deck type is not compared.
		/// </summary>
		public static bool operator ==(CacheOriginalCombatDeck x, CacheOriginalCombatDeck y) {
			if (System.Object.ReferenceEquals(x, y))
				return true;
			if (((object)x == null) || ((object)y == null))
				return false;
			bool match = x.combatDeckEntry.Count == y.combatDeckEntry.Count;
			if (match) {
				foreach (CombatDeckEntry e in x.combatDeckEntry) {
					if (y.combatDeckEntry.FindAll(ye => ye.deckNum == e.deckNum && (object)ye.monster == (object)e.monster).Count != 1) {
						match = false;
						break;
					}
				}
			}
			return match;
		}
		public static bool operator !=(CacheOriginalCombatDeck x, CacheOriginalCombatDeck y) {
			return !(x == y);
		}
	}

	public DeckInfo deckInfo;
	public CombatDeckSelectPanel.DeckListPanel DeckList;
	public UIImageButton SaveButton;
	public UIImageButton rollBackButton;
	public MonsterItem diffPanel;
	public AutoOrganizationInfo autoOrganizationInfo;
	public GameObject Navigator;

	/// <summary>
	/// Set false while the deck tutorial runs and true when it finishes.
	/// </summary>
	private bool enableExit = false;
	private Inventory inventory;
	private DeckType deckType;
	/// <summary>
	/// The empty slot whose card was clicked, remembered so Restore can put the monster picked in
	/// the inventory panel into it.
	/// </summary>
	private MonsterItem selected;
	/// <summary>
	/// Deck slot whose comparison panel is open, or null.
	/// </summary>
	private MonsterItem diffView = null;
	private CacheOriginalCombatDeck originalDeck;
	/// <summary>
	/// Static so unsaved edits stored before opening the monster info panel survive until
	/// RestoreDeck runs on the next Start.
	/// </summary>
	private static CacheOriginalCombatDeck editingDeck = null;
	/// <summary>
	/// Static number of the last deck shown, reused on the next Start once the tutorial is
	/// complete; zero means none yet.
	/// </summary>
	private static int lastEditCombatDeck = 0;

	/// <summary>
	/// Guards OnClickAuto against overlapping runs.
	/// </summary>
	private bool rolling;

	void Awake() {
		originalDeck = new CacheOriginalCombatDeck();
	}

	/// <summary>
	/// Runs as a coroutine: it polls each frame until SceneManager exists, loads the inventory if
	/// it is still null, selects the deck (which builds the list and snapshot), then reapplies any
	/// stored unsaved edits before wiring handlers.
	/// </summary>
	IEnumerator Start() {
		autoOrganizationInfo.Init();
		while (SceneManager == null) {
			yield return null;
		}
		inventory = SceneManager.Inventory;
		if (inventory == null) {
			yield return StartCoroutine(SceneManager.LoadInventory());
			inventory = SceneManager.Inventory;
		}
		
		Player player = SessionUtil.FindPlayer();
		
		if (inventory != null) {

			// Deck numbers start at 1, so the stored value 0 falls back to the first combat deck.
			if (lastEditCombatDeck > 0 && player != null && player.tutorialStatus == TutorialStatus.COMPLETE) {
				DeckType = (DeckType)lastEditCombatDeck;
			} else {
				DeckType = DeckType.COMBAT1;
			}

			// Must follow the DeckType assignment, because RestoreDeck only applies edits whose
			// deck type matches the one just selected and compares against the new snapshot.
			RestoreDeck();

			// register click event for cards in deck list
			foreach (MonsterItem item in DeckList.Monsters) {
				item.ClickAction = c => OnClickCard(c);
				item.LongPressAction = c => OnLongPressCard(c);
				item.PressSkillAction = (c, p) => OnPressSkill(c.Monster, p);
				item.ButtonClickAction = OnClickDiffButton;
			}

			// register long-press event handler for card in diff panel
			diffPanel.LongPressAction = c => OnLongPressCard(c);
			diffPanel.PressSkillAction = (c, p) => OnPressSkill(c.Monster, p);
			diffPanel.ButtonClickAction = OnClickHideButton;
			// Creates the comparison panel's card from the deck list's prefab on first use only;
			// skill icons are turned off on it.
			if (diffPanel.UI.Card == null) {
				diffPanel.UI.Card = NGUITools.AddChild(diffPanel.transform.FindChild("Card").gameObject, DeckList.CardPrefab).GetComponent<MonsterCard>();
				diffPanel.UI.Card.EnableSkillIcon = false;
				diffPanel.AttachCardAction();
			}
		}

		// During the deck tutorial any existing cards are stripped and an empty deck is saved, so
		// the tutorial starts from empty slots.
		if (player != null && player.tutorialStatus == TutorialStatus.DECK) {

			// remove all cards
			if (DeckList.GetDeck().Count > 0) {

				foreach (MonsterItem mi in DeckList.Monsters) {
					if (mi.Monster != null) {
						mi.Monster.ClearDeckType();
						mi.Monster = null;
						mi.UI.Card.gameObject.SetActive(false);
						UpdateDeckStats();
					}
				}
				SceneManager.InventoryData.SaveCombatDeck(
					UpdateCombatDeckData.FromMonsterList(deckType, new List<Monster>()),
					OnSaveCombatDeck,
					false
				);

				UpdateDeckStats();
				deckInfo.Update(Deck, originalDeck.GetMonsterList());
			}

			// start tutorial
			AssetBundle bundle = AssetBundleManager.getAssetBundle("tutorial", true);
			if(bundle != null){
				GameObject tutorial04 = bundle.Load("Tutorial_04_Deck", typeof(GameObject)) as GameObject;
				Tutorial_04_Deck tutorial = NGUITools.AddChild(gameObject.transform.parent.gameObject, tutorial04).GetComponent<Tutorial_04_Deck>();
				tutorial.OnClickTutorial += OnClickTutorial;
				enableExit = false;
				tutorial.OnFinishTutorial += (System.Object sender, System.EventArgs e) => {
					enableExit = true;
				};
				tutorial.Play();
			}
		}

		if (SceneManager.HeaderPanel != null) {
			// With unsaved changes, Back asks for confirmation via ChangeDeck(0, true), which
			// rolls back, reselects the same deck and then goes back; otherwise it goes back
			// directly.
			SceneManager.HeaderPanel.BackAction = () => {

				if(SceneManager.currentPanel == this && SaveButton.isEnabled){
					ChangeDeck(0, true);
				} else {
					SceneManager.GoBack();
				}
			};
		}
		SceneManager.onCloseSmartAdviceGameObject = OnCloseSmartAdviceGameObject;
	}

	/// <summary>
	/// Maps the tutorial's button parameters to the matching panel actions on the first slot or the
	/// save path; unknown parameters do nothing.
	/// </summary>
	private void OnClickTutorial(GameObject sender, string param) {
		switch (param) {
		case "card":
			OnClickCard(DeckList.Monsters[0]);
			break;
		case "save":
			PerformSaveDeck(true);
			break;
		case "longpress":
			OnLongPressCard(DeckList.Monsters[0]);
			break;
		}
	}

	/// <summary>
	/// Rebuilds the baseline from the cards currently in the deck list; each DeckType assignment
	/// calls this, so the baseline always follows the last loaded deck.
	/// </summary>
	private void StoreOriginalDeck() {
		originalDeck.Clear();
		originalDeck.deckType = deckType;

		foreach (MonsterItem mi in DeckList.Monsters) {
			if (mi.Monster != null) {
				originalDeck.AddMonster(
					mi.slotNumber,
					mi.Monster
				);
			}
		}
	}

	/// <summary>
	/// Only dirty decks (Save enabled) are kept; a clean deck clears the static store so
	/// RestoreDeck has nothing to reapply.
	/// </summary>
	private void StoreDeck() {
		if (SaveButton.isEnabled) {
			if (editingDeck == null) {
				editingDeck = new CacheOriginalCombatDeck();
			}
			editingDeck.Clear();
			editingDeck.deckType = deckType;

			foreach (MonsterItem mi in DeckList.Monsters) {
				if (mi.Monster != null) {
					editingDeck.AddMonster(
						mi.slotNumber,
						mi.Monster
					);
				}
			}
		} else {
			editingDeck = null;
		}
	}

	/// <summary>
	/// Strips the deck mark from each slot's current monster, then places the stored monster (or
	/// nothing) in that slot and marks it; the static store is cleared afterwards whether or not it
	/// matched.
	/// </summary>
	private void RestoreDeck() {
		if (editingDeck != null && editingDeck.deckType == deckType) {
			Debug.Log("restore deck called");
			foreach(MonsterItem mi in DeckList.Monsters){
				if(mi.Monster != null)
					mi.Monster.RemoveDeckType(deckType);
				Monster monster = editingDeck.GetMonster(mi.slotNumber);
				if(monster != null){
					Debug.Log(monster.monsterName);
				}
				mi.Monster = monster;
				mi.UI.Card.gameObject.SetActive(monster != null? true : false);
				if(monster != null){
					// AddDeckType needs a slot number of at least 1; lower values throw.
					if(mi.slotNumber < 1)
						throw new UnityException("123");
					monster.AddDeckType(deckType, mi.slotNumber);
				}
			}
			UpdateDeckStats();
			deckInfo.Update(Deck, originalDeck.GetMonsterList());
		}
		editingDeck = null;
	}

	public DeckType DeckType {
		get {
			return deckType;
		}
		// Setting this, even to the current value, reloads the slots from the inventory, retakes
		// the snapshot and refreshes stats and navigator, so it also serves as a reload after
		// saves and rollbacks.
		set {
			lastEditCombatDeck = (int)value;
			deckType = value;
			DeckList.SetDeckType(inventory, value);
			StoreOriginalDeck();
			UpdateDeckStats();
			deckInfo.Update(Deck, originalDeck.GetMonsterList());
			InitializeNavigator();
		}
	}

	/// <summary>
	/// Shows one indicator sprite per usable deck and highlights the current one; sprites are
	/// rebuilt only when their count differs from the player's usable deck count.
	/// </summary>
	private void InitializeNavigator(){
		// deck num
		Player player = SessionUtil.FindPlayer();
		int deckNum = (int)deckType;
		int maximumCombatDeckCount = player.usableCombatDeckCount;

		ZenrilinUIGrid upper = Navigator.GetComponentInChildren<ZenrilinUIGrid>();
		GameObject SampleForeground = Navigator.transform.FindChild("SampleSprite1").gameObject;
		GameObject SampleBackgournd = Navigator.transform.FindChild("SampleSprite2").gameObject;
		GameObject backgroundSprite = Navigator.transform.FindChild("Background").gameObject;
		int upperChildSize = upper.GetComponentsInChildren<UISprite>(true).Length;
		if(upperChildSize != maximumCombatDeckCount) {
			foreach(UISprite sprite in upper.GetComponentsInChildren<UISprite>(true)) {
				Destroy(sprite.gameObject);
			}
			for(int i=0;i<maximumCombatDeckCount;i++){
				GameObject bi = NGUITools.AddChild(upper.gameObject, SampleForeground);
				bi.transform.localScale = new Vector3(21f,21f,1);
				bi.SetActive(true);
			}
		}

		upper.repositionNow = true;
		// Background width grows by 24 per deck on a base of 20, e.g. three decks give 92.
		backgroundSprite.transform.localScale = new Vector3( 20 + (maximumCombatDeckCount *24),30,1);


		Color foreColor = SampleForeground.GetComponent<UISprite>().color;
		Color backColor = SampleBackgournd.GetComponent<UISprite>().color;
		int i2 = 0;
		// i2 is incremented before the comparison, so the first sprite is number 1 and matches
		// deck 1.
		foreach(UISprite sprite in upper.GetComponentsInChildren<UISprite>(true)) {
			if((++i2) == deckNum) {
				sprite.color = foreColor;
			} else {
				sprite.color = backColor;
			}

		}

	}

	public List<Monster> Deck {
		get {
			return DeckList.GetDeck();
		}
	}

	/// <summary>
	/// Save and Rollback are enabled exactly when the deck list differs from the snapshot taken at
	/// load.
	/// </summary>
	private void UpdateDeckStats() {
		List<Monster> monsters = Deck;
		DeckList.Update(monsters);

		bool disabled = originalDeck == DeckList.GetDeckEntry();

		SaveButton.isEnabled = !disabled;
		rollBackButton.isEnabled = !disabled;
	}

	/// <summary>
	/// Removes this deck's mark from every monster now in the deck, then restores the snapshot's
	/// marks; the slots themselves are not reloaded, so callers reassign DeckType afterwards.
	/// </summary>
	private void RollbackDeck() {
		foreach (Monster m in Deck) {
			m.RemoveDeckType(deckType);
		}
		originalDeck.Rollback();
	}

	/// <summary>
	/// With unsaved changes, switching waits for confirmation, and the edits are rolled back before
	/// the switch; the optional goBack leaves the panel after that.
	/// </summary>
	private void ChangeDeck(int delta, bool goBack = false) {
		if (SaveButton.isEnabled) {
			SceneManager.Popup("CommonPopup")
				.Show(CommonPopup.ButtonType.OK_CANCEL, "CONFIRM_IGNORE_DIRTY", () => {
				RollbackDeck();
				PerformChangeDeck(delta);
				if (goBack) {
					SceneManager.GoBack();
				}
			});
		} else {
			PerformChangeDeck(delta);
		}
	}

	private void PerformChangeDeck(int delta) {
		// The deck number is clamped to 1..5, so stepping past either end reloads the end deck,
		// e.g. 5 + 1 stays 5.
		DeckType = (DeckType)Mathf.Clamp((int)DeckType + delta, 1, 5);
	}

	private void PrevDeck() {
		ChangeDeck(-1);
	}

	private void NextDeck() {
		ChangeDeck(1);
	}

	/// <summary>
	/// Swaps in the updated monster object for any slot holding the same playerMonsterNum; stats
	/// are not recalculated here.
	/// </summary>
	public override void OnSyncInventoryData(ResultModifyContainer data) {
		if (data.modifyMonsters != null) {
			foreach (Monster monster in data.modifyMonsters) {
				foreach (MonsterItem item in DeckList.Monsters) {
					if (item.Monster != null) {
						if (item.Monster.playerMonsterNum == monster.playerMonsterNum) {
							item.Monster = monster;
							break;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Reassigning DeckType reloads the saved deck and makes it the new baseline, which disables
	/// Save and Rollback.
	/// </summary>
	private void OnSaveCombatDeck() {
		DeckType = DeckType;
		SceneManager.SmartAdviceOnLeave();
	}

	private void OnCloseSmartAdviceGameObject(SmartAdvice a) {
		if (a.parameterObject != null && a.parameterObject is string) {
			switch ((string)a.parameterObject) {
			case "upgradeDeck":
				OnClickExpandDeck();
				break;
			}
		}
	}

	/// <summary>
	/// Asks for confirmation when the deck is empty or uses at most half the cost limit, e.g. with
	/// a limit of 25 (half 12 by integer division) a cost of 12 asks and 13 saves directly.
	/// </summary>
	private void OnClickSaveDeck(GameObject sender) {
		int cost = 0;
		Player player = SessionUtil.FindPlayer();
		int maxCost = player == null ? 0 : player.maxDeckCost;

		Deck.ForEach(m => cost += m.deckCost);
		if (cost <= 0) {
			SceneManager.Popup("CommonPopup")
				.Show(CommonPopup.ButtonType.OK_CANCEL, "DECK_SAVE_NO_MONSTER", () => {
				PerformSaveDeck();
			});
		} else if (cost <= maxCost / 2) {
			SceneManager.Popup("CommonPopup")
				.Show(CommonPopup.ButtonType.OK_CANCEL, "DECK_SAVE_CONFIRM", () => {
				PerformSaveDeck();
			});
		} else {
			PerformSaveDeck();
		}
	}

	private void OnClickRollbackDeck() {
		HideDiffPanel();

		RollbackDeck();
		DeckType = DeckType;
	}

	private void PerformSaveDeck(bool tutorial = false) {
		SceneManager.InventoryData.SaveCombatDeck(
			UpdateCombatDeckData.FromMonsterList(DeckType, Deck),
			OnSaveCombatDeck,
			!tutorial
		);
	}

	/// <summary>
	/// Switches to the deck number equal to the player's usable deck count after expansion; the
	/// callback's argument is not used.
	/// </summary>
	private void OnExpandCombatDeck(int usableCombatDeckCount) {
		Player player = SessionUtil.FindPlayer();

		DeckType = (DeckType)player.usableCombatDeckCount;
	}

	private void OnClickExpandDeck() {
		Player player = SessionUtil.FindPlayer();
		if (player == null) return;

		// Expansion requires 10 of the NEP currency; otherwise the charge popup opens and no
		// request is sent.
		if (!player.HasMoney(MoneyType.NEP, 10)) {
			SceneManager.PopupChargeMoney(MoneyType.NEP);
			return;
		}

		SceneManager.InventoryData.ExpandCombatDeck(OnExpandCombatDeck);
	}

	/// <summary>
	/// An empty slot opens the inventory in deck-selection mode if cost room remains; a filled slot
	/// is emptied at once and its mark removed.
	/// </summary>
	private void OnClickCard(MonsterItem item) {
		Monster monster = item.Monster;
		if (monster == null) {
			// open monster select panel
			int cost = 0;
			Player player = SessionUtil.FindPlayer();
			int maxCost = player == null ? 0 : player.maxDeckCost;
			Deck.ForEach(m => cost += m.deckCost);
			// At or above the cost limit, adding a card is refused, even before a cheap card could
			// fit.
			if (cost >= maxCost) {
				SceneManager.Popup("AlertPopup").Show(CommonPopup.ButtonType.OK, "ALERT_EXEED_DECK_COST");
			} else {
				selected = item;
				SceneManager.ShowPanel("MonsterInventoryPanel", MonsterInventoryMode.COMBATDECK_MONSTER_SELECT, new MonsterInventoryParams() {
					deckCost = cost,
					maxDeckCost = maxCost,
					deckType = DeckType,
					disabledByMonsternum = Deck
				});
			}
		} else {
			// remove from deck
			monster.RemoveDeckType(deckType);
			item.Monster = null;
			item.UI.Card.gameObject.SetActive(false);
			UpdateDeckStats();
			deckInfo.Update(Deck, originalDeck.GetMonsterList());

			if (diffView != null) {
				HideDiffPanel();
			}

			DeckList.HighlightCost();
		}
	}
	#region for tutorial
	void OnClickSlot1()
	{
		OnClickCard ( DeckList.Monsters[0]);
	}
	void OnClickSlot2()
	{
		OnClickCard ( DeckList.Monsters[1]);
	}
	void OnClickSlot3()
	{
		OnClickCard (  DeckList.Monsters[2]);
	}
	#endregion

	/// <summary>
	/// Stores unsaved edits in the static cache and rolls back the marks before leaving, so the
	/// info panel sees the saved deck and Start can later restore the edits.
	/// </summary>
	private void OnLongPressCard(MonsterItem item) {
		Monster monster = item.Monster;
		if (monster != null) {
			StoreDeck();
			// remove self
			RollbackDeck();
			SceneManager.ShowPanel("MonsterInfoPanel", monster);
		}
	}

	/// <summary>
	/// Shows the skill popup while pressed, at an offset; when it hides, the popup is moved back to
	/// its other position.
	/// </summary>
	private void OnPressSkill(Monster monster, bool pressed) {
		if (monster != null) {
			SkillInfoPopup popup = SceneManager.Popup<SkillInfoPopup>("SkillInfoPopup");
			if (popup != null) {
				popup.onHidePopup = () => { 
					popup.Reposition(new Vector3(
						132,			// x
						70,				// y
						0				// z
					));
				};


				if(pressed) {
					popup.Reposition(new Vector3(
						-65,			// x
						-125,				// y
						0				// z
					));
					popup.Show(monster.combatSkill);
				}
			}
		}
	}

	/// <summary>
	/// Clears selected, so Restore must copy it before calling this.
	/// </summary>
	private void InternalShow() {
		DeckList.CreateCard(false);
		selected = null;

		base.Show();
	}

	public override void Show(params object[] param) {
		InternalShow();
	}

	/// <summary>
	/// Leaving by Back undoes unsaved marks; other hides keep them.
	/// </summary>
	public override void Hide(bool onGoBack) {
		if (onGoBack) {
			RollbackDeck();
		}
		gameObject.SetActive(false);
	}


	/// <summary>
	/// Receives the monster chosen in the inventory panel and places it in the slot remembered by
	/// OnClickCard, then refreshes stats and cost highlighting.
	/// </summary>
	public override void Restore(object param) {
		MonsterItem backup = selected;
		InternalShow();

		if (backup != null && param != null) {
			Monster restored = param as Monster;
			if (restored != null) {
				backup.Monster = restored;
				backup.UI.Card.gameObject.SetActive(true);
				if(backup.slotNumber <= 0)
					throw new UnityException("no-slot");
				restored.AddDeckType(deckType, backup.slotNumber);
				UpdateDeckStats();
				deckInfo.Update(Deck, originalDeck.GetMonsterList());

				DeckList.HighlightCost();
			}
		}
	}

	/// <summary>
	/// Swaps the deck slot diffView with the comparison panel's original monster, after checking
	/// the original is not already in the deck, fits the cost and is not marked for this deck.
	/// </summary>
	private void OnClickHideButton(MonsterItem item, Monster originalMonster) {
		Player player = SessionUtil.FindPlayer();
		if (diffView == null || diffView.OriginalMonster == null) {
			return;
		}

		int cost = 0;
		Deck.ForEach(m => cost += m.deckCost);

		foreach (MonsterItem mi in DeckList.Monsters) {
			if (mi.Monster != null) {
				if (mi.Monster.playerMonsterNum == diffView.OriginalMonster.playerMonsterNum) {
					SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "ORIGINAL_MONSTER_USING");
					return;
				}
			}
		}

		// Room left once the slot's current card is returned, e.g. limit 30, deck cost 25 and slot
		// card 8 give 13, so an original costing 14 is refused.
		int remainCost = player.maxDeckCost - cost + (diffView.Monster == null ? 0 : diffView.Monster.deckCost);

		if (diffView.OriginalMonster.deckCost > remainCost) {
			SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "NO_REMAIN_COST");
			return;
		}

		if (diffView.OriginalMonster.isBelongTo(deckType)) {
			SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "ORIGINAL_MONSTER_USING");
			return;
		}

		if (item.Monster != null) {
			diffView.Monster.RemoveDeckType(deckType);
			if (diffView.slotNumber < 1)
				throw new UnityException(diffView.name);
			diffView.OriginalMonster.AddDeckType(deckType, diffView.slotNumber);
			diffView.Monster = diffView.OriginalMonster;
		}

		UpdateDeckStats();
		deckInfo.Update(Deck, originalDeck.GetMonsterList());
		HideDiffPanel();
	}

	/// <summary>
	/// Does nothing unless the panel is active and a slot is selected; the panel closes by
	/// reversing its tween, and only when that tween finishes is the panel cleared and the slot's
	/// depth reset.
	/// </summary>
	private void HideDiffPanel() {
		if (!diffPanel.gameObject.activeSelf || diffView == null) return;

		Vector3 origDiff = diffView.transform.localPosition;
		origDiff.z = -10f;

		TweenPosition tween = diffPanel.GetComponent<TweenPosition>();
		if (tween != null) {
			tween.Play(false);
			tween.onFinished = (a) => {
				diffPanel.Monster = null;
				diffPanel.OriginalMonster = null;
				diffPanel.gameObject.SetActive(false);
				
				diffView.transform.localPosition = origDiff;
				diffView = null;
			};
		}
	}

	/// <summary>
	/// Clicking the already selected slot closes the panel; otherwise the chosen slot is brought
	/// forward (z -60), others pushed back (z -10), and the panel slides 200 units right from 33
	/// units right of that slot.
	/// </summary>
	private void OnClickDiffButton(MonsterItem item, Monster originalMonster) {
		if (diffView == item) {
			HideDiffPanel();
			return;
		}

		diffPanel.Monster = originalMonster;

		foreach (MonsterItem mi in DeckList.Monsters) {
			if (item == mi) {
				Vector3 orig = mi.transform.localPosition;
				orig.z = -60f;
				mi.transform.localPosition = orig;

				Vector3 d = diffPanel.transform.localPosition;
				d.x = orig.x + 33;
				diffPanel.transform.localPosition = d;

				TweenPosition tween = diffPanel.GetComponent<TweenPosition>();
				if(tween != null) {
					tween.from = d;
					tween.to = d + new Vector3(200,0,0);
					// Resets the tween when switching from another slot so it plays from its new
					// start.
					if (diffView != null && diffView != item) {
						tween.Reset();
					}
					tween.onFinished = a => {
					};
					tween.Play(true);
				}
			} else {
				Vector3 orig = mi.transform.localPosition;
				orig.z = -10f;
				mi.transform.localPosition = orig;
			}
		}

		diffView = item;
		diffPanel.gameObject.SetActive(true);
	}

	private void OnClickAuto1() {
		StartCoroutine(OnClickAuto(AutoOrganizationType.AttackPower));
	}

	private void OnClickAuto2() {
		StartCoroutine(OnClickAuto(AutoOrganizationType.HP));
	}

	private void OnClickAuto3() {
		StartCoroutine(OnClickAuto(AutoOrganizationType.Balance));
	}

	private void ClearMonsterItemMonsters() {
		foreach (MonsterItem item in DeckList.Monsters) {
			if (item.Monster != null) {
				item.Monster.RemoveDeckType(deckType);
				item.Monster = null;
			}
		}
	}

	/// <summary>
	/// Clears the deck, waits half a second if the comparison panel had to close, then computes the
	/// new deck and keeps the spin animation going for at least 1.1 seconds before filling slots in
	/// order from the result.
	/// </summary>
	private IEnumerator OnClickAuto(AutoOrganizationType type) {
		if (rolling) yield break; 
		rolling = true;

		ClearMonsterItemMonsters();

		if (diffView != null) {
			HideDiffPanel();
			yield return new WaitForSeconds(0.5f);
		}
		if (inventory.monsters.Count <= 0) {
			SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "NO_CARDS_INVENTORY");
			rolling = false;
			yield break;
		}

		autoOrganizationInfo.StartSpin();

		float endTime = Time.time + 1.1f;
		NGUITools.PlaySound(autoOrganizationInfo.spinSound);
		Debug.Log (string.Format("====================================="));

		List<Monster> newDeck = GetBestDeck(type, autoOrganizationInfo.checkbox.isChecked);
		while (Time.time < endTime) {
			yield return null;
		}
		int i = 0;
		
		// Cleared again before filling so marks from any earlier state are removed; result entries
		// beyond the slot count are ignored.
		ClearMonsterItemMonsters();
		foreach (MonsterItem item in DeckList.Monsters) {
			if (newDeck.Count > i) {
				item.Monster = newDeck[i];
								item.Monster.AddDeckType(deckType, item.slotNumber);
				Debug.Log(item.slotNumber.ToString() + deckType.ToString() + item.Monster.monsterName + "_" + item.Monster.monsterDecks.Count);
				item.UI.Card.gameObject.SetActive(true);
			} else {
				item.Monster = null;
				item.UI.Card.gameObject.SetActive(false);
			}
			++i;
		}

		UpdateDeckStats();
		deckInfo.Update(Deck, originalDeck.GetMonsterList());

		autoOrganizationInfo.StopSpin();

		rolling = false;
		yield return null;
	}

	/// <summary>
	/// Greedy search: candidates are inventory monsters that are not yard monsters, fit rCost, are
	/// not the same species as an excluded monster and, if ILikeSkill, have a combat skill. The
	/// best single card, the best pair, and each pair extended by its best fitting third card
	/// compete on total worthValue.
	/// </summary>
	private List<Monster> GetBestDeck(AutoOrganizationType type, bool ILikeSkill, int slotCount = 3, int rCost = -1, List<Monster> exclude = null) {
		if (exclude == null) exclude = new List<Monster>();
		Player player = SessionUtil.FindPlayer();
		if (rCost < 0) rCost = player.maxDeckCost;

		if(rCost <= 0)
			return new List<Monster>();

		Debug.Log(ILikeSkill);
		List<Monster> monsters = inventory.monsters.FindAll(m =>
			!m.isYardMonster
		    && m.deckCost <= rCost
			&& exclude.Find(e => e.monsterNum == m.monsterNum) == null
			&& (!ILikeSkill ||(ILikeSkill && m.combatSkill != null))
		);
		Debug.Log(monsters.Count);
		// Worth values depend on the chosen organization type, so they are set before any
		// comparison.
		monsters.ForEach(m => m.SetWorth(type));
		if (monsters.Count < 1) {
			// When no skill card fits, the search is retried without the skill filter.
			if(ILikeSkill)
				return GetBestDeck(type, false, slotCount, rCost, exclude);
			return monsters;
		}
		// Keeps one copy per species: for each species present more than once, other copies with
		// equal or lower worthValue are removed.
		foreach (Monster m in monsters.ToArray()) {
			if (monsters.FindAll(t => t.monsterNum == m.monsterNum).Count > 1) {
				monsters.RemoveAll(t => t.monsterNum == m.monsterNum && m.playerMonsterNum != t.playerMonsterNum && t.worthValue <= m.worthValue);
			}
		}
		string str = "Start:GetBestDeck rCost:";
		string str2 = rCost.ToString();
		string str3 = " Count:";
		int num = monsters.Count;
		Debug.Log(string.Format(str + str2 + str3 + num.ToString()));
		List<CardSet> firstset = new List<CardSet>();
		monsters.Sort((x, y) => {
			if (x.deckCost > y.deckCost) return -1;
			else if (x.deckCost == y.deckCost) return 0;
			else return 1;
		});
		int maxcost = 0;
		// Groups candidates by deck cost, keeping at most three per cost; when a group is full,
		// the first member with lower worth than the newcomer is replaced.
		Dictionary<int, List<Monster>> risk = new Dictionary<int, List<Monster>>();
		foreach (Monster m in monsters) {
			if (m.deckCost > maxcost) maxcost = m.deckCost;
			if (risk.ContainsKey(m.deckCost)) {
				if (risk[m.deckCost].Count >= 3) {
					Monster mi = risk[m.deckCost].Find(t => t.worth < m.worth);
					if (mi != null) {
						risk[m.deckCost].Remove(mi);
						risk[m.deckCost].Add(m);
					}
				} else {
					risk[m.deckCost].Add(m);
				}
			} else {
				risk.Add(m.deckCost, new List<Monster>(){m});
			}
		}
		foreach (KeyValuePair<int, List<Monster>> kv in risk) {
			kv.Value.Sort((x, y) => {
				if (x.worth > y.worth) return -1;
				else if (x.worth == y.worth) return 0;
				else return 1;
			});
		}
		firstset.Add(new CardSet() {
			monsters = new List<Monster>() { GetBestMonster(monsters) }
		});
		Debug.Log(string.Format("First " + (1).ToString() + " Set"));
		PrintCardSet(firstset);

		if (slotCount <= 1) return firstset[0].monsters;

		List<CardSet> secondset = new List<CardSet>();
		if (slotCount >= 2)
		{
			// Each cost group's top card is paired with the top card of every cheaper group that
			// fits the remaining cost, or with its own group's second card; pairs with a costlier
			// group are skipped because that group generates them itself.
			foreach (KeyValuePair<int, List<Monster>> kv in risk) {
			Monster max = kv.Value[0];
			int remainCost = rCost - max.deckCost; foreach (KeyValuePair<int, List<Monster>> k in risk) {
					if (k.Key > remainCost) continue;
					if (k.Key == max.deckCost && k.Value.Count > 1) {
						secondset.Add(new CardSet() { monsters = new List<Monster>() {
								max,
								k.Value[1]
							}
						});
					} else if (k.Key < max.deckCost) {
						secondset.Add(new CardSet() { monsters = new List<Monster>() {
								max,
								k.Value[0]
							}
						});
					} else continue;
				}
			}
		}

		if(secondset.Count > 0)
			firstset.Add(GetBestCardSet(secondset));

		Debug.Log("Second Set");
		PrintCardSet(secondset);

		if (slotCount >= 3) {
			foreach (CardSet card in secondset) {
				// Example: rCost 10 and pair cost 7 leave 3, so the third card is the
				// highest-worthValue candidate costing at most 3 that is not already in the pair.
				int remainCost = rCost - card.cost;
				Monster max = GetBestMonster(
					monsters.FindAll(m =>
						m.deckCost <= remainCost && !card.monsters.Contains(m)
					)
				);

				if (max != null)
				{
					List<Monster> monsterList = new List<Monster>();
					monsterList.AddRange(card.monsters);
					monsterList.Add(max);
					firstset.Add(new CardSet() { monsters = monsterList });
				}
			}
			
		}

		firstset.Sort((x, y) => {
			if (x.totalWorthValue > y.totalWorthValue) return -1;
			else if (x.totalWorthValue == y.totalWorthValue) return 0;
			else return 1;
        }
        );

		// A skill-only result with fewer than three cards and cost left over is topped up by a
		// search without the skill filter, limited to the free slots and cost and excluding
		// species already picked.
		if (ILikeSkill) {
			if(firstset[0].number > 2)
				return firstset[0].monsters;
		
			if(rCost - firstset[0].cost > 0 && 3 - firstset[0].number > 0){
				List<Monster> newslot = GetBestDeck(type, false, 3-firstset[0].number, rCost - firstset[0].cost, firstset[0].monsters);
				firstset[0].monsters.AddRange(newslot);
			}
			return firstset[0].monsters;
		} else {
			return firstset[0].monsters;

		}
	}

	private void PrintCard(CardSet card) {
		string str = string.Format("cost: {0}, n:{1}, atk:{2}", card.cost, card.number, card.totalWorthValue);
		foreach (Monster m in card.monsters) {
		str += " " + m.monsterName;
		}
		Debug.Log(str);
	}

	private void PrintCardSet(List<CardSet> cardset) {
		foreach (CardSet card in cardset) {
			PrintCard(card);
		}
	}

	/// <summary>
	/// Ties keep the earlier monster; an empty list gives null.
	/// </summary>
	private Monster GetBestMonster(List<Monster> monsters) {
		if (monsters.Count < 1) return null;
		Monster max = monsters[0];
		foreach (Monster monster in monsters) {
			if (monster.worthValue > max.worthValue) {
				max = monster;
			}
		}
		return max;
	}

	private CardSet GetBestCardSet(List<CardSet> cardset) {
		if (cardset.Count < 1 ) return null;

		CardSet max = null;
		foreach (CardSet c in cardset) {
			if (max == null || c.totalWorthValue > max.totalWorthValue) {
				max = c;
			}
		}
		return max;	
	}

	/// <summary>
	/// Totals are computed when monsters is assigned; adding to the returned list later leaves them
	/// as they were.
	/// </summary>
	class CardSet {
		public int number;
		public float totalWorth;
		public float totalWorthValue;
		public int cost;
		private List<Monster> list;
		public List<Monster> monsters {
			get { return list; }
			set {
				list = value;
				totalWorth = 0f;
				totalWorthValue = 0f;
				cost = 0;
				number = list.Count;
				list.ForEach(m => {
					totalWorth += m.worth;
					totalWorthValue += m.worthValue;
					cost += m.deckCost;
				});
			}
		}
	}

	private void OnClickStatInfo() {
		SceneManager.Popup("PopupIconInfo")
			.Show(null, null);
	}
}
