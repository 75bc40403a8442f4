using System.Linq;
using LitJson;
using UnityEngine;
using Xunit;
using Zenrilin.Model;
using Zenrilin.Util;

namespace Zenrilin.Tests
{
	/// <summary>Monster inventory, grow, upgrade, gems, combat decks and the monster book.</summary>
	public class MonsterTests
	{
		static JsonData Account(Game game)
		{
			return game.Server.State.Data["accounts"][0];
		}

		static JsonData ServerMonster(Game game, long playerMonsterNum)
		{
			foreach (JsonData m in Account(game)["monsters"])
				if ((long)m["playerMonsterNum"] == playerMonsterNum) return m;
			return null;
		}

		static string[] Names(MonsterInventoryPanel panel)
		{
			return panel.GridView.Items.Select(i => i.Monster.monsterName).ToArray();
		}

		/// <summary>A tap on the card of a grid item, as NGUI sends it.</summary>
		static void Tap(MonsterGridViewItem item)
		{
			item.MonsterCard.SendMessage("OnClick");
		}

		[Fact]
		public void InventorySellsOnlyTheSelectedFreeMonster()
		{
			using (var game = new Game())
			{
				game.LogIn();
				var panel = game.GoTo<MonsterInventoryPanel>("inventory");
				Assert.Equal(InventoryData.Inventory.monsters.Count, panel.GridView.Items.Count);
				long free = InventoryData.Inventory.monsters.Single(m => m.isFreeMonster).playerMonsterNum;
				int tune = (int)Account(game)["player"]["tune"];

				panel.Buttons.SellCheckBox.isChecked = true;
				panel.SendMessage("OnToggleSell");
				Assert.True(game.Run(() => panel.GridView.Items.All(i => i.MonsterCard != null), 1f));
				foreach (MonsterGridViewItem item in panel.GridView.Items)
					Tap(item);
				panel.SendMessage("OnClickSell");

				Assert.True(game.Run(() => InventoryData.Inventory.monsters.Count == 3));
				Assert.Null(ServerMonster(game, free));
				Assert.Equal(3, Account(game)["monsters"].Count);
				Assert.Equal(tune + 100, (int)Account(game)["player"]["tune"]);
				Assert.DoesNotContain(panel.GridView.Items, i => i.Monster != null && i.Monster.playerMonsterNum == free);
			}
		}

		[Fact]
		public void SortPopupOrdersByStatDescendingAndByNameAscending()
		{
			using (var game = new Game())
			{
				game.LogIn();
				var panel = game.GoTo<MonsterInventoryPanel>("inventory");
				var popup = SceneManager.Instance.Popup<MonsterSortByPopup>("MonsterSortByPopup");

				panel.SendMessage("OnClickSort");
				popup.SendMessage("SortByAttackPower", popup.gameObject);
				Assert.True(game.Run(() => Names(panel).SequenceEqual(new[] { "Ember", "Sprout", "Pebble", "Drizzle" }), 3f), string.Join(",", Names(panel)));
				Assert.Equal("DESCENDING", panel.SortBy.text);

				panel.SendMessage("OnClickSort");
				popup.SendMessage("SortByName", popup.gameObject);
				Assert.True(game.Run(() => Names(panel).SequenceEqual(new[] { "Drizzle", "Ember", "Pebble", "Sprout" }), 3f), string.Join(",", Names(panel)));
				Assert.Equal("ASCENDING", panel.SortBy.text);
				Assert.False(popup.gameObject.activeSelf);
			}
		}

		[Fact]
		public void MonsterInfoShowsTheFocusedMonsterAndSellsIt()
		{
			using (var game = new Game())
			{
				game.LogIn();
				var panel = game.GoTo<MonsterInventoryPanel>("inventory");
				MonsterGridViewItem card = panel.GridView.Items.Single(i => i.Monster.isFreeMonster);
				Tap(card);
				panel.SendMessage("OnClickMonsterInfo");

				var info = Assert.IsType<MonsterInfoPanel>(Game.Panel);
				Assert.Same(card.Monster, info.Monster);
				Assert.True(game.Run(() => info.SellButton.isEnabled, 2f));
				Assert.Equal("%GRW", info.EnhanceButtonLabel.text);

				long num = card.Monster.playerMonsterNum;
				info.SendMessage("OnClickSell");
				Assert.True(game.Run(() => Game.Panel == panel));
				Assert.Null(ServerMonster(game, num));
				Assert.DoesNotContain(InventoryData.Inventory.monsters, m => m.playerMonsterNum == num);
			}
		}

