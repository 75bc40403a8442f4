using System.Linq;
using LitJson;
using StandIn.Server;
using UnityEngine;
using Xunit;
using Zenrilin.Model;
using Zenrilin.Util;

namespace Zenrilin.Tests
{
	/// <summary>
	/// A stage from the theme map to its result: theme, stage map, ready screen (bait), deck screen,
	/// loading, the pad combat and the result screen.
	/// </summary>
	public class StageTests
	{
		static JsonData Account(Game game)
		{
			return game.Server.State.Data["accounts"][0];
		}

		/// <summary>A panel of the loaded scene, shown or not.</summary>
		static T Find<T>() where T : Component
		{
			return SceneManager.Instance.GetComponentsInChildren<T>(true).First();
		}

		/// <summary>The theme map with its theme buttons filled.</summary>
		static ThemePanel ThemeMap(Game game)
		{
			PanelBase before = Game.Panel;
			SceneManager.Instance.GoToScene("theme");
			Assert.True(game.Run(() => Game.Panel is ThemePanel && Game.Panel != before && ((ThemePanel)Game.Panel).ThemeListItems[0].Theme != null));
			return (ThemePanel)Game.Panel;
		}

		/// <summary>The end of the theme map's opening: the scene's camera animation ends with this
		/// event, and the theme being unlocked (1) plays its unlock animation.</summary>
		static ThemePanel Opened(Game game, ThemePanel theme)
		{
			theme.SendMessage("OnCompleteSceneAnimation");
			Assert.True(game.Run(() => theme.ThemeListItems[0].Theme.unlockTier == 1));
			return theme;
		}

		/// <summary>Theme 1, its stage map, stage 1's ready screen (its bait chosen when bait is set)
		/// and the deck screen.</summary>
		internal static CombatDeckSelectPanel DeckScreen(Game game, ThemePanel theme = null, bool bait = false)
		{
			Opened(game, theme ?? ThemeMap(game)).ThemeListItems[0].SendMessage("OnClick");
			Assert.True(game.Run(() => Game.Panel is StagePanel && ((StagePanel)Game.Panel).StageListItemPrefab.activeSelf));
			((StagePanel)Game.Panel).StageListItemPrefab.SendMessage("OnClick");
			Assert.True(game.Run(() => Game.Panel is StageReadyPanel && Game.Panel.gameObject.activeInHierarchy));
			StageReadyPanel ready = (StageReadyPanel)Game.Panel;
			if (bait)
				ready.BaitPanel.Items[0].SendMessage("OnClick");
			ready.SendMessage("OnClickReady");
			Assert.True(game.Run(() => Game.Panel is CombatDeckSelectPanel && Game.Panel.gameObject.activeInHierarchy));
			return (CombatDeckSelectPanel)Game.Panel;
		}

		/// <summary>Starts the stage from the deck screen and waits for the fight's pads.</summary>
		internal static IngameManager Start(Game game, CombatDeckSelectPanel deck)
		{
			IngameManager before = Object.FindObjectOfType<IngameManager>(), manager = null;
			deck.SendMessage("OnClickGo");
			Assert.True(game.Run(() => (manager = Object.FindObjectOfType<IngameManager>()) != null && manager != before && manager.stageStatus == StageStatus.PHASE));
			return manager;
		}

		/// <summary>
		/// Plays until the result: taps each touchable pad (when tap is set) where the screen shows
		/// it, and closes the first fight's help as its button does.
		/// </summary>
		static void Fight(Game game, IngameManager manager, bool tap)
		{
			Assert.True(game.Run(() =>
			{
				if (manager.firstCombatHelperPanel.activeSelf)
					manager.SendMessage("Resume");
				Pad pad = manager.padsList.FirstOrDefault(p => p.IsLive() && p.status == PadStatus.POSSIBLE_TOUCH_DELAY);
				if (tap && pad != null && manager.padTouchPossible)
				{
					Engine.Click(pad.screenPos);
					Engine.Frame();
				}
				return manager.captureMonsterPanel.activeSelf || manager.failPanel.activeSelf;
			}, 60));
		}

