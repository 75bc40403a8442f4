using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using Xunit;
using Zenrilin.Model;
using Zenrilin.Model.SmartAdvice;
using Zenrilin.Util;

namespace Zenrilin.Tests
{
	/// <summary>
	/// The social and event jobs: friends, essence dungeon, raid, championship, achievements, daily
	/// missions and smart advice, each from its scene's own panels against the stand-in server.
	/// </summary>
	public class SocialTests
	{
		static JsonData Me(Game game)
		{
			return game.Server.State.FindBySid(PlayerPrefs.GetString("sid"));
		}

		/// <summary>Another player on the server, with a character.</summary>
		static JsonData Other(Game game, string nickname)
		{
			JsonData account = game.Server.State.CreateAccount();
			account["player"]["nickname"] = nickname;
			account["characterCreated"] = true;
			return account;
		}

		static int PlayerNum(JsonData account)
		{
			return (int)account["player"]["playerNum"];
		}

		static string FriendStatus(JsonData account, JsonData friend)
		{
			foreach (JsonData f in account["friends"])
				if ((int)f["playerNum"] == PlayerNum(friend)) return (string)f["status"];
			return null;
		}

		static string LastMessage
		{
			get { return SceneManager.Instance.Popup("CommonPopup").Message; }
		}

		/// <summary>A tab of the friend screen: its radio checkbox tells the panel which tab goes
		/// off and which comes on, and the tab button sends its click.</summary>
		static void Tab(FriendPanel panel, int tab)
		{
			for (int i = 0; i < panel.checkboxes.Length; i++)
				if (panel.checkboxes[i].isChecked && i != tab - 1)
				{
					panel.checkboxes[i].isChecked = false;
					panel.SendMessage("OnActivateTab" + (i + 1), false);
				}
			panel.checkboxes[tab - 1].isChecked = true;
			panel.SendMessage("OnActivateTab" + tab, true);
			if (tab == 1 || tab == 4)
				panel.SendMessage("OnClickTab" + tab);
		}

		static T[] Bars<T>(FriendPanel panel) where T : Component
		{
			return panel.listGrid.GetComponentsInChildren<T>().Where(b => b.gameObject.activeInHierarchy).ToArray();
		}

		static FriendPanel FriendScreen(Game game)
		{
			FriendPanel panel = game.GoTo<FriendPanel>("friend");
			Assert.True(game.Run(() => (panel.manageFriend.countFriendLabel.text ?? "").Contains("/")));
			return panel;
		}

