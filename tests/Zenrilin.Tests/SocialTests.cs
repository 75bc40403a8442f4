/*
 * These tests drive the client's friend, achievement, daily mission, championship, smart advice,
 * essence dungeon and raid screens against an in-memory server whose state is JsonData in
 * game.Server.State. Each test opens a Game, logs in, and edits the accounts before entering a
 * scene, so the scene loads the edited data. It then sends the panels the same handler messages
 * their buttons send. game.Run polls until a condition holds, and the test then asserts on both
 * the labels and the server records. Me depends on the "sid" that login leaves in PlayerPrefs, so
 * every test calls game.LogIn first.
 */
using System;
using System.Linq;
using LitJson;
using UnityEngine;
using Xunit;
using Zenrilin.Model;
using Zenrilin.Model.SmartAdvice;
using Zenrilin.Util;
using J = StandIn.Server.Json;

namespace Zenrilin.Tests
{
	/// <summary>Friends, essence dungeon, raid, championship, achievements, daily missions and smart
	/// advice, from their scenes' own panels against the stand-in server.</summary>
	public class SocialTests
	{
		/// <summary>
		/// Finds the logged-in player's account by the "sid" in PlayerPrefs. The tests edit this
		/// record and read it back as the server's copy of the player.
		/// </summary>
		static JsonData Me(Game game) { return game.Server.State.FindBySid(PlayerPrefs.GetString("sid")); }

		/// <summary>
		/// Adds a second player to the server with a nickname and its character marked as created,
		/// for use with Befriend, Ranked or Raid.
		/// </summary>
		static JsonData Other(Game game, string nickname)
		{
			JsonData account = game.Server.State.CreateAccount();
			account["player"]["nickname"] = nickname;
			account["characterCreated"] = true;
			return account;
		}

		/// <summary>
		/// Writes both sides of a friendship, because each account keeps its own entry with its own
		/// status. During a request the sender sees "REQUESTING" and the receiver "PENDING", as the
		/// search test checks after inviting Cora.
		/// </summary>
		static void Befriend(JsonData a, string aSees, JsonData b, string bSees)
		{
			a["friends"].Add(J.J("playerNum", b["player"]["playerNum"], "status", aSees));
			b["friends"].Add(J.J("playerNum", a["player"]["playerNum"], "status", bSees));
		}

		static string Status(JsonData account, JsonData friend)
		{
			// Matches the entry by playerNum compared as ints. It returns null when no entry
			// exists, which the deletion asserts use to check that an entry was removed.
			JsonData f = account["friends"].Cast<JsonData>().FirstOrDefault(e => (int)e["playerNum"] == (int)friend["player"]["playerNum"]);
			return f == null ? null : (string)f["status"];
		}

		/// <summary>
		/// The message of the popup named "CommonPopup". Tests compare it with message keys after
		/// waiting for the expected one.
		/// </summary>
		static string LastMessage { get { return SceneManager.Instance.Popup("CommonPopup").Message; } }

		static T[] Shown<T>(Component parent) where T : Component
		{
			// Keeps only components active in the hierarchy, so the counts and orders match what
			// the screen shows.
			return parent.GetComponentsInChildren<T>().Where(c => c.gameObject.activeInHierarchy).ToArray();
		}

		/// <summary>
		/// Waits up to 30 Run units for Game.Panel to be a shown T that also passes ready, and
		/// fails the test otherwise. ready lets a caller wait for loaded data, not just the panel's
		/// arrival.
		/// </summary>
		static T Next<T>(Game game, Func<T, bool> ready = null) where T : PanelBase
		{
			Assert.True(game.Run(() => Game.Panel is T && Game.Panel.gameObject.activeInHierarchy && (ready == null || ready((T)Game.Panel)), 30));
			return (T)Game.Panel;
		}

		/// <summary>A tab of the friend screen: its radio checkbox turns the tabs off and on, and the tab's button sends its click.</summary>
		static void Tab(FriendPanel panel, int tab)
		{
			// tab is 1-based and checkboxes 0-based, so tab 4 uses checkboxes[3]. Each other
			// checked box is unchecked and told it was deactivated before the target is activated,
			// as a radio group does.
			for (int i = 0; i < 4; i++)
				if (panel.checkboxes[i].isChecked && i != tab - 1)
				{
					panel.checkboxes[i].isChecked = false;
					panel.SendMessage("OnActivateTab" + (i + 1), false);
				}
			panel.checkboxes[tab - 1].isChecked = true;
			panel.SendMessage("OnActivateTab" + tab, true);
			// Only tabs 1 and 4 get a click message. Tab 2 does its work, taking referral rewards,
			// on activation alone.
			if (tab == 1 || tab == 4)
				panel.SendMessage("OnClickTab" + tab);
		}