		[Fact]
		public void ThemeStageAndReadyScreensLeadToTheFightWithTheChosenBait()
		{
			using (var game = new Game())
			{
				game.LogIn();
				ThemePanel theme = ThemeMap(game);
				Assert.Equal(new[] { "Theme 1", "Theme 2" }, theme.ThemeListItems.Where(i => i.gameObject.activeSelf).Select(i => i.ThemeName.text));
				// The theme being unlocked stays shut until its unlock animation has played.
				theme.ThemeListItems[0].SendMessage("OnClick");
				game.Run(() => false, 1);
				Assert.Equal("theme", Application.loadedLevelName);

				CombatDeckSelectPanel deck = DeckScreen(game, theme, true);
				StageListItem[] stages = Find<StagePanel>().StageListPanel.GetComponentsInChildren<StageListItem>(true);
				Assert.Equal(new[] { false, true, true }, stages.Select(s => s.LockedPanel.activeSelf));
				StageReadyPanel ready = Find<StageReadyPanel>();
				Assert.Equal("1-1", ready.stageLabel.text);
				Assert.Equal("Bait 1", ready.BaitPanel.baitNameLabel.text);
				Assert.Equal("10", deck.PlayFeeLabel.text);
				Assert.Equal(3, deck.Deck.Count);

				int tune = (int)Account(game)["player"]["tune"];
				IngameManager manager = Start(game, deck);
				Assert.Equal(tune - 10, (int)Account(game)["player"]["tune"]);
				Assert.Equal(2, (int)Account(game)["baits"][0]["amount"]);
				Assert.Equal(1, manager.ingamePanel.stageParam.BaitNum);
				Assert.Contains("\"baitNumber\":1", PlayerPrefs.GetString("stageLastPlayed-" + SessionUtil.FindPlayer().playerNum));
			}
		}

		[Fact]
		public void WinningAStageClearsItAndGivesItsEnemiesAsMonsters()
		{
			using (var game = new Game())
			{
				game.LogIn();
				Account(game)["player"]["xp"] = 90;
				IngameManager manager = Start(game, DeckScreen(game));
				Fight(game, manager, true);

				Assert.True(manager.captureMonsterPanel.activeSelf);
				Assert.Equal(new[] { "Sprout", "Pebble", "Ember" }, manager.captureMonsterCard.Select(c => c.StatLabel.text));
				JsonData account = Account(game);
				Assert.Equal(1, (int)account["stageResults"]["1-1"]["clearedCount"]);
				Assert.True(game.Run(() => (int)account["stageResults"]["1-1"]["bestScore"] > 0));
				Assert.Equal(7, account["monsters"].Count);
				Assert.Equal(7, InventoryData.Inventory.monsters.Count);
				Assert.Equal(120, SessionUtil.FindPlayer().xp);
				// The 30 xp of the win take the player to level 2, shown when the result's xp count ends (an animation event).
				manager.SendMessage("ExpShowEnd");
				Assert.True(game.Run(() => manager.levelUpPanel.activeSelf));
				Assert.Equal("2", manager.newLevelLabel.text);

				// The result's confirm button goes back to the stage map, where stage 2 is open now.
				manager.SendMessage("MoveStage");
				Assert.True(game.Run(() => Application.loadedLevelName == "stage" && Game.Panel is StagePanel));
				StagePanel stage = (StagePanel)Game.Panel;
				Assert.True(game.Run(() => stage.StageListPanel.GetComponentsInChildren<StageListItem>(true).Length == 3));
				StageListItem[] stages = stage.StageListPanel.GetComponentsInChildren<StageListItem>(true);
				Assert.True(game.Run(() => !stages[1].LockedPanel.activeSelf));
				Assert.Equal("1[eeeeee]/3", stages[0].stageClearLabel.text);
			}
		}