		[Fact]
		public void FriendsAcceptGiftDeleteSearchRequestAndTakeReferralReward()
		{
			using (var game = new Game())
			{
				game.LogIn();
				JsonData me = Me(game), bora = Other(game, "Bora"), cora = Other(game, "Cora");
				bora["friends"].Add(Json(PlayerNum(me), "REQUESTING"));
				me["friends"].Add(Json(PlayerNum(bora), "PENDING"));
				me["recommendCount"] = 1;

				FriendPanel panel = FriendScreen(game);
				Assert.Equal("1", panel.manageFriend.countPendingLabel.text);
				FriendBar bar = Assert.Single(Bars<FriendBar>(panel));
				Assert.Equal("Bora", bar.nicknameLabel.text);

				// Accept the request, then send a free gacha to the new friend.
				bar.SendMessage("onClickConfirmButton");
				Assert.True(game.Run(() => FriendStatus(bora, me) == "NORMAL" && Bars<FriendBar>(panel).Length == 1 && Bars<FriendBar>(panel)[0].sendGachaButton.activeSelf));
				Assert.Equal("NORMAL", FriendStatus(me, bora));
				bar = Bars<FriendBar>(panel)[0];
				bar.SendMessage("onClickSendButton");
				Assert.True(game.Run(() => bar.noButton.activeSelf));
				Assert.False(bar.sendGachaButton.activeSelf);
				Assert.True(me["friends"][0].ContainsKey("gachaSentDtm"));

				// Her information, then back to the list.
				bora["player"]["totalStagePlay"] = 7;
				bora["player"]["totalStageClear"] = 5;
				bar.SendMessage("onClickInfoButton");
				Assert.True(game.Run(() => Game.Panel is FriendInformationPopup));
				var info = (FriendInformationPopup)Game.Panel;
				Assert.Equal("Bora", info.nicknameLabel.text);
				Assert.Equal("5 / 7", info.huntCountLabel.text);
				Assert.Equal("1,000", info.monsterDeckInfo.hp.text);
				info.SendMessage("OnClickOk");
				Assert.True(game.Run(() => Game.Panel == panel));

				// Delete her: she waits as a deletion to confirm, then is gone on both sides.
				bar.SendMessage("onClickDeleteButton");
				Assert.True(game.Run(() => FriendStatus(me, bora) == "DELETING" && Bars<FriendBar>(panel).Length == 1 && Bars<FriendBar>(panel)[0].friend.status == Zenrilin.Model.FriendStatus.DELETING));
				Assert.Null(FriendStatus(bora, me));
				Bars<FriendBar>(panel)[0].SendMessage("onClickConfirmButton");
				Assert.True(game.Run(() => FriendStatus(me, bora) == null && Bars<FriendBar>(panel).Length == 0));
				Assert.Equal("FRD_DELETE_REAL_COMPLETE", LastMessage);

				// Search and recommendations list the others; a request waits on both sides.
				Tab(panel, 4);
				Assert.True(game.Run(() => Bars<FriendSearchBar>(panel).Length == 2));
				panel.searchFriend.inputNickName.text = " Cor ";
				panel.searchFriend.SendMessage("OnClickSearch");
				Assert.True(game.Run(() => Bars<FriendSearchBar>(panel).Length == 1));
				FriendSearchBar found = Bars<FriendSearchBar>(panel)[0];
				Assert.Equal("Cora", found.nicknameLabel.text);
				Assert.Equal("FRD_RESULT_SEARCH", found.recommendTypeLabel.text);
				found.SendMessage("onClickConfirmButton");
				Assert.True(game.Run(() => found.buttonLabel.text == "FRD_INVITE_COMPLETE"));
				Assert.Equal("REQUESTING", FriendStatus(me, cora));
				Assert.Equal("PENDING", FriendStatus(cora, me));

				// The referral reward for one referred player is taken on opening its tab.
				int nep = SessionUtil.FindPlayer().nep;
				Tab(panel, 2);
				Assert.True(game.Run(() => LastMessage == "FRD_REWARD_TAKE_COMPLETE"));
				Assert.Equal(new[] { 10 }, me["recommenderLevels"].Cast<JsonData>().Select(l => (int)l));
				Assert.Equal(nep + 10, (int)me["player"]["nep"]);
				Assert.True(panel.rewardFriend.gifts[0].alreadyGot.activeSelf);
				Assert.False(panel.rewardFriend.gifts[1].alreadyGot.activeSelf);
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
				me["friends"].Add(Json(PlayerNum(bora), "NORMAL"));
				bora["friends"].Add(Json(PlayerNum(me), "NORMAL"));
				bora["updateDtm"] = DateTimeOffset.UtcNow.AddDays(-daysAway).ToUnixTimeMilliseconds();
				me["friendDeleteDtm"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

				FriendPanel panel = FriendScreen(game);
				Bars<FriendBar>(panel)[0].SendMessage("onClickDeleteButton");
				game.Run(() => FriendStatus(me, bora) != "NORMAL", 2);
				Assert.Equal(message, LastMessage);
				Assert.Equal(status, FriendStatus(me, bora));
			}
		}

		/// <summary>While a sent gacha cools down, the bar shows the time left and sends nothing.</summary>
		[Fact]
		public void FriendGachaCooldownShowsTimeLeftAndBlocksSending()
		{
			using (var game = new Game())
			{
				game.LogIn();
				JsonData me = Me(game), bora = Other(game, "Bora");
				long sent = DateTimeOffset.UtcNow.AddMinutes(125.5 - 24 * 60).ToUnixTimeMilliseconds();
				me["friends"].Add(StandIn.Server.Json.J("playerNum", PlayerNum(bora), "status", "NORMAL", "gachaSentDtm", sent));

				FriendPanel panel = FriendScreen(game);
				FriendBar bar = Bars<FriendBar>(panel)[0];
				Assert.True(bar.noButton.activeSelf);
				Assert.False(bar.sendGachaButton.activeSelf);
				Assert.Equal("2FRD_TIME_HOUR 5FRD_TIME_MIN", bar.noButtonLabel.text);
				bar.SendMessage("onClickSendButton");
				game.Run(() => false, 1);
				Assert.Equal(sent, (long)me["friends"][0]["gachaSentDtm"]);
			}
		}

		/// <summary>A search needs two letters; a search that finds no one clears the list and says so.</summary>
		[Theory]
		[InlineData(" C ", "FRD_SEARCH_NO_NICKNAME", 1)]
		[InlineData("Zed", "FRD_SEARCH_NO_FRIEND", 0)]
		public void FriendSearchNeedsTwoLettersAndReportsNoMatch(string nickname, string message, int bars)
		{
			using (var game = new Game())
			{
				game.LogIn();
				Other(game, "Cora");
				FriendPanel panel = FriendScreen(game);
				Tab(panel, 4);
				Assert.True(game.Run(() => Bars<FriendSearchBar>(panel).Length == 1));
				panel.searchFriend.inputNickName.text = nickname;
				panel.searchFriend.SendMessage("OnClickSearch");
				Assert.True(game.Run(() => LastMessage == message));
				Assert.Equal(bars, Bars<FriendSearchBar>(panel).Length);
			}
		}

		/// <summary>Referral rewards: 1, 10, 20 and 40 referred players reach levels 10 to 40; each
		/// level reached and not yet taken is taken, and the money is summed in one message.</summary>
		[Fact]
		public void ReferralRewardsTakeEachReachedLevelOnce()
		{
			using (var game = new Game())
			{
				game.LogIn();
				JsonData me = Me(game);
				me["recommendCount"] = 12;
				me["recommenderLevels"].Add(10);
				int nep = (int)me["player"]["nep"];

				FriendPanel panel = FriendScreen(game);
				Assert.True(panel.newRewardObject.activeSelf);
				Tab(panel, 2);
				Assert.True(game.Run(() => LastMessage == "FRD_REWARD_TAKE_COMPLETE"));
				Assert.Equal(new[] { 10, 20 }, me["recommenderLevels"].Cast<JsonData>().Select(l => (int)l));
				Assert.Equal(nep + 20, (int)me["player"]["nep"]);
				Assert.Equal(new[] { true, true, false, false }, panel.rewardFriend.gifts.Select(g => g.alreadyGot.activeSelf));
				Assert.False(panel.newRewardObject.activeSelf);
			}
		}

		[Fact]
		public void AchievementsListOpenAndCompletedWithDetailsAndNoticeTheNewOne()
		{
			using (var game = new Game())
			{
				game.LogIn();
				JsonData me = Me(game);
				JsonData hunter = me["achievements"][0], draw = me["achievements"][1];
				hunter["level"] = 1;
				hunter["accumulateCount"] = 3;
				hunter["clearedCount"] = 10;
				hunter["achievementDetails"][0]["achieved"] = true;
				draw["achieved"] = true;
				me["unconfirmedAchievements"].Add(StandIn.Server.Json.J("rewardNum", 1, "achievementNum", 2, "rewardMoneyType", "NEP",
					"rewardAmount", 10, "level", 0, "name", "First draw"));

				AchievementPanel panel = game.GoTo<AchievementPanel>("achievement");
				Func<AchievementPane[]> shown = () => panel.achievmentTable.GetComponentsInChildren<AchievementPane>().Where(p => p.gameObject.activeInHierarchy).ToArray();
				Assert.True(game.Run(() => shown().Length == 1));
				AchievementPane open = shown()[0];
				Assert.Equal("Hunter", open.description.name.text);
				Assert.Equal("3/10", open.progressBar.label.text);
				Assert.Equal(0.3f, open.progressBar.slider.sliderValue, 3);
				Assert.Equal("Lv.1", open.icon.label.text);
				AchievementDetailIcon[] levels = open.detailIcons.grid.GetComponentsInChildren<AchievementDetailIcon>(true);
				Assert.Equal(new[] { true, false, false }, levels.Select(l => l.clearIcon.activeSelf));

				// A tap opens a pane of levels.
				panel.SendMessage("OnClickPanel", open.gameObject);
				Assert.True(game.Run(() => open.detailIcons.layer.activeSelf));

				// The completed tab shows the achieved one.
				panel.topButton.SendMessage("OnToggleButton");
				Assert.True(game.Run(() => shown().Length == 1 && shown()[0] != open));
				Assert.Equal("First draw", shown()[0].description.name.text);
				Assert.False(open.isOpened);

				// The new achievement slides in once, and is then confirmed.
				Assert.True(game.Run(() => me["unconfirmedAchievements"].Count == 0));
				AchievementPopupPane notice = UnityEngine.Object.FindObjectsOfType<AchievementPopupPane>().Single();
				Assert.Equal("First draw", notice.names.text);
				Assert.Equal("10", notice.amount.text);
			}
		}

		/// <summary>Only an achievement of levels opens on a tap, and one at a time; a tap on any
		/// closed pane closes the open one.</summary>
		[Fact]
		public void AchievementPanesOpenOnlyWithLevelsAndOneAtATime()
		{
			using (var game = new Game())
			{
				game.LogIn();
				JsonData list = Me(game)["achievements"];
				JsonData collector = StandIn.Server.Json.Copy(list[0]);
				collector["name"] = "Collector";
				list.Add(collector);

				AchievementPanel panel = game.GoTo<AchievementPanel>("achievement");
				Func<string, AchievementPane> pane = name => panel.achievmentTable.GetComponentsInChildren<AchievementPane>(true).SingleOrDefault(p => p.description.name.text == name);
				Assert.True(game.Run(() => pane("Collector") != null && pane("Collector").gameObject.activeInHierarchy));
				AchievementPane hunter = pane("Hunter"), second = pane("Collector"), draw = pane("First draw");
				Assert.False(draw.progressBar.layer.activeSelf);
				Assert.True(hunter.progressBar.layer.activeSelf);

				panel.SendMessage("OnClickPanel", hunter.gameObject);
				Assert.True(hunter.isOpened);
				panel.SendMessage("OnClickPanel", second.gameObject);
				Assert.False(hunter.isOpened);
				Assert.True(second.isOpened);
				panel.SendMessage("OnClickPanel", draw.gameObject);
				Assert.False(second.isOpened);
				Assert.False(draw.isOpened);
			}
		}

		static DailyMissionPane[] Panes(DailyMissionPanel panel)
		{
			return panel.table.GetComponentsInChildren<DailyMissionPane>().ToArray();
		}

		static DailyMissionPanel MissionScreen(Game game)
		{
			DailyMissionPanel panel = game.GoTo<DailyMissionPanel>("dailyMission");
			Assert.True(game.Run(() => panel.rewardBoard.activeSelf && Panes(panel).Length == 3));
			return panel;
		}

		[Fact]
		public void DailyMissionsTakeCancelRefreshTakeRewardUpgradeAndNoticeACompletedOne()
		{
			using (var game = new Game())
			{
				game.LogIn();
				JsonData me = Me(game), mission = me["dailyMission"];
				mission["rewardPoint"] = 10;
				mission["gradeUp"] = true;
				mission["missions"][2]["status"] = "COMPLETE";
				string done = (string)mission["missions"][2]["name"];
				int nep = (int)me["player"]["nep"];

				DailyMissionPanel panel = MissionScreen(game);
				Assert.Equal("3", panel.topCounter.count.text);
				Assert.Equal("10", panel.topInformation.mypoint.text);
				Assert.Equal("/30", panel.topInformation.totalpoint.text);

				// The completed mission is noticed once and confirmed.
				Assert.True(game.Run(() => (bool)mission["missions"][2]["confirmed"]));
				Assert.Equal(done, UnityEngine.Object.FindObjectsOfType<AchievementPopupPane>().Single().names.text);

				// Take the first mission to take, then cancel it.
				DailyMissionPane pane = Panes(panel).First(p => p.isOpened);
				pane.SendMessage("OnClickButton");
				Assert.True(game.Run(() => panel.topCounter.count.text == "2"));
				JsonData taken = mission["missions"].Cast<JsonData>().Single(m => (string)m["status"] == "PERFORM");
				Assert.Equal(pane.mission.longNum, (long)taken["num"]);
				Assert.False(panel.buttonRefresh.isEnabled);
				Panes(panel).Single(p => p.isOpened).SendMessage("OnClickButton");
				Assert.True(game.Run(() => (string)taken["status"] == "RECEIVE" && panel.buttonRefresh.isEnabled));
				Assert.Equal(2, (int)mission["remainMissionCount"]);

				// Refresh the missions to take, for NEP.
				panel.SendMessage("OnClickRefresh");
				Assert.True(game.Run(() => LastMessage == "DAILYMISSION_REFRESH_COMPLETE" && !Panes(panel).Any(p => p.nameLabel.text == (string)taken["name"])));
				Assert.Equal(nep - 10, (int)me["player"]["nep"]);

				// Take the reward of the points reached, from the reward list.
				panel.SendMessage("OnClickRewardList");
				Assert.True(game.Run(() => Game.Panel is DailyMissionRewardPanel));
				var rewards = (DailyMissionRewardPanel)Game.Panel;
				Assert.True(game.Run(() => rewards.grid.GetComponentsInChildren<DailyMissionRewardCard>().Length == 3));
				rewards.grid.GetComponentsInChildren<DailyMissionRewardCard>().Single(r => r.dailyMissionReward.requiredPoint == 10).SendMessage("OnClickButton");
				Assert.True(rewards.buttonTake.isEnabled);
				rewards.SendMessage("OnClickTake");
				Assert.True(game.Run(() => Application.loadedLevelName == "dailyMission" && Game.Panel is DailyMissionPanel && Game.Panel != panel));
				Assert.Equal(new[] { 10 }, mission["taken"].Cast<JsonData>().Select(p => (int)p));
				Assert.Equal(nep, (int)me["player"]["nep"]);

				// Upgrade the grade with the ticket.
				panel = (DailyMissionPanel)Game.Panel;
				Assert.True(game.Run(() => Panes(panel).Length == 3));
				Assert.True(panel.buttonUpgrade.isEnabled);
				panel.SendMessage("OnClickUpgrade");
				Assert.True(game.Run(() => panel.topInformation.grade.text == "2"));
				Assert.Equal(2, (int)mission["grade"]);
				Assert.False(panel.buttonUpgrade.isEnabled);
			}
		}

		/// <summary>While a mission runs, it alone can be opened (to cancel it), and the refresh and
		/// the upgrade are locked.</summary>
		[Fact]
		public void DailyMissionRunningLocksTheOthersRefreshAndUpgrade()
		{
			using (var game = new Game())
			{
				game.LogIn();
				JsonData mission = Me(game)["dailyMission"];
				mission["gradeUp"] = true;
				mission["missions"][1]["status"] = "PERFORM";

				DailyMissionPanel panel = MissionScreen(game);
				DailyMissionPane running = Panes(panel).Single(p => p.isOpened);
				Assert.Equal(MissionStatus.PERFORM, running.mission.status);
				Assert.All(Panes(panel).Where(p => p != running), p => Assert.False(p.isEnable));
				Assert.False(panel.buttonRefresh.isEnabled);
				Assert.False(panel.buttonUpgrade.isEnabled);
				Assert.Equal("DAILY_MISSION_DESC2", panel.bottomDescription.text);

				Panes(panel).First(p => p != running).SendMessage("OnClick");
				Assert.Single(Panes(panel), p => p.isOpened);
			}
		}

		/// <summary>A refresh without the NEP for it offers NEP instead and changes nothing.</summary>
		[Fact]
		public void DailyMissionRefreshWithoutNepOffersToBuySome()
		{
			using (var game = new Game())
			{
				game.LogIn();
				JsonData me = Me(game);
				me["player"]["nep"] = 5;
				string first = (string)me["dailyMission"]["missions"][0]["name"];

				DailyMissionPanel panel = MissionScreen(game);
				panel.SendMessage("OnClickRefresh");
				Assert.True(game.Run(() => LastMessage == "POPUP_LACK_OF_NEP"));
				game.Run(() => false, 1);
				Assert.Equal(5, (int)me["player"]["nep"]);
				Assert.Equal(first, (string)me["dailyMission"]["missions"][0]["name"]);
			}
		}

		/// <summary>Only a reward reached, not taken and of the player's grade can be chosen and
		/// taken; the other grades can be looked at.</summary>
		[Fact]
		public void DailyMissionRewardsCanBeChosenOnlyWhenReachedAndNotTaken()
		{
			using (var game = new Game())
			{
				game.LogIn();
				JsonData mission = Me(game)["dailyMission"];
				mission["rewardPoint"] = 20;
				mission["taken"].Add(10);

				DailyMissionPanel panel = MissionScreen(game);
				panel.SendMessage("OnClickRewardList");
				Assert.True(game.Run(() => Game.Panel is DailyMissionRewardPanel));
				var rewards = (DailyMissionRewardPanel)Game.Panel;
				Func<int, DailyMissionRewardCard> card = point => rewards.grid.GetComponentsInChildren<DailyMissionRewardCard>().SingleOrDefault(r => r.dailyMissionReward.requiredPoint == point);
				Assert.True(game.Run(() => card(30) != null));
				Assert.False(rewards.buttonPrev.isEnabled);
				Assert.True(rewards.buttonNext.isEnabled);

				card(10).SendMessage("OnClickButton");
				Assert.False(card(10).Select);
				Assert.False(rewards.buttonTake.isEnabled);
				card(20).SendMessage("OnClickButton");
				Assert.True(card(20).Select);
				Assert.True(rewards.buttonTake.isEnabled);

				rewards.SendMessage("OnClickNext");
				Assert.True(game.Run(() => rewards.topGradeLabel.text == "2" && card(10) != null && card(10).dailyMissionReward.missionGrade == 2));
				Assert.False(rewards.buttonTake.isEnabled);
				Assert.True(rewards.buttonPrev.isEnabled);
			}
		}

		static void Ranked(JsonData account, int score, int level)
		{
			JsonData run = account["essenceDungeon"];
			run["ranked"] = true;
			run["score"] = score;
			run["level"] = level;
		}

		[Fact]
		public void ChampionshipRanksThePlayersShowsOthersInformationAndTheRewards()
		{
			using (var game = new Game())
			{
				game.LogIn();
				JsonData me = Me(game), bora = Other(game, "Bora");
				Other(game, "Cora");
				Ranked(bora, 5000, 7);
				Ranked(me, 3000, 4);

				ChampionShipPanel panel = game.GoTo<ChampionShipPanel>("championShip");
				Func<ChampionShipRankBar[]> bars = () => panel.rankGrid.GetComponentsInChildren<ChampionShipRankBar>();
				Assert.True(game.Run(() => bars().Length == 2));
				Assert.Equal(new[] { "Bora", SessionUtil.FindPlayer().nickname }, bars().Select(b => b.nameLabel.text));
				Assert.Equal(new[] { "1RANK", "2RANK" }, bars().Select(b => b.rankLabel.text));
				Assert.Equal("5,000", bars()[0].scorelabel.text);
				Assert.Equal(new[] { false, true }, bars().Select(b => b.myRankHighlight.activeSelf));

				// The player's own bar opens nothing; another player's opens the information.
				panel.SendMessage("OnClickRankBar", bars()[1].gameObject);
				Assert.False(game.Run(() => Game.Panel != panel, 1));
				panel.SendMessage("OnClickRankBar", bars()[0].gameObject);
				Assert.True(game.Run(() => Game.Panel is FriendInformationPopup));
				Assert.Equal("Bora", ((FriendInformationPopup)Game.Panel).nicknameLabel.text);
				Game.Panel.SendMessage("OnClickOk");
				Assert.True(game.Run(() => Game.Panel == panel));

				panel.SendMessage("OnClickReward");
				Assert.True(SceneManager.Instance.Popup<ChampionShipRewardPopup>("ChampionShipRewardPopup").gameObject.activeSelf);
			}
		}

		static SmartAdviceGameObject Advice()
		{
			return UnityEngine.Object.FindObjectsOfType<SmartAdviceGameObject>().SingleOrDefault(a => a.gameObject.activeInHierarchy);
		}

		/// <summary>Back to the main screen, where the advices of entering it are checked.</summary>
		static void EnterMain(Game game)
		{
			SceneManager.Instance.GoToScene("main");
			Assert.True(game.Run(() => Game.AtMain));
			game.Run(() => Advice() != null, 2);
		}

		[Fact]
		public void SmartAdviceOnEnteringMainIsShownOnceAndLeadsToItsScene()
		{
			using (var game = new Game())
			{
				game.LogIn();
				Assert.Null(Advice());
				JsonData me = Me(game);
				me["player"]["level"] = 3;

				EnterMain(game);
				SmartAdviceGameObject advice = Advice();
				Assert.NotNull(advice);
				Assert.Equal("ADVICE_ID_02", advice.description.text);
				Assert.True(advice.actionButton.gameObject.activeSelf);
				Assert.True(game.Run(() => me["player"]["playerRemoveAdvices"].Count == 1));
				Assert.Equal(2, (int)me["player"]["playerRemoveAdvices"][0]);

				advice.SendMessage("OnClickAction");
				Assert.True(game.Run(() => Application.loadedLevelName == "yard" && Game.Panel is YardPanel));

				EnterMain(game);
				Assert.Null(Advice());
			}
		}

		/// <summary>The first advice of the scene whose conditions pass is shown, skipping those shown
		/// before; an advice with a time limit ends the search while the last advice is recent.</summary>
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
				if (shownBefore)
					player["playerRemoveAdvices"].Add(2);
				if (recent)
					PlayerPrefs.SetString("smart-advice-limit", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString());

				EnterMain(game);
				Assert.Equal(expected, Advice() == null ? null : Advice().description.text);
			}
		}