		static FriendPanel FriendScreen(Game game)
		{
			SceneManager.Instance.GoToScene("friend");
			// The ?? "" treats a null label as not ready. The screen counts as loaded once the
			// friend count label contains "/".
			return Next<FriendPanel>(game, p => (p.manageFriend.countFriendLabel.text ?? "").Contains("/"));
		}

		[Fact]
		public void FriendsAcceptGiftDeleteSearchRequestAndReferralRewards()
		{
			using (var game = new Game())
			{
				game.LogIn();
				JsonData me = Me(game), bora = Other(game, "Bora"), cora = Other(game, "Cora");
				// Bora has sent me a request, which my confirm then accepts.
				Befriend(me, "PENDING", bora, "REQUESTING");
				// With 12 referred players and level 10 already taken, only level 20 is left to
				// take. The final asserts check that the list becomes [10, 20] and NEP rises by
				// 20.
				me["recommendCount"] = 12;
				me["recommenderLevels"].Add(10);

				FriendPanel panel = FriendScreen(game);
				Func<FriendBar[]> bars = () => Shown<FriendBar>(panel.listGrid);
				Assert.Equal("Bora", Assert.Single(bars()).nicknameLabel.text);
				bars()[0].SendMessage("onClickConfirmButton");
				// Accepting must reach Bora's own entry, turning it to "NORMAL", and the bar stays
				// with its gift button shown.
				Assert.True(game.Run(() => Status(bora, me) == "NORMAL" && bars().Length == 1 && bars()[0].sendGachaButton.activeSelf));
				FriendBar bar = bars()[0];
				// The friend's information counts the friend's deck.
				bar.SendMessage("onClickInfoButton");
				Assert.Equal("1,380", Next<FriendInformationPopup>(game).monsterDeckInfo.hp.text);
				Game.Panel.SendMessage("OnClickOk");
				// Assert.Same checks that closing the popup returns to the same panel instance.
				Assert.Same(panel, Next<FriendPanel>(game));
				bar.SendMessage("onClickSendButton");
				// Sending the gift swaps the bar to its no button and stamps gachaSentDtm on my
				// entry for Bora.
				Assert.True(game.Run(() => bar.noButton.activeSelf && me["friends"][0].ContainsKey("gachaSentDtm")));

				bar.SendMessage("onClickDeleteButton");
				Assert.True(game.Run(() => bars().Length == 1 && bars()[0].friend.status == FriendStatus.DELETING && Status(bora, me) == null));
				bars()[0].SendMessage("onClickConfirmButton");
				Assert.True(game.Run(() => Status(me, bora) == null && bars().Length == 0 && LastMessage == "FRD_DELETE_REAL_COMPLETE"));

				// More than 16 recommended players all show, in nickname order.
				string[] names = new[] { "Bora", "Cora" }.Concat(Enumerable.Range(0, 17).Select(i => "Nara" + i.ToString("00"))).ToArray();
				// The 17 Nara accounts are created in reverse, so the asserted order must come
				// from sorting by nickname, not from creation order. names holds Bora, Cora and
				// Nara00 to Nara16, 19 in all.
				foreach (string name in names.Skip(2).Reverse())
					Other(game, name);
				Tab(panel, 4);
				Assert.True(game.Run(() => Shown<FriendSearchBar>(panel.listGrid).Length == names.Length));
				Assert.Equal(names, Shown<FriendSearchBar>(panel.listGrid).Select(b => b.nicknameLabel.text));
				// The padded " Cor " still finds exactly one player, Cora, because Bora and the
				// Nara names do not contain "Cor".
				panel.searchFriend.inputNickName.text = " Cor ";
				panel.searchFriend.SendMessage("OnClickSearch");
				Assert.True(game.Run(() => Shown<FriendSearchBar>(panel.listGrid).Length == 1));
				FriendSearchBar found = Shown<FriendSearchBar>(panel.listGrid)[0];
				found.SendMessage("onClickConfirmButton");
				Assert.True(game.Run(() => found.buttonLabel.text == "FRD_INVITE_COMPLETE"));
				// Inviting from search leaves me "REQUESTING" and Cora "PENDING".
				Assert.Equal(new[] { "REQUESTING", "PENDING" }, new[] { Status(me, cora), Status(cora, me) });

				// 1, 10, 20 and 40 referred players reach reward levels 10 to 40, each taken once.
				int nep = (int)me["player"]["nep"];
				// Switching to tab 2 is enough to take the reward, with no button press.
				Tab(panel, 2);
				Assert.True(game.Run(() => LastMessage == "FRD_REWARD_TAKE_COMPLETE"));
				Assert.Equal(new[] { 10, 20 }, me["recommenderLevels"].Cast<JsonData>().Select(l => (int)l));
				Assert.Equal(nep + 20, (int)me["player"]["nep"]);
			}
		}

