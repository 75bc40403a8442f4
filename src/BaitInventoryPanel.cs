/*
 * Shows the player's baits in four lists, split by each bait's show type, with a detail panel for
 * the focused bait and a sell button. Start waits for the scene manager and the inventory, then
 * InitList fills the lists and focuses a default card. Pressing a card goes through OnFocusBait,
 * which sets the shared focused field and calls UpdateBaitInfo to show either the group panel (a
 * theme list) or the monster panel. SetFilter applies a theme and stage filter to all four lists
 * and refocuses. OnSyncInventoryData updates or removes cards by baitNum, then runs the stored
 * filter again.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Zenrilin;

using Model = Zenrilin.Model;

[AddComponentMenu("Zenrilin/Panel/BaitInventoryPanel")]
public class BaitInventoryPanel : PanelBase
{
	[Serializable]
	public class MonsterBaitPanel
	{
		public GameObject Panel;
		public GameObject MonsterCardPos;
		public GameObject MonsterCardPrefab;
		public UILabel baitName;
		public UILabel baitDescription;		
		public GameObject baitCardParent;
		public GameObject baitCardPrefab;
		public UITweener animation;

		[HideInInspector]
		public MonsterCard MonsterCard;

		/// <summary>
		/// Must run before any Show, because Show writes to MonsterCard without a check. Start
		/// calls it before InitList, whose ResetFocus already calls Show(null).
		/// </summary>
		public void Init()
		{
			//기본적으로 몬스터카드를 화면에 표시하고 있어야하기때문에 미리 생성해놓고 사용한다.
			MonsterCard = NGUITools.AddChild(MonsterCardPos, MonsterCardPrefab).GetComponent<MonsterCard>();
		}

		/// <summary>
		/// With a null bait, only the monster card data is cleared. Name, description and bait card
		/// keep their old values, and the tween still plays and the panel is activated. ResetFocus
		/// relies on this to show an empty card.
		/// </summary>
		public void Show(Model.Bait bait, GameObject monsterCardPrefab = null)
		{			
			MonsterCard.MonsterCollectionData = bait == null ? null : bait.effectMonster;

			if (bait != null)
			{
				if (baitName != null)
					baitName.text = bait.baitName;

				if (baitDescription != null)
					baitDescription.text = bait.baitDescription;

				if (baitCardParent != null && baitCardPrefab != null)
				{
					//기존 카드를 제거한다.
					BaitCard[] oldCards = baitCardParent.GetComponentsInChildren<BaitCard>(true);
					// Passing true to GetComponentsInChildren also finds inactive cards, so hidden
					// leftovers are destroyed too and only the new card remains.
					for (int i = 0; i < oldCards.Length; i++)
					{
						NGUITools.Destroy(oldCards[i].gameObject);
					}

					GameObject go = NGUITools.AddChild(baitCardParent, baitCardPrefab);
					BaitCard card = go.GetComponent<BaitCard>();
					if (card != null)
					{
						card.framed = false;
						card.Bait = bait;
					}
					// Every Show puts the card at the same fixed offset and at 0.8 scale inside
					// its parent.
					go.transform.localPosition = new Vector3(-104f, -7f, 0f);
					go.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
				}				
			}

			if (animation != null)
			{
				// Reset before Play(true) restarts the tween from its start, so focusing another
				// bait replays the animation instead of resuming it.
				animation.Reset();
				animation.Play(true);
			}

			Panel.SetActive(true);
		}

		public void Hide()
		{
			Panel.SetActive(false);
		}
	}

	[Serializable]
	public class GroupBaitPanel : ListView<EffectThemeItem, Model.ThemeStageInfo>
	{
		public GameObject Panel;
		public UILabel baitName;
		public UILabel baitDescription;
		public GameObject baitCardParent;
		public GameObject baitCardPrefab;
		public UITweener animation;

		protected override void InitItem(EffectThemeItem item, Model.ThemeStageInfo stage)
		{
			item.EffectTheme = stage;
		}

		/// <summary>
		/// Expects a non-null bait, since name and description are read from it without a check;
		/// UpdateBaitInfo only calls this with the focused bait. A given prefab replaces ItemPrefab
		/// before InitList builds the rows.
		/// </summary>
		public void Show(Model.Bait bait, GameObject effectThemePrefab = null)
		{
			if (effectThemePrefab != null)
				ItemPrefab = effectThemePrefab;

			InitList(bait == null ? null : bait.effectThemes);

			if (baitName != null)
				baitName.text = bait.baitName;

			if (baitDescription != null)
				baitDescription.text = bait.baitDescription;

			if (baitCardParent != null && baitCardPrefab != null)
			{
				//기존 카드를 제거한다.
				BaitCard[] oldCards = baitCardParent.GetComponentsInChildren<BaitCard>(true);
				for (int i = 0; i < oldCards.Length; i++)
				{
					NGUITools.Destroy(oldCards[i].gameObject);
				}
				
				GameObject go = NGUITools.AddChild(baitCardParent, baitCardPrefab);
				BaitCard card = go.GetComponent<BaitCard>();
				if (card != null)
				{
					card.framed = false;
					card.Bait = bait;
				}
				go.transform.localPosition = new Vector3(-104f, -7f, 0f);
				go.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
			}
			
			if (animation != null)
			{
				animation.Reset();
				animation.Play(true);
			}

			Panel.SetActive(true);
			ResetPosition();
		}

		public void Hide()
		{
			// Clearing the rows here keeps a previous bait's themes from showing when the panel is
			// reused.
			ClearItems();
			Panel.SetActive(false);
		}
	}

	[Serializable]
	public class BaitListPanel : SortedListView<BaitCard, Model.Bait>
	{
		protected override void InitItem(BaitCard card, Model.Bait bait)
		{
			card.Bait = bait;			
		}
	}

	#region Editor Property
	//MonsterBaitPanel 관련
    public UILabel noBaitLabel;
	public MonsterBaitPanel MonsterBaitInfo;

	//GroupBaitPanel 관련
	public GroupBaitPanel GroupBaitInfo;	

	//리스트 관련
	public BaitListPanel BaitListCommon;
	/// <summary>
	/// The four lists hold the COMMON, THEME, MONSTER and STAGE show types, in that order of
	/// default focus.
	/// </summary>
	public BaitListPanel BaitListTheme;
	public BaitListPanel BaitListMonster;
	public BaitListPanel BaitListStage;	
	/// <summary>
	/// Repositioned after the lists change visibility, so hidden lists leave no gaps.
	/// </summary>
	public UITable BaitListTable;	

	//버튼
	public GameObject FilterPanel;
	public UILabel FilterLabel;
	public GameObject MonsterBaitTogglePanel;
	public UIImageButton SellButton;

	public AudioClip soundSellBaitComplete;
	#endregion
	
	#region Private Property
	private Model.Inventory inventory;
	private BaitCard baitCard;
    /// <summary>
    /// The card whose bait fills the detail panels and is sold by OnClickSell. It is only changed
    /// through OnFocusBait and ResetFocus.
    /// </summary>
    private BaitCard focused;
	/// <summary>
	/// Set at the end of Start, so that a Show arriving earlier leaves the first build to Start.
	/// </summary>
	private bool started;

	/// <summary>
	/// Zero means no theme or stage filter in BaitFilter. Both values are kept so
	/// OnSyncInventoryData can apply the current filter again.
	/// </summary>
	private int filterTheme;
	private int filterStage;	
	#endregion
	
	#region Engine Method
	/// <summary>
	/// The label stays hidden until InitList or SetFilter knows whether any bait exists.
	/// </summary>
	void Awake()
	{
		if (noBaitLabel != null)
			noBaitLabel.gameObject.SetActive(false);
	}

	// Use this for initialization
	IEnumerator Start()
	{
		// Start runs as a coroutine and waits one frame at a time until SceneManager is assigned.
		while (SceneManager == null)
		    yield return null;

		inventory = SceneManager.Inventory;
		if(inventory == null)
		{
			// Loads the inventory only when it is not already cached, and waits for that load to
			// finish before reading it.
			yield return StartCoroutine(SceneManager.LoadInventory());

			inventory = SceneManager.Inventory;
		}

		MonsterBaitInfo.Init();

		InitList();		
		
		started = true;
	}
		
	#endregion	
	
	#region Event Handler	
	void OnToggleMonsterBait()
	{
		SceneManager.ReplacePanel("MonsterInventoryPanel");
	}

    void OnClickFilter()
	{	
		// The popup calls SetFilter back with the chosen name, theme number and stage number.
		SceneManager.Popup<StageSelectPopup>("StageSelectPopup").Show(SetFilter, true, false);
	}

	void OnSellBait(Model.BaitSellResult results)
	{
		if (focused != null)
		{
			// Assigning the same bait again runs the card's Bait setter once more.
			focused.Bait = focused.Bait;
		}
	}

    /// <summary>
    /// Modified baits replace the data of the matching cards, and the detail panel refreshes if the
    /// focused card changed. Deleted baits are unfocused before their card is removed, so focused
    /// never points at a removed card.
    /// </summary>
    public override void OnSyncInventoryData(Model.ResultModifyContainer data)
	{
		// 미끼 정보
		if (data.modifyBaits != null)
		{

			foreach (Model.Bait bait in data.modifyBaits)
			{
				// All four lists are searched by baitNum, because the code does not record which
				// list holds a given bait.
				BaitCard common = BaitListCommon.Items.Find(c => c.Bait.baitNum == bait.baitNum);
				if (common != null)
				{
					common.Bait = bait;
					if (focused == common)
						UpdateBaitInfo();
				}

				BaitCard theme = BaitListTheme.Items.Find(c => c.Bait.baitNum == bait.baitNum);
				if (theme != null)
				{
					theme.Bait = bait;
					if (focused == theme)
						UpdateBaitInfo();
				}
					
				BaitCard monster = BaitListMonster.Items.Find(c => c.Bait.baitNum == bait.baitNum);
				if (monster != null)
				{
					monster.Bait = bait;
					if (focused == monster)
						UpdateBaitInfo();
				}

				BaitCard stage = BaitListStage.Items.Find(c => c.Bait.baitNum == bait.baitNum);
				if (stage != null)
				{
					stage.Bait = bait;
					if (focused == stage)
						UpdateBaitInfo();
				}
			}
		}
		
		// 미끼 삭제
		if (data.deleteBaitNums != null)
		{
			for (int i = 0; i < data.deleteBaitNums.Count; i++)
			{
				int baitNum = data.deleteBaitNums[i];

				BaitCard common = BaitListCommon.Items.Find(c => c.Bait.baitNum == baitNum);
				if (common != null)
				{
					if (focused == common)
						OnFocusBait(null);

					BaitListCommon.RemoveItem(common);
				}

				BaitCard theme = BaitListTheme.Items.Find(c => c.Bait.baitNum == baitNum);
				if (theme != null)
				{
					if (focused == theme)
						OnFocusBait(null);

					BaitListTheme.RemoveItem(theme);
				}
				
				BaitCard monster = BaitListMonster.Items.Find(c => c.Bait.baitNum == baitNum);
				if (monster != null)
				{
					if (focused == monster)
						OnFocusBait(null);

					BaitListMonster.RemoveItem(monster);
				}

				BaitCard stage = BaitListStage.Items.Find(c => c.Bait.baitNum == baitNum);
				if (stage != null)
				{
					if (focused == stage)
						OnFocusBait(null);

					BaitListStage.RemoveItem(stage);
				}
			}
		}

		// Running the stored filter again also clears focus and picks the first visible card,
		// since the deletions may have changed the lists.
		SetFilter(FilterLabel.text, (short)filterTheme, (short)filterStage);
	}
	#endregion

	#region Private Method
	void OnClickSell()
	{
		// Uses focused without a null check; the sell button is enabled only while UpdateBaitInfo
		// has a focused card. A money type not handled below leaves type null in the message.
		SceneManager.InventoryData.SellBait(focused.Bait, (results) =>
		{
			if (soundSellBaitComplete != null)
				NGUITools.PlaySound(soundSellBaitComplete);

			string type = null;
			switch (results.moneyType)
			{
			// N0 adds group separators and no decimals, so a totalPrice of 12345 appears as 12,345
			// under an English culture.
			case Zenrilin.Model.MoneyType.NEP        	 : type = string.Format("[ffff00][nep:{0:N0}] {1}[-]{2}", results.totalPrice, Localization.Localize("%NEP"), Localization.Localize("%Z3_1")); break;
			case Zenrilin.Model.MoneyType.TUNE        	 : type = string.Format("[ffff00][tune:{0:N0}] {1}[-]{2}", results.totalPrice, Localization.Localize("%TUNE"), Localization.Localize("%Z3_1")); break;
			case Zenrilin.Model.MoneyType.GATCHAR_POINT  : type = string.Format("[ffff00][gacha:{0:N0}] {1}[-]{2}", results.totalPrice, Localization.Localize("%GP"), Localization.Localize("%Z3_2")); break;
			case Zenrilin.Model.MoneyType.ESSENCE        : type = string.Format("[ffff00][essence:{0:N0}] {1}[-]{2}", results.totalPrice, Localization.Localize("%E"), Localization.Localize("%Z3_2")); break;
			}
			string msg = string.Format(Localization.Localize("INVENTORY_SELL_BAIT_COMPLETE"), results.sellAmount, type);
			SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, msg, null, null);
		});
	}

	/// <summary>
	/// Clears focus, then filters Common, Theme, Monster and Stage in that order, hiding a list's
	/// container when nothing passes. Only the first list with results gets a focused card. For
	/// example, if Common has 0 passing items and Theme has 3, Common is hidden and the first
	/// visible Theme card is focused, and later lists keep no focus.
	/// </summary>
	void SetFilter(string filterName, short themeNum, short stageNum)
	{
		filterTheme = themeNum;
		filterStage = stageNum;
		
		FilterLabel.text = filterName;
		OnFocusBait(null);

		int itemCount = 0;

		int  childCount = BaitListCommon.ApplyFilter();
		itemCount += childCount;
		Debug.Log(childCount);

		NGUITools.SetActive(BaitListCommon.GridGameObject.transform.parent.gameObject, childCount > 0);
		if(childCount > 0)
		{
			// Picks the first card whose parent GameObject is active, not simply Items[0].
			BaitCard focus = BaitListCommon.Items.Find(r => NGUITools.GetActive(r.transform.parent.gameObject));
			if(focus != null)
				OnFocusBait(focus);
		}

		childCount = BaitListTheme.ApplyFilter();
		itemCount += childCount;
		Debug.Log(childCount);
		
		NGUITools.SetActive(BaitListTheme.GridGameObject.transform.parent.gameObject, childCount > 0);
		// The focused==null check lets an earlier list's choice win.
		if(focused==null && childCount > 0)
		{
			BaitCard focus = BaitListTheme.Items.Find(r => NGUITools.GetActive(r.transform.parent.gameObject));
			if(focus != null)
				OnFocusBait(focus);
		}

		childCount = BaitListMonster.ApplyFilter();
		itemCount += childCount;
		Debug.Log(childCount);
		
		NGUITools.SetActive(BaitListMonster.GridGameObject.transform.parent.gameObject, childCount > 0);
		if(focused==null && childCount > 0)
		{
			BaitCard focus = BaitListMonster.Items.Find(r => NGUITools.GetActive(r.transform.parent.gameObject));
			if(focus != null)
				OnFocusBait(focus);
		}

		
		childCount = BaitListStage.ApplyFilter();
		itemCount += childCount;
		Debug.Log(childCount);

		
		NGUITools.SetActive(BaitListStage.GridGameObject.transform.parent.gameObject, childCount > 0);
		if(focused==null && childCount > 0)
		{
			BaitCard focus = BaitListStage.Items.Find(r => NGUITools.GetActive(r.transform.parent.gameObject));
			if(focus != null)
				OnFocusBait(focus);
		}

		BaitListTable.repositionNow = true;

		// 아이템이 0개라면 패널이 알아서 사라짐.
		if(itemCount <= 0)
		{
			GroupBaitInfo.Panel.SetActive(false);
			MonsterBaitInfo.Panel.SetActive(false);
			SellButton.gameObject.SetActive(false);
		}
		// When the label exists, the sell button's visibility is set again from the same count,
		// matching the block above.
		if(noBaitLabel != null)
		{
			noBaitLabel.gameObject.SetActive(itemCount <= 0);
			SellButton.gameObject.SetActive(itemCount > 0);
		}
	}

	/// <summary>
	/// Pressing the focused card again does nothing. Passing null unfocuses, and UpdateBaitInfo
	/// then falls through to ResetFocus.
	/// </summary>
	void OnFocusBait(BaitCard card)
	{
		if (focused != card)
		{
			if (focused != null)
				focused.Focused = false;

			if (card != null)
				card.Focused = true;

			focused = card;
			UpdateBaitInfo();
		}
	}

	void Clear()
	{
		// Unfocus before clearing, so no destroyed card is left as focused.
		OnFocusBait(null);
		BaitListCommon.ClearItems();
		BaitListTheme.ClearItems();
		BaitListMonster.ClearItems();
		BaitListStage.ClearItems();
	}

	/// <summary>
	/// The empty state disables selling, hides the group panel and shows the monster panel with a
	/// blank card.
	/// </summary>
	void ResetFocus()
	{
		focused = null;
		SellButton.isEnabled = false;
		
		GroupBaitInfo.Hide();
		MonsterBaitInfo.Show(null);
	}

	void UpdateBaitInfo()
	{
		if (focused != null)
		{
			Model.Bait bait = focused.Bait;

			// Only GROUP baits use the theme list panel; any other type uses the monster panel.
			if (bait.baitType == Model.BaitType.GROUP)
			{
				MonsterBaitInfo.Hide();
				GroupBaitInfo.Show(bait);
			}
			else
			{
				GroupBaitInfo.Hide();
				MonsterBaitInfo.Show(bait);
			}

			SellButton.isEnabled = true;
		}
		else
			ResetFocus();
	}

	/// <summary>
	/// With filterTheme 0 every card passes. Otherwise the bait's effectThemes are used, or else
	/// its effect monster's appearThemes, and a bait with neither fails. For example, with theme 3
	/// and stage 2, an entry for theme 3 with stages [1,2] passes; with stage 5 it fails; with
	/// stage 0 any theme 3 entry passes.
	/// </summary>
	private bool BaitFilter(BaitCard card)
	{
		bool isNotTheme = filterTheme == 0;

		Zenrilin.Model.Bait bait = card.Bait;
		if(!isNotTheme)
		{
			List<Zenrilin.Model.ThemeStageInfo> stages = null;
			if (bait.effectThemes != null)
				stages = bait.effectThemes;
			else if (bait.effectMonster != null)
				stages = bait.effectMonster.appearThemes;

			if (stages != null)
			{
				isNotTheme = stages.Find(e =>
					e.themeNum == filterTheme &&
					(filterStage == 0 || e.stageNums.Contains((short)filterStage))
				) != null;
			}
		}

		return isNotTheme;
	}

	void InitList()
	{
		// Runs before the null check, so the panel is left empty even when no inventory is loaded.
		ResetFocus();

		List<Model.Bait> common = new List<Model.Bait>();
		List<Model.Bait> theme = new List<Model.Bait>();
		List<Model.Bait> monster = new List<Model.Bait>();
		List<Model.Bait> stage = new List<Model.Bait>();

		if (inventory == null)
			return;

		foreach (Model.Bait bait in inventory.baits)
		{
			// Baits with any other show type fall through the switch and appear in no list.
			switch (bait.baitShowType)
			{
				case Model.BaitShowType.COMMON : common.Add(bait); break;
				case Model.BaitShowType.THEME : theme.Add(bait); break;
				case Model.BaitShowType.MONSTER : monster.Add(bait); break;
				case Model.BaitShowType.STAGE : stage.Add(bait); break;
			}
		}

		// Each list gets the press handler and the filter before InitList builds its cards. The
		// filter itself is not run here; SetFilter runs it.
		BaitListCommon.OnPressItem = OnFocusBait;
		BaitListCommon.SetFilter(BaitFilter);
		BaitListCommon.InitList(common);
		StartCoroutine(BaitListCommon.ResetScrollPosition());
		// An empty bucket hides the list's whole container, not just its grid.
		NGUITools.SetActive(BaitListCommon.GridGameObject.transform.parent.gameObject, common.Count > 0);

		BaitListTheme.OnPressItem = OnFocusBait;
		BaitListTheme.SetFilter(BaitFilter);
		BaitListTheme.InitList(theme);
		StartCoroutine(BaitListTheme.ResetScrollPosition());
		NGUITools.SetActive(BaitListTheme.GridGameObject.transform.parent.gameObject, theme.Count > 0);

		BaitListMonster.OnPressItem = OnFocusBait;
		BaitListMonster.SetFilter(BaitFilter);
		BaitListMonster.InitList(monster);
		StartCoroutine(BaitListMonster.ResetScrollPosition());
		NGUITools.SetActive(BaitListMonster.GridGameObject.transform.parent.gameObject, monster.Count > 0);

		BaitListStage.OnPressItem = OnFocusBait;
		BaitListStage.SetFilter(BaitFilter);
		BaitListStage.InitList(stage);
		StartCoroutine(BaitListStage.ResetScrollPosition());
		NGUITools.SetActive(BaitListStage.GridGameObject.transform.parent.gameObject, stage.Count > 0);

		//기본으로 선택하는 미끼(여러타입이 있다면 Common부터 선택)
		BaitCard defaultBait = BaitListCommon.Items.Count > 0 ? BaitListCommon.Items[0] :
								(BaitListTheme.Items.Count > 0 ? BaitListTheme.Items[0] :
								(BaitListMonster.Items.Count > 0 ? BaitListMonster.Items[0] :
								(BaitListStage.Items.Count > 0 ? BaitListStage.Items[0] : null)));
		if (defaultBait != null)
			OnFocusBait(defaultBait);

		BaitListTable.repositionNow = true;

		// 메이드 미끼 정보 없으면 몬스터 미끼처럼 동일한 패널이 출력되는 문제
		if(inventory.baits.Count <= 0)
		{
			GroupBaitInfo.Panel.SetActive(false);
			MonsterBaitInfo.Panel.SetActive(false);
		}
		

		// 아이템이 하나도 없을 시
		if(noBaitLabel != null)
		{
			noBaitLabel.gameObject.SetActive(inventory.baits.Count<=0);
		}
		SellButton.gameObject.SetActive(inventory.baits.Count>0);
	}
	#endregion

	#region Base Method
	/// <summary>
	/// After Start, the lists are rebuilt only when a go-back Hide cleared the inventory; otherwise
	/// the existing cards are kept.
	/// </summary>
	public override void Show (params object[] param)
	{
		if (started)
		{
			if (inventory == null)
			{
				inventory = SceneManager.Inventory;
				
				InitList();
			}
		}
		
		base.Show();
	}
	
	/// <summary>
	/// Only going back drops the lists and the inventory, so the next Show rebuilds them. Any other
	/// hide just deactivates the object.
	/// </summary>
	public override void Hide (bool onGoBack)
	{
		if (onGoBack)
		{
			Clear();
			inventory = null;
		}	

		gameObject.SetActive(false);
	}
	#endregion
}