		/// <summary>An advice needs its scene (in any case, or any scene when it names none), its
		/// check point, and every condition with its input: the combat result or the stage.</summary>
		[Fact]
		public void SmartAdviceConditionsNeedTheirSceneCheckPointAndInput()
		{
			using (var game = new Game())
			{
				game.LogIn();
				var won = new CombatResult();
				won.Win();
				var advice = new Zenrilin.Model.SmartAdvice.SmartAdvice(90, "", "Main", CheckPoint.LEAVE, conditions: new ICondition[] {
					new PlayerCondition(p => p.level == 1), new InventoryCondition(i => i.monsters.Count == 4), new CombatCondition(c => c.IsWinning()) });
				Assert.True(advice.CheckCondition("main", CheckPoint.LEAVE, won));
				Assert.False(advice.CheckCondition("main", CheckPoint.LEAVE));
				Assert.False(advice.CheckCondition("main", CheckPoint.LEAVE, new CombatResult()));
				Assert.False(advice.CheckCondition("stage", CheckPoint.LEAVE, won));
				Assert.False(advice.CheckCondition("main", CheckPoint.ENTER, won));

				var anywhere = new Zenrilin.Model.SmartAdvice.SmartAdvice(91, "", "", CheckPoint.LEAVE, conditions: new ICondition[] {
					new StageCondition(p => p.dungeonType == StageStartParam.DungeonType.ESSENCE) });
				Assert.True(anywhere.CheckCondition("yard", CheckPoint.LEAVE, null, new StageStartParam { dungeonType = StageStartParam.DungeonType.ESSENCE }));
				Assert.False(anywhere.CheckCondition("yard", CheckPoint.LEAVE));
				Assert.False(new Zenrilin.Model.SmartAdvice.SmartAdvice(92, "", "", CheckPoint.LEAVE).CheckCondition("yard", CheckPoint.LEAVE, won));
			}
		}