		/// <summary>One friend can be deleted a day, unless the friend has not played for a week.</summary>
		[Theory]
		[InlineData(1, "FRD_DELETE_A_FRIEND_A_DAY", "NORMAL")]
		[InlineData(8, "FRD_CONFIRM_DELETE_FRIEND", "DELETING")]
		public void FriendDeletionIsLimitedToOneADayForActiveFriends(int daysAway, string message, string status)
		{
			using (var game = new Game())
			{
				game.LogIn();
				JsonData me = Me(game), bora = Other(game, "Bora");
				Befriend(me, "NORMAL", bora, "NORMAL");
				// daysAway decides the case. With 1 day Bora is active, and since friendDeleteDtm
				// says a deletion happened today, the delete is refused and the entry stays
				// "NORMAL". With 8 days the limit does not apply, and the confirmation shows with
				// the entry "DELETING".
				bora["updateDtm"] = DateTimeOffset.UtcNow.AddDays(-daysAway).ToUnixTimeMilliseconds();
				me["friendDeleteDtm"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
				Shown<FriendBar>(FriendScreen(game).listGrid)[0].SendMessage("onClickDeleteButton");
				// The result is ignored. In the refused case the status never changes, so this
				// only waits up to 2 before the assert.
				game.Run(() => Status(me, bora) != "NORMAL", 2);
				Assert.Equal(new[] { message, status }, new[] { LastMessage, Status(me, bora) });
			}
		}

		[Fact]
		public void AchievementsListOpenAndCompletedWithLevelsAndNoticeTheNewOne()
		{
			using (var game = new Game())
			{
				game.LogIn();
				// The first achievement is open at 3 of 10 with only its first detail level
				// achieved. The second is completed, and an unconfirmed notice for achievement 2
				// waits to be shown.
				JsonData me = Me(game), hunter = me["achievements"][0];
				hunter["accumulateCount"] = 3;
				hunter["clearedCount"] = 10;
				hunter["achievementDetails"][0]["achieved"] = true;
				me["achievements"][1]["achieved"] = true;
				me["unconfirmedAchievements"].Add(J.J("rewardNum", 1, "achievementNum", 2, "rewardMoneyType", "NEP", "rewardAmount", 10, "level", 0, "name", "First draw"));

				SceneManager.Instance.GoToScene("achievement");
				// The open list must show just one pane, because the completed achievement belongs
				// to the other list.
				AchievementPanel panel = Next<AchievementPanel>(game, p => Shown<AchievementPane>(p.achievmentTable).Length == 1);
				AchievementPane open = Shown<AchievementPane>(panel.achievmentTable)[0];
				// The label texts are concatenated: the name "Hunter" and the progress "3/10".
				Assert.Equal("Hunter3/10", open.description.name.text + open.progressBar.label.text);
				Assert.Equal(new[] { true, false, false }, open.detailIcons.grid.GetComponentsInChildren<AchievementDetailIcon>(true).Select(l => l.clearIcon.activeSelf));
				panel.SendMessage("OnClickPanel", open.gameObject);
				Assert.True(game.Run(() => open.detailIcons.layer.activeSelf));
				// The top button switches to the completed list, where "First draw" is the only
				// pane.
				panel.topButton.SendMessage("OnToggleButton");
				Assert.True(game.Run(() => Shown<AchievementPane>(panel.achievmentTable).Single().description.name.text == "First draw"));

				// Showing the notice confirms it on the server, which empties
				// unconfirmedAchievements.
				Assert.True(game.Run(() => me["unconfirmedAchievements"].Count == 0));
				Assert.Equal("First draw", Notice());
			}
		}

		/// <summary>
		/// Single requires exactly one notice pane in the scene. The daily mission test reuses it
		/// for a completed mission's notice.
		/// </summary>
		static string Notice() { return UnityEngine.Object.FindObjectsOfType<AchievementPopupPane>().Single().names.text; }

		static DailyMissionPane[] Panes(DailyMissionPanel panel) { return panel.table.GetComponentsInChildren<DailyMissionPane>(); }

		static DailyMissionPanel MissionScreen(Game game)
		{
			SceneManager.Instance.GoToScene("dailyMission");
			// Ready once the reward board shows and all three mission panes exist.
			return Next<DailyMissionPanel>(game, p => p.rewardBoard.activeSelf && Panes(p).Length == 3);
		}

		[Fact]
		public void DailyMissionsTakeCancelRefreshRewardUpgradeAndNoticeACompletedOne()
		{
			using (var game = new Game())
			{
				game.LogIn();
				JsonData me = Me(game), mission = me["dailyMission"];
				mission["rewardPoint"] = 10;
				mission["gradeUp"] = true;
				// Sets 10 reward points and gradeUp, and marks the third mission as complete but
				// not yet confirmed.
				mission["missions"][2]["status"] = "COMPLETE";
				int nep = (int)me["player"]["nep"];

				DailyMissionPanel panel = MissionScreen(game);
				// Concatenates my points "10" with the total "/30".
				Assert.Equal("10/30", panel.topInformation.mypoint.text + panel.topInformation.totalpoint.text);
				// Entering the screen confirms the completed mission on the server and shows its
				// name as a notice.
				Assert.True(game.Run(() => (bool)mission["missions"][2]["confirmed"]));
				Assert.Equal((string)mission["missions"][2]["name"], Notice());

				Panes(panel).First(p => p.isOpened).SendMessage("OnClickButton");
				// Opening a mission sets the top counter to "2".
				Assert.True(game.Run(() => panel.topCounter.count.text == "2"));
				// The mission just taken is the only one with status "PERFORM".
				JsonData taken = mission["missions"].Cast<JsonData>().Single(m => (string)m["status"] == "PERFORM");
				// While it runs, it alone can be opened (to cancel it), and the refresh and the upgrade are locked.
				Assert.True(Panes(panel).Count(p => p.isEnable) == 1 && !panel.buttonRefresh.isEnabled && !panel.buttonUpgrade.isEnabled);
				// Clicking the running mission again cancels it, which gives it status "RECEIVE"
				// and unlocks refresh.
				Panes(panel).Single(p => p.isOpened).SendMessage("OnClickButton");
				Assert.True(game.Run(() => (string)taken["status"] == "RECEIVE" && panel.buttonRefresh.isEnabled));
				panel.SendMessage("OnClickRefresh");
				// Refresh costs 10 NEP and replaces the cancelled mission, so no pane keeps its
				// name.
				Assert.True(game.Run(() => LastMessage == "DAILYMISSION_REFRESH_COMPLETE" && !Panes(panel).Any(p => p.nameLabel.text == (string)taken["name"])));
				Assert.Equal(nep - 10, (int)me["player"]["nep"]);

				// Only a reward reached and not taken can be chosen and taken.
				panel.SendMessage("OnClickRewardList");
				// Three reward cards are expected. With 10 points, the 20-point card cannot be
				// taken, and the 10-point one can.
				var rewards = Next<DailyMissionRewardPanel>(game, p => p.grid.transform.childCount == 3);
				Func<int, DailyMissionRewardCard> card = point => rewards.grid.GetComponentsInChildren<DailyMissionRewardCard>().Single(r => r.dailyMissionReward.requiredPoint == point);
				card(20).SendMessage("OnClickButton");
				Assert.False(rewards.buttonTake.isEnabled);
				card(10).SendMessage("OnClickButton");
				rewards.SendMessage("OnClickTake");
				// Taking reopens the mission screen as a new panel instance, hence p != panel.
				panel = Next<DailyMissionPanel>(game, p => p != panel && Panes(p).Length == 3 && p.buttonUpgrade.isEnabled);
				Assert.Equal(new[] { 10 }, mission["taken"].Cast<JsonData>().Select(p => (int)p));
				// NEP is back at the starting value: the refresh's 10 and then the reward, so nep
				// - 10 + 10.
				Assert.Equal(nep, (int)me["player"]["nep"]);

				panel.SendMessage("OnClickUpgrade");
				// gradeUp was set, so the upgrade raises the grade to 2 both on screen and on the
				// server.
				Assert.True(game.Run(() => panel.topInformation.grade.text == "2" && (int)mission["grade"] == 2));
			}
		}

		static void Ranked(JsonData account, int score)
		{
			// Marks the account as ranked with a score for the championship and essence dungeon
			// rankings.
			account["essenceDungeon"]["ranked"] = true;
			account["essenceDungeon"]["score"] = score;
		}

		[Fact]
		public void ChampionshipRanksThePlayersShowsOthersInformationAndTheRewards()
		{
			using (var game = new Game())
			{
				game.LogIn();
				JsonData me = Me(game), bora = Other(game, "Bora"), cora = Other(game, "Cora");
				Ranked(bora, 5000);
				Ranked(cora, 4000);
				Ranked(me, 3000);

				UnityEngine.Object.FindObjectOfType<ChampionShipBanner>().SendMessage("GoToChampionShip");
				ChampionShipPanel panel = Next<ChampionShipPanel>(game, p => p.rankGrid.transform.childCount == 3);
				ChampionShipRankBar[] bars = panel.rankGrid.GetComponentsInChildren<ChampionShipRankBar>();
				// The bar labels are joined: rank "1RANK", name "Bora" and score "5,000" with a
				// thousands separator.
				Assert.Equal("1RANKBora5,000", bars[0].rankLabel.text + bars[0].nameLabel.text + bars[0].scorelabel.text);
				Assert.True(bars[2].myRankHighlight.activeSelf);
				Assert.Equal("3RANK3,000", panel.myRankBar.rankLabel.text + panel.myRankBar.scorelabel.text);
				panel.SendMessage("OnClickRankBar", bars[2].gameObject);
				// Clicking my own bar opens nothing. The panel stays current for the whole wait,
				// so Run returns false.
				Assert.False(game.Run(() => Game.Panel != panel, 1));
				panel.SendMessage("OnClickRankBar", bars[0].gameObject);
				// Another player's bar opens the same information popup the friend screen uses.
				Assert.Equal("Bora", Next<FriendInformationPopup>(game).nicknameLabel.text);
				Game.Panel.SendMessage("OnClickOk");
				Next<ChampionShipPanel>(game).SendMessage("OnClickReward");
				Assert.True(SceneManager.Instance.Popup<ChampionShipRewardPopup>("ChampionShipRewardPopup").gameObject.activeSelf);
			}
		}

		static string Advice()
		{
			// SingleOrDefault returns null when no advice is shown and throws if more than one is
			// shown. The result is the shown advice's description text.
			SmartAdviceGameObject shown = UnityEngine.Object.FindObjectsOfType<SmartAdviceGameObject>().SingleOrDefault(a => a.gameObject.activeInHierarchy);
			return shown == null ? null : shown.description.text;
		}

		static void EnterMain(Game game)
		{
			SceneManager.Instance.GoToScene("main");
			Assert.True(game.Run(() => Game.AtMain));
			// Gives the advice up to 2 to appear. The result is ignored because some tests expect
			// none.
			game.Run(() => Advice() != null, 2);
		}

		[Fact]
		public void SmartAdviceOnEnteringMainIsShownOnceAndLeadsToItsScene()
		{
			using (var game = new Game())
			{
				game.LogIn();
				// A freshly logged-in player is shown no advice before entering main.
				Assert.Null(Advice());
				JsonData me = Me(game);
				// Level 3 makes advice 2 the one shown on entering main.
				me["player"]["level"] = 3;
				EnterMain(game);
				Assert.Equal("ADVICE_ID_02", Advice());
				// Showing advice 2 records its id in playerRemoveAdvices, so it is not shown
				// again.
				Assert.True(game.Run(() => me["player"]["playerRemoveAdvices"].Cast<JsonData>().Select(i => (int)i).SequenceEqual(new[] { 2 })));
				UnityEngine.Object.FindObjectOfType<SmartAdviceGameObject>().SendMessage("OnClickAction");
				Next<YardPanel>(game);
				EnterMain(game);
				// The second entry shows nothing, because advice 2 is recorded as shown.
				Assert.Null(Advice());
			}
		}

		/// <summary>The first advice whose conditions pass is shown, skipping those shown before; an
		/// advice with a time limit ends the search while the last advice is recent.</summary>
		[Theory]
		[InlineData(false, false, "ADVICE_ID_02")]
		[InlineData(true, false, "ADVICE_ID_23")]
		[InlineData(true, true, null)]
		public void SmartAdviceSkipsShownOnesAndWaitsAfterARecentOne(bool shownBefore, bool recent, string expected)
		{
			using (var game = new Game())
			{
				game.LogIn();
				JsonData player = Me(game)["player"];
				player["level"] = 3;
				player["tierUpEnable"] = true;
				// Recording advice 2 as shown makes the search move on to advice 23, which
				// tierUpEnable lets pass.
				if (shownBefore)
					player["playerRemoveAdvices"].Add(2);
				if (recent)
					PlayerPrefs.SetString("smart-advice-limit", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString());
				EnterMain(game);
				Assert.Equal(expected, Advice());
			}
		}

		static Zenrilin.Model.SmartAdvice.SmartAdvice Advice(int id, string scene, params ICondition[] conditions)
		{
			// Builds an advice with an empty description for the LEAVE check point, passing null
			// conditions when none are given. Advice 92 shows that an advice without conditions
			// does not pass.
			return new Zenrilin.Model.SmartAdvice.SmartAdvice(id, "", scene, CheckPoint.LEAVE, conditions: conditions.Length == 0 ? null : conditions);
		}

		static CombatResult Combat(bool win, bool bait = false, bool miss = false, bool giveUp = false)
		{
			// A combat result with its bait, miss and give-up flags, marked won through Win() when
			// win is true.
			var result = new CombatResult { baitUsed = bait, isFailToGetTarget = miss, giveUp = giveUp };
			if (win) result.Win();
			return result;
		}

		/// <summary>An advice needs its scene (or none), check point and each condition with its input.
		/// Today's combats count by bait and outcome but not given up, misses in a row; a new day resets.</summary>
		[Fact]
		public void SmartAdviceConditionsAndTodaysCombatHistory()
		{
			using (var game = new Game())
			{
				game.LogIn();
				var advice = Advice(90, "Main", new PlayerCondition(p => p.level == 1), new InventoryCondition(i => i.monsters.Count == 4), new CombatCondition(c => c.IsWinning()));
				// Advice 90 is given scene "Main" and checked with "main", and only the first case
				// passes. The other cases lack a combat, lose, are in another scene, or check at
				// ENTER.
				Assert.Equal(new[] { true, false, false, false, false }, new[] { advice.CheckCondition("main", CheckPoint.LEAVE, Combat(true)), advice.CheckCondition("main", CheckPoint.LEAVE),
					advice.CheckCondition("main", CheckPoint.LEAVE, Combat(false)), advice.CheckCondition("stage", CheckPoint.LEAVE, Combat(true)), advice.CheckCondition("main", CheckPoint.ENTER, Combat(true)) });
				var anywhere = Advice(91, "", new StageCondition(p => p.hard));
				Assert.True(anywhere.CheckCondition("yard", CheckPoint.LEAVE, null, new StageStartParam { hard = true }));
				// Scene "" matches any scene, but a stage condition fails without a
				// StageStartParam.
				Assert.False(anywhere.CheckCondition("yard", CheckPoint.LEAVE) || Advice(92, "").CheckCondition("yard", CheckPoint.LEAVE));

				DailyCombatHistory history = DailyCombatHistory.Load();
				// Logs one win with bait and three missed losses, the last of them given up.
				foreach (CombatResult result in new[] { Combat(true, true), Combat(false, miss: true), Combat(false, miss: true), Combat(false, miss: true, giveUp: true) })
					history.AddHistory(result);
				history = DailyCombatHistory.Load();
				// Load is called again so the counts come from the saved history. The given-up
				// combat is left out: 1 win, 2 losses, 3 in all, 2 without bait and 2 misses.
				Assert.Equal(new[] { 1, 2, 2, 3, 2 }, new[] { history.WinCount(), history.LoseCount(), history.WithoutBaitCount(), history.Count(), history.noTargetMonster });
				Assert.True(new CombatHistoryCondition(h => h.LoseCount() == 2, h => h.noTargetMonster == 2).CheckCondition());
				history.AddHistory(Combat(true));
				// A win without a miss ends the run of misses, so noTargetMonster is no longer 2.
				Assert.False(new CombatHistoryCondition(h => h.noTargetMonster == 2).CheckCondition());
				history.date = DateTime.Now.Date.AddDays(-1);
				history.Save();
				// A history saved with yesterday's date loads as empty.
				Assert.Equal(0, DailyCombatHistory.Load().Count());
			}
		}

		[Fact]
		public void SpecialOfferOnLeavingForAStageShowsTheProductUnpaidAndLetsTheStageStart()
		{
			using (var game = new Game())
			{
				game.LogIn();
				JsonData me = Me(game);
				me["player"]["nep"] = 10;
				DailyCombatHistory history = DailyCombatHistory.Load();
				// Five losses today, with only 10 NEP, set up the offer checked below.
				for (int i = 0; i < 5; i++)
					history.AddHistory(Combat(false));

				SceneManager.Instance.GoToScene("theme");
				ThemePanel theme = Next<ThemePanel>(game, p => p.ThemeListItems[0].Theme != null);
				theme.SendMessage("OnCompleteSceneAnimation");
				Assert.True(game.Run(() => theme.ThemeListItems[0].Theme.unlockTier == 1));
				theme.ThemeListItems[0].SendMessage("OnClick");
				Next<StagePanel>(game, p => p.StageListItemPrefab.activeSelf).StageListItemPrefab.SendMessage("OnClick");
				Next<StageReadyPanel>(game).SendMessage("OnClickReady");
				CombatDeckSelectPanel deck = Next<CombatDeckSelectPanel>(game);
				// Only waits, since the condition is never true, before Go is pressed.
				game.Run(() => false, 1);
				deck.SendMessage("OnClickGo");

				SpecialChangePopup offer = SceneManager.Instance.Popup<SpecialChangePopup>("SpecialChancePopup");
				Assert.True(game.Run(() => offer.labelPrice.text == "50" && offer.labelProductName.text == "Special offer"));
				int baits = me["baits"].Count;
				offer.SendMessage("OnClickBuy");
				Assert.True(game.Run(() => LastMessage == "POPUP_LACK_OF_NEP"));
				// The price 50 is more than the 10 NEP held, so buying leaves the baits and NEP
				// unchanged.
				Assert.Equal(new[] { baits, 10 }, new[] { me["baits"].Count, (int)me["player"]["nep"] });
				offer.SendMessage("OnClickClose");
				// Closing the offer lets the stage load.
				Assert.True(game.Run(() => Application.loadedLevelName == "ingame", 30));
			}
		}

		/// <summary>
		/// Casts Game.Panel, so it only works while the essence dungeon entrance is the current
		/// panel.
		/// </summary>
		static EssenceDungeonRankBar[] RankBars() { return ((EssenceDungeonEntrancePanel)Game.Panel).essenceDungeonRecord.rankGrid.GetComponentsInChildren<EssenceDungeonRankBar>(); }

		[Fact]
		public void EssenceDungeonRanksPlayersAndFriendsAndRanksARunFromStartToEnd()
		{
			using (var game = new Game())
			{
				game.LogIn();
				JsonData me = Me(game), bora = Other(game, "Bora"), run = me["essenceDungeon"];
				Befriend(me, "NORMAL", bora, "NORMAL");
				Ranked(bora, 5000);
				Ranked(Other(game, "Cora"), 7000);

				SceneManager.Instance.GoToScene("essenceDungeon");
				var panel = Next<EssenceDungeonEntrancePanel>(game, p => RankBars().Length == 2);
				Assert.Equal(new[] { "Cora", "Bora" }, RankBars().Select(b => b.nameLabel.text));
				Assert.Equal("3[aaaaaa]/3", panel.playCountLabel.text);
				// Sorting limits the list to friends, which leaves Bora.
				panel.SendMessage("OnClickSort");
				Assert.True(game.Run(() => RankBars().Length == 1 && RankBars()[0].nameLabel.text == "Bora"));

				// A ranked run: the player beats the first monster, then lets the time run out at the second.
				panel.SendMessage("OnClickGo");
				Assert.True(game.Run(() => Application.loadedLevelName == "essenceDungeonIngame", 30));
				var manager = UnityEngine.Object.FindObjectOfType<EssenceDungeonManager>();
				// Closes the first fight's help and taps pads only while playLevel is 0. Once the
				// second level starts, the taps stop, so its time runs out.
				Assert.True(game.Run(() =>
				{
					if (manager.firstCombatHelperPanel.activeSelf)
						manager.SendMessage("Resume");
					Pad pad = manager.padsList.FirstOrDefault(p => p.IsLive() && p.status == PadStatus.POSSIBLE_TOUCH_DELAY);
					if (manager.playLevel == 0 && pad != null && manager.padTouchPossible)
					{
						Engine.Click(pad.screenPos);
						Engine.Frame();
					}
					return manager.playLevel == 1 && manager.stageStatus == StageStatus.PHASE;
				}, 60));
				Assert.True(game.Run(() => manager.resultPanel.gameObject.activeSelf, 60));
				// After the run, the account has playCount 2, level 2 and the score the result
				// adds up, and it is ranked.
				Assert.Equal(new[] { 2, 2, manager.combatResult.GetScoreSum() }, new[] { (int)run["playCount"], (int)run["level"], (int)run["score"] });
				Assert.True((bool)run["ranked"]);
				Assert.Equal("2", manager.resultPanel.lastLvLabel.text);
				manager.SendMessage("PauseExit");
				// With me ranked, the list has three bars and one of the three plays is used.
				Assert.Equal("2[aaaaaa]/3", Next<EssenceDungeonEntrancePanel>(game, p => RankBars().Length == 3).playCountLabel.text);
			}
		}

		/// <summary>A raid on the server, with attempts of the players given as (account, damage).</summary>
		static void Raid(Game game, string status, params (JsonData account, int damage)[] attempts)
		{
			// The raid's total damage is the sum of the given attempts, against 100000 HP, and it
			// ends an hour from now (3600000 ms). For example, (me, 5000) and (bora, 3000) give a
			// total of 8000.
			game.Server.State.Data["raid"] = J.J("statusNum", 500, "monsterNum", 1, "monsterHp", 100000L, "monsterAp", 100, "damage", (long)attempts.Sum(a => a.damage),
				"healHp", 0, "raidStatus", status, "endDtm", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + 3600000L);
			foreach (var (account, damage) in attempts)
			{
				// Creates the account's raid record on its first attempt.
				if (!account.ContainsKey("raid"))
					account["raid"] = J.J("statusNum", 500, "attempts", J.List(), "rewarded", false);
				JsonData list = account["raid"]["attempts"];
				// Attempts get numbers from 600 and a 1-based joinCount, so the second attempt is
				// 601 with joinCount 2.
				list.Add(J.J("raidHistoryNum", 600 + list.Count, "raidStatusNum", 500, "playerNum", account["player"]["playerNum"], "raidDamage", damage, "joinCount", list.Count + 1, "raidStatus", "END"));
			}
		}

		static RaidReadyManager RaidLobby(Game game)
		{
			SceneManager.Instance.GoToScene("raid");
			// Ready once the lobby knows the raid's state.
			return Next<RaidReadyManager>(game, p => p.raidState != RaidState.NONE);
		}

		[Fact]
		public void RaidLobbyFriendBonusFightAndReward()
		{
			using (var game = new Game())
			{
				game.LogIn();
				JsonData me = Me(game), bora = Other(game, "Bora");
				Befriend(me, "NORMAL", bora, "NORMAL");
				Raid(game, "RUNNING", (me, 5000), (bora, 3000));

				RaidReadyManager lobby = RaidLobby(game);
				// Shows my damage "5,000", "8/9" free attempts left after one, first place, and a
				// +5% HP bonus for the friend who joined.
				Assert.Equal(new[] { "5,000", "8/9", "1RANK", "+5%" }, new[] { lobby.damageSumLabel.text, lobby.possibleCombatCountLabelNoNep.text, lobby.rankLabel.text, lobby.raidCombatReadyPanel.friendHpBonusLabel.text });
				lobby.SendMessage("CombatButtonClick");
				var ready = Next<RaidCombatReadyPanel>(game, p => (p.DeckInfo.Hp.text ?? "").Contains("(+"));
				// The bonus is 5% of the deck's 1,380 HP, which is 69.
				Assert.Equal("1,380[8edb12](+69)", ready.DeckInfo.Hp.text);
				ready.SendMessage("OnClickGo");
				Assert.True(game.Run(() => Application.loadedLevelName == "raidIngame", 30));

				// The player taps the pads until the fight ends.
				var manager = UnityEngine.Object.FindObjectOfType<RaidCombatManager>();
				Assert.True(game.Run(() =>
				{
					Pad pad = manager.padsList.FirstOrDefault(p => p.IsLive() && p.status == PadStatus.POSSIBLE_TOUCH_DELAY);
					if (pad != null && manager.padTouchPossible)
						Engine.Click(pad.screenPos);
					return manager.raidResultPanel.gameObject.activeSelf;
				}, 60));
				// Index 1 is the attempt just fought, after the one seeded.
				JsonData attempt = me["raid"]["attempts"][1];
				int damage = (int)attempt["raidDamage"];
				Assert.Equal("END", (string)attempt["raidStatus"]);
				// The raid total adds the new damage to the seeded 8000, and the result panel
				// shows my own 5000 plus it.
				Assert.Equal(8000L + damage, (long)game.Server.State.Data["raid"]["damage"]);
				Assert.Equal((5000 + damage).ToString(), manager.raidResultPanel.totalSavedDamagelabel.text);

				// The boss is beaten: the first place's reward for over half the HP left.
				game.Server.State.Data["raid"]["raidStatus"] = "END";
				int nep = (int)me["player"]["nep"];
				manager.SendMessage("PauseExit");
				Next<RaidReadyManager>(game, p => p.raidState == RaidState.BOSS_KILLED).SendMessage("RewardButtonClick");
				var reward = Next<RaidRewardPanel>(game);
				Assert.Equal("80", reward.myRewardNepLabel.text);
				reward.SendMessage("GetRewardButtonClick");
				Assert.True(game.Run(() => reward.rewardButtonLabel.text == "RAID_REWARD_END"));
				Assert.Equal(nep + 80, (int)me["player"]["nep"]);
			}
		}

		/// <summary>Nine attempts a raid are free, three more cost NEP each, then none is left.</summary>
		[Theory]
		[InlineData(8, "1/9", 0)]
		[InlineData(10, "2/3", 10)]
		[InlineData(12, "0/3", -1)]
		public void RaidAttemptsAfterTheNinthCostNep(int joined, string left, int cost)
		{
			using (var game = new Game())
			{
				game.LogIn();
				JsonData me = Me(game);
				Raid(game, "RUNNING", Enumerable.Repeat((me, 10), joined).ToArray());
				int nep = (int)me["player"]["nep"];
				RaidReadyManager lobby = RaidLobby(game);
				// Nine attempts are free. 8 joined leaves "1/9" on the free label. 10 leaves "2/3"
				// paid at 10 NEP. 12 leaves "0/3" with the button off.
				Assert.Equal(left, cost == 0 ? lobby.possibleCombatCountLabelNoNep.text : lobby.possibleCombatCountLabel.text);
				Assert.Equal(cost >= 0, lobby.combatReadyButton.isEnabled);
				if (cost < 0)
					return;
				lobby.SendMessage("CombatButtonClick");
				var ready = Next<RaidCombatReadyPanel>(game, p => p.DeckList.Cost.text != null);
				// A second tap within the delay before loading charges nothing more.
				ready.SendMessage("OnClickGo");
				// The second tap is the one that must charge nothing.
				ready.SendMessage("OnClickGo");
				// The client's copy is charged once at once, and the server's attempt and NEP
				// follow.
				Assert.Equal(nep - cost, SessionUtil.FindPlayer().nep);
				Assert.True(game.Run(() => me["raid"]["attempts"].Count == joined + 1, 30));
				Assert.Equal(nep - cost, (int)me["player"]["nep"]);
			}
		}
	}
}