		[Fact]
		public void HuntingAgainAfterAWinOpensTheStagesReadyScreenInTheFight()
		{
			using (var game = new Game())
			{
				game.LogIn();
				IngameManager manager = Start(game, DeckScreen(game));
				Fight(game, manager, true);

				manager.SendMessage("ReStage");
				Assert.True(game.Run(() => Game.Panel is StageReadyPanel && Game.Panel.gameObject.activeInHierarchy));
				Assert.Equal("ingame", Application.loadedLevelName);
				Assert.False(manager.captureMonsterPanel.activeSelf);
				// The ready screen is filled from the server's stage again: one win of three.
				Assert.Equal("1", ((StageReadyPanel)Game.Panel).WinCountClearPanel.WinCountLabel.text);

				Game.Panel.SendMessage("OnClickReady");
				Assert.True(game.Run(() => Game.Panel is CombatDeckSelectPanel && Game.Panel.gameObject.activeInHierarchy));
				Start(game, (CombatDeckSelectPanel)Game.Panel);
				Assert.Equal(2, (int)Account(game)["player"]["totalStagePlay"]);
			}
		}

		[Fact]
		public void RunningOutOfTimeLosesTheStageAgainAfterARetry()
		{
			using (var game = new Game())
			{
				game.LogIn();
				IngameManager manager = Start(game, DeckScreen(game));
				Fight(game, manager, false);

				Assert.True(manager.failPanel.activeSelf);
				Assert.False(manager.captureMonsterPanel.activeSelf);
				Assert.True(manager.playerCombatStat.GetCurrentHp(manager.integrity) > 0);
				JsonData account = Account(game);
				Assert.Equal(0, (int)account["stageResults"]["1-1"]["clearedCount"]);
				Assert.Equal(4, account["monsters"].Count);

				// The loss's advice turns the retry button off until its close button closes it.
				Assert.False(manager.retryButton.isEnabled);
				UnityEngine.Object.FindObjectOfType<SmartAdviceGameObject>().SendMessage("OnClickClose");
				Assert.True(game.Run(() => manager.retryButton.isEnabled));

				// A retry brings the player back to life in the same fight, which is then lost again.
				manager.SendMessage("Retry");
				Assert.False(manager.failPanel.activeSelf);
				Assert.True(game.Run(() => manager.stageStatus == StageStatus.PHASE));
				Assert.Equal(manager.playerCombatStat.GetMaxHp(), manager.playerCombatStat.GetCurrentHp(manager.integrity));
				Assert.Equal(MonsterMoveManager.MonsterState.NOMAL, manager.monsterMoveManager.monsterState);
				Fight(game, manager, false);
				Assert.True(manager.failPanel.activeSelf);

				// Leaving the defeat goes back to the stage map.
				manager.SendMessage("FailExit");
				Assert.True(game.Run(() => Application.loadedLevelName == "stage" && Game.Panel is StagePanel));
			}
		}

		[Fact]
		public void TheTowerOpensFromTierFiveWhileItsEventRuns()
		{
			using (var game = new Game())
			{
				game.LogIn();
				ThemePanel theme = ThemeMap(game);
				theme.themeTowerInTheSky.SendMessage("OnClickTower");
				Assert.Equal("TOWER_IN_THE_SKY_LOCKED", SceneManager.Instance.Popup("CommonPopup").Message);

				game.Server.State.Data["hole"] = JsonMapper.ToObject("{\"leftSeconds\":600,\"open\":true,\"timeLastUpdated\":0.0}");
				Account(game)["player"]["tier"] = 5;
				theme = ThemeMap(game);
				theme.themeTowerInTheSky.SendMessage("OnClickTower");
				Assert.True(game.Run(() => Application.loadedLevelName == "ingame" && Game.Panel is CombatDeckSelectPanel && Game.Panel.gameObject.activeInHierarchy));
				CombatDeckSelectPanel deck = (CombatDeckSelectPanel)Game.Panel;
				Assert.Equal(StageStartParam.DungeonType.TOWER, deck.GetParam().dungeonType);
				Assert.Equal(GameState.TowerThemeNum, deck.GetParam().stage.themeNum);
				Assert.True(deck.buttonCombatCostAndEntCount.activeSelf);

				// The roulette picks the tower's three enemies, then the fight starts.
				IngameManager before = Object.FindObjectOfType<IngameManager>(), manager = null;
				deck.SendMessage("OnClickGo");
				Assert.True(game.Run(() => (manager = Object.FindObjectOfType<IngameManager>()) != before && manager != null && manager.roulettePanel.gameObject.activeSelf));
				Assert.True(game.Run(() => manager.stageStatus == StageStatus.PHASE, 30));
				Assert.True(manager.rouletteShowEnd);
			}
		}