		static CombatResult Combat(bool win, bool bait, bool miss, bool giveUp = false)
		{
			var result = new CombatResult { baitUsed = bait, isFailToGetTarget = miss, giveUp = giveUp };
			if (win) result.Win();
			return result;
		}

		/// <summary>Today's combats are counted by their bait and outcome, given-up ones not at all;
		/// misses count in a row; another day starts again from nothing.</summary>
		[Fact]
		public void CombatHistoryCountsTodaysCombatsByBaitAndMissesInARow()
		{
			using (var game = new Game())
			{
				game.LogIn();
				DailyCombatHistory history = DailyCombatHistory.Load();
				history.AddHistory(Combat(true, true, false));
				history.AddHistory(Combat(false, false, true));
				history.AddHistory(Combat(false, false, true));
				history.AddHistory(Combat(false, false, true, true));

				history = DailyCombatHistory.Load();
				Assert.Equal(new[] { 1, 2, 2, 3, 2 }, new[] { history.WinCount(), history.LoseCount(), history.WithoutBaitCount(), history.Count(), history.noTargetMonster });
				Assert.True(new CombatHistoryCondition(h => h.LoseCount() == 2, h => h.noTargetMonster >= 2).CheckCondition());
				Assert.False(new CombatHistoryCondition(h => h.LoseCount() == 2, h => h.WinCount() == 2).CheckCondition());
				history.AddHistory(Combat(true, false, false));
				Assert.Equal(0, DailyCombatHistory.Load().noTargetMonster);

				history.date = DateTime.Now.Date.AddDays(-1);
				history.Save();
				Assert.Equal(0, DailyCombatHistory.Load().Count());
			}
		}