		[Fact]
		public void ExtendInventoryBuysTenSlotsForFiftyNep()
		{
			using (var game = new Game())
			{
				game.LogIn();
				var panel = game.GoTo<MonsterInventoryPanel>("inventory");
				panel.SendMessage("OnClickExtendInventory");

				Assert.True(game.Run(() => SessionUtil.FindPlayer().inventorySlot == 60));
				Assert.Equal(60, (int)Account(game)["player"]["inventorySlot"]);
				Assert.Equal(450, (int)Account(game)["player"]["nep"]);
				Assert.Equal(60, panel.GridView.SlotCount);
			}
		}

		[Theory]
		[InlineData(0, 50, "POPUP_LACK_OF_NEP")]
		[InlineData(500, 300, "ALREADY_MAX_SLOTS")]
		public void ExtendInventoryIsRefusedWithoutNepOrAtTheMaximum(int nep, int slots, string message)
		{
			using (var game = new Game())
			{
				game.LogIn();
				Account(game)["player"]["nep"] = nep;
				Account(game)["player"]["inventorySlot"] = slots;
				var panel = game.GoTo<MonsterInventoryPanel>("inventory");
				Assert.True(game.Run(() => SessionUtil.FindPlayer().nep == nep && SessionUtil.FindPlayer().inventorySlot == slots));

				panel.SendMessage("OnClickExtendInventory");
				Assert.Equal(message, SceneManager.Instance.Popup("CommonPopup").Message);
				game.Run(() => false, 1f);
				Assert.Equal(slots, (int)Account(game)["player"]["inventorySlot"]);
				Assert.Equal(nep, (int)Account(game)["player"]["nep"]);
			}
		}

		[Fact]
		public void FullMonsterInventoryShowsItsCountsAndOkRunsTheGoToAction()
		{
			using (var game = new Game())
			{
				game.LogIn();
				var popup = SceneManager.Instance.Popup<FullInventoryPopup>("FullInventoryPopup");
				bool went = false;
				Assert.False(InventoryData.CheckMonsterInventoryFull(() => went = true));
				Assert.False(popup.gameObject.activeSelf);

				SessionUtil.FindPlayer().inventorySlot = 4;
				Assert.True(InventoryData.CheckMonsterInventoryFull(() => went = true));
				Assert.Equal("ALERT_INVENTORY_FULL_POPUP", popup.Message);
				Assert.Equal("4 [dddddd]/ 4", popup.inventoryCountLabel.text);
				Assert.True(game.Run(() => went));
			}
		}

		[Theory]
		[InlineData(true, "ALERT_GEM_AND_MONSTER_INVENTORY_FULL_POPUP", "[ea361a]4 [dddddd]/ 4   [ea361a]2 [dddddd]/ 1")]
		[InlineData(false, "ALERT_GEM_INVENTORY_FULL_POPUP", "2 [dddddd]/ 1")]
		public void FullGemInventoryShowsTheMonsterCountsOnlyWhenAskedAndBothAreFull(bool withMonsterInventory, string message, string counts)
		{
			using (var game = new Game())
			{
				game.LogIn();
				var popup = SceneManager.Instance.Popup<FullInventoryPopup>("FullInventoryPopup");
				Player player = SessionUtil.FindPlayer();
				player.inventorySlot = 4;
				player.gemInventorySlot = 2;
				Assert.False(InventoryData.CheckGemInventoryFull(withMonsterInventory, null));
				Assert.False(popup.gameObject.activeSelf);

				player.gemInventorySlot = 1;
				Assert.True(InventoryData.CheckGemInventoryFull(withMonsterInventory, null));
				Assert.Equal(message, popup.Message);
				Assert.Equal(counts, popup.inventoryCountLabel.text);
				Assert.Equal(withMonsterInventory, popup.extendInventoryButton.gameObject.activeSelf);
			}
		}

		/// <summary>Focuses a monster in the inventory and takes its grow/upgrade button.</summary>
		static T Enhance<T>(Game game, string scene, System.Func<Monster, bool> which) where T : PanelBase
		{
			var inventory = game.GoTo<MonsterInventoryPanel>("inventory");
			Tap(inventory.GridView.Items.First(i => which(i.Monster)));
			inventory.SendMessage("OnClickGrow");
			Assert.True(game.Run(() => Application.loadedLevelName == scene && Game.Panel is T), scene + " was not shown");
			Assert.True(game.Run(() => !SceneManager.Instance.Popup("LoadingPopup").gameObject.activeSelf), "the fees did not load");
			return (T)Game.Panel;
		}

