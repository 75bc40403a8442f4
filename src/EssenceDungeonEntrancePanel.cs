/*
 * Displays the essence dungeon ranking, lets the player pick a combat deck and starts either a
 * real or a practice run. Show starts the deck setup coroutine and requests the overall ranking
 * through the loading popup. onLoadCompleteRanking stores the returned container, and one frame
 * later the play count, buttons and record list are filled from it. The sort button switches
 * between overall and friend rankings; it disables clicks, and each response handler turns them
 * back on half a second later through ClickTimer. OnClickGo reads the stored container to choose
 * the run type and passes a StageStartParam to the loading scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;

public class EssenceDungeonEntrancePanel : PanelBase
{
    public CombatDeckSelectPanel.DeckInfoPanel deckInfoPanel;
	public CombatDeckSelectPanel.DeckListPanel deckListPanel;
	
	public UILabel playCountLabel;
	
	public GameObject buttonCombat;
	public GameObject buttonPracticeCombat;
	
	public EssenceDungeonRecord essenceDungeonRecord;
	public UILabel sortButtonLabel;
	public UILabel essendungeonTitle;
	
	/// <summary>
	/// Pending deck step set by PrevDeck or NextDeck. Update applies it and resets it to 0, so
	/// several presses in one frame give a single step.
	/// </summary>
	private int     combatDeckDelta = 0;
    private DeckType combatDeckType;
	
	/// <summary>
	/// Stays null until the overall ranking arrives, and OnClickGo does nothing while it is null. A
	/// friend ranking response does not replace it.
	/// </summary>
	private RankingContainer rankingContainer = null;
	
	private int mPage = 1;
	
	private enum DisplayMode {OVEVRALL, FRIEND_ONLY};
	/// <summary>
	/// OnClickSort reads this value and requests the other list.
	/// </summary>
	private DisplayMode displayMode;

    void Awake()
    {
		rankingContainer = null;
		gameObject.SetActive(false);
    }
	
	public override void Show(params object[] param)
	{
		base.Show(param);
		// Deck setup and the ranking request run independently; the ranking handlers do not touch
		// the deck.
		StartCoroutine(Initialize());
		SceneManager.Popup(Constant.Popup.LoadingPopup).ShowProgress<RankingContainer>(ApiRequestFactory.GetEssenceDungeonRanking(mPage), 
                                                                                        onLoadCompleteRanking, 
                                                                                        onErrorLoadRanking); 
                                                                                       
	}
	
	/// <summary>
	/// Friend entries are ranked by their order in the list, so a three-entry result gets ranks 1,
	/// 2 and 3. The list is refilled only when both result and record exist, but the mode and
	/// labels switch to friend-only in every case.
	/// </summary>
	private void onLoadCompleteFriendRanking(List<Ranking> result)
	{
		
		if (result != null && essenceDungeonRecord != null)
		{
			for (int i=0; i<result.Count; i++)
			{
				result[i].rank = i+1;
			}
			essenceDungeonRecord.ClearRecord();
			essenceDungeonRecord.AddList(result);
		}
		
		displayMode = DisplayMode.FRIEND_ONLY;
		// The button shows the mode it will switch to, and the title shows the mode being
		// displayed.
		sortButtonLabel.text = Localization.Localize("ESSENCE_DUNGEON_ORDER1");
		essendungeonTitle.text = Localization.Localize("ESSENCE_DUNGEON_TITLE") + " " + Localization.Localize("ESSENCE_DUNGEON_ORDER2");
		StartCoroutine(ClickTimer());
	}
	
	
	/// <summary>
	/// Re-enables input 0.5 s after a response, which pairs with EnableClick(false) in OnClickSort.
	/// </summary>
	private IEnumerator ClickTimer()
	{
		yield return new WaitForSeconds(0.5f);
		SceneManager.EnableClick(true);
	}
	
	private void onLoadCompleteRanking(RankingContainer result)
	{
		this.rankingContainer = result;
		StartCoroutine(InitializeRanking());
	}
	
	private bool onErrorLoadRanking(int code, string msg)
	{
		// An error only restores input. displayMode and the list stay unchanged, so the next sort
		// press sends the same request again.
		StartCoroutine(ClickTimer());
		return false;
	}
	
	private void OnClickSort()
	{
		SceneManager.EnableClick(false);
		switch (this.displayMode)
		{
			case DisplayMode.OVEVRALL:
				SceneManager.Popup(Constant.Popup.LoadingPopup).ShowProgress<List<Ranking>>(ApiRequestFactory.GetEssenceDungeonFriendRanking(), onLoadCompleteFriendRanking, onErrorLoadRanking); 
				break;
			case DisplayMode.FRIEND_ONLY:
				SceneManager.Popup(Constant.Popup.LoadingPopup).ShowProgress<RankingContainer>(ApiRequestFactory.GetEssenceDungeonRanking(mPage), onLoadCompleteRanking, onErrorLoadRanking); 
				break;
		}
	}
	
	private IEnumerator Initialize()
	{
		yield return null;
		Player player = SessionUtil.FindPlayer();
		deckListPanel.CreateCard(true);
		if (player != null)
		{
			// A stored deck number below 1 falls back to ONE, and other values are cast directly.
			// Assigning the property loads that deck into the panels.
			selectedCombatDeckType = player.lastUseCombatDeckNum < 1 ? DeckType.ONE : (DeckType)player.lastUseCombatDeckNum;
		}
		
		foreach (MonsterItem item in deckListPanel.Monsters)
		{
			if (item.UI != null && item.UI.Card != null)
			{
				item.UI.Card.LongPressAction = OnLongPressCard;
			}
		}
	}

	private void OnLongPressCard(MonsterCard card)
	{
		Monster monster = card.Monster;
		if (monster != null)
		{
			SceneManager.ShowPanel("MonsterInfoPanel", monster);
		}
	}
	

	private IEnumerator InitializeRanking()
	{
		yield return null;
		
		if (this.rankingContainer != null) {
			if (playCountLabel != null) {
				// For example, 2 plays left out of 5 gives "2[aaaaaa]/5", where the bracket is an
				// NGUI color tag for the text after it.
				playCountLabel.text = string.Format("{0}[aaaaaa]/{1}", rankingContainer.possiblePlayCount, rankingContainer.maxPlayCount);
			}
			
			// With no plays left, the combat button is swapped for the practice button.
			if (rankingContainer.possiblePlayCount < 1 && buttonPracticeCombat != null) {
				buttonCombat.SetActive(false);
				buttonPracticeCombat.SetActive(true);
			}
			
			if (essenceDungeonRecord != null) {
				essenceDungeonRecord.ClearRecord();
				essenceDungeonRecord.SetRecord(rankingContainer);
			}
		}
		
		// Overall mode is set even when the container is null.
		displayMode = DisplayMode.OVEVRALL;
		sortButtonLabel.text = Localization.Localize("ESSENCE_DUNGEON_ORDER2");
		essendungeonTitle.text = Localization.Localize("ESSENCE_DUNGEON_TITLE") + " " + Localization.Localize("ESSENCE_DUNGEON_ORDER1");
		StartCoroutine(ClickTimer());
	}

    /// <summary>
    /// The setter pushes the deck to the list panel and refreshes both panels only while
    /// SceneManager.Inventory exists. Otherwise only the field changes.
    /// </summary>
    private DeckType selectedCombatDeckType
    {
        get
        {
            return combatDeckType;
        }
        set
        {
            combatDeckType = value;

            if (SceneManager.Inventory != null) {
                // Set deck
                deckListPanel.SetDeckType(SceneManager.Inventory, combatDeckType);

                // Update UI
                UpdateDeckStats(); 
            }
        }
    }

    private void UpdateDeckStats()
    {
        List<Monster> deck = deckListPanel.GetDeck();
        deckListPanel.Update(deck);
        deckInfoPanel.Update(deck);
    }

    #region Deck
    private void ChangeDeck(int delta)
    {
        // Keeps the deck number in the range 1 to 5, so deck 5 plus 1 stays 5 and deck 1 minus 1
        // stays 1.
        selectedCombatDeckType = (DeckType)Mathf.Clamp((int)combatDeckType + delta, 1, 5);
    }
    #endregion

	
    private void OnClickMoveDeck()
    {
        SceneManager.GoToScene(Constant.Scene.Deck);
    }

	private void Update()
	{
        // Applies the deck change in Update, at most once per frame.
        if (combatDeckDelta != 0) {
            ChangeDeck(combatDeckDelta);
            combatDeckDelta = 0;
        }
	}

    private void PrevDeck()
    {
        combatDeckDelta = -1;
    }

    private void NextDeck()
    {
        combatDeckDelta = 1;
    }

    private void OnClickGo()
    {
        Player player = SessionUtil.FindPlayer();
        if (rankingContainer == null || player == null) {
            return;
        }
        
        // Can not ready because of server error or some reason
        if (rankingContainer.possibleCombat == false) {
            SceneManager.Popup(Constant.Popup.CommonPopup).Show(CommonPopup.ButtonType.OK, "COULDNT_START_STAGE", null, null);
            return;
        }

        var param = new StageStartParam() {
            dungeonType = rankingContainer.possiblePlayCount > 0 ? StageStartParam.DungeonType.ESSENCE : StageStartParam.DungeonType.ESSENCE_PRACTICE ,
            CombatDeckNum = (int)combatDeckType,
            deckType = combatDeckType,
            configBGM = Constant.Configuration(Constant.Config.BGM),
            configSFX = Constant.Configuration(Constant.Config.SFX),
            configVibrate = Constant.Configuration(Constant.Config.VIBRATE)
        };
		
		// For real runs only, a true result from the gem inventory check stops the start. Its
		// callback then opens the gem scene.
		if (param.dungeonType == StageStartParam.DungeonType.ESSENCE && InventoryData.CheckGemInventoryFull(false, () =>
		{
			SceneManager.GoToScene(Constant.Scene.Gem);
		}))
		{
			return;
		}

		// This is the room left below the essence cap. For example, with max 100, essence 90 and a
		// predicted reward of 10, the result is 10 - 10 = 0, which is not above 0, so a
		// confirmation popup appears first. With a predicted reward of 5 the run starts directly.
		// Practice runs skip this check.
		int willGetEssence = player.maxEssence - player.essence;
		if (willGetEssence - rankingContainer.predictRewardEssence <= 0 && param.dungeonType == StageStartParam.DungeonType.ESSENCE)
		{
			SceneManager.Popup(Constant.Popup.CommonPopup).Show(CommonPopup.ButtonType.OK_CANCEL, "ED_MAX_ESSENCE", () =>
			{
				SceneManager.GoToScene(Constant.Scene.Loading, param);
			}, null, Localization.Localize("ED_MAX_ESSENCE_BTN"));
		}
		else
		{
			SceneManager.GoToScene(Constant.Scene.Loading, param);
		
		}
    }
}