		[Fact]
		public void SpecialOfferOnLeavingForAStageShowsTheProductAndLetsTheStageStart()
		{
			using (var game = new Game())
			{
				game.LogIn();
				JsonData me = Me(game);
				me["player"]["nep"] = 10;
				DailyCombatHistory history = DailyCombatHistory.Load();
				for (int i = 0; i < 5; i++)
					history.AddHistory(Combat(false, false, false));

				var theme = game.GoTo<ThemePanel>("theme");
				theme.SendMessage("OnCompleteSceneAnimation");
				theme.ThemeListItems[0].SendMessage("OnClick");
				Assert.True(game.Run(() => Game.Panel is StagePanel && ((StagePanel)Game.Panel).StageListPanel.GetComponentsInChildren<StageListItem>().Length > 0));
				((StagePanel)Game.Panel).StageListPanel.GetComponentsInChildren<StageListItem>()[0].SendMessage("OnClick");
				Assert.True(game.Run(() => Game.Panel is StageReadyPanel));
				Game.Panel.SendMessage("OnClickReady");
				Assert.True(game.Run(() => Game.Panel is CombatDeckSelectPanel));
				Game.Panel.SendMessage("OnClickGo");

				SpecialChangePopup offer = SceneManager.Instance.Popup<SpecialChangePopup>("SpecialChancePopup");
				Assert.True(game.Run(() => offer.labelPrice.text == "50"));
				Assert.Equal("Special offer", offer.labelProductName.text);
				Assert.Contains(32, me["player"]["playerRemoveAdvices"].Cast<JsonData>().Select(i => (int)i));
				game.Run(() => false, 3);
				Console.WriteLine("=== " + Application.loadedLevelName + " " + offer.gameObject.activeSelf);
			}
		}

