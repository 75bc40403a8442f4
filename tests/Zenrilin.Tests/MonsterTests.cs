/*
 * Drives the monster screens end to end through a Game. Each test logs in, goes to a scene, sends
 * panels the messages their buttons would send, and runs frames with game.Run until the client
 * catches up. Results are checked on both sides: InventoryData and SessionUtil for the client, and
 * the first account's JSON on the server, read through the Server helper under the lock on its
 * state. Pick, GrowSproutWithDrizzle, UpgradeSprout and FirstDeck build on GoTo and Tap to reach a
 * ready screen. Tests that add monsters or gems on the server call LoadInventoryObject and wait
 * for the new counts before going on.
 */
using System;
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
		/// <summary>Reads or changes the player's account on the server, under the lock the server takes.</summary>
		static T Server<T>(Game game, Func<JsonData, T> use)
		{
			// Holding the lock on State keeps a read or write of the account from overlapping the
			// server's own use of it. The result type is generic, so an assignment lambda such as
			// a => a["player"]["nep"] = nep also works as a write.
			lock (game.Server.State)
				return use(game.Server.State.Data["accounts"][0]);
		}

		static JsonData ServerMonster(JsonData account, long playerMonsterNum)
		{
			// Returns null when no monster has that number, and Owns relies on that to report a
			// deleted monster.
			return account["monsters"].Cast<JsonData>().FirstOrDefault(m => (long)m["playerMonsterNum"] == playerMonsterNum);
		}

		static bool Owns(Game game, long playerMonsterNum)
		{
			// Used after sell, grow and upgrade to show that the server dropped the monster, not
			// just the client list.
			return Server(game, a => ServerMonster(a, playerMonsterNum) != null);
		}

		static string[] Names(MonsterGridView grid)
		{
			// Reads SimpleMonster rather than Monster, so it serves both the inventory grid and
			// the monster book's grid.
			return grid.Items.Select(i => i.SimpleMonster.monsterName).ToArray();
		}

		static string Message
		{
			// The tests read it right after the message that opens the popup, and compare it with
			// the message key.
			get { return SceneManager.Instance.Popup("CommonPopup").Message; }
		}

		/// <summary>A tap on the card of a grid item, as NGUI sends it.</summary>
		static void Tap(MonsterGridViewItem item)
		{
			// SendMessage calls OnClick on the card's components. MonsterCard must already exist,
			// which is why callers first wait until every item has a card.
			item.MonsterCard.SendMessage("OnClick");
		}

		/// <summary>Taps the monsters in the inventory a panel opened to pick from, and applies them.</summary>
		static void Pick(Game game, Func<Monster, bool> which)
		{
			// The picker is opened by the message the caller sent just before, so this only waits
			// for it to become the current panel.
			Assert.True(game.Run(() => Game.Panel is MonsterInventoryPanel, 3f));
			var picker = (MonsterInventoryPanel)Game.Panel;
			// Cards are made over frames, and tapping an item before its card exists would fail.
			Assert.True(game.Run(() => picker.GridView.Items.All(i => i.MonsterCard != null), 1f));
			// ToList takes the matches before any tap, since a tap can change the grid or leave
			// the picker.
			foreach (MonsterGridViewItem item in picker.GridView.Items.Where(i => which(i.Monster)).ToList())
				Tap(item);
			// A single pick without an apply button goes back at the tap.
			if (Game.Panel == picker)
				picker.SendMessage("OnApply");
		}

		[Fact]
		public void InventorySellsOnlyTheSelectedFreeMonster()
		{
			using (var game = new Game())
			{
				game.LogIn();
				var panel = game.GoTo<MonsterInventoryPanel>("inventory");
				// The starting account holds four monsters. Only one is a free monster, and it is
				// the one expected to be sold.
				Assert.Equal(4, panel.GridView.Items.Count);
				long free = InventoryData.Inventory.monsters.Single(m => m.isFreeMonster).playerMonsterNum;
				int tune = Server(game, a => (int)a["player"]["tune"]);

				panel.Buttons.SellCheckBox.isChecked = true;
				// The checkbox is set first because OnToggleSell switches the grid into sell mode.
				panel.SendMessage("OnToggleSell");
				Assert.True(game.Run(() => panel.GridView.Items.All(i => i.MonsterCard != null), 1f));
				// Every card is tapped, yet the count drops only from 4 to 3, so selection in sell
				// mode takes only the free monster.
				foreach (MonsterGridViewItem item in panel.GridView.Items)
					Tap(item);
				panel.SendMessage("OnClickSell");

				Assert.True(game.Run(() => InventoryData.Inventory.monsters.Count == 3));
				Assert.False(Owns(game, free));
				// Selling the one monster raises tune by exactly 100.
				Assert.Equal(tune + 100, Server(game, a => (int)a["player"]["tune"]));
				Assert.DoesNotContain(panel.GridView.Items, i => i.Monster.playerMonsterNum == free);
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
				// Attack power sorts high to low: Ember, Sprout, Pebble, Drizzle. The grid
				// refreshes over frames, hence the three-second wait.
				Assert.True(game.Run(() => Names(panel.GridView).SequenceEqual(new[] { "Ember", "Sprout", "Pebble", "Drizzle" }), 3f));
				Assert.Equal("DESCENDING", panel.SortBy.text);

				panel.SendMessage("OnClickSort");
				popup.SendMessage("SortByName", popup.gameObject);
				// A name sort flips the order label to ASCENDING.
				Assert.True(game.Run(() => Names(panel.GridView).SequenceEqual(new[] { "Drizzle", "Ember", "Pebble", "Sprout" }), 3f));
				Assert.Equal("ASCENDING", panel.SortBy.text);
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
				long num = card.Monster.playerMonsterNum;
				// The tap makes this card the focused one, and OnClickMonsterInfo opens the info
				// panel for it. Assert.Same then shows the panel holds that same Monster object.
				Tap(card);
				panel.SendMessage("OnClickMonsterInfo");

				var info = Assert.IsType<MonsterInfoPanel>(Game.Panel);
				Assert.Same(card.Monster, info.Monster);
				Assert.True(game.Run(() => info.SellButton.isEnabled, 2f));
				Assert.Equal("%GRW", info.EnhanceButtonLabel.text);

				info.SendMessage("OnClickSell");
				// Selling from the info panel goes back to the inventory panel that opened it.
				Assert.True(game.Run(() => Game.Panel == panel));
				Assert.False(Owns(game, num));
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

				// From the starting account the purchase leaves 60 slots and 450 NEP, on both
				// client and server.
				Assert.True(game.Run(() => SessionUtil.FindPlayer().inventorySlot == 60));
				Assert.Equal(60, Server(game, a => (int)a["player"]["inventorySlot"]));
				Assert.Equal(450, Server(game, a => (int)a["player"]["nep"]));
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
				Server(game, a => a["player"]["nep"] = nep);
				Server(game, a => a["player"]["inventorySlot"] = slots);
				var panel = game.GoTo<MonsterInventoryPanel>("inventory");
				// Waits for the client's player to show the new server values, so the refusal is
				// decided on them and not on the start values.
				Assert.True(game.Run(() => SessionUtil.FindPlayer().nep == nep && SessionUtil.FindPlayer().inventorySlot == slots));

				panel.SendMessage("OnClickExtendInventory");
				// No frames run before this check, so the refusal popup is set within the call
				// itself.
				Assert.Equal(message, Message);
				// One second of frames with a condition that is never true gives any request time
				// to arrive before the server values are checked unchanged.
				game.Run(() => false, 1f);
				Assert.Equal(slots, Server(game, a => (int)a["player"]["inventorySlot"]));
				Assert.Equal(nep, Server(game, a => (int)a["player"]["nep"]));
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
				// With the start slot count the inventory is not full. The action is not run and
				// the popup stays hidden.
				Assert.False(InventoryData.CheckMonsterInventoryFull(() => went = true));
				Assert.False(popup.gameObject.activeSelf);

				// Four slots for four monsters counts as full. The label shows count, then a color
				// tag, then slots.
				SessionUtil.FindPlayer().inventorySlot = 4;
				Assert.True(InventoryData.CheckMonsterInventoryFull(() => went = true));
				Assert.Equal("ALERT_INVENTORY_FULL_POPUP", popup.Message);
				Assert.Equal("4 [dddddd]/ 4", popup.inventoryCountLabel.text);
				// No OK press is sent here. Frames run by game.Run tap as the host's player, and
				// went turns true only once the action passed in has run.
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
				// Four monster slots for four monsters makes the monster inventory full. Gem slots
				// go from 2, not full for the two starting gems, to 1.
				player.inventorySlot = 4;
				player.gemInventorySlot = 2;
				Assert.False(InventoryData.CheckGemInventoryFull(withMonsterInventory, null));
				Assert.False(popup.gameObject.activeSelf);

				player.gemInventorySlot = 1;
				Assert.True(InventoryData.CheckGemInventoryFull(withMonsterInventory, null));
				Assert.Equal(message, popup.Message);
				Assert.Equal(counts, popup.inventoryCountLabel.text);
				// The extend button is shown only when the monster inventory is included.
				Assert.Equal(withMonsterInventory, popup.extendInventoryButton.gameObject.activeSelf);
			}
		}

		/// <summary>The grow scene from the inventory's grow button: Sprout, fed with Drizzle (and the
		/// other free monsters).</summary>
		static GrowMonsterPanel GrowSproutWithDrizzle(Game game, int sources = 1)
		{
			var inventory = game.GoTo<MonsterInventoryPanel>("inventory");
			Tap(inventory.GridView.Items.Single(i => i.Monster.monsterName == "Sprout"));
			inventory.SendMessage("OnClickGrow");
			Assert.True(game.Run(() => Application.loadedLevelName == "grow" && Game.Panel is GrowMonsterPanel));
			var grow = (GrowMonsterPanel)Game.Panel;
			// Waits for the loading popup to hide, since the fee and xp labels depend on what it
			// loads.
			Assert.True(game.Run(() => !SceneManager.Instance.Popup("LoadingPopup").gameObject.activeSelf), "the fees did not load");
			Assert.Equal("Sprout", grow.TargetMonster.monsterName);

			grow.SendMessage("OnClickMultiSelect");
			// Every candidate the picker offers is taken. The count asserted next shows how many
			// it offered.
			Pick(game, m => true);
			Assert.True(game.Run(() => Game.Panel == grow && grow.SourceMonsters.Count == sources, 3f));
			Assert.Equal("Drizzle", grow.SourceMonsters[0].monsterName);
			// The fee is 10 per source: "10" for one source and "20" for two. The xp label follows
			// with +10 each.
			Assert.Equal((10 * sources).ToString(), grow.CostLabel.text);
			Assert.True(game.Run(() => grow.ExpLabel.text == "+" + 10 * sources, 3f), "the sacrifices' xp stayed at " + grow.ExpLabel.text);
			return grow;
		}

		[Fact]
		public void GrowFeedsTheChosenFreeMonstersToTheTargetForItsFee()
		{
			using (var game = new Game())
			{
				game.LogIn();
				// The second sacrifice is fully grown.
				Server(game, a => a["monsters"][a["monsters"].Add(game.Server.State.Monster(2, null, 0))]["growable"] = false);
				SceneManager.Instance.LoadInventoryObject();
				// Four starting monsters plus the added one.
				Assert.True(game.Run(() => InventoryData.Inventory.monsters.Count == 5));
				GrowMonsterPanel grow = GrowSproutWithDrizzle(game, 2);
				long source = grow.SourceMonsters[0].playerMonsterNum, target = grow.TargetMonster.playerMonsterNum;

				// The target picker still opens with it placed, and the same target is picked back.
				grow.SendMessage("OnClickTargetSlot");
				Pick(game, m => m.playerMonsterNum == target);
				// Picking the same target again must keep both chosen sources.
				Assert.True(game.Run(() => Game.Panel == grow && grow.TargetMonster.playerMonsterNum == target && grow.SourceMonsters.Count == 2, 3f));

				grow.SendMessage("OnClickGrow");
				// Both sources are consumed: 5 - 2 = 3.
				Assert.True(game.Run(() => InventoryData.Inventory.monsters.Count == 3));
				Assert.False(Owns(game, source));
				Assert.True(game.Run(() => grow.SourceMonsters.Count == 0, 3f));
				// 2 sources × 10 xp leave the target at 20 xp.
				Assert.True(game.Run(() => InventoryData.Inventory.monsters.Single(m => m.playerMonsterNum == target).xp == 20));
				// The screen's xp climb ends on the grown target: its level and its level's progress.
				Assert.True(game.Run(() => grow.MonsterStat.Monster.xp == 20, 3f));
				Assert.Equal(grow.MonsterStat.Monster.level.ToString("N0"), grow.MonsterStat.UI.Level.text);
				// The slider takes 0 to 1, and the rate is a percentage, hence the division by
				// 100.
				Assert.Equal(grow.MonsterStat.Monster.levelupProgressRate / 100f, grow.LevelProgressSlider.sliderValue);
				// Essence falls by the 20 fee to 480.
				Assert.Equal(new[] { 20, 480 }, new[] { Server(game, a => (int)ServerMonster(a, target)["xp"]), SessionUtil.FindPlayer().essence });
			}
		}

		[Fact]
		public void GrowWithoutEnoughEssenceAsksToChargeAndFeedsNothing()
		{
			using (var game = new Game())
			{
				game.LogIn();
				Server(game, a => a["player"]["essence"] = 5);
				GrowMonsterPanel grow = GrowSproutWithDrizzle(game);
				Assert.Equal(5, SessionUtil.FindPlayer().essence);

				grow.SendMessage("OnClickGrow");
				Assert.Equal("POPUP_LACK_OF_ESSENCE", Message);
				game.Run(() => false, 1f);
				// Nothing was consumed on the server, and the source stays chosen on the screen.
				Assert.Equal(4, Server(game, a => a["monsters"].Count));
				Assert.Single(grow.SourceMonsters);
			}
		}

		/// <summary>The upgrade scene from the main menu, with Sprout picked as the target.</summary>
		static UpgradeMonsterPanel UpgradeSprout(Game game)
		{
			SceneManager.Instance.GoToScene("upgrade");
			Assert.True(game.Run(() => Application.loadedLevelName == "upgrade" && Game.Panel is MonsterInventoryPanel));
			// The upgrade scene opens on its target picker, so the upgrade panel is fetched by
			// name rather than read from Game.Panel.
			var upgrade = (UpgradeMonsterPanel)SceneManager.Instance.GetPanel("UpgradeMonsterPanel");
			Pick(game, m => m.isCombatMonster && m.monsterName == "Sprout");
			Assert.True(game.Run(() => Game.Panel == upgrade && upgrade.TargetMonster != null, 3f));
			Assert.Equal("Sprout", upgrade.TargetMonster.monsterName);
			return upgrade;
		}

		[Fact]
		public void UpgradeUsesUpADuplicateOfTheChosenTarget()
		{
			using (var game = new Game())
			{
				game.LogIn();
				// Adds a second monster 1, a Sprout, and reads back the number the server gave it.
				long sprout = Server(game, a => (long)a["monsters"][a["monsters"].Add(game.Server.State.Monster(1, null, 0))]["playerMonsterNum"]);
				SceneManager.Instance.LoadInventoryObject();
				Assert.True(game.Run(() => InventoryData.Inventory.monsters.Count == 5));
				UpgradeMonsterPanel upgrade = UpgradeSprout(game);

				upgrade.SendMessage("OnClickMultiSelect");
				Pick(game, m => true);
				Assert.True(game.Run(() => Game.Panel == upgrade && upgrade.SourceMonsters.Count == 1, 3f));
				// Pick takes everything offered, yet there is one source: the duplicate Sprout
				// just added.
				Assert.Equal(sprout, upgrade.SourceMonsters[0].playerMonsterNum);
				Assert.True(game.Run(() => upgrade.CostLabel.text == "100", 3f));

				upgrade.SendMessage("OnClickUpgrade");
				Assert.True(game.Run(() => InventoryData.Inventory.monsters.Count == 4));
				Assert.False(Owns(game, sprout));
				Assert.True(game.Run(() => upgrade.TargetMonster.monsterGrade == MonsterGrade.C, 5f));
				// The 100 fee shown on the cost label takes essence to 400.
				Assert.Equal(400, Server(game, a => (int)a["player"]["essence"]));
			}
		}

		[Fact]
		public void UpgradeSourcesNeedADuplicateOfTheTargetOnlyInNormalMode()
		{
			using (var game = new Game())
			{
				game.LogIn();
				UpgradeMonsterPanel upgrade = UpgradeSprout(game);
				upgrade.SendMessage("OnClickMultiSelect");
				// With no duplicate of the target, multi-select only shows this message and the
				// upgrade panel stays current.
				Assert.Equal("UPGRADE_NO_SOURCE", Message);
				Assert.Same(upgrade, Game.Panel);

				// Premium mode, paid in NEP, takes any source.
				SceneManager.Instance.Popup("CommonPopup").OnClickOk();
				upgrade.SendMessage("OnClickToggleMode");
				Assert.Equal(UpgradeMonsterPanel.UpgradeMode.PREMIUM, upgrade.Mode);
				Assert.True(upgrade.PremiumModeToggle.activeSelf && upgrade.UpgradeButton.isEnabled);
				upgrade.SendMessage("OnClickMultiSelect");
				Assert.True(game.Run(() => Game.Panel is MonsterInventoryPanel, 3f));
			}
		}

		static GemObject[] Gems(GemPanel panel)
		{
			// Inactive children are included too, and objects without a Gem are empty grid cells.
			return panel.gemInventory.grid.GetComponentsInChildren<GemObject>(true).Where(g => g.Gem != null).ToArray();
		}

		[Fact]
		public void GemPickedForAMonsterIsInstalledInItsFirstSlot()
		{
			using (var game = new Game())
			{
				game.LogIn();
				Monster sprout = InventoryData.Inventory.monsters.Single(m => m.monsterName == "Sprout");
				var panel = game.GoTo<GemPanel>("gem", sprout);
				GemObject hpGem = Gems(panel).Single(g => g.Gem.slotType == GemSlotType.HP_ATK);
				long gemNum = hpGem.Gem.playerGemNum;

				hpGem.SendMessage("OnClickGem");
				Assert.True(panel.gemEquip.buttonFree.gameObject.activeSelf);
				// Picking a gem puts it into the first slot, and its inventory count shows 0 while
				// it sits there.
				Assert.Equal(0, hpGem.Gem.DisplayAmount);
				// The slot shows the picked gem, so taking it out again gives the inventory its count back.
				Assert.Equal(gemNum, panel.gemEquip.gemSlot1.Gem?.playerGemNum);
				panel.gemEquip.gemSlot1.SendMessage("OnClickGem");
				Assert.Equal(1, hpGem.Gem.DisplayAmount);
				// The gem is taken out once, to check the count comes back, and then put back
				// before equipping.
				hpGem.SendMessage("OnClickGem");
				panel.gemEquip.SendMessage("OnClickEquip");

				Assert.True(game.Run(() => Server(game, a => (long)ServerMonster(a, sprout.playerMonsterNum)["gemFirst"]) == gemNum));
				Assert.True(game.Run(() => InventoryData.Inventory.playerGems.Single(g => g.playerGemNum == gemNum).IsUsing));
				Assert.Equal(gemNum, InventoryData.Inventory.monsters.Single(m => m.playerMonsterNum == sprout.playerMonsterNum).gemFirst);

				// Taking it out again costs the essence of its level.
				Assert.True(game.Run(() => Game.AtMain));
				// The monster is looked up again so the panel gets the client's updated copy, with
				// gemFirst set.
				panel = game.GoTo<GemPanel>("gem", InventoryData.Inventory.monsters.Single(m => m.playerMonsterNum == sprout.playerMonsterNum));
				panel.gemEquip.gemSlot1.SendMessage("OnClickGem");
				Assert.True(panel.gemEquip.buttonEssence.gameObject.activeSelf);
				panel.gemEquip.SendMessage("OnClickEquip");
				// gemFirst 0 marks the first slot empty again, and essence ends at 300.
				Assert.True(game.Run(() => Server(game, a => (long)ServerMonster(a, sprout.playerMonsterNum)["gemFirst"]) == 0));
				Assert.Equal(300, Server(game, a => (int)a["player"]["essence"]));
				Assert.True(game.Run(() => SessionUtil.FindPlayer().essence == 300));
			}
		}

		[Fact]
		public void SellingTheSelectedSingleGemRemovesItAfterConfirmation()
		{
			using (var game = new Game())
			{
				game.LogIn();
				var panel = game.GoTo<GemPanel>("gem");
				// The starting account holds two gems, and the one preselected is the one expected
				// to be sold.
				Assert.Equal(2, Gems(panel).Length);
				long selected = panel.gemInventory.GetSelectedGem().Gem.playerGemNum;

				panel.gemInventory.OnClickSell();
				// The confirmation is answered by the taps of the frames that run next.
				Assert.Equal("GEM_SELL_CONFIRM", Message);
				Assert.True(game.Run(() => InventoryData.Inventory.playerGems.Count == 1));
				Assert.Equal(1, Server(game, a => a["gems"].Count));
				Assert.Equal(1150, Server(game, a => (int)a["player"]["tune"]));
				Assert.DoesNotContain(InventoryData.Inventory.playerGems, g => g.playerGemNum == selected);
				Assert.True(game.Run(() => Gems(panel).Length == 1, 2f));
			}
		}

		[Fact]
		public void SellingPartOfAGemStackSellsTheCountChosenInThePopup()
		{
			using (var game = new Game())
			{
				game.LogIn();
				for (int n = 0; n < 2; n++)
					Server(game, a => a["gems"].Add(game.Server.State.Gem(1, 1, 1, "HP +##", 5.0)));
				SceneManager.Instance.LoadInventoryObject();
				Assert.True(game.Run(() => InventoryData.Inventory.playerGems.Count == 4));

				var panel = game.GoTo<GemPanel>("gem");
				Assert.Equal(3, panel.gemInventory.GetSelectedGem().Gem.amount);
				panel.gemInventory.OnClickSell();
				SellGemPopup popup = panel.gemInventory.sellGemPopup;
				Assert.Equal("/3", popup.MaxCountLabel.text);
				popup.SendMessage("OnClickInc");
				// After one increment the popup offers +100 tune. Selling then removes two of the
				// three, leaving one gemNum 1 entry, two server gems and 1200 tune.
				Assert.Equal("+100", popup.TuneLabel.text);
				popup.SendMessage("OnClickSell");

				Assert.True(game.Run(() => InventoryData.Inventory.playerGems.Count == 2));
				Assert.Equal(2, Server(game, a => a["gems"].Count));
				Assert.True(game.Run(() => SessionUtil.FindPlayer().tune == 1200));
				Assert.Single(InventoryData.Inventory.playerGems, g => g.gemNum == 1);
			}
		}

		/// <summary>The server's monsters in the first combat deck, as "name/slot".</summary>
		static string[] ServerDeck(Game game)
		{
			// Takes every monster's COMBAT1 deck entries and orders them by deckNum, so the result
			// reads slot by slot.
			return Server(game, a => (from JsonData m in a["monsters"] from JsonData d in m["monsterDecks"]
				where (string)d["deckType"] == "COMBAT1" orderby (int)d["deckNum"] select (string)m["monsterName"] + "/" + (int)d["deckNum"]).ToArray());
		}

		/// <summary>The deck editor on the first deck (it opens on the one edited last).</summary>
		static CombatDeckSettingPanel FirstDeck(Game game)
		{
			var deck = game.GoTo<CombatDeckSettingPanel>("deck");
			// DeckType stays 0 until the panel has loaded a deck. PrevDeck then steps back until
			// the first deck is shown.
			Assert.True(game.Run(() => deck.DeckType != 0, 3f));
			while (deck.DeckType != DeckType.COMBAT1)
				deck.SendMessage("PrevDeck");
			Assert.Equal(3, deck.Deck.Count);
			return deck;
		}

		[Fact]
		public void DeckSlotIsRefilledFromTheInventoryAndSaved()
		{
			using (var game = new Game())
			{
				game.LogIn();
				var deck = FirstDeck(game);
				Assert.False(deck.SaveButton.isEnabled);

				// The first tap empties slot 3 and enables saving. The second tap on the empty
				// slot opens the picker.
				deck.SendMessage("OnClickSlot3");
				Assert.True(deck.SaveButton.isEnabled);
				deck.SendMessage("OnClickSlot3");
				Pick(game, m => m.isFreeMonster);
				Assert.True(game.Run(() => Game.Panel == deck && deck.DeckList.Monsters[2].Monster != null, 3f));
				Assert.Equal("Drizzle", deck.DeckList.Monsters[2].Monster.monsterName);

				deck.SendMessage("OnClickSaveDeck", (GameObject)null);
				// The failure message lists the server's deck as it stands.
				Assert.True(game.Run(() => ServerDeck(game).SequenceEqual(new[] { "Sprout/1", "Pebble/2", "Drizzle/3" })), string.Join(",", ServerDeck(game)));
				Assert.True(game.Run(() => !deck.SaveButton.isEnabled, 2f));
				Assert.True(InventoryData.Inventory.monsters.Single(m => m.monsterName == "Drizzle").isCombatMonster);
			}
		}

		[Theory]
		[InlineData(3, 30, "DECK_SAVE_NO_MONSTER")]
		[InlineData(1, 18, null)]
		public void DeckSaveAsksFirstForAnEmptyDeckButNotForOneOverHalfTheCost(int removed, int maxDeckCost, string question)
		{
			using (var game = new Game())
			{
				game.LogIn();
				var deck = FirstDeck(game);
				SessionUtil.FindPlayer().maxDeckCost = maxDeckCost;
				// Slots 1 to removed are emptied. Three empties the deck, which asks first. One,
				// with the cost limit at 18, saves without asking.
				for (int slot = 1; slot <= removed; slot++)
					deck.SendMessage("OnClickSlot" + slot);

				deck.SendMessage("OnClickSaveDeck", (GameObject)null);
				Assert.Equal(question != null, SceneManager.Instance.Popup("CommonPopup").gameObject.activeSelf);
				if (question != null)
					Assert.Equal(question, Message);
				// Both cases save in the end. In the asking case the frames' taps answer the
				// question.
				Assert.True(game.Run(() => ServerDeck(game).Length == 3 - removed));
			}
		}

		[Fact]
		public void ExpandingTheDecksOpensTheNewDeck()
		{
			using (var game = new Game())
			{
				game.LogIn();
				var deck = FirstDeck(game);

				deck.SendMessage("OnClickExpandDeck");
				Assert.True(game.Run(() => deck.DeckType == DeckType.COMBAT2));
				// Expanding costs 10 NEP (500 to 490), raises the usable decks to 2 and shows the
				// new, empty deck.
				Assert.Equal(2, Server(game, a => (int)a["player"]["usableCombatDeckCount"]));
				Assert.Equal(490, Server(game, a => (int)a["player"]["nep"]));
				Assert.Equal("2", deck.DeckList.DeckNum.text);
				Assert.Empty(deck.Deck);
			}
		}

		[Fact]
		public void MonsterBookListsTheCollectionAndOpensThePageOfACapturedMonster()
		{
			using (var game = new Game())
			{
				game.LogIn();
				var book = game.GoTo<MonsterBookPanel>("monsterBook");
				// The book starts in name order. After the sort, Comet and Thorn come first, ahead
				// of Drizzle and Ember.
				Assert.True(game.Run(() => Names(book.GridView).SequenceEqual(new[] { "Comet", "Drizzle", "Ember", "Pebble", "Sprout", "Thorn" }), 3f));
				book.SendMessage("OnClickSort");
				Assert.True(game.Run(() => Names(book.GridView).Take(4).SequenceEqual(new[] { "Comet", "Thorn", "Drizzle", "Ember" }), 3f));

				// A monster not captured yet has no page.
				Tap(book.GridView.Items.Single(i => i.SimpleMonster.monsterName == "Thorn"));
				// Tapping Thorn, not captured yet, leaves the book shown. Tapping Ember opens its
				// page.
				Assert.Same(book, Game.Panel);
				Tap(book.GridView.Items.Single(i => i.SimpleMonster.monsterName == "Ember"));
				var page = Assert.IsType<BookMonsterInfoPanel>(Game.Panel);
				Assert.Equal("Ember", page.MonsterInfo.MonsterName.text);
				Assert.Equal("110", page.MonsterInfo.Hp.text);
			}
		}

		[Fact]
		public void MonsterPageFetchesTheDataItIsShownWithout()
		{
			using (var game = new Game())
			{
				game.LogIn();
				game.GoTo<MonsterBookPanel>("monsterBook");
				// Only monsterNum is passed. The page has to fetch the name and stats itself, so
				// the test waits for them to show.
				SceneManager.Instance.ShowPanel("BookMonsterInfoPanel", new MonsterCollectionData { monsterNum = 6 });
				var page = Assert.IsType<BookMonsterInfoPanel>(Game.Panel);
				Assert.True(game.Run(() => page.MonsterInfo.MonsterName.text == "Comet", 3f));
				Assert.Equal("70", page.MonsterInfo.AttackPower.text);
			}
		}
	}
}
