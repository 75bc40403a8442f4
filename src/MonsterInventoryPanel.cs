/*
 * Shows the player's monsters in a scrolling grid and reuses that grid for many screens, one
 * Options preset per MonsterInventoryMode passed to Show. Show picks the preset, InitList filters
 * the inventory and fills GridView, and ApplyOptions toggles panels and sets each card's dimmed
 * and selectable state from the preset and the MonsterInventoryParams. RefreshStatus then redraws
 * the bottom status area for the preset's StatusType. Grid callbacks send clicks through
 * OnClickCard to OnFocus and the selection list, and results return to the caller through
 * SceneManager.GoBack. Inventory deletions that arrive while the panel is inactive are queued and
 * replayed in Restore.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;
using Zenrilin.Model;
using Zenrilin.Util;
using Zenrilin.Support;

/// <summary>
/// Panel behaviour for the monster grid. It keeps one active Options object at a time plus the
/// focused card, the multi-selection list and the current sort field, and all UI refreshes read
/// that shared state.
/// </summary>
[AddComponentMenu("Zenrilin/Panel/MonsterInventoryPanel")]
public class MonsterInventoryPanel : PanelBase
{
	/// <summary>
	/// Per-mode settings read by InitList, ApplyOptions and the click handlers. Every preset below
	/// is a single static instance, so any assignment to a field of the active options changes that
	/// preset for later Show calls as well.
	/// </summary>
	public class Options {
		/// <summary>
		/// When true, clicks toggle card selection and OnApply returns the whole selection list;
		/// when false, OnApply returns only the focused monster.
		/// </summary>
		public bool MultiSelection = false;
		public bool DeckBandVisible = false;
		public bool SelectTextVisible = false;
		public bool MonsterBaitToggle = false;
		/// <summary>
		/// When true, the grid shows one slot per unlocked inventory slot and the extend-inventory
		/// buttons can appear.
		/// </summary>
		public bool EmptySlotVisible = false;
		/// <summary>
		/// Used only when EmptySlotVisible is false: InitList then pads the grid to 24 slots
		/// instead of 0.
		/// </summary>
		public bool EmptySlotVisibleMin = false;
		public bool applyButtonVisible = false;
		public bool focusFirstMonster = false;
		public bool growButtonVisible = false;
		public bool focusButtonVisible = false;
		/// <summary>
		/// Selects which status panel ApplyOptions shows and which Refresh*Status method
		/// RefreshStatus runs; NONE and GEM run none of them.
		/// </summary>
		public StatusType Status = StatusType.NONE;
		public MonsterField DefaultSortBy = MonsterField.LEVEL;
		/// <summary>
		/// Decides which monsters enter the grid at all; InitList skips this filter when the
		/// predicate is null.
		/// </summary>
		public Predicate<Monster> ListPredicate = null;
		/// <summary>
		/// Returning true dims the card and blocks clicks; ApplyOptions can dim further from the
		/// params.
		/// </summary>
		public Predicate<Monster> DisabledPredicate = null;
		public CommonHeader.HeaderOptions HeaderOptions = null;
		public MonsterInfoPanel.Options MonsterInfoPanelOptions = null;
		/// <summary>
		/// Upper bound on the multi-selection list; null means no limit.
		/// </summary>
		public int? maxSelection = null;
		/// <summary>
		/// When false, InitList drops monsters whose awakenBefore flag is set; OnClickFilter copies
		/// it from the filterAwaken checkbox.
		/// </summary>
		public bool includeAwakend = true;
		public enum StatusType{
			NONE,
			INFO,
			SELL,
			COST,
			SELECTION,
			GEM
		}
		public MonsterInventoryMode? inventoryMode = null;
	}
	
	/// <summary>
	/// Active preset. It starts as the main-inventory preset so that Start and OnToggleSell have
	/// usable options before Show runs.
	/// </summary>
	private Options options = InventoryMainOptions;
	/// <summary>
	/// Main inventory: single focus with the info status, the grow and focus buttons, a first-card
	/// auto focus and no monster dimmed.
	/// </summary>
	static private Options InventoryMainOptions = new Options{
		DeckBandVisible = true,
		MonsterBaitToggle = true,
		EmptySlotVisible = true,
		focusFirstMonster = true,
		growButtonVisible = true,
		focusButtonVisible = true,
		Status = Options.StatusType.INFO,
		ListPredicate = delegate(Monster m){return true;},
		DisabledPredicate = delegate(Monster m){return false;},
		HeaderOptions = new CommonHeader.HeaderOptions{
			BackButton = CommonHeader.HeaderOptions.BackButtonType.BACK,
			TuneVisible = true,
			NepVisible = true,
			EssenceVisible = true
		},
		MonsterInfoPanelOptions = new MonsterInfoPanel.Options()
		{
			ButtonEnabled = MonsterInfoPanel.MonsterInfoCommand.ALL
		}
	};

	/// <summary>
	/// Sell mode: multi-selection with the sell totals, where only monsters with isFreeMonster set
	/// can be picked.
	/// </summary>
	static private Options InventorySellOptions = new Options{
		MultiSelection = true,
		DeckBandVisible = true,
		MonsterBaitToggle = true,
		EmptySlotVisible = true,
		Status = Options.StatusType.SELL,
		ListPredicate = delegate(Monster m){return true;},
		DisabledPredicate = delegate(Monster m){return !m.isFreeMonster;},
		HeaderOptions = new CommonHeader.HeaderOptions{
			BackButton = CommonHeader.HeaderOptions.BackButtonType.BACK,
			TuneVisible = true,
		},
		MonsterInfoPanelOptions = new MonsterInfoPanel.Options()
		{
			ButtonEnabled = MonsterInfoPanel.MonsterInfoCommand.ALL
		}
	};
	
	/// <summary>
	/// Combat deck pick: shows deck cost, sorts by attack power and offers an apply button. Show
	/// replaces this preset's DisabledPredicate with one that reads the current params' deckType.
	/// </summary>
	static private Options CombatDeckMonsterSelectOptions = new Options{
		DeckBandVisible = true,
		SelectTextVisible = true,
		applyButtonVisible = true,
		Status = Options.StatusType.COST,
		DefaultSortBy = MonsterField.ATTACK_POWER,
		ListPredicate = delegate(Monster m){return true;},
		DisabledPredicate = delegate(Monster m){return !m.isFreeMonster;},
		HeaderOptions = new CommonHeader.HeaderOptions{
			BackButton = CommonHeader.HeaderOptions.BackButtonType.BACK,
		},
		MonsterInfoPanelOptions = new MonsterInfoPanel.Options()
		{
			ButtonEnabled = MonsterInfoPanel.MonsterInfoCommand.GROW
		}
	};
	
	/// <summary>
	/// Upgrade target pick: only upgradable monsters are listed, and none are dimmed.
	/// </summary>
	static private Options UpgradeTargetSelectOptions = new Options{
		DeckBandVisible = true,
		SelectTextVisible = true,
		ListPredicate = delegate(Monster m){return m.upgradable;},
		DisabledPredicate = delegate(Monster m){return false;},
		EmptySlotVisibleMin = true,
		HeaderOptions = new CommonHeader.HeaderOptions{
			BackButton = CommonHeader.HeaderOptions.BackButtonType.BACK,
		}
	};
	
	/// <summary>
	/// Grow target pick: every monster is listed, but those that are not growable are dimmed.
	/// </summary>
	static private Options GrowTargetSelectOptions = new Options{
		DeckBandVisible = true,
		SelectTextVisible = true,
		ListPredicate = delegate(Monster m){return true;},
		DisabledPredicate = delegate(Monster m){return !m.growable;},
		EmptySlotVisibleMin = true,
		HeaderOptions = new CommonHeader.HeaderOptions{
			BackButton = CommonHeader.HeaderOptions.BackButtonType.BACK,
		}
	};
	
	/// <summary>
	/// Single grow or upgrade source: lists only free monsters and pads the grid to the minimum
	/// slot count.
	/// </summary>
	static private Options GrowSourceSingleSelectOptions = new Options{
		DeckBandVisible = true,
		SelectTextVisible = true,
		ListPredicate = delegate(Monster m){return m.isFreeMonster;},
		DisabledPredicate = delegate(Monster m){return !m.isFreeMonster;},
		EmptySlotVisibleMin = true,
		HeaderOptions = new CommonHeader.HeaderOptions{
			BackButton = CommonHeader.HeaderOptions.BackButtonType.BACK,
		}
	};
	
	/// <summary>
	/// Gem equip target: uses the GEM status, so RefreshStatus shows no status panel, and
	/// OnClickFold scrolls the grid back to its origin.
	/// </summary>
	static private Options GemEquipTargetSelectOptions = new Options{
		DeckBandVisible = true,
		ListPredicate = delegate(Monster m){return true;},
		DisabledPredicate = delegate(Monster m){return false;},
		EmptySlotVisibleMin = true,
		Status = Options.StatusType.GEM,
		applyButtonVisible = true,
		focusButtonVisible = true,
		HeaderOptions = new CommonHeader.HeaderOptions{
			BackButton = CommonHeader.HeaderOptions.BackButtonType.BACK,
		}
	};
	
	/// <summary>
	/// Multi grow or upgrade source: free monsters only, with a selection count and at most 5
	/// picks.
	/// </summary>
	static private Options GrowSourceMultiSelectOptions = new Options{
		MultiSelection = true,
		DeckBandVisible = true,
		SelectTextVisible = true,
		applyButtonVisible = true,
		Status = Options.StatusType.SELECTION,
		EmptySlotVisibleMin = true,
		ListPredicate = delegate(Monster m){return m.isFreeMonster;},
		DisabledPredicate = delegate(Monster m){return !m.isFreeMonster;},
		maxSelection = 5,
		HeaderOptions = new CommonHeader.HeaderOptions{
			BackButton = CommonHeader.HeaderOptions.BackButtonType.BACK,
		}
	};
	
	/// <summary>
	/// Mix pick: lists mixable monsters and dims those that are not free.
	/// </summary>
	static private Options MixSingleSelectOptions = new Options{
		DeckBandVisible = true,
		SelectTextVisible = true,
		EmptySlotVisibleMin = true,
		ListPredicate = delegate(Monster m){return m.mixable;},
		DisabledPredicate = delegate(Monster m){return !m.isFreeMonster;},
		HeaderOptions = new CommonHeader.HeaderOptions
		{
			BackButton = CommonHeader.HeaderOptions.BackButtonType.BACK,
		}
	};
	
	/// <summary>
	/// Yard pick: shows deck cost and sorts by diligency. Show changes this preset's DefaultSortBy
	/// to rarity while the tutorial is unfinished, and that change stays in the static preset.
	/// </summary>
	static private Options YardSingleSelectOptions = new Options{
		DeckBandVisible = true,
		SelectTextVisible = true,
		applyButtonVisible = true,
		Status = Options.StatusType.COST,
		DefaultSortBy = MonsterField.DILIGENCY,
		ListPredicate = delegate(Monster m){return true;},
		EmptySlotVisibleMin = true,
		DisabledPredicate = delegate(Monster m){return !m.isFreeMonster;},
		HeaderOptions = new CommonHeader.HeaderOptions{
			BackButton = CommonHeader.HeaderOptions.BackButtonType.BACK,
		},
		MonsterInfoPanelOptions = new MonsterInfoPanel.Options()
		{
			ButtonEnabled = MonsterInfoPanel.MonsterInfoCommand.ALL
		}
	};
	
	/// <summary>
	/// Bait yard pick: a monster is enabled if it is free or already belongs to the bait yard deck.
	/// </summary>
	static private Options BaitYardSingleSelectOptions = new Options{
		DeckBandVisible = true,
		SelectTextVisible = true,
		ListPredicate = delegate(Monster m){return true;},
		DisabledPredicate = delegate(Monster m){return !m.isFreeMonster && !m.isBelongTo(DeckType.BAIT_YARD);},
		HeaderOptions = new CommonHeader.HeaderOptions{
			BackButton = CommonHeader.HeaderOptions.BackButtonType.BACK,
		},
		MonsterInfoPanelOptions = new MonsterInfoPanel.Options()
		{
			ButtonEnabled = MonsterInfoPanel.MonsterInfoCommand.ALL
		}
	};
	
	/// <summary>
	/// Cards the user has picked in multi-selection, in click order. OnSyncInventoryData removes
	/// deleted monsters from it, and Clear empties it.
	/// </summary>
	private List<MonsterGridViewItem> selection = new List<MonsterGridViewItem>();

	/// <summary>
	/// Caller-supplied filters, tags, preselection and deck cost limits from Show's second
	/// argument. It is null when Show gets fewer than two arguments, and every use checks for that,
	/// except RefreshCostStatus.
	/// </summary>
	private MonsterInventoryParams param;
	/// <summary>
	/// Current sort field. It stays null until the first Show, which then seeds it from the
	/// preset's DefaultSortBy; later Show calls keep the user's choice.
	/// </summary>
	private MonsterField? sortBy;
	private Inventory inventory;
	
	public float MainGridViewHeight = 560f;
	public float FullGridViewHeight = 640f;

	[Serializable]
	public class MonsterDetailInfo{
		public GameObject foldButton;
		public GameObject foldPanel;
		public MonsterItem monsterItem;
	}
	public MonsterDetailInfo monsterDetailInfo;
	
	//audio
	public AudioClip cardSelectSound;
	public AudioClip cardPressSound;
	public AudioClip inventoryExtendSound;
	public AudioClip soundSellMonster;
	
	/// <summary>
	/// Sync payloads received while the panel's GameObject is inactive; Restore replays them in
	/// arrival order.
	/// </summary>
	private Queue<ResultModifyContainer> delayedSync = new Queue<ResultModifyContainer>();
	
	[Serializable]
	public class BottomButtons{
		public GameObject ApplyPanel;
		public UIImageButton ApplyButton;
		
		public GameObject MonsterInfoPanel;
		public UIImageButton MonsterInfoButton;
				
		public GameObject SellPanel;
		public UIImageButton SellButton;
		
		public GameObject SellTogglePanel;
		public UICheckbox SellCheckBox;
		
		public UIImageButton GrowButton;

		public GameObject FocusButton;
	}
	
	[Serializable]
	public class StatusLabels{
		public GameObject CostPanel;
		public UILabel CostLabel;
		
		public GameObject InfoPanel;
		public UILabel InfoLabel;
		
		public GameObject SellPanel;
		public UILabel SellCountLabel;
		public UILabel TuneLabel;
		public UILabel EssenceLabel;
		public UILabel GachaLabel;
		
		public GameObject SelectionPanel;
		public UILabel SelectionLabel;

		public UILabel GrowButtonLabel;
	}
	public GameObject MainGridViewPos;
	public GameObject FullGridViewPos;
	public MonsterGridView GridView;
	public GameObject scrollBar;
	public BottomButtons Buttons;
	public StatusLabels Labels;
	
	public GameObject SortByPanel;
	public UILabel SortBy;
	public UISprite[] sortByIcon;
	
	public GameObject MonsterBaitTogglePanel;
	public GameObject SelectText;
	public UILocalize SelectTextLocalize;
	
	public GameObject ExtendInventoryButton;
	public GameObject ExtendInventoryButtonSmall;
	public UICheckbox filterAwaken;
	public GameObject filterAwakenNoMonsters;

	void Awake()
	{
	}
	
	/// <summary>
	/// Runs as a coroutine because it must wait for SceneManager to be assigned and possibly for
	/// the inventory to load. The list is built here only when the inventory had to be loaded;
	/// otherwise Show has built it.
	/// </summary>
	private System.Collections.IEnumerator Start() 
	{
		while(SceneManager == null) yield return null;

		inventory = SceneManager.Inventory;
		if(inventory == null)
		{
			yield return StartCoroutine(SceneManager.LoadInventory());
			inventory = SceneManager.Inventory;

			InitList();
			ApplyOptions();
		}
		if(inventory != null)
		{
			// Refreshes the inventory from the server, then clears each monster's newCollected
			// flag.
			yield return StartCoroutine(ApiRequestFactory.UpdateInventory().Send(null));
			if(inventory.monsters != null)
			{
				inventory.monsters.ForEach(delegate(Zenrilin.Model.Monster m) {
					m.newCollected = false;
				});
			}
		}

		// Notifies the scene manager only after the inventory request has finished, so it sees the
		// updated state.
		SceneManager.OnPanelChanged(this);

		SceneManager.LoadComplete();
	}
	
	/// <summary>
	/// Resets the per-visit state. Clearing sellpriceExceed lets the capacity warning popup appear
	/// again on the next visit.
	/// </summary>
	private void Clear()
	{
		sellpriceExceed = false;
		selection.Clear();
		GridView.Clear();
	}
	
	/// <summary>
	/// Called by GridView when a card's selected state changes. The card is added before the limit
	/// check, so the check counts it: with maxSelection 5, the sixth pick makes Count 6, 5 &lt; 6
	/// holds, and the card is deselected.
	/// </summary>
	private void OnMultiSelect(MonsterGridViewItem card, bool selected)
	{
		if(selected)
			selection.Add(card);
		else if(selection.Contains(card))
			selection.Remove(card);

		RefreshStatus();

		if(selected && options.maxSelection != null &&
		   options.maxSelection < selection.Count){
			card.Selected = false;
		}
	}
	
	/// <summary>
	/// Single-selection modes return the clicked monster immediately only when the preset has no
	/// status area; the other modes wait for OnApply.
	/// </summary>
	private void OnSingleSelect(MonsterGridViewItem card)
	{
		if(options.Status == Options.StatusType.NONE)
			SceneManager.GoBack(card.Monster);
	}

	/// <summary>
	/// Card shown in the detail panel and the source for single-pick results, the info button and
	/// the gem popups. It is null when nothing is focused.
	/// </summary>
	private MonsterGridViewItem focused;
	
	/// <summary>
	/// Moves the focus highlight and loads the focused monster into the detail item. The grow
	/// button label follows the same priority as OnClickGrow (growable, then upgradable, then
	/// mixable), so the label always names the scene the button will open. Passing null clears the
	/// focus and disables the grow button.
	/// </summary>
	private void OnFocus(MonsterGridViewItem card)
	{
		if (focused != card)
		{
			if (focused != null)
				focused.Focused = false;
			if(card != null)
				card.Focused = true;

			focused = card;
			if (focused != null && focused.Monster != null)
			{
				monsterDetailInfo.monsterItem.Monster = focused.Monster;

				if (focused.Monster.growable)
				{
					Buttons.GrowButton.isEnabled = true;
					Labels.GrowButtonLabel.text = Localization.Localize("%GRW");
				}

				else if (focused.Monster.upgradable)
				{
					Buttons.GrowButton.isEnabled = true;
					Labels.GrowButtonLabel.text = Localization.Localize("%ENH");
				}

				else if (focused.Monster.mixable)
				{
					Buttons.GrowButton.isEnabled = true;
					Labels.GrowButtonLabel.text = Localization.Localize("%CMB");
				}
				else
					Buttons.GrowButton.isEnabled = false;
			}
		}


		// In multi-selection the status depends on the selection list, so OnMultiSelect refreshes
		// it instead.
		if (!options.MultiSelection)
			RefreshStatus();

		if (focused == null)
			Buttons.GrowButton.isEnabled = false;
	}

	private List<Monster> GetSelection()
	{
		var list = new List<Monster>();
		selection.ForEach(delegate(MonsterGridViewItem m) { list.Add(m.Monster); });
		return list;
	}
	
	/// <summary>
	/// Returns to the previous panel with the result. In single-selection modes it reads focused,
	/// which RefreshCostStatus keeps non-null by disabling the apply button otherwise.
	/// </summary>
	private void OnApply()
	{
		if (options.MultiSelection)
			SceneManager.GoBack(GetSelection());
		else
			SceneManager.GoBack(focused.Monster);
	}
	
	private void OnClickSort()
	{
		SceneManager.Popup<MonsterSortByPopup>("MonsterSortByPopup").Show(delegate(MonsterField f) { Sort(f); });
	}

	/// <summary>
	/// Switches between the main and sell presets in place without reloading the list, provided at
	/// least one combat monster exists. Unfold runs before ApplyOptions so the fold state is reset
	/// under the new preset.
	/// </summary>
	private void OnToggleSell()
	{
		if(SceneManager.Inventory.monsters.FindAll(m=>m.isCombatMonster).Count <= 0)
		{
			SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "NO_COMBAT_MONSTER", null, null);
			return;
		}
	
		options = Buttons.SellCheckBox.isChecked ? InventorySellOptions : InventoryMainOptions;
	
		if(options.Status == Options.StatusType.SELL)
		{
		}
		Unfold();
		ApplyOptions();
	}
	
	private void OnToggleMonsterBait()
	{
		SceneManager.ReplacePanel("BaitInventoryPanel");
	}
	
	private void OnClickMonsterInfo()
	{
		if(focused != null)
		{
			SceneManager.ShowPanel("MonsterInfoPanel", focused.Monster, options.MonsterInfoPanelOptions);
		}
	}
	
	/// <summary>
	/// Handles inventory changes pushed from elsewhere. Only deletions are applied here: a deleted
	/// focused card is unfocused first, then the card leaves the selection and the grid, and the
	/// status is recomputed. When the panel is inactive, the payload waits in delayedSync.
	/// </summary>
	public override void OnSyncInventoryData(ResultModifyContainer data) 
	{
		if(gameObject.activeSelf)
		{
		List<long> del = data.deleteMonsterNums;
		if(del != null)
		{
			if(focused != null)
			{
				long num = focused.Monster.playerMonsterNum;
				
				if(del.Contains(num))
				{
					OnFocus(null);
				}
			}
			
			selection.RemoveAll(m => del.Contains(m.Monster.playerMonsterNum));
			GridView.RemoveItems(del);
			
			RefreshStatus();
		}
		}
		else
		{
			delayedSync.Enqueue(data);
		}
	}
		
	private void OnClickSell()
	{
		SceneManager.InventoryData.SellMonster(GetSelection(), delegate(List<MonsterSellResult> obj) {
			Unfold();
			if(soundSellMonster != null) NGUITools.PlaySound(soundSellMonster);
		});
	}
	
	/// <summary>
	/// Buys 50 more NEP-priced slots up to the 300-slot cap. The cap and balance checks run before
	/// the request, and the callback reads the player again because the slot count has changed. If
	/// the extension reaches 300, both extend buttons are hidden.
	/// </summary>
	private void OnClickExtendInventory()
	{
		Player player = SessionUtil.FindPlayer();
		if(player == null) return;
		
		if(player.inventorySlot >= 300)
		{
			SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "ALREADY_MAX_SLOTS", null, null);
			return;
		}
		
		if(!player.HasMoney(MoneyType.NEP, 50))
		{
			SceneManager.PopupChargeMoney(MoneyType.NEP);
			return;
		}

		SceneManager.InventoryData.ExtendInventory(delegate(bool success) {
			player = SessionUtil.FindPlayer();
			if (success && inventoryExtendSound != null) 
				NGUITools.PlaySound(inventoryExtendSound);
			RefreshStatus();
			GridView.SlotCount = player.inventorySlot;

			if(player.inventorySlot >= 300)
			{
				SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "U_HAVE_MAX_SLOTS", null, null);
				ExtendInventoryButton.SetActive(false);
				ExtendInventoryButtonSmall.SetActive(false);
			}
		});
	}

	/// <summary>
	/// Cost total = deck cost already used from params plus the picked monsters. For example, with
	/// deckCost 30, a focused monster costing 12 and maxDeckCost 50, the label reads 42 followed by
	/// the NGUI colour tag and /50.
	/// </summary>
	private void RefreshCostStatus()
	{
		if (options.MultiSelection)
			Buttons.ApplyButton.isEnabled = selection.Count > 0;
		else
			Buttons.ApplyButton.isEnabled = focused != null;

		int totalCost = param.deckCost;
		if (options.MultiSelection)
			selection.ForEach(delegate(MonsterGridViewItem i) { totalCost += i.Monster.deckCost; });
		else if (focused != null)
			totalCost += focused.Monster.deckCost;

		Labels.CostLabel.text = string.Format("{0}[dddddd]/{1}", totalCost, param.maxDeckCost);
	}
	
	/// <summary>
	/// Counts all inventory monsters against the player's slot total, not only the filtered grid.
	/// </summary>
	private void RefreshInfoStatus()
	{
		Player player = SessionUtil.FindPlayer();

		Buttons.MonsterInfoButton.isEnabled = focused != null;
		Labels.InfoLabel.text = string.Format(Localization.instance.Get("INVENTORY_STATUS_FMT"), inventory == null ? 0 : inventory.monsters.Count, player == null ? 0 : player.inventorySlot);
	}

	/// <summary>
	/// True while a sell total exceeds remaining capacity, so the warning popup shows once when the
	/// limit is crossed instead of on every selection change.
	/// </summary>
	private bool sellpriceExceed = false;
	private bool tmp;
	
	/// <summary>
	/// Sums the sell price of the selected monsters per currency and shows each sum capped at the
	/// player's remaining capacity. For example, with 1,000 tune capacity left and picks worth
	/// 1,200 tune, the label shows 1,000 and the exceed popup appears once. Only the first exceeded
	/// currency, checked in the order tune, essence, gacha, is reported. A capacity of 0 switches
	/// to the NO_ text key.
	/// </summary>
	private void RefreshSellStatus()
	{
		var totalSellTune = 0;
		var totalSellEssence = 0;
		var totalSellGacha = 0;

		var selection = GetSelection();
		selection.FindAll(m => m.sellMoneyType == MoneyType.TUNE).ForEach(delegate(Monster m) { totalSellTune += m.sellPrice; });
		selection.FindAll(m => m.sellMoneyType == MoneyType.ESSENCE).ForEach(delegate(Monster m) { totalSellEssence += m.sellPrice; });
		selection.FindAll(m => m.sellMoneyType == MoneyType.GATCHAR_POINT).ForEach(delegate(Monster m) { totalSellGacha += m.sellPrice; });

		Buttons.SellButton.isEnabled = selection.Count > 0;
		Buttons.MonsterInfoButton.isEnabled = focused != null;

		Labels.SellCountLabel.text = string.Format(Localization.instance.Get("INVENTORY_SELL_STATUS_FMT"), selection.Count);
		
		Player player = SessionUtil.FindPlayer();
		Labels.TuneLabel.text = Mathf.Min(totalSellTune, player.remainTuneCapacity).ToString("N0");
		Labels.EssenceLabel.text = Mathf.Min(totalSellEssence, player.remainEssenceCapacity).ToString("N0");
		Labels.GachaLabel.text = Mathf.Min(totalSellGacha, player.remainGachaCapacity).ToString("N0");


		if (player != null)
		{
			if (totalSellTune > player.remainTuneCapacity)
			{
				string textKey;
				if(player.remainTuneCapacity > 0)
				{
					textKey = "INVENTORY_EXCEED_TUNE";
				}else{
					textKey = "INVENTORY_EXCEED_NO_TUNE";
				}

				if(!sellpriceExceed)
					SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, 
				                                       string.Format(Localization.Localize(textKey), player.remainTuneCapacity.ToString("N0")), 
				                                       null, null);
				sellpriceExceed = true;
			}
			else if (totalSellEssence > player.remainEssenceCapacity)
			{
				string textKey;
				if(player.remainEssenceCapacity > 0)
				{
					textKey = "INVENTORY_EXCEED_ESSENCE";
				}else{
					textKey = "INVENTORY_EXCEED_NO_ESSENCE";
				}

				if(!sellpriceExceed)
					SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, 
				                                       string.Format(Localization.Localize(textKey), player.remainEssenceCapacity.ToString("N0")), 
				                                       null, null);
				sellpriceExceed = true;
			}
			else if (totalSellGacha > player.remainGachaCapacity)
			{
				string textKey;
				if(player.remainGachaCapacity > 0)
				{
					textKey = "INVENTORY_EXCEED_GACHA";
				}else{
					textKey = "INVENTORY_EXCEED_NO_GACHA";
				}

				if(!sellpriceExceed)
					SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, 
				                                       string.Format(Localization.Localize(textKey), player.remainGachaCapacity.ToString("N0")), 
				                                       null, null);
				sellpriceExceed = true;
			}
			else{
				sellpriceExceed = false;
			}
		}
	}
	
	private void RefreshSelectionStatus()
	{
		Buttons.ApplyButton.isEnabled = selection.Count > 0;
		Labels.SelectionLabel.text = selection.Count.ToString("N0");
	}

	/// <summary>
	/// Dispatches on the active preset; NONE and GEM have no status area to refresh.
	/// </summary>
	private void RefreshStatus()
	{
		switch (options.Status)
		{
		case Options.StatusType.COST:
			RefreshCostStatus();
			break;
		case Options.StatusType.INFO:
			RefreshInfoStatus();
			break;
		case Options.StatusType.SELL:
			RefreshSellStatus();
			break;
		case Options.StatusType.SELECTION:
			RefreshSelectionStatus();
			break;
		}
	}
	
	/// <summary>
	/// Syncs the visible panels with the active preset and recomputes every card. The local dim is
	/// true when the card stays enabled. It starts from DisabledPredicate and can only turn false
	/// through the params: a listed disabled monster, a disabled species, or a deck cost over the
	/// limit. For example, deckCost 40 plus a monster cost of 15 against max 50 gives 55 &gt; 50,
	/// so the card is dimmed, and non-combat monsters also get the NO_COST text. It must run after
	/// InitList, because it iterates GridView.Items.
	/// </summary>
	private void ApplyOptions()
	{
		Buttons.ApplyPanel.SetActive(options.applyButtonVisible);
		Labels.CostPanel.SetActive(options.Status == Options.StatusType.COST);

		Buttons.MonsterInfoPanel.SetActive(options.Status == Options.StatusType.INFO);
		Labels.InfoPanel.SetActive(options.Status == Options.StatusType.INFO);

		Buttons.SellPanel.SetActive(options.Status == Options.StatusType.SELL);
		Labels.SellPanel.SetActive(options.Status == Options.StatusType.SELL);

		Buttons.GrowButton.gameObject.SetActive(options.growButtonVisible);
		Buttons.FocusButton.SetActive(options.focusButtonVisible);
		Buttons.SellTogglePanel.SetActive(options.Status == Options.StatusType.INFO || options.Status == Options.StatusType.SELL);
		Buttons.SellCheckBox.isChecked = options.Status == Options.StatusType.SELL;

		Labels.SelectionPanel.SetActive(options.Status == Options.StatusType.SELECTION);

		MonsterBaitTogglePanel.SetActive(options.MonsterBaitToggle);
		SelectTextLocalize.key = options.MultiSelection ? "SELECT_MULTIPLE_MONSTERS" : "SELECT_MONSTER";
		SelectText.SetActive(options.SelectTextVisible);

		// Gem mode hides the whole row that holds the sell toggle, not only the toggle panel.
		if (options.Status == Options.StatusType.GEM) {
			Buttons.SellTogglePanel.transform.parent.gameObject.SetActive(false);
		}

		Player player = SessionUtil.FindPlayer();

		ExtendInventoryButton.SetActive(options.EmptySlotVisible && player != null && player.inventorySlot < 300);
		ExtendInventoryButtonSmall.SetActive(options.EmptySlotVisible && options.Status != Options.StatusType.SELL && player != null && player.inventorySlot < 300);
		
		foreach (var card in GridView.Items)
		{
			Monster monster = card.Monster;
			
			bool dim = !options.DisabledPredicate(monster);
			
			bool selected = false;
			
			if (param != null)
			{
				if (dim && param.disabled != null)
					dim = param.disabled.Find(m => m.playerMonsterNum == monster.playerMonsterNum) == null;
				
				if (dim && param.disabledByMonsternum != null)
					dim = param.disabledByMonsternum.Find(m => m.monsterNum == monster.monsterNum) == null;
				if (dim && param.maxDeckCost != null)
				{
					dim = param.deckCost + monster.deckCost <= param.maxDeckCost;

					if(!dim && monster != null && !monster.isCombatMonster)
					{
						card.CenterText = Localization.Localize("NO_COST");
					}
				}

				if (param.tags != null && param.tags.ContainsKey(monster.playerMonsterNum))
					card.BandText = param.tags[monster.playerMonsterNum];
				if (param.selected != null && param.selected.Find(m => m.playerMonsterNum == monster.playerMonsterNum) != null)
					selected = true;
				
				// Focus set from params only assigns the field. OnFocus is not called, so the
				// highlight and the detail item are updated later, if at all.
				if (param.focus != null && param.focus.playerMonsterNum == monster.playerMonsterNum)
					focused = card;
			}
			
			MonsterCard.MonsterCardState state = card.State;
			state.deckBand = options.DeckBandVisible;
			state.dimmed = !dim;
			
			// Preselection from params applies only to enabled cards in multi-selection mode.
			// Single-selection cards are never marked selectable.
			if (options.MultiSelection)
			{
				state.selectable = dim;
				if (dim && selected) state.selected = true;
			}
			else
			{
				state.selectable = false;
				state.selected = false;
			}
			
			card.State = state;
		}

		RefreshStatus();
	}

	/// <summary>
	/// Orders two grid transforms by the current sort field using SimpleMonster.Compare. Transforms
	/// without a MonsterCard are compared as null, and with no sort field set every pair compares
	/// equal.
	/// </summary>
	private int CompareMonster(Transform x, Transform y)
	{
		var monsterA = x.GetComponent <MonsterCard>();
		var monsterB = y.GetComponent <MonsterCard>();
		if (sortBy == null)
			return 0;
		return SimpleMonster.Compare(monsterA == null ? null : monsterA.SimpleMonster, monsterB == null ? null : monsterB.SimpleMonster, SimpleMonster.SortOrder[sortBy.Value]);
	}

	/// <summary>
	/// Applies a new sort field to the grid and the header label. Only a name sort is labelled
	/// ascending. sortIndex picks which sortByIcon entry stays active, for example ATTACK_POWER
	/// lights icon 0 and DILIGENCY icon 7. Any other field falls back to icon 0. Show repeats this
	/// mapping, so the two copies must change together.
	/// </summary>
	void Sort(MonsterField? sortBy)
	{
		this.sortBy = sortBy;
		GridView.SortBy = sortBy;
			SortBy.text = string.Format(Localization.instance.Get(sortBy == MonsterField.MONSTER_NAME ? "ASCENDING" : "DESCENDING"), Localization.instance.Get(sortBy.ToString()));
		
		int sortIndex = 0;
		if(sortBy != null){
			switch(sortBy)
			{
			case MonsterField.MONSTER_RARITY: 
				sortIndex = 6;
				break;
			case MonsterField.LEVEL: 
				sortIndex = 5;
				break;
			case MonsterField.MONSTER_GRADE: 
				sortIndex = 1;
				break;
			case MonsterField.MONSTER_COST: 
				sortIndex = 3;
				break;
			case MonsterField.ATTACK_POWER: 
				sortIndex = 0;
				break;
			case MonsterField.DILIGENCY: 
				sortIndex = 7;
				break;
			case MonsterField.HP: 
				sortIndex = 4;
				break;
			case MonsterField.CREATE_DTM: 
				sortIndex = 2;
				break;
			}
		}
		for(int i = 0; i < sortByIcon.Length; i++)
		{
			sortByIcon[i].gameObject.SetActive(sortIndex == i);
			
		}
	}

	/// <summary>
	/// Clicks the second card if its monster is free, otherwise the first. It does nothing unless
	/// the grid holds at least two items.
	/// </summary>
	void OnClickFirstcard()
	{
		if(GridView.Items.Count > 1){
			if(GridView.Items[1].Monster.isFreeMonster == false){
				OnClickCard(GridView.Items[0]);
			}else{
				OnClickCard(GridView.Items[1]);
			}
			
		}
	}

	/// <summary>
	/// Dimmed cards ignore clicks. Focus moves first, so the detail panel and status show the
	/// clicked monster before the selection toggles or the single pick is handled.
	/// </summary>
	void OnClickCard(MonsterGridViewItem card)
	{
		if (!card.Dimmed)
		{
			OnFocus(card);
		
			if (options.MultiSelection)
				card.Selected = !card.Selected;
			else
				OnSingleSelect(card);
		}
	}

	void OnLongPressCard(MonsterGridViewItem card)
	{
		if(cardPressSound != null) NGUITools.PlaySound(cardPressSound);
		SceneManager.ShowPanel("MonsterInfoPanel", card.Monster, options.MonsterInfoPanelOptions);
	}

	/// <summary>
	/// Rebuilds the grid from the inventory. The layout uses the full-height position only when
	/// Status is NONE. Filters apply in order: preset predicate, species from params (upgrade
	/// source modes also admit free monsters of the upgrade rarity that have useUpgradeSource),
	/// rarity, excluded monsters, awakened monsters. Empty slots come from the player's slot count,
	/// 24, or 0, depending on the preset.
	/// </summary>
	void InitList(MonsterInventoryMode? mode = null)
	{
		bool full = options.Status == Options.StatusType.NONE;
		GridView.transform.parent = full ? FullGridViewPos.transform : MainGridViewPos.transform;
		scrollBar.transform.parent = full ? FullGridViewPos.transform : MainGridViewPos.transform;
		GridView.transform.localPosition = Vector3.zero;
		scrollBar.transform.localPosition = new Vector3(510f, 280f, 5f);
		FullGridViewPos.SetActive(full);
		MainGridViewPos.SetActive(!full);

		// Drops the old focus before the cards are replaced.
		OnFocus(null);


		Player player = SessionUtil.FindPlayer();
		if (inventory != null && player != null)
		{
			var ml = inventory.monsters;
			if (options.ListPredicate != null)
				ml = ml.FindAll(options.ListPredicate);
			if (param != null && param.monsterNum != null)
			{
			    	int monsterNum = param.monsterNum.Value;
				ml = ml.FindAll(m => (m.monsterNum == monsterNum) || 
			        (mode != null && (mode == MonsterInventoryMode.UPGRADE_SOURCE_MULTI_SELECT 
							|| mode == MonsterInventoryMode.UPGRADE_SOURCE_SINGLE_SELECT) &&  
			                param.upgradeMonsterRarity != null && m.useUpgradeSource && m.rarity == param.upgradeMonsterRarity && m.isFreeMonster));
			}
			if (param != null && param.monsterRarity != null)
			{
				MonsterRarity rarity = param.monsterRarity.Value;
				ml = ml.FindAll(m => m.rarity == rarity);
			}
			if (param != null && param.excluded != null)
				ml = ml.FindAll(delegate(Monster m) { return param.excluded.Find(m2 => m2.playerMonsterNum == m.playerMonsterNum) == null; });

			if(filterAwakenNoMonsters != null)
				filterAwakenNoMonsters.SetActive(false);
			if(!options.includeAwakend){
				ml.RemoveAll(m => m.awakenBefore);
				// The no-monsters notice appears only when the awaken filter empties the list
				// while the filter checkbox is visible.
				if(ml.Count <= 0 && filterAwaken.gameObject.activeSelf == true){
					filterAwakenNoMonsters.SetActive(true);
				}
			}


			float viewHeight = full ? FullGridViewHeight : MainGridViewHeight;

			ExtendInventoryButton.SetActive(options.EmptySlotVisible);
			ExtendInventoryButtonSmall.SetActive(options.EmptySlotVisible && options.Status != Options.StatusType.SELL);

			// Callbacks are reassigned on every build so the grid always calls into this instance.
			GridView.OnSelectItem = OnMultiSelect;
			GridView.OnLongPressItem = OnLongPressCard;
			GridView.OnClickItem = OnClickCard;

			GridView.InitList(ml, sortBy,
			                  options.EmptySlotVisible ? player.inventorySlot : options.EmptySlotVisibleMin ? 24 : 0, 
			                  viewHeight);
		}
	}
	
	/// <summary>
	/// Waits one frame so GridView has its items before the first card is focused, and does nothing
	/// if something was already focused.
	/// </summary>
	System.Collections.IEnumerator SetFocusFirstMonster()
	{
		yield return null;

		if (focused == null)
		{
			var cards = GridView.Items;
			if (cards.Count > 0)
				OnFocus(cards[0]);
		}
	}
	
	/// <summary>
	/// Entry point with arguments (mode, params); a missing or non-mode first argument means the
	/// main inventory. The preset must be chosen before InitList, because the layout depends on
	/// Status, and InitList must run before ApplyOptions, which reads the new cards. base.Show runs
	/// after HeaderOptions is set so the header uses the preset's buttons.
	/// </summary>
	public override void Show(params object[] param)
	{
		var mode = param.Length < 1 ? null : param[0] as MonsterInventoryMode?;
		this.param = param.Length < 2 ? null : param[1] as MonsterInventoryParams;

		if(filterAwaken != null)
			filterAwaken.gameObject.SetActive(mode != null && mode == MonsterInventoryMode.GROW_TARGET_SELECT);

		options.inventoryMode = mode == null ? MonsterInventoryMode.INVENTORY_MAIN : mode.Value;

		switch (mode == null ? MonsterInventoryMode.INVENTORY_MAIN : mode.Value)
		{
		case MonsterInventoryMode.INVENTORY_MAIN:
			options = InventoryMainOptions;
			break;
		case MonsterInventoryMode.INVENTORY_SELL:
			options = InventorySellOptions;
			break;
		case MonsterInventoryMode.COMBATDECK_MONSTER_SELECT:
			options = CombatDeckMonsterSelectOptions;
			// Builds the predicate at show time so it reads the deck type of the params passed to
			// this call.
			options.DisabledPredicate = delegate(Monster m){return m.isYardMonster || m.isBelongTo(this.param.deckType);};
			break;
		case MonsterInventoryMode.GROW_SOURCE_SINGLE_SELECT:
		case MonsterInventoryMode.UPGRADE_SOURCE_SINGLE_SELECT:
			options = GrowSourceSingleSelectOptions;
			break;
		case MonsterInventoryMode.GROW_SOURCE_MULTI_SELECT:
		case MonsterInventoryMode.UPGRADE_SOURCE_MULTI_SELECT:
			options = GrowSourceMultiSelectOptions;
			break;
		case MonsterInventoryMode.GROW_TARGET_SELECT:
			options = GrowTargetSelectOptions;
			break;
		case MonsterInventoryMode.UPGRADE_NORMAL_TARGET_SELECT:
		case MonsterInventoryMode.UPGRADE_PREMIUM_TARGET_SELECT:
			options = UpgradeTargetSelectOptions;
			break;
		case MonsterInventoryMode.MIX_SINGLE_SELECT:
			options = MixSingleSelectOptions;
			break;
		case MonsterInventoryMode.YARD_SINGLE_SELECT:
			options = YardSingleSelectOptions;
			var m_player = SessionUtil.FindPlayer();
			if(m_player != null && m_player.tutorialStatus != TutorialStatus.COMPLETE)
			{
				options.DefaultSortBy = MonsterField.MONSTER_RARITY;
			}
			break;
		case MonsterInventoryMode.BAIT_YARD_SINGLE_SELECT:
			options = BaitYardSingleSelectOptions;
			break;
		case MonsterInventoryMode.GEM_EQUIP_TARGET_SELECT:
			options = GemEquipTargetSelectOptions;
			break;
		}
		
		// Seeds the sort only on the first show; later shows keep the user's choice even if the
		// preset's default differs.
		if (sortBy == null)
		{
			sortBy = options.DefaultSortBy;
			SortBy.text = string.Format(Localization.instance.Get(sortBy == MonsterField.MONSTER_NAME ? "ASCENDING" : "DESCENDING"), Localization.instance.Get(sortBy.ToString()));
			int sortIndex = 0;
			if(sortBy != null){
				switch(sortBy)
				{
				case MonsterField.MONSTER_RARITY: 
					sortIndex = 6;
					break;
				case MonsterField.LEVEL: 
					sortIndex = 5;
					break;
				case MonsterField.MONSTER_GRADE: 
					sortIndex = 1;
					break;
				case MonsterField.MONSTER_COST: 
					sortIndex = 3;
					break;
				case MonsterField.ATTACK_POWER: 
					sortIndex = 0;
					break;
				case MonsterField.DILIGENCY: 
					sortIndex = 7;
					break;
				case MonsterField.HP: 
					sortIndex = 4;
					break;
				case MonsterField.CREATE_DTM: 
					sortIndex = 2;
					break;
				}
			}
			for(int i = 0; i < sortByIcon.Length; i++)
			{
				sortByIcon[i].gameObject.SetActive(sortIndex == i);
				
			}

		}

		inventory = SceneManager.Inventory;
		InitList(mode == null ? MonsterInventoryMode.INVENTORY_MAIN : mode.Value);
		ApplyOptions();

		HeaderOptions = options.HeaderOptions;

		base.Show();

		if (options.focusFirstMonster)
			StartCoroutine(SetFocusFirstMonster());

		// Handles closing of a smart-advice object; only the main inventory and normal upgrade
		// target modes request advice on entry.
		SceneManager.onCloseSmartAdviceGameObject = OnCloseSmartAdviceGameObject;
		var iter = mode == null ? MonsterInventoryMode.INVENTORY_MAIN : mode.Value;
		switch (iter) {
		case MonsterInventoryMode.INVENTORY_MAIN: 
		case MonsterInventoryMode.UPGRADE_NORMAL_TARGET_SELECT:
			SceneManager.SmartAdviceOnEnter ();
			break;
		}
		Unfold();
		// Gem mode runs Folding after half a second, toggling the fold after the panel has shown
		// and then redrawing the grid.
		if(iter == MonsterInventoryMode.GEM_EQUIP_TARGET_SELECT) {
			Invoke("Folding", 0.5f);
		}
	}
	private void Folding() {
		OnClickFold();
		GridView.UpdateView();
	}

	/// <summary>
	/// A string parameter of extendSlot triggers the slot purchase. Any other non-null parameter is
	/// returned to the previous panel as a result.
	/// </summary>
	void OnCloseSmartAdviceGameObject (Zenrilin.Model.SmartAdvice.SmartAdvice a) {
		if (a.parameterObject != null) {
			if(a.parameterObject is string){
				switch((string)a.parameterObject) {
				case "extendSlot":
				OnClickExtendInventory();
				return;
				}
			}
			SceneManager.GoBack (a.parameterObject);
		}
	}
	
	/// <summary>
	/// State is cleared only when leaving backwards. When another panel is pushed on top, selection
	/// and focus survive until Restore.
	/// </summary>
	public override void Hide(bool onGoBack)
	{
		if (onGoBack) Clear();
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Clears the focus on return, because the focused monster may have changed elsewhere, then
	/// applies the deletions queued while the panel was hidden.
	/// </summary>
	public override void Restore(object param)
	{
		OnFocus(null);
		HeaderOptions = options.HeaderOptions;
		base.Restore();
		
		if(gameObject.activeSelf)
		{
			while (delayedSync.Count > 0) OnSyncInventoryData(delayedSync.Dequeue());
		}
	}

	/// <summary>
	/// Calls OnClickFold only when folding is false, so afterwards folding is true.
	/// </summary>
	void Unfold()
	{
		if(!folding){
			OnClickFold();
		}
	}

	/// <summary>
	/// Fold state toggled by OnClickFold; it starts true. It drives the detail panel tweens and the
	/// grid's Fold mode.
	/// </summary>
	private bool folding = true;
	/// <summary>
	/// Toggles the detail panel and re-targets its click actions to open the info panel. With no
	/// focus it first tries OnClickFirstcard, and it refuses to leave the true state without a
	/// focused card. Afterwards it scrolls the focused card to the top of the view (offset = panel
	/// y + card y), except in gem mode, which returns the view to the origin.
	/// </summary>
	void OnClickFold()
	{
		if(focused == null)
			OnClickFirstcard();
			
		if(focused == null && folding == true) return;
		folding = !folding;
		monsterDetailInfo.monsterItem.ClickAction = delegate(MonsterItem r){ 
			OnClickMonsterInfo(); 
		};
		monsterDetailInfo.monsterItem.LongPressAction = delegate(MonsterItem r){ 
			OnClickMonsterInfo();
		};
		
		var rotator = monsterDetailInfo.foldButton.GetComponentInChildren<TweenRotation>();
		if(rotator != null)
			rotator.enabled = true;

		var tp = monsterDetailInfo.foldPanel.GetComponent<TweenPosition>();
		tp.enabled = true;
		monsterDetailInfo.foldPanel.SetActive(true);
		
		if(folding){
			if(rotator != null)
				rotator.Play(false);
			tp.Play(false);
		}
		else{
			if(rotator != null)
				rotator.Play(true);
			tp.Play(true);;
		}
		GridView.Fold(!folding);
		if (focused != null && options.Status != Options.StatusType.GEM) {
			float offsetY = GridView.DraggablePanel.transform.localPosition.y + focused.transform.localPosition.y;
			GridView.DraggablePanel.DisableSpring();
			GridView.DraggablePanel.MoveRelative(new Vector3(0, -offsetY, 0));
			
		}
		if (options.Status == Options.StatusType.GEM) {
			GridView.DraggablePanel.DisableSpring();
			GridView.DraggablePanel.MoveAbsolute(Vector3.zero);
		}
	}

	/// <summary>
	/// Opens the grow, upgrade or mix scene, checking in the same order OnFocus uses for the button
	/// label.
	/// </summary>
	void OnClickGrow()
	{
		if (focused != null && focused.Monster != null)
		{
			if(focused.Monster.growable){
				SceneManager.GoToScene("grow", focused.Monster);
			}
			else if(focused.Monster.upgradable){
				SceneManager.GoToScene("upgrade", focused.Monster);
			}
			else if(focused.Monster.mixable){
				SceneManager.GoToScene("mix", focused.Monster);
			}

		}
	}

	/// <summary>
	/// The three gem handlers open the info popup for the focused monster's first, second or skill
	/// gem, and only when that gem exists.
	/// </summary>
	void OnPressGem1()
	{
		if(focused.Monster.GetFirstGem() != null) {
			SceneManager.Popup<GemInfoPopup>("GemInfoPopup").Show (focused.Monster.GetFirstGem());
		}
	}
	void OnPressGem2()
	{
		if(focused.Monster.GetSecondGem() != null) {
			SceneManager.Popup<GemInfoPopup>("GemInfoPopup").Show (focused.Monster.GetSecondGem());
		}
	}
	void OnPressGem3()
	{
		if(focused.Monster.GetSkillGem() != null) {
			SceneManager.Popup<GemInfoPopup>("GemInfoPopup").Show (focused.Monster.GetSkillGem());
		}
	}

	/// <summary>
	/// Rebuilds the list with the current awaken filter; ApplyOptions must follow, because InitList
	/// replaces the cards.
	/// </summary>
	void OnClickFilter()
	{
		options.includeAwakend = filterAwaken.isChecked;

		InitList(options.inventoryMode);
		ApplyOptions();
	}
}