		static EssenceDungeonRankBar[] RankBars(EssenceDungeonEntrancePanel panel)
		{
			return panel.essenceDungeonRecord.rankGrid.GetComponentsInChildren<EssenceDungeonRankBar>();
		}

		static EssenceDungeonEntrancePanel DungeonEntrance(Game game, int bars)
		{
			var panel = game.GoTo<EssenceDungeonEntrancePanel>("essenceDungeon");
			Assert.True(game.Run(() => RankBars(panel).Length == bars && !string.IsNullOrEmpty(panel.playCountLabel.text)));
			return panel;
		}

		[Fact]
		public void EssenceDungeonRanksPlayersAndFriendsAndRanksARunFromStartToEnd()
		{
			using (var game = new Game())
			{
				game.LogIn();
				JsonData me = Me(game), bora = Other(game, "Bora"), cora = Other(game, "Cora");
				me["friends"].Add(Json(PlayerNum(bora), "NORMAL"));
				bora["friends"].Add(Json(PlayerNum(me), "NORMAL"));
				Ranked(bora, 5000, 3);
				Ranked(cora, 7000, 3);

				var panel = DungeonEntrance(game, 2);
				Assert.Equal(new[] { "Cora", "Bora" }, RankBars(panel).Select(b => b.nameLabel.text));
				Assert.Equal("3[aaaaaa]/3", panel.playCountLabel.text);
				panel.SendMessage("OnClickSort");
				Assert.True(game.Run(() => RankBars(panel).Length == 1));
				Assert.Equal("Bora", RankBars(panel)[0].nameLabel.text);
				Assert.Equal("1RANK", RankBars(panel)[0].rankLabel.text);

				// A ranked run: the player does nothing, and the time runs out on the first monster.
				panel.SendMessage("OnClickGo");
				Assert.True(game.Run(() => Application.loadedLevelName == "essenceDungeonIngame", 30));
				var manager = UnityEngine.Object.FindObjectOfType<EssenceDungeonManager>();
				Assert.True(game.Run(() => manager.resultPanel.gameObject.activeSelf, 60));
				JsonData run = me["essenceDungeon"];
				Assert.Equal(2, (int)run["playCount"]);
				Assert.True((bool)run["ranked"]);
				Assert.Equal(1, (int)run["level"]);
				Assert.Equal(manager.combatResult.GetScoreSum(), (int)run["score"]);
				Assert.Equal("1", manager.resultPanel.lastLvLabel.text);

				manager.SendMessage("PauseExit");
				Assert.True(game.Run(() => Game.Panel is EssenceDungeonEntrancePanel && RankBars((EssenceDungeonEntrancePanel)Game.Panel).Length == 3));
				Assert.Equal("2[aaaaaa]/3", ((EssenceDungeonEntrancePanel)Game.Panel).playCountLabel.text);
			}
		}