		/// <summary>Picks monsters in the inventory the panel opened for that and applies them.</summary>
		static void Pick(Game game, System.Func<Monster, bool> which)
		{
			Assert.True(game.Run(() => Game.Panel is MonsterInventoryPanel, 3f));
			var picker = (MonsterInventoryPanel)Game.Panel;
			Assert.True(game.Run(() => picker.GridView.Items.All(i => i.MonsterCard != null), 1f));
			foreach (MonsterGridViewItem item in picker.GridView.Items.Where(i => which(i.Monster)).ToList())
				Tap(item);
			// A single pick without an apply button goes back at the tap.
			if (Game.Panel == picker)
				picker.SendMessage("OnApply");
		}

		[Fact]
		public void GrowFeedsTheChosenFreeMonsterToTheTarget()
		{
			using (var game = new Game())
			{
				game.LogIn();
				var grow = Enhance<GrowMonsterPanel>(game, "grow", m => m.monsterName == "Sprout");
				Assert.Equal("Sprout", grow.TargetMonster.monsterName);

				grow.SendMessage("OnClickMultiSelect");
				Pick(game, m => true);
				Assert.True(game.Run(() => Game.Panel == grow && grow.SourceMonsters.Count == 1, 3f));
				Monster source = grow.SourceMonsters[0];
				Assert.Equal("Drizzle", source.monsterName);
				Assert.True(game.Run(() => grow.CostLabel.text == "10", 3f), grow.CostLabel.text);

				grow.SendMessage("OnClickGrow");
				Assert.True(game.Run(() => InventoryData.Inventory.monsters.Count == 3));
				Assert.Null(ServerMonster(game, source.playerMonsterNum));
				Assert.NotNull(ServerMonster(game, grow.TargetMonster.playerMonsterNum));
				Assert.True(game.Run(() => grow.SourceMonsters.Count == 0, 3f));
			}
		}

		[Fact]
		public void UpgradeUsesUpADuplicateOfTheChosenTarget()
		{
			using (var game = new Game())
			{
				game.LogIn();
				JsonData sprout = game.Server.State.Monster(1, null, 0);
				Account(game)["monsters"].Add(sprout);
				SceneManager.Instance.LoadInventoryObject();
				Assert.True(game.Run(() => InventoryData.Inventory.monsters.Count == 5));

				SceneManager.Instance.GoToScene("upgrade");
				Assert.True(game.Run(() => Application.loadedLevelName == "upgrade" && Game.Panel is MonsterInventoryPanel));
				var upgrade = (UpgradeMonsterPanel)SceneManager.Instance.GetPanel("UpgradeMonsterPanel");
				Pick(game, m => m.isCombatMonster && m.monsterName == "Sprout");
				Assert.True(game.Run(() => Game.Panel == upgrade && upgrade.TargetMonster != null, 3f));
				Assert.Equal("Sprout", upgrade.TargetMonster.monsterName);

				upgrade.SendMessage("OnClickMultiSelect");
				Pick(game, m => true);
				Assert.True(game.Run(() => Game.Panel == upgrade && upgrade.SourceMonsters.Count == 1, 3f));
				Assert.Equal((long)sprout["playerMonsterNum"], upgrade.SourceMonsters[0].playerMonsterNum);
				Assert.True(game.Run(() => upgrade.CostLabel.text == "100", 3f), upgrade.CostLabel.text);

				upgrade.SendMessage("OnClickUpgrade");
				Assert.True(game.Run(() => InventoryData.Inventory.monsters.Count == 4));
				Assert.Null(ServerMonster(game, (long)sprout["playerMonsterNum"]));
				Assert.Equal("Sprout", upgrade.TargetMonster.monsterName);
			}
		}

		static GemObject[] Gems(GemPanel panel)
		{
			return panel.gemInventory.grid.GetComponentsInChildren<GemObject>(true).Where(g => g.Gem != null).ToArray();
		}