		[Fact]
		public void ANewThemeShowsItsCutSceneFirst()
		{
			using (var game = new Game())
			{
				game.LogIn();
				Account(game)["cutScenes"] = JsonMapper.ToObject("{\"1\":false}");
				Opened(game, ThemeMap(game)).ThemeListItems[0].SendMessage("OnClick");
				// The cut scene, a prefab of the "cutscene" bundle, plays its tweens (none here), then the stage map opens.
				Assert.True(game.Run(() => Application.loadedLevelName == "cutScene1" && Game.Panel is CutSceneManager));
				Assert.True(game.Run(() => Application.loadedLevelName == "stage" && Game.Panel is StagePanel));

				// Skipped, the cut scene goes on to the stage map at once, not 2.3 s later.
				Account(game)["cutScenes"] = JsonMapper.ToObject("{\"1\":false}");
				Opened(game, ThemeMap(game)).ThemeListItems[0].SendMessage("OnClick");
				Assert.True(game.Run(() => Application.loadedLevelName == "cutScene1" && Game.Panel is CutSceneManager));
				Game.Panel.SendMessage("SkipCutscene");
				Engine.RunFrames(10);
				Assert.True(Application.loadedLevelName == "stage" && Game.Panel is StagePanel);
			}
		}

		[Fact]
		public void APlayerInTheCombatTutorialStartsInItsFight()
		{
			using (var game = new Game())
			{
				game.LogIn();
				Account(game)["player"]["tutorialStatus"] = "COMBAT";
				Application.LoadLevel("login");
				Assert.True(game.Run(() => Application.loadedLevelName == "ingame" && Game.Panel is IngamePanel));
				IngameManager manager = Object.FindObjectOfType<IngameManager>();
				Assert.True(manager.isTutorial);
				// The tutorial's script and pads, the prefab "Ingame/Prefab/IngameTutorial", open with the guide's first words.
				Zenrilin.Ingame.CombatTutorial tutorial = null;
				Assert.True(game.Run(() => manager.tutorialObject != null && (tutorial = manager.tutorialObject.GetComponent<Zenrilin.Ingame.CombatTutorial>()).steps[0].activeSelf));
				Assert.True(tutorial.character.activeSelf && tutorial.talkLabel[0].gameObject.activeSelf);
			}
		}

		[Fact]
		public void WithoutTheFeeGoOffersTuneInsteadOfStarting()
		{
			using (var game = new Game())
			{
				game.LogIn();
				// Every answer carries the player, so the client sees the server's tune.
				Account(game)["player"]["tune"] = 5;
				CombatDeckSelectPanel deck = DeckScreen(game);
				deck.SendMessage("OnClickGo");
				Assert.True(game.Run(() => Object.FindObjectsOfType<MoneyPopup>().Any(p => p.gameObject.activeInHierarchy && p.name == "TunePopup")));
				game.Run(() => false, 1);
				Assert.Equal("stage", Application.loadedLevelName);
				Assert.Equal(5, (int)Account(game)["player"]["tune"]);
			}
		}
	}
}