		[Fact]
		public void ExploreRaid()
		{
			using (var game = new Game())
			{
				game.LogIn();
				var panel = game.GoTo<RaidReadyManager>("raid");
				game.Run(() => false, 3);
				Console.WriteLine("=== AT " + Application.loadedLevelName + " " + Game.Panel + " " + panel.raidState);
				panel.SendMessage("CombatButtonClick");
				game.Run(() => false, 3);
				Console.WriteLine("=== AT " + Application.loadedLevelName + " " + Game.Panel);
				Game.Panel.SendMessage("OnClickGo");
				Assert.True(game.Run(() => Application.loadedLevelName == "raidIngame", 30));
				var manager = UnityEngine.Object.FindObjectOfType<RaidCombatManager>();
				for (int k = 0; k < 10; k++)
				{
					game.Run(() => false, 1);
					Console.WriteLine("=== " + k + " status " + manager.stageStatus + " live " + manager.padsList.Count(p => p.IsLive()) + " result " + manager.raidResultPanel.gameObject.activeSelf + " t=" + Time.time);
				}
				Console.WriteLine("=== AT " + Application.loadedLevelName + " " + Game.Panel + StandIn.Server.Json.Text(Me(game)["raid"]) + StandIn.Server.Json.Text(game.Server.State.Data["raid"]));
			}
		}

		static JsonData Json(int playerNum, string status)
		{
			return StandIn.Server.Json.J("playerNum", playerNum, "status", status);
		}
	}
}