		[Fact]
		public void GemFromMonsterInfoIsEquippedInTheFirstSlot()
		{
			using (var game = new Game())
			{
				game.LogIn();
				var inventory = game.GoTo<MonsterInventoryPanel>("inventory");
				MonsterGridViewItem card = inventory.GridView.Items.First(i => i.Monster.monsterName == "Sprout");
				Tap(card);
				inventory.SendMessage("OnClickMonsterInfo");
				long sprout = card.Monster.playerMonsterNum;
				Game.Panel.SendMessage("OnClickGoToGem");
				Assert.True(game.Run(() => Application.loadedLevelName == "gem" && Game.Panel is GemPanel));
				var panel = (GemPanel)Game.Panel;

				GemObject hpGem = Gems(panel).Single(g => g.Gem.slotType == GemSlotType.HP_ATK);
				long gemNum = hpGem.Gem.playerGemNum;
				hpGem.SendMessage("OnClickGem");
				Assert.True(panel.gemEquip.buttonFree.gameObject.activeSelf);
				Assert.Equal(0, hpGem.Gem.DisplayAmount);

				panel.gemEquip.SendMessage("OnClickEquip");
				Assert.True(game.Run(() => (long)ServerMonster(game, sprout)["gemFirst"] == gemNum));
				Assert.True(game.Run(() => InventoryData.Inventory.monsters.Single(m => m.playerMonsterNum == sprout).GetFirstGem() != null));
				Assert.Equal(gemNum, InventoryData.Inventory.monsters.Single(m => m.playerMonsterNum == sprout).GetFirstGem().playerGemNum);
				Assert.True(InventoryData.Inventory.playerGems.Single(g => g.playerGemNum == gemNum).IsUsing);
			}
		}

		[Fact]
		public void SellingTheSelectedSingleGemRemovesItAfterConfirmation()
		{
			using (var game = new Game())
			{
				game.LogIn();
				var panel = game.GoTo<GemPanel>("gem");
				Assert.Equal(2, Gems(panel).Length);
				Gem selected = panel.gemInventory.GetSelectedGem().Gem;

				panel.gemInventory.OnClickSell();
				Assert.Equal("GEM_SELL_CONFIRM", SceneManager.Instance.Popup("CommonPopup").Message);
				Assert.True(game.Run(() => InventoryData.Inventory.playerGems.Count == 1));
				Assert.Equal(1, Account(game)["gems"].Count);
				Assert.DoesNotContain(InventoryData.Inventory.playerGems, g => g.playerGemNum == selected.playerGemNum);
				Assert.True(game.Run(() => Gems(panel).Length == 1, 2f));
			}
		}

		/// <summary>The server's deck entries of a monster: "deckType/deckNum".</summary>
		static string[] Decks(Game game, long playerMonsterNum)
		{
			return ServerMonster(game, playerMonsterNum)["monsterDecks"].Cast<JsonData>().Select(d => (string)d["deckType"] + "/" + (int)d["deckNum"]).ToArray();
		}

		[Fact]
		public void DeckSlotIsRefilledFromTheInventoryAndSaved()
		{
			using (var game = new Game())
			{
				game.LogIn();
				var deck = game.GoTo<CombatDeckSettingPanel>("deck");
				Assert.True(game.Run(() => deck.Deck.Count == 3, 3f));
				Monster third = deck.DeckList.Monsters[2].Monster;
				Assert.False(deck.SaveButton.isEnabled);

				deck.SendMessage("OnClickSlot3");
				Assert.True(deck.SaveButton.isEnabled);
				deck.SendMessage("OnClickSlot3");
				Pick(game, m => m.isFreeMonster);
				Assert.True(game.Run(() => Game.Panel == deck && deck.DeckList.Monsters[2].Monster != null, 3f));
				Monster added = deck.DeckList.Monsters[2].Monster;
				Assert.Equal("Drizzle", added.monsterName);

				deck.SendMessage("OnClickSaveDeck", (GameObject)null);
				Assert.True(game.Run(() => Decks(game, added.playerMonsterNum).Length == 1));
				Assert.Equal(new[] { "COMBAT1/3" }, Decks(game, added.playerMonsterNum));
				Assert.Empty(Decks(game, third.playerMonsterNum));
				Assert.True(game.Run(() => !deck.SaveButton.isEnabled, 2f));
				Assert.True(InventoryData.Inventory.monsters.Single(m => m.playerMonsterNum == added.playerMonsterNum).isCombatMonster);
			}
		}

		[Fact]
		public void ExpandingTheDecksOpensTheNewDeck()
		{
			using (var game = new Game())
			{
				game.LogIn();
				var deck = game.GoTo<CombatDeckSettingPanel>("deck");
				Assert.True(game.Run(() => deck.Deck.Count == 3, 3f));

				deck.SendMessage("OnClickExpandDeck");
				Assert.True(game.Run(() => deck.DeckType == DeckType.COMBAT2));
				Assert.Equal(2, (int)Account(game)["player"]["usableCombatDeckCount"]);
				Assert.Equal(490, (int)Account(game)["player"]["nep"]);
				Assert.Equal(2, SessionUtil.FindPlayer().usableCombatDeckCount);
				Assert.Equal("2", deck.DeckList.DeckNum.text);
				Assert.Empty(deck.Deck);
			}
		}
	}
}
