/*
 * Drives the shop, bait shop, bait inventory, gacha and yard screens end to end against the server
 * that Game starts. Each test checks that a spend or gain moves the same amount in the server's
 * JSON account and in the client's session player or inventory. A test logs in to the main screen
 * and often edits the server's first account before entering a scene, so the scene loads the
 * changed values. It then sends the screen's own button messages and answers the popups itself.
 * The checks share the login balances: 1100 tune, 500 nep, 500 essence and 3 of bait 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using Xunit;
using Zenrilin.Model;
using Zenrilin.Util;

namespace Zenrilin.Tests
{
	public class EconomyTests
	{
		/// <summary>
		/// Every popup in these tests is looked up by name through this singleton, so a renamed
		/// popup object fails the lookup rather than the assertion.
		/// </summary>
		static SceneManager Manager { get { return SceneManager.Instance; } }

		/// <summary>
		/// The first account in the server's JSON state. Tests write to it before a scene loads, so
		/// the client picks the change up on its next fetch, and read it afterwards to see what the
		/// server charged.
		/// </summary>
		static JsonData Account(Game game) { return game.Server.State.Data["accounts"][0]; }

		static JsonData Player(Game game) { return Account(game)["player"]; }

		/// <summary>Runs frames without the host's taps, so the test taps the popups itself.</summary>
		static bool Wait(Func<bool> done, float seconds = 10f) { return Engine.RunUntil(done, seconds); }

		/// <summary>
		/// Reads CommonPopup's message whether or not it is shown, so callers that need it visible
		/// also check Shown or wait for it.
		/// </summary>
		static string Message() { return Manager.Popup("CommonPopup").Message; }

		/// <summary>
		/// Uses activeSelf, the popup object's own flag, so a popup counts as shown even if a
		/// parent object is inactive.
		/// </summary>
		static bool Shown(string popup) { return Manager.Popup(popup).gameObject.activeSelf; }

		[Theory]
		[InlineData("OnClickTuneButton", "TunePopup", "tune", 1000)]
		[InlineData("OnClickEssenceButton", "EssencePopup", "essence", 500)]
		public void ShopTopsUpEnergyWithNep(string button, string popup, string money, int amount)
		{
			using (var game = new Game())
			{
				game.LogIn();
				// Both balances are read before the shop loads, so the later asserts measure only
				// the top-up.
				int nep = (int)Player(game)["nep"], before = (int)Player(game)[money];
				ShopPanel shop = game.GoTo<ShopPanel>("shop");
				Assert.True(Wait(() => shop.TunePriceLabel.text == "10"));

				shop.SendMessage(button);
				Assert.True(Shown(popup));
				Manager.Popup(popup).SendMessage("OnClickChargeButton");

				Assert.True(Wait(() => Shown("CommonPopup")));
				// The expected key is built from the currency, for example "tune" gives
				// POPUP_COMPLETE_TUNE.
				Assert.Equal("POPUP_COMPLETE_" + money.ToUpper(), Message());
				Assert.Equal(before + amount, (int)Player(game)[money]);
				Assert.Equal(nep - 10, (int)Player(game)["nep"]);
				// Checks that the client's session player holds the same new balance as the
				// server, for example 1100 + 1000 = 2100 tune.
				Assert.Equal(before + amount, money == "tune" ? SessionUtil.FindPlayer().tune : SessionUtil.FindPlayer().essence);
			}
		}

		[Fact]
		public void ShortOfNepTheTopUpOffersNepAndChargesNothing()
		{
			using (var game = new Game())
			{
				game.LogIn();
				// With 5 nep, below the 10-nep price, the charge must be refused.
				Player(game)["nep"] = 5;
				ShopPanel shop = game.GoTo<ShopPanel>("shop");
				// Waiting until the session shows 5 proves the shop fetched the edited account
				// before the button is pressed.
				Assert.True(Wait(() => SessionUtil.FindPlayer().nep == 5));

				shop.SendMessage("OnClickTuneButton");
				Manager.Popup("TunePopup").SendMessage("OnClickChargeButton");
				Assert.Equal("POPUP_LACK_OF_NEP", Message());
				Manager.Popup("CommonPopup").OnClickOk();

				Assert.True(Wait(() => Shown("NepPopup")));
				// Tune stays at the login 1100 and nep at 5: answering OK only leads to the nep
				// shop and charges nothing.
				Assert.Equal(1100, (int)Player(game)["tune"]);
				Assert.Equal(5, (int)Player(game)["nep"]);
			}
		}

		[Fact]
		public void FullTuneOpensNoTopUp()
		{
			using (var game = new Game())
			{
				game.LogIn();
				// 5000 is the tune cap that GatheringStopsAtTheTuneCap also stops at, so a top-up
				// is refused before its popup opens.
				Player(game)["tune"] = 5000;
				ShopPanel shop = game.GoTo<ShopPanel>("shop");
				Assert.True(Wait(() => SessionUtil.FindPlayer().tune == 5000));

				shop.SendMessage("OnClickTuneButton");
				Assert.False(Shown("TunePopup"));
				Assert.Equal("POPUP_MAX_TUNE", Message());
			}
		}

		[Fact]
		public void BuyingNepWithRealMoneyStaysUnpaid()
		{
			using (var game = new Game())
			{
				game.LogIn();
				ShopPanel shop = game.GoTo<ShopPanel>("shop");
				shop.SendMessage("OnClickNepButton");
				NepListItem[] items = null;
				// The array is assigned inside the condition so the last polled result is kept for
				// the taps below; the popup lists two products.
				Assert.True(Wait(() => (items = Manager.Popup("NepPopup").GetComponentsInChildren<NepListItem>()).Length == 2));

				items[0].OnClickButton();
				Assert.True(Wait(() => Message() == "PURCHASE_NOT_SUPPORTED_DEVICE"));
				Assert.True(Wait(() => !Shown("NepPopup")));
				// The refused purchase leaves nep at 500 on both sides, and the assert below
				// checks that tune, essence and the bait count are also at their login values.
				Assert.Equal(500, (int)Player(game)["nep"]);
				Assert.Equal(500, SessionUtil.FindPlayer().nep);
				Assert.Equal(new[] { 1100, 500, 3 }, new[] { (int)Player(game)["tune"], (int)Player(game)["essence"], (int)Account(game)["baits"][0]["amount"] });
			}
		}

		/// <summary>
		/// GetComponentsInChildren includes the parent itself and, by default, only active objects.
		/// Null therefore means nothing active matches yet, which is why callers poll with it.
		/// </summary>
		static T Find<T>(Component parent) where T : Component
		{
			T[] found = parent.GetComponentsInChildren<T>();
			return found.Length > 0 ? found[0] : null;
		}

		/// <summary>The bait shop from the shop's bait button, with its first bait focused.</summary>
		static BaitShopPanel BaitShop(Game game)
		{
			game.GoTo<ShopPanel>("shop").SendMessage("OnClickBaitButton");
			// Polls with the host tapping until the panel has switched and a buy button exists;
			// the button appears only once a bait is focused.
			Assert.True(game.Run(() => Game.Panel is BaitShopPanel && Find<ButtonBuyBait>(Game.Panel) != null));
			return (BaitShopPanel)Game.Panel;
		}

		[Fact]
		public void BaitShopSellsBaitForTune()
		{
			using (var game = new Game())
			{
				game.LogIn();
				BaitShopPanel shop = BaitShop(game);
				BaitCard card = Find<BaitCard>(shop.BaitListTheme.Grid);
				// The first card shows the 3 of bait 1 held at login.
				Assert.Equal("3", card.Amount.text);

				Find<ButtonBuyBait>(shop).OnClickButton();
				Assert.True(Shown("BuyBaitPopup"));
				Manager.Popup("BuyBaitPopup").SendMessage("OnClickBuy");
				Assert.True(Wait(() => Message() == "POPUP_COMPLETE_BAIT" && Shown("CommonPopup")));
				// Buying adds a pack of 3 to the 3 held, giving 6, and costs 50 tune: 1100 - 50 =
				// 1050.
				Assert.Equal(6, InventoryData.Inventory.baits.Find(b => b.baitNum == 1).amount);
				Assert.Equal(1050, (int)Player(game)["tune"]);

				Manager.Popup("CommonPopup").OnClickOk();
				// The card's label refreshes only after the completion popup is closed.
				Assert.Equal("6", card.Amount.text);

				// The second bait, not held yet, lands under its own number.
				BaitCard second = shop.BaitListTheme.Grid.GetComponentsInChildren<BaitCard>()[1];
				Assert.Equal("0", second.Amount.text);
				// Pressing the second card focuses it; the buy button then switches to product
				// 402, which is waited for before buying.
				second.SendMessage("OnPress", true);
				Assert.True(Wait(() => Find<ButtonBuyBait>(shop).product.productNum == 402));
				Find<ButtonBuyBait>(shop).OnClickButton();
				Manager.Popup("BuyBaitPopup").SendMessage("OnClickBuy");
				// A second inventory entry shows that bait 2 was inserted rather than added to
				// bait 1's amount.
				Assert.True(Wait(() => InventoryData.Inventory.baits.Count == 2));
				Assert.Equal(new[] { 6, 3 }, new[] { 1, 2 }.Select(n => InventoryData.Inventory.baits.Find(b => b.baitNum == n).amount));
				// Product 402 costs 80 tune: 1050 - 80 = 970.
				Assert.Equal(970, (int)Player(game)["tune"]);
				// The filter lists the stages of the player's theme; a stage filters the shop.
				shop.SendMessage("OnClickFilter");
				var filter = Manager.Popup<StageSelectPopup>("StageSelectPopup");
				UIButtonMessage[] stages = filter.GetComponentsInChildren<UIButtonMessage>();
				Assert.NotEmpty(stages);
				stages[0].SendMessage("OnClick");
				// Choosing a stage copies its label text into the shop's filter label and closes
				// the popup.
				Assert.Equal(stages[0].GetComponent<UILabel>().text, shop.FilterLabel.text);
				Assert.False(filter.gameObject.activeSelf);
			}
		}

		[Fact]
		public void BaitShopShortOfTuneOffersTuneInstead()
		{
			using (var game = new Game())
			{
				game.LogIn();
				// 40 tune is below the 50 that bait 1's pack costs, so the buy is refused.
				Player(game)["tune"] = 40;
				BaitShopPanel shop = BaitShop(game);
				Find<ButtonBuyBait>(shop).OnClickButton();
				Manager.Popup("BuyBaitPopup").SendMessage("OnClickBuy");
				Assert.Equal("POPUP_LACK_OF_TUNE", Message());
				Manager.Popup("CommonPopup").OnClickOk();

				Assert.True(Shown("TunePopup"));
				// Nothing is charged: bait 1 stays at 3 and tune stays at 40.
				Assert.Equal(3, InventoryData.Inventory.baits.Find(b => b.baitNum == 1).amount);
				Assert.Equal(40, (int)Player(game)["tune"]);
			}
		}

		[Fact]
		public void BaitInventorySellsTheFocusedBait()
		{
			using (var game = new Game())
			{
				game.LogIn();
				game.GoTo<MonsterInventoryPanel>("inventory").SendMessage("OnToggleMonsterBait");
				Assert.True(game.Run(() => Game.Panel is BaitInventoryPanel && Find<BaitCard>(Game.Panel) != null));
				var panel = (BaitInventoryPanel)Game.Panel;

				// Selling the focused bait sells its whole stack of 3: the inventory and the
				// server's bait list end empty, and tune rises 1100 + 30 = 1130.
				panel.SendMessage("OnClickSell");
				Assert.True(Wait(() => Shown("CommonPopup")));
				Assert.Empty(InventoryData.Inventory.baits);
				Assert.Equal(0, Account(game)["baits"].Count);
				Assert.Equal(1130, (int)Player(game)["tune"]);
				Assert.True(Wait(() => panel.BaitListTheme.Items.Count == 0));
				// With no baits left, the sell button is hidden.
				Assert.False(panel.SellButton.gameObject.activeSelf);
			}
		}

		[Fact]
		public void SyncInsertsThenReplacesThenDeletesMonstersBaitsAndGems()
		{
			using (var game = new Game())
			{
				game.LogIn();
				Inventory inventory = InventoryData.Inventory;
				long kept = inventory.monsters[0].playerMonsterNum, sold = inventory.monsters[1].playerMonsterNum;
				long usedGem = inventory.playerGems[1].playerGemNum, soldGem = inventory.playerGems[0].playerGemNum;
				// The count of used gem slots starts at 2 at login.
				Assert.Equal(2, inventory.gemUsedSlot);

				// One Sync call carries inserts, modifies and deletes together. Monster 9001 is
				// inserted and deleted in the same call. Monster 9999 and bait 7 are modified
				// without being held. Bait 2 is inserted and deleted.
				InventoryData.Sync(new ResultModifyContainer
				{
					insertMonsters = new List<Monster> { new Monster { playerMonsterNum = 9001 } },
					modifyMonsters = new List<Monster> { new Monster { playerMonsterNum = kept, level = 7 }, new Monster { playerMonsterNum = 9999 } },
					deleteMonsterNums = new List<long> { sold, 9001 },
					insertBaits = new List<Bait> { new Bait { baitNum = 2, amount = 1 } },
					modifyBaits = new List<Bait> { new Bait { baitNum = 1, amount = 8 }, new Bait { baitNum = 7 } },
					deleteBaitNums = new List<int> { 2 },
					insertGems = new List<Gem> { new Gem { playerGemNum = 8001, gemNum = 3, gemLevel = 1 } },
					modifyGems = new List<Gem> { new Gem { playerGemNum = usedGem, gemNum = 5, gemLevel = 1, installed = 1 } },
					deleteGemNums = new List<long> { soldGem },
				});

				// 4 + 9001 = 5 monsters, minus sold and 9001 = 3. So deletes run after inserts,
				// and modifying 9999, which isn't held, adds nothing.
				Assert.Equal(3, inventory.monsters.Count);
				Assert.Equal(7, inventory.monsters[0].level);
				Assert.DoesNotContain(inventory.monsters, m => m.playerMonsterNum == sold || m.playerMonsterNum == 9001 || m.playerMonsterNum == 9999);
				// Bait 2 came and went, and bait 7 was not added, leaving bait 1 with its modified
				// amount of 8.
				Assert.Equal(8, Assert.Single(inventory.baits).amount);
				// The deleted gem is gone and the inserted gem 8001 is appended after the kept
				// one.
				Assert.Equal(new long[] { usedGem, 8001 }, inventory.playerGems.ConvertAll(g => g.playerGemNum));
				// Used slots fall from 2 to 1 once soldGem is deleted and only usedGem is marked
				// installed.
				Assert.Equal(1, inventory.gemUsedSlot);
			}
		}

		/// <summary>The gacha screen once its machines are in place.</summary>
		static GachaPanel Gacha(Game game)
		{
			GachaPanel gacha = game.GoTo<GachaPanel>("gacha");
			// The cheap machine's button showing "100" means the gacha products have loaded.
			Assert.True(Wait(() => Find<CheapGachaPopup>(gacha).transform.FindChild("Button1/Label").GetComponent<UILabel>().text == "100"));
			return gacha;
		}

		[Fact]
		public void CheapGachaDrawsAMonsterForGachaPoints()
		{
			using (var game = new Game())
			{
				game.LogIn();
				int monsters = InventoryData.Inventory.monsters.Count;
				GachaPanel gacha = Gacha(game);
				// A premium product priced in gacha points asks to be confirmed as well.
				gacha.OnClickGacha(new Product { productNum = 302, name = "Better gacha", price = 100, priceMoneyType = MoneyType.GATCHAR_POINT });
				Assert.True(Shown("CommonPopup") && Message() == "CONFIRM_GACHA");
				Manager.Popup("CommonPopup").SendMessage("OnClickCancel");

				gacha.OnClickPhone1();
				Find<CheapGachaPopup>(gacha).OnClickButton1();
				Assert.Equal("CONFIRM_CHEAP_GACHA", Message());
				Manager.Popup("CommonPopup").OnClickOk();

				ResultScene result = Find<ResultScene>(gacha);
				// The capsule counter reaching "1/1" marks the draw's end; the capsule animation
				// gets a 20 second limit.
				Assert.True(Wait(() => result.capsuleCounterLabel.text == "1/1", 20));
				Assert.Equal(monsters + 1, InventoryData.Inventory.monsters.Count);
				// The cheap draw costs the 100 points shown on its button, leaving 200.
				Assert.Equal(200, (int)Player(game)["gatcharPoint"]);
				Assert.Equal(200, SessionUtil.FindPlayer().gatcharPoint);
			}
		}

		[Fact]
		public void PremiumGachaDrawsAMonsterForNep()
		{
			using (var game = new Game())
			{
				game.LogIn();
				int monsters = InventoryData.Inventory.monsters.Count;
				GachaPanel gacha = Gacha(game);
				gacha.OnClickPhone2();
				NepGachaBannerButton banner = Find<NepGachaBannerButton>(gacha);
				// The premium banner shows the product named "Better gacha".
				Assert.Equal("Better gacha", banner.descriptionLabel.text);
				banner.OnClickButton();
				Assert.Equal("CONFIRM_GACHA", Message());
				Manager.Popup("CommonPopup").OnClickOk();

				ResultScene result = Find<ResultScene>(gacha);
				Assert.True(Wait(() => result.capsuleCounterLabel.text == "1/1", 20));
				Assert.Equal(monsters + 1, InventoryData.Inventory.monsters.Count);
				// A premium draw costs 30 nep: 500 - 30 = 470.
				Assert.Equal(470, (int)Player(game)["nep"]);
				Assert.Equal(470, SessionUtil.FindPlayer().nep);

				// Buy again: the same machine and product, confirmed once more.
				result.SendMessage("OnClickRetryButton");
				Assert.Equal("CONFIRM_GACHA", Message());
				Manager.Popup("CommonPopup").OnClickOk();
				Assert.True(Wait(() => InventoryData.Inventory.monsters.Count == monsters + 2));
				// The second draw costs another 30: 470 - 30 = 440.
				Assert.Equal(440, (int)Player(game)["nep"]);
			}
		}

		[Theory]
		[InlineData("OnClickPhone1", "gatcharPoint", 50, "CommonPopup", "NOT_ENOUGH_GACHA")]
		[InlineData("OnClickPhone1", "inventorySlot", 4, "FullInventoryPopup", "ALERT_INVENTORY_FULL_POPUP")]
		[InlineData("OnClickPhone4", "gatcharPoint", 300, "CommonPopup", "GEM_GACHA_NOT_OPEN_POPUP")]
		public void GachaMachineThatCannotDrawOnlyTellsWhy(string phone, string field, int value, string popup, string message)
		{
			using (var game = new Game())
			{
				game.LogIn();
				Player(game)[field] = value;
				GachaPanel gacha = Gacha(game);
				gacha.SendMessage(phone);

				Assert.True(Shown(popup));
				Assert.Equal(message, Manager.Popup(popup).Message);
				// A refused draw selects no phone and leaves the 4 monsters and 2 gems held at
				// login.
				Assert.DoesNotContain(gacha.GetComponentsInChildren<ObjectPhone>(), p => p.Selected);
				Assert.Equal(4, InventoryData.Inventory.monsters.Count);
				Assert.Equal(2, InventoryData.Inventory.playerGems.Count);
			}
		}

		/// <summary>What the server's yards hold before the player comes in.</summary>
		static void Yard(Game game, int tune, string baitState, bool gacha = false)
		{
			// Replaces the whole yard object on the server. baitNum is 0 when nothing is being
			// made and 1 otherwise, and the buff is always null.
			Account(game)["yard"] = JsonMapper.ToObject("{\"TUNE\":" + tune + ",\"ESSENCE\":0,\"GATCHAR_POINT\":0,\"baitNum\":"
				+ (baitState == "NOT_PRODUCT" ? 0 : 1) + ",\"baitState\":\"" + baitState + "\",\"gatcharAvailable\":" + (gacha ? "true" : "false") + ",\"buff\":null}");
		}

		/// <summary>The yard once its data is shown.</summary>
		static YardPanel YardScene(Game game)
		{
			YardPanel yard = game.GoTo<YardPanel>("yard");
			// The bait card gets its click action only once the yard's data has arrived; the yard
			// is given up to 30 seconds.
			Assert.True(Wait(() => yard.BaitYardDeck.BaitCard != null && yard.BaitYardDeck.BaitCard.ClickAction != null, 30));
			return yard;
		}

		[Fact]
		public void YardGathersTheTuneItsWorkersMade()
		{
			using (var game = new Game())
			{
				game.LogIn();
				Yard(game, 300, "NOT_PRODUCT");
				YardPanel yard = YardScene(game);
				Assert.True(Wait(() => yard.TuneYard.ProgressSlider.sliderValue == 0.15f));

				yard.SendMessage("OnClickGatherTune");
				// Gathering moves all 300 stored: 1100 + 300 = 1400, and the yard's TUNE falls to
				// 0.
				Assert.True(Wait(() => SessionUtil.FindPlayer().tune == 1400));
				Assert.Equal(1400, (int)Player(game)["tune"]);
				Assert.Equal(0, (int)Account(game)["yard"]["TUNE"]);
				Assert.True(Wait(() => yard.TuneYard.ProgressSlider.sliderValue == 0f));
			}
		}

		[Fact]
		public void GatheringStopsAtTheTuneCap()
		{
			using (var game = new Game())
			{
				game.LogIn();
				// 4900 + 300 would pass the 5000 cap, so only 100 moves and 200 stays in the yard.
				Player(game)["tune"] = 4900;
				Yard(game, 300, "NOT_PRODUCT");
				YardPanel yard = YardScene(game);
				Assert.True(Wait(() => yard.TuneYard.ProgressSlider.sliderValue == 0.15f));

				yard.SendMessage("OnClickGatherTune");
				Assert.True(Wait(() => Shown("CommonPopup")));
				Assert.Equal("GATHER_COMPLETE", Message());
				Assert.Equal(5000, SessionUtil.FindPlayer().tune);
				Assert.Equal(200, (int)Account(game)["yard"]["TUNE"]);

				Manager.Popup("CommonPopup").OnClickOk();
				yard.SendMessage("OnClickGatherTune");
				// At the cap, a second gather only shows ALREADY_MAX_TUNE and the 200 stay stored.
				Assert.Equal("ALREADY_MAX_TUNE", Message());
				Assert.True(Wait(() => yard.TuneYard.ProgressSlider.sliderValue == 0.1f));
			}
		}

		[Fact]
		public void TakingAWorkerOutOfTheTuneYardAndPuttingOneInSavesTheYardDeck()
		{
			using (var game = new Game())
			{
				game.LogIn();
				JsonData worker = Account(game)["monsters"][3];
				// Adding a TUNE_YARD deck entry with deckNum 1 to the fourth monster on the server
				// places it in yard slot 1 when the yard loads.
				worker["monsterDecks"].Add(JsonMapper.ToObject("{\"deckType\":\"TUNE_YARD\",\"deckNum\":1}"));
				YardPanel yard = YardScene(game);
				MonsterItem slot = yard.YardDeck.Monsters[0];
				Assert.True(Wait(() => slot.Monster != null));
				Assert.Equal((long)worker["playerMonsterNum"], slot.Monster.playerMonsterNum);

				yard.SendMessage("OnClickYardDeckSlot1");
				Assert.Equal("YARD_REMOVE_CONFIRM", Message());
				Manager.Popup("CommonPopup").OnClickOk();

				// Confirming the removal empties the slot, hides its card and removes the deck
				// entry on the server.
				Assert.True(Wait(() => slot.Monster == null));
				Assert.False(slot.UI.Card.gameObject.activeSelf);
				Assert.Equal(0, worker["monsterDecks"].Count);

				// The empty slot picks a worker from the inventory.
				yard.SendMessage("OnClickYardDeckSlot1");
				var picker = Assert.IsType<MonsterInventoryPanel>(Game.Panel);
				Assert.True(Wait(() => picker.GridView.Items.Count == 4 && picker.GridView.Items.All(i => i.MonsterCard != null)));
				picker.GridView.Items.Single(i => i.Monster.playerMonsterNum == (long)worker["playerMonsterNum"]).MonsterCard.SendMessage("OnClick");
				picker.SendMessage("OnApply");
				Assert.True(Wait(() => Game.Panel == yard && slot.Monster != null && worker["monsterDecks"].Count == 1));
				// Applying saves the deck entry back on the server under TUNE_YARD.
				Assert.Equal("TUNE_YARD", (string)worker["monsterDecks"][0]["deckType"]);
			}
		}

		[Fact]
		public void BaitYardStartsMakingTheChosenBaitAndCancels()
		{
			using (var game = new Game())
			{
				game.LogIn();
				YardPanel yard = YardScene(game);
				yard.SendMessage("OnClickBait");
				Assert.True(game.Run(() => Game.Panel is BaitYardDeckPanel && Find<BaitCard>(((BaitYardDeckPanel)Game.Panel).BaitListTheme.Grid) != null));
				// The apply button is enabled as soon as the bait list has its first card.
				Assert.True(((BaitYardDeckPanel)Game.Panel).ApplyButton.isEnabled);

				Game.Panel.SendMessage("OnClickApply");
				JsonData state = Account(game)["yard"];
				GameObject countdown = yard.BaitYard.ProgressLabel.gameObject;
				// Applying returns to the yard and starts a countdown, and the server records that
				// bait 1 is being made.
				Assert.True(Wait(() => Game.Panel == yard && countdown.activeSelf));
				Assert.Equal("PRODUCT", (string)state["baitState"]);
				Assert.Equal(1, (int)state["baitNum"]);

				// Tapping bait while it is being made asks to cancel instead of opening the deck
				// panel; confirming hides the countdown and resets the server state.
				yard.SendMessage("OnClickBait");
				Assert.Equal("YARD_CONFIRM_CANCLE_BAIT", Message());
				Manager.Popup("CommonPopup").OnClickOk();
				Assert.True(Wait(() => !countdown.activeSelf));
				Assert.Equal("NOT_PRODUCT", (string)state["baitState"]);
			}
		}

		[Fact]
		public void GatheringTheBaitYardAddsItsBaitToTheInventory()
		{
			using (var game = new Game())
			{
				game.LogIn();
				Yard(game, 0, "COMPLETE");
				YardPanel yard = YardScene(game);
				yard.SendMessage("OnClickGatherBait");

				Assert.True(Wait(() => Shown("CommonPopup")));
				Assert.Equal("GATHER_COMPLETE_BAIT", Message());
				// A COMPLETE yard making bait 1 adds 3 on gathering: 3 + 3 = 6, and the yard
				// returns to NOT_PRODUCT.
				Assert.Equal(6, InventoryData.Inventory.baits.Find(b => b.baitNum == 1).amount);
				Assert.Equal("NOT_PRODUCT", (string)Account(game)["yard"]["baitState"]);
			}
		}

		[Fact]
		public void YardCatchesUpWithThePlayersTier()
		{
			using (var game = new Game())
			{
				game.LogIn();
				// With tierUpEnable set on the server, the info screen offers the upgrade at price
				// 100.
				Player(game)["tierUpEnable"] = true;
				var info = game.GoTo<MyInfoPanel>("myinfo");
				Assert.True(Wait(() => info.upgradeLabels.upgradePrice.text == "100"));
				info.SendMessage("OnClickUpgrade");
				info.SendMessage("OnClickOk");
				// Run lets the host tap through whatever follows the upgrade until the main screen
				// is back.
				Assert.True(game.Run(() => Game.AtMain));
				YardPanel yard = YardScene(game);

				Assert.Equal(2, (int)Player(game)["yardTier"]);
				// After the upgrade the server holds yardTier 2, and the yard opens without its
				// upgrade effect layer shown.
				Assert.False(yard.upgradeEffectLayer.activeSelf);
			}
		}

		[Theory]
		[InlineData(false, 500, "AlertPopup", "ALERT_BUFF_GACHA_NOT_AVAILABLE")]
		[InlineData(true, 5, "CommonPopup", "POPUP_LACK_OF_NEP")]
		[InlineData(true, 500, "CommonPopup", "CONFIRM_BUFF_GACHA_FMT")]
		public void WorkerGachaPutsABuffOnAYardForNep(bool available, int nep, string popup, string message)
		{
			using (var game = new Game())
			{
				game.LogIn();
				Player(game)["nep"] = nep;
				Yard(game, 0, "NOT_PRODUCT", available);
				YardPanel yard = YardScene(game);
				yard.SendMessage("OnClickGachaBuff");
				Assert.True(Shown(popup));
				Assert.Equal(message, Manager.Popup(popup).Message);
				if (message != "CONFIRM_BUFF_GACHA_FMT")
					return;

				Manager.Popup(popup).OnClickOk();
				Assert.True(Wait(() => yard.TuneYard.buffDesc.buffSprite.activeSelf));
				// The buff costs 10 nep: 500 - 10 = 490, and the tune yard then shows its buff
				// sprite.
				Assert.Equal(490, (int)Player(game)["nep"]);
				Assert.Equal(490, SessionUtil.FindPlayer().nep);
			}
		}
	}
}
