/*
 * xUnit tests that play the game's log-in, main-screen, settings and account flows against the
 * in-process server of a Game, then check the screens, the server's account JSON and PlayerPrefs.
 * Each test opens a Game in a using block and logs in. It then edits game.Server.State.Data so the
 * server's next answer differs, fires handlers directly or through SendMessage, and runs frames
 * until a condition holds. An assertion made right after a handler, with no frames run, sees only
 * what that handler did within the call; one made through Wait, TapUntil or game.Run can also see
 * server answers. Popups are found by their visible OK button and compared by message text keys
 * such as INPUT_EMAIL.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using LitJson;
using StandIn.Server;
using UnityEngine;
using Xunit;
using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;

namespace Zenrilin.Tests
{
	public class AccountAndMainTests
	{
		static SceneManager Manager { get { return SceneManager.Instance; } }

		/// <summary>
		/// Index 0 is the account that game.LogIn made, and index 1 is the one a later join creates
		/// (see the register and nickname tests). The tests edit this live JSON so the server's
		/// following answers change, for example by replacing sid to make the device's session
		/// stale.
		/// </summary>
		static JsonData Account(Game game, int index = 0) { return game.Server.State.Data["accounts"][index]; }

		/// <summary>The popup that waits for a tap, if any.</summary>
		static CommonPopup Popup()
		{
			// LoadingPopup is also a CommonPopup but has no tap to wait for, so it is left out.
			// Only popups whose OK button is active count, and FirstOrDefault gives null when none
			// waits.
			return UnityEngine.Object.FindObjectsOfType<CommonPopup>().FirstOrDefault(p => !(p is LoadingPopup) && p.OkButton.activeSelf);
		}

		/// <summary>
		/// Null when no popup waits, so the theories pass a null refusal to check that nothing was
		/// refused.
		/// </summary>
		static string Message() { return Popup() == null ? null : Popup().Message; }

		/// <summary>
		/// A popup must be waiting: otherwise Popup() is null and the call throws
		/// NullReferenceException.
		/// </summary>
		static void TapOk() { Popup().OnClickOk(); }

		/// <summary>Runs frames without the host's taps.</summary>
		static bool Wait(Func<bool> done, float seconds = 10f) { return Engine.RunUntil(done, seconds); }

		/// <summary>Runs frames with the host's taps, stopping before the next tap once done() holds.</summary>
		static bool TapUntil(Func<bool> done) { return Engine.RunUntil(() => done() || Tap(), 20f); }

		/// <summary>
		/// Returns false so that TapUntil's lambda stays false until done() holds. Because ||
		/// short-circuits, no tap is made on the frame where done() first holds.
		/// </summary>
		static bool Tap() { Program.Tap(); return false; }

		/// <summary>The session ran out on the server: the game drops it, passes the terms and waits for a log-in choice.</summary>
		static void ExpireSessionAndOpenLogin(Game game)
		{
			// A fresh sid on the server leaves the one kept in PlayerPrefs stale, so the next
			// log-in attempt fails and the game falls back to the log-in choice.
			Account(game)["sid"] = GameState.NewSid();
			Application.LoadLevel("login");
			Assert.True(TapUntil(() => Game.Panel is SelectLoginMethodPanel), "the log-in choice was not shown");
			// The game cleared its stored session once the server refused it.
			Assert.Equal("", PlayerPrefs.GetString("sid", ""));
		}

		/// <summary>Starts again at the login scene and plays through to the main screen.</summary>
		static void LogInAgain(Game game)
		{
			Application.LoadLevel("login");
			// Waiting for the login scene first keeps the next check from passing on the main
			// screen still shown from before the load.
			Assert.True(game.Run(() => Application.loadedLevelName == "login"));
			Assert.True(game.Run(() => Game.AtMain));
		}

		/// <summary>The settings, once the server's configuration is shown.</summary>
		static ConfigPanel OpenSettings(Game game)
		{
			var config = game.GoTo<ConfigPanel>("setup");
			// The version label is filled from the server's configuration answer, so it shows that
			// answer has arrived.
			Assert.True(Wait(() => config.appVersionLabel.text == "Version 1.0.0"));
			return config;
		}

		static T Show<T>(string name) where T : PanelBase
		{
			Manager.ShowPanel(name);
			// Fails if ShowPanel left another panel current; otherwise it gives the panel already
			// cast.
			return Assert.IsType<T>(Game.Panel);
		}

		/// <summary>
		/// Cases: an empty e-mail, an empty password and an address with no dot after the @ are
		/// refused on the spot. The right address with a leading space and different case logs in,
		/// so the address is trimmed and compared ignoring case. A wrong password is refused only
		/// by the server, so no popup waits right after the click and the game returns to the
		/// log-in choice.
		/// </summary>
		[Theory]
		[InlineData("", "secret", "INPUT_EMAIL", typeof(LoginPanel))]
		[InlineData("hunter@example.com", "", "INPUT_PASSWORD", typeof(LoginPanel))]
		[InlineData("hunter@example", "secret", "INVALID_EMAIL", typeof(LoginPanel))]
		[InlineData(" Hunter@Example.COM", "secret", null, typeof(NoticePanel))]
		[InlineData("hunter@example.com", "wrong", null, typeof(SelectLoginMethodPanel))]
		public void LogInWithAGameAccountChecksTheFieldsAndThePassword(string email, string password, string refusal, Type next)
		{
			using (var game = new Game())
			{
				game.LogIn();
				// The account as Join stores it.
				Account(game)["loginId"] = "hunter@example.com";
				Account(game)["password"] = "secret";
				ExpireSessionAndOpenLogin(game);
				var login = Show<LoginPanel>("Panel3_NeptuneLogin");
				login.inputEmail.text = email;
				login.inputPassword.text = password;
				// The local field checks answer within this call; the Assert.Equal on the next
				// line runs before any frame.
				login.SendMessage("OnClickLogin");
				Assert.Equal(refusal, Message());
				Assert.True(TapUntil(() => next.IsInstanceOfType(Game.Panel)));
				// Only the successful case stores a session, and it is the account's current sid;
				// every refusal leaves the empty string.
				Assert.Equal(next == typeof(NoticePanel) ? (string)Account(game)["sid"] : "", PlayerPrefs.GetString("sid", ""));
			}
		}

		[Fact]
		public void RegisterRefusesATakenEmailAndJoinsWithAFreeOne()
		{
			using (var game = new Game())
			{
				game.LogIn();
				// The stored e-mail is the one the join below must refuse as taken.
				Account(game)["loginId"] = "taken@example.com";
				ExpireSessionAndOpenLogin(game);
				Show<LoginPanel>("Panel3_NeptuneLogin").SendMessage("OnClickRegister");
				var terms = Assert.IsType<TermsConditionsPanel>(Game.Panel);
				terms.checkbox1.isChecked = terms.checkbox2.isChecked = true;
				terms.SendMessage("OnClickAgree");
				Assert.True(Wait(() => Game.Panel is RegisterPanel));
				var register = (RegisterPanel)Game.Panel;

				register.inputEmail.onSubmit("Taken@Example.com ");
				Assert.True(Wait(() => register.labelWarningEmail.text == "LOGIN_REG_EMAIL_DUP"));
				register.SendMessage("OnClickRegister");
				// With the warning label already reporting a duplicate, the register button
				// refuses at once, with no frames run.
				Assert.Equal("INPUT_EMAIL_DUP", Message());
				TapOk();

				register.inputEmail.text = "new@example.com";
				register.inputEmail.onSubmit(register.inputEmail.text);
				Assert.True(Wait(() => register.labelWarningEmail.text == "LOGIN_REG_EMAIL_OK"));
				register.inputPassword1.text = register.inputPassword2.text = "secret";
				register.inputPassword2.onSubmit("secret");
				register.SendMessage("OnClickRegister");

				// A second account in the server state and a stored sid together show that the
				// join finished and its session was kept.
				Assert.True(Wait(() => game.Server.State.Data["accounts"].Count == 2 && PlayerPrefs.HasKey("sid")));
				JsonData joined = Account(game, 1);
				Assert.Equal("new@example.com", (string)joined["loginId"]);
				Assert.Equal((string)joined["sid"], PlayerPrefs.GetString("sid"));
				Assert.Equal("new@example.com", PlayerPrefs.GetString("tempEmail"));
			}
		}

		/// <summary>
		/// An empty address is refused and the panel stays; a filled one is sent and, after OK, the
		/// game goes back to LoginPanel. In both cases the input button is enabled again.
		/// </summary>
		[Theory]
		[InlineData("", "FIND_PASSWORD_1")]
		[InlineData("hunter@example.com", "COMPLETE_FIND_PASSWORD")]
		public void FindPasswordAsksTheServerForAnEmail(string email, string answer)
		{
			using (var game = new Game())
			{
				game.LogIn();
				ExpireSessionAndOpenLogin(game);
				Show<LoginPanel>("Panel3_NeptuneLogin").SendMessage("OnClickFindPassword");
				var find = Assert.IsType<FindPasswordPanel>(Game.Panel);
				find.inputEmail.text = email;
				find.SendMessage("OnClickOK");
				Assert.True(Wait(() => Message() == answer));
				Assert.True(find.inputButton.isEnabled);
				TapOk();
				Assert.IsType(email == "" ? typeof(FindPasswordPanel) : typeof(LoginPanel), Game.Panel);
			}
		}

		[Fact]
		public void TermsShowTheServersTextAndAreAgreedWithBothBoxesBeforeTheLogInChoice()
		{
			using (var game = new Game())
			{
				game.LogIn();
				// An account that has not agreed makes the log-in flow stop at the terms.
				Account(game)["termAgreed"] = false;
				game.Server.State.Data["terms"] = Json.J("useTermContent", "Play fair.", "personTermContent", "We keep your nickname.");
				Application.LoadLevel("login");
				Assert.True(TapUntil(() => Game.Panel is TermsConditionsPanel));
				var terms = (TermsConditionsPanel)Game.Panel;
				Assert.True(Wait(() => terms.terms.text == "Play fair."));
				Assert.Equal("We keep your nickname.", terms.personalCondition.text);
				terms.checkbox1.isChecked = true;
				terms.SendMessage("OnClickAgree");
				// With one box ticked the game refuses, and the server's flag stays false (checked
				// below), so nothing was sent.
				Assert.Equal("PLEASE_AGREE", Message());
				TapOk();
				Assert.False((bool)Account(game)["termAgreed"]);
				terms.checkbox2.isChecked = true;
				terms.SendMessage("OnClickAgree");
				Assert.True(Wait(() => Game.Panel is SelectLoginMethodPanel));
				Assert.True((bool)Account(game)["termAgreed"]);
				Assert.True(game.Run(() => Game.AtMain));
			}
		}

		/// <summary>
		/// Cases: the logged-in player's own nickname (put in for {taken}) is already used;
		/// "Hunter7890123" is refused as a bad name; a recommender "Nobody" that matches no player
		/// is refused; a recommender equal to the nickname once case and the trailing space are
		/// ignored is refused as the same person.
		/// </summary>
		[Theory]
		[InlineData("{taken}", "", "LOGIN_NICK_ALREADY_USE")]
		[InlineData("Hunter7890123", "", "LOGIN_NICK_BAD_NAME")]
		[InlineData("Newcomer", "Nobody", "LOGIN_NO_RECOMMENDER")]
		[InlineData("Newcomer", "NEWCOMER ", "CREATE_NICK_SAME_RECOMMEND_H")]
		public void ANewCharacterIsRefusedAndTheNicknameScreenSaysWhy(string nickname, string recommender, string reason)
		{
			using (var game = new Game())
			{
				game.LogIn();
				string taken = SessionUtil.FindNick();
				// Another device: no guest id or session of its own.
				PlayerPrefs.DeleteKey("guestid");
				// Without a guest id or session the log-in makes a second guest account, index 1,
				// which then asks for a nickname.
				PlayerPrefs.DeleteKey("sid");
				Application.LoadLevel("login");
				Assert.True(TapUntil(() => Game.Panel is InputNicknamePanel));

				var panel = (InputNicknamePanel)Game.Panel;
				panel.nickname.text = nickname.Replace("{taken}", taken);
				panel.recommender.text = recommender;
				panel.OnClickOK();
				// A refusal may come as a popup or as the panel's inline warning label, so either
				// one ends the wait.
				Assert.True(Wait(() => Message() == reason || (panel.labelWarning.gameObject.activeSelf && panel.labelWarning.text == reason)));
				Assert.Same(panel, Game.Panel);
				// The refused attempt leaves the new account with no character and an empty
				// nickname.
				Assert.False((bool)Account(game, 1)["characterCreated"]);
				Assert.Equal("", (string)Account(game, 1)["player"]["nickname"]);
			}
		}

		[Fact]
		public void AnImageNoticeShowsAtStartUpUntilHiddenFor23Hours()
		{
			using (var game = new Game())
			{
				game.LogIn();
				// One image notice, number 7, whose image is served by the test server and which
				// has no link.
				game.Server.State.Data["imagePopupNotices"] = Json.List(Json.J("num", 7, "imgUrl", game.Server.Url + "/images/notice7.png", "linkUrl", null));
				Func<bool> bannerShown = () => Game.Panel is PopupBanner && Game.Panel.transform.FindChild("Banner").gameObject.activeSelf;

				Application.LoadLevel("login");
				Assert.True(game.Run(bannerShown));
				var popup = (PopupBanner)Game.Panel;
				popup.checkBox.SendMessage("OnClick");
				popup.SendMessage("OnClickClose");
				Assert.True(game.Run(() => Game.AtMain));
				// "Banner" lists the hidden notice numbers, each followed by '|'; "Banner-7" holds
				// the hide-until time as a Java timestamp in milliseconds.
				Assert.Equal("7|", PlayerPrefs.GetString("Banner"));
				long hiddenUntil = long.Parse(PlayerPrefs.GetString("Banner-7"));
				// The hide-until time was computed before this line's now+23h, so it is at most 0
				// ms later and at most 60 000 ms (one minute) earlier.
				Assert.InRange(hiddenUntil - FunctionUtil.DateTimeToJavaTimeStamp(DateTime.Now.AddHours(23)), -60000L, 0L);

				Application.LoadLevel("login");
				Assert.True(game.Run(() => Application.loadedLevelName == "login"));
				bool shownAgain = false;
				// Records whether the banner appears on any frame on the way to main, not only on
				// the last one.
				Assert.True(game.Run(() => { shownAgain |= bannerShown(); return Game.AtMain; }));
				Assert.False(shownAgain);
			}
		}

		[Fact]
		public void MainShowsTheHomeNoticesThenThePlayerAndRegistersForPush()
		{
			using (var game = new Game())
			{
				game.LogIn();
				// The counters of the day's plays left come from the player's own record.
				Account(game)["player"]["level"] = 7;
				Account(game)["dailyMission"]["remainMissionCount"] = 2;
				Account(game)["essenceDungeon"]["playCount"] = 1;
				LogInAgain(game);
				var notices = Assert.IsType<NoticePanel>(Game.Panel);
				var main = (MainPanel)Manager.GetPanel("UIPanel");
				// The nickname label shows the account's nickname as the server holds it.
				Assert.Equal((string)Account(game)["player"]["nickname"], main.playerInfoPanel.id.text);
				Assert.Equal("1,380", main.monsterDeckInfo.hp.text);
				// "[cccccc]" is a colour tag inside the label text; the cost reads 15 out of 30.
				Assert.Equal("15[cccccc]/30", main.monsterDeckInfo.costCounter.text);

				// Set before the back press so that what follows runs as on Android.
				Engine.Platform = RuntimePlatform.Android;
				notices.OnBackButtonPressed();
				Assert.Same(main, Game.Panel);
				Assert.True(Wait(() => main.buttonGroup.notice.newTag.activeSelf));
				Assert.True(Wait(() => main.buttonGroup.dailyMission.counterLabel.text == "2/3"));
				Assert.Equal("1/3", main.buttonGroup.essenceDungeon.counterLabel.text);
				// The Java bridge never answers here, so the push plug-in's registration callback
				// is sent by name to the object that receives plug-in messages.
				GameObject.Find("IAPobject").SendMessage("onRegistered", "push-key-1");
				Assert.True(Wait(() => Account(game).ContainsKey("gcmKey")));
				Assert.Equal("push-key-1", (string)Account(game)["gcmKey"]);
			}
		}

		[Fact]
		public void AFeedEntryShowsOnMainAndOpensItsOwnMonster()
		{
			using (var game = new Game())
			{
				// Added before LogIn, so the main screen's first feed request already contains
				// this entry.
				game.Server.State.Feeds().Add(Json.J("feedListNum", 5, "playerNum", 2, "monsterNum", 6, "feedType", "GET", "comment", "Bora caught Comet"));
				game.LogIn();
				SocialFeedItem item = null;
				Assert.True(Wait(() => (item = UnityEngine.Object.FindObjectOfType<SocialFeedItem>()) != null));
				Assert.Equal("Bora caught Comet", item.feedLabel.text);

				item.SendMessage("OnClickItem");
				Assert.True(Wait(() => Game.Panel is MonsterInfoPanel));
				// The entry's monsterNum 6 opens that monster's info.
				Assert.Equal("Comet", ((MonsterInfoPanel)Game.Panel).Monster.monsterName);
			}
		}

		[Fact]
		public void TheNoticeBoardCountsThePagesUntilTheLastOne()
		{
			using (var game = new Game())
			{
				game.LogIn();
				// A second notice, number 2, placed ahead of the first notice the server already
				// had.
				game.Server.State.Data["notices"] = Json.List(Json.J("num", 2, "title", "Maintenance", "content", "Tonight.", "createDtm", 0L, "confirmed", false),
					game.Server.State.Notices()[0]);
				var board = game.GoTo<NoticePanel>("notice");
				Assert.True(Wait(() => board.noticeCountLabel.text == "0 [ffffff]/ 2"));
				Assert.True(board.moreNoticeButton.activeSelf);
				// Sorted, because the order of the panes in the table is not what is being
				// checked.
				Assert.Equal(new[] { "Maintenance", "Welcome" }, board.table.GetComponentsInChildren<NoticePane>().Select(pane => pane.title.text).OrderBy(t => t));
				board.SendMessage("OnClickMore");
				// "More" after the only page gives LAST_ARTICLE, hides the button and leaves the
				// count label as it was.
				Assert.True(Wait(() => Message() == "LAST_ARTICLE"));
				Assert.False(board.moreNoticeButton.activeSelf);
				Assert.Equal("0 [ffffff]/ 2", board.noticeCountLabel.text);
			}
		}

		[Fact]
		public void TheMailboxListsTheMailReceivesOneAndClosingWithMailLeftKeepsTheNewMark()
		{
			using (var game = new Game())
			{
				game.LogIn();
				// Mail 1 gives 10 money and has 6 days 5 hours left; mail 2 gives 2 of bait 1.
				Account(game)["mailbox"] = Json.List(Json.J("mailboxNum", 1, "name", "Gift", "description", "For you", "moneyAmount", 10, "day", 6, "hour", 5),
					Json.J("mailboxNum", 2, "name", "Bait", "baitNum", 1, "baitCount", 2, "day", 0, "hour", 3));
				LogInAgain(game);
				Game.Panel.OnBackButtonPressed();
				var main = Assert.IsType<MainPanel>(Game.Panel);
				Assert.True(Wait(() => main.buttonGroup.mailbox.newTag.activeSelf));
				int nep = SessionUtil.FindPlayer().nep;

				main.SendMessage("OnClickPostBox");
				Assert.True(Wait(() => main.postBox.mailGrid.transform.childCount == 2));
				PostBoxMail[] mails = main.postBox.mailGrid.GetComponentsInChildren<PostBoxMail>();
				// The left time is built as number then key for days and hours: "6FRD_TIME_DAY
				// 5FRD_TIME_HOUR".
				Assert.Equal("Gift|For you|10|6FRD_TIME_DAY 5FRD_TIME_HOUR", string.Join("|", mails[0].nameLabel.text, mails[0].descriptionLabel.text, mails[0].amountLabel.text, mails[0].leftTimeLabel.text));
				Assert.Equal("2", mails[1].amountLabel.text);
				mails[0].SendMessage("OnClick");
				Assert.True(Wait(() => main.postBox.mailGrid.transform.childCount == 1));
				// Receiving mail 1 adds its 10 to the player's nep, and the server keeps only mail
				// 2.
				Assert.Equal(nep + 10, SessionUtil.FindPlayer().nep);
				Assert.Equal(2, (int)Account(game)["mailbox"][0]["mailboxNum"]);

				main.postBox.SendMessage("OnClickClose");
				Assert.False(main.postBox.gameObject.activeSelf);
				// One mail is still left, so closing the box keeps the new mark.
				Assert.True(main.buttonGroup.mailbox.newTag.activeSelf);
			}
		}

		[Fact]
		public void ADailyEventIsAnnouncedOnMainAndLeadsToItsScene()
		{
			using (var game = new Game())
			{
				long now = FunctionUtil.DateTimeToJavaTimeStamp(DateTime.Now);
				// The event began one hour ago (3 600 000 ms) and ends two hours from now (7 200
				// 000 ms).
				game.Server.State.Data["dailyEvent"] = Json.J("day", 1, "eventBeginDtm", now - 3600000L, "eventEndDtm", now + 7200000L, "eventType", "GROW");
				game.LogIn();
				var banner = UnityEngine.Object.FindObjectOfType<DailyEventBanner>();
				Assert.True(Wait(() => banner.childObject.activeSelf));
				Assert.Equal("DAILY_EVENT_GROW", banner.descLabel.text);
				// The time left is 7 200 000 ms less the seconds spent logging in, about 1 h 59
				// min 5x s, which is shown with the minutes cut off as "-01:59".
				Assert.Equal("-01:59", banner.timeLabel.text);

				Game.Panel.OnBackButtonPressed();
				var main = Assert.IsType<MainPanel>(Game.Panel);
				Assert.True(Wait(() => main.buttonGroup.grow.holdingEvent.activeSelf));

				banner.SendMessage("onClickBanner");
				Assert.Equal("DAILY_EVENT_GROW_POPUP", Message());
				TapOk();
				Assert.True(Wait(() => Application.loadedLevelName == "grow"));
			}
		}

		/// <summary>
		/// The tier-up costs 100. With 500 nep it succeeds, giving tier 2 and 400 nep; with 50 the
		/// game reports lack of nep and tier 1 and 50 nep stay.
		/// </summary>
		[Theory]
		[InlineData(500, 2)]
		[InlineData(50, 1)]
		public void MyInfoReportsAndSellsTheNextTier(int nep, int tier)
		{
			using (var game = new Game())
			{
				game.LogIn();
				Account(game)["player"]["tierUpEnable"] = true;
				Account(game)["player"]["nep"] = nep;
				var info = game.GoTo<MyInfoPanel>("myinfo");
				Assert.True(Wait(() => info.upgradeLabels.upgradePrice.text == "100"));
				Assert.Equal("5,000 ▶ [f9d762]6,000", info.upgradeLabels.nextTune.text);

				info.SendMessage("OnClickUpgrade");
				Assert.True(info.upgradePopup.activeSelf);
				info.SendMessage("OnClickOk");
				Assert.True(Wait(() => Message() == (tier == 1 ? "POPUP_LACK_OF_NEP" : "MYINFO_TIERUP")));
				if (tier == 2)
					Assert.True(game.Run(() => Game.AtMain));
				Assert.Equal(tier, (int)Account(game)["player"]["tier"]);
				// The expected nep is nep − (tier − 1) × 100: 500 − 100 = 400 for tier 2 and 50 −
				// 0 = 50 for tier 1.
				Assert.Equal(nep - (tier - 1) * 100, (int)Account(game)["player"]["nep"]);
			}
		}

		[Fact]
		public void SettingsToggleSoundLocallyAndPushOnTheServer()
		{
			using (var game = new Game())
			{
				game.LogIn();
				var config = OpenSettings(game);
				ConfigPanel.ConfigToggleButton all = config.toggleButtons.Single(b => b.key == "YARD_ALL");
				Assert.True(all.isChecked);

				config.SendMessage("OnClickBGM");
				// Background music is a local setting and does not touch the server's push record.
				Assert.False(Constant.Configuration("bgm"));
				Assert.False(config.toggleButtons.Single(b => b.key == "BGM").checkedMarker.activeSelf);

				JsonData push = Account(game)["push"];
				// Turning the "all" toggle off clears each of the four yard push flags on the
				// server.
				config.SendMessage("onClickTuneAll");
				Assert.False(all.isChecked);
				Assert.True(Wait(() => !(bool)push["tuneYardPush"] && !(bool)push["baitYardPush"]));
				Assert.False((bool)push["essenceYardPush"] || (bool)push["gatcharPointYardPush"]);

				// Turning one yard back on sets essenceYardPush and shows "all" as checked again,
				// while tuneYardPush stays off.
				config.SendMessage("onClickTune2");
				Assert.True(all.isChecked);
				Assert.True(Wait(() => (bool)push["essenceYardPush"]));
				Assert.False((bool)push["tuneYardPush"]);
			}
		}

		/// <summary>
		/// " abc1 " is trimmed, upper-cased and sent as coupon=ABC1, and the server answers
		/// NOT_FOUND_COUPON. An empty code is refused by the game, and UseCoupon is never
		/// requested.
		/// </summary>
		[Theory]
		[InlineData(" abc1 ", "NOT_FOUND_COUPON", "coupon=ABC1")]
		[InlineData("", "WRONG_COUPON", null)]
		public void ACouponIsSentUpperCaseAndTheAnswerShown(string coupon, string answer, string sent)
		{
			using (var game = new Game())
			{
				game.LogIn();
				var config = OpenSettings(game);
				var calls = new ConcurrentQueue<string>();
				// Every request the server handles from now on is recorded, so the coupon call can
				// be looked for afterwards.
				game.Server.Log = calls.Enqueue;

				config.SendMessage("onClickCoupon");
				CommonPopup popup = Manager.Popup("CouponPopup");
				Assert.True(popup.gameObject.activeSelf);
				popup.GetComponentInChildren<UIInput>().text = coupon;
				popup.OnClickOk();
				Assert.True(Wait(() => Message() == answer));
				// The space after the query ends the logged URL, so "coupon=ABC1" cannot match a
				// longer code. For the empty case the assertion checks that no UseCoupon request
				// was made at all.
				Assert.Equal(sent != null, calls.Any(c => c.Contains("/api/UseCoupon" + (sent == null ? "" : "?" + sent + " "))));
			}
		}

		[Fact]
		public void LogOutEndsTheSessionOnTheServerAndReturnsToLogin()
		{
			using (var game = new Game())
			{
				game.LogIn();
				string sid = PlayerPrefs.GetString("sid");
				var config = OpenSettings(game);
				// A guest cannot withdraw: the game refuses before asking the server.
				config.SendMessage("OnClickOhNo");
				Assert.Equal("GUEST_COULDNT_QUIT", Message());
				TapOk();

				config.SendMessage("OnClickLogout");
				Assert.True(game.Run(() => Application.loadedLevelName == "login"));
				Assert.False(PlayerPrefs.HasKey("sid"));
				Assert.Null(SessionUtil.FindPlayer());
				// The server issued a new sid, so the old session is over, while the account
				// itself is not withdrawn.
				Assert.NotEqual(sid, (string)Account(game)["sid"]);
				Assert.False((bool)Account(game)["withdrawn"]);
			}
		}

		[Fact]
		public void AGameAccountChangesItsPasswordInTheSettingsThenLogsInWithTheNewOneOnly()
		{
			using (var game = new Game())
			{
				game.LogIn();
				// A guest who registered an e-mail (RegisterPanel keeps it in tempEmail).
				Account(game)["loginId"] = "hunter@example.com";
				Account(game)["password"] = "secret";
				PlayerPrefs.SetString("tempEmail", "hunter@example.com");
				var config = OpenSettings(game);
				config.SendMessage("OnClickChangePassword");
				var panel = Assert.IsType<ChangePasswordPanel>(Game.Panel);
				// Three tries in order: an empty new password is refused locally, a wrong current
				// one by the server, and the right pair succeeds. The panel stays until the last
				// try.
				foreach (var (current, next, answer) in new[] { ("secret", "", "INPUT_PASSWORD"), ("wrong", "fresh", "WRONG_PASSWORD"), ("secret", "fresh", "CHANGE_PASSWORD_MSG_1") })
				{
					Assert.Same(panel, Game.Panel);
					panel.inputPassword.text = current;
					panel.inputNewPassword.text = next;
					panel.SendMessage("OnClickOK");
					Assert.True(Wait(() => Message() == answer));
					TapOk();
				}
				Assert.Same(config, Game.Panel);

				config.SendMessage("OnClickLogout");
				Assert.True(TapUntil(() => Game.Panel is SelectLoginMethodPanel));
				// After the change the old password goes back to the log-in choice and the new one
				// reaches the notices.
				foreach (string password in new[] { "secret", "fresh" })
				{
					var login = Show<LoginPanel>("Panel3_NeptuneLogin");
					login.inputEmail.text = "hunter@example.com";
					login.inputPassword.text = password;
					login.SendMessage("OnClickLogin");
					Assert.True(TapUntil(() => (password == "fresh" ? typeof(NoticePanel) : typeof(SelectLoginMethodPanel)).IsInstanceOfType(Game.Panel)));
				}
				Assert.Equal((string)Account(game)["sid"], PlayerPrefs.GetString("sid"));
			}
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void OhNoTwiceWithdrawsANaverPlayerOnceTheNaverLogOutSucceeds(bool android)
		{
			using (var game = new Game())
			{
				// Only on Android does the plug-in's log-out run and answer.
				if (android)
					Engine.Platform = RuntimePlatform.Android;
				game.LogIn();
				// A Naver member number makes the withdrawal go through the Naver log-out first.
				Constant.naverPlayer = new NaverPlayer { memberNo = "naver-1" };
				var config = OpenSettings(game);
				config.SendMessage("OnClickOhNo");
				Assert.Equal("CONFIRM_QUIT", Message());
				TapOk();
				Assert.Equal("CONFIRM_QUIT2", Message());
				TapOk();
				if (android)
					GameObject.Find("IAPobject").SendMessage("OnLogoutSuccess", "");
				// Off Android the plug-in never reports the log-out, so the game gives up with
				// ON_ERROR_QUIT, and the account and stored sid stay.
				Assert.True(Wait(() => android ? Application.loadedLevelName == "login" : Message() == "ON_ERROR_QUIT"));
				Assert.Equal(android, (bool)Account(game)["withdrawn"]);
				Assert.Equal(!android, PlayerPrefs.HasKey("sid"));
			}
		}

		[Fact]
		public void AnInquiryNeedsEveryFieldAndTheTermsThenReachesTheServer()
		{
			using (var game = new Game())
			{
				game.LogIn();
				var config = OpenSettings(game);
				config.SendMessage("onClickCustomer");
				var inquiry = Assert.IsType<InquiryPanel>(Game.Panel);
				Assert.StartsWith(SessionUtil.FindNick() + "\n", inquiry.inqInfo.text);
				Assert.EndsWith("\n1.0.0", inquiry.inqInfo.text);
				inquiry.SendMessage("OnClickTerm");
				var terms = Assert.IsType<TermsConditionsPanel>(Game.Panel);
				// Opened from the inquiry, the terms hide the first box, and agreeing returns to
				// the inquiry with no boxes ticked.
				Assert.False(terms.checkbox1.gameObject.activeSelf);
				terms.SendMessage("OnClickAgree");
				Assert.Same(inquiry, Game.Panel);

				inquiry.inqTitle.text = "Lost gem";
				// A body of spaces counts as empty and gives INQ_NEED_INPUT.
				inquiry.inqBody.text = "  ";
				inquiry.inqEmail.text = "hunter@example.com";
				inquiry.SendMessage("onClickRegister");
				Assert.Equal("INQ_NEED_INPUT", Message());
				TapOk();
				inquiry.inqBody.text = "My gem is gone.";
				inquiry.SendMessage("onClickRegister");
				Assert.Equal("INQ_NEED_TERM", Message());
				TapOk();
				inquiry.inqCheckbox.isChecked = true;
				inquiry.SendMessage("onClickRegister");
				Assert.True(Wait(() => Message() == "INQ_THANKYOU"));
				TapOk();
				Assert.Same(config, Game.Panel);

				// The sent inquiry is stored on the server as a request of type GAME with the body
				// text.
				JsonData request = game.Server.State.Data["customerRequests"][0];
				Assert.Equal("GAME", (string)request["type"]);
				Assert.Equal("My gem is gone.", (string)request["content"]);
			}
		}

		/// <summary>
		/// After 5 minutes nothing is checked and the settings stay. After 11 minutes the session
		/// check finds the stale sid and goes to login. After 100 minutes the game logs in again
		/// even with a valid sid, which is why that case keeps the sid.
		/// </summary>
		[Theory]
		[InlineData(5, "setup")]
		[InlineData(11, "login")]
		[InlineData(100, "login")]
		public void ResumingChecksTheSessionAfter10MinutesAndLogsInAgainAfter100(int minutes, string scene)
		{
			using (var game = new Game())
			{
				game.LogIn();
				// Away from main, whose feed asks the server all the time.
				OpenSettings(game);
				// The server let the session run out; only the 10-minute check asks.
				if (minutes < 100)
					Account(game)["sid"] = GameState.NewSid();
				Engine.ApplicationPause(true);
				// The pause is timed with the wall clock: its start is set back as if the minutes had passed.
				typeof(SceneManager).GetField("pauseTime", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Manager, DateTime.Now.AddMinutes(-minutes));
				Engine.ApplicationPause(false);
				// The result is not asserted: in the 5-minute case the scene never changes, and
				// the run just ends after 2 seconds.
				game.Run(() => Application.loadedLevelName != "setup", 2f);
				Assert.Equal(scene, Application.loadedLevelName);
			}
		}

		/// <summary>
		/// A stale stored sid makes the server refuse with code 2003, which AutoLogin passes to
		/// onFail. An empty sid gives onFail the code 0.
		/// </summary>
		[Theory]
		[InlineData("stale", 2003)]
		[InlineData("", 0)]
		public void AutoLoginPassesTheLogInErrorCodeToOnFail(string sid, int code)
		{
			using (var game = new Game())
			{
				game.LogIn();
				PlayerPrefs.SetString("sid", sid);
				int? failed = null;
				// A success would set -1, which would fail the Assert.Equal below.
				Manager.StartCoroutine(Manager.LoginManager.AutoLogin(null, status => failed = -1, c => failed = c));
				Assert.True(Wait(() => failed != null));
				Assert.Equal(code, failed);
			}
		}

		[Fact]
		public void TheLogInChecksumIsTheSha1OfPrefixMemberTypeAndMN()
		{
			// The expected hash leaves deviceId out, so only the prefix, the member number and the
			// login type feed the checksum.
			LoginForm form = LoginManager.ProcessChecksum(new LoginForm { memberNum = "100001", loginType = "TEMP", deviceId = "device" });
			byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes("LOGIN_CHECKSUM_PREFIX_PLACEHOLDER|100001|TEMP"));
			Assert.Equal(Convert.ToHexString(hash).ToLowerInvariant(), form.checkSum);
			// Changing only the login type from TEMP to NAVER changes the checksum.
			Assert.NotEqual(form.checkSum, LoginManager.ProcessChecksum(new LoginForm { memberNum = "100001", loginType = "NAVER" }).checkSum);
		}

		/// <summary>
		/// With COMPLETE the money stays 300 and 10. With GATCHAR the gatcharPoint becomes 0. With
		/// DECK the essence is raised to maxEssence 3000 and the gatcharPoint becomes 100.
		/// </summary>
		[Theory]
		[InlineData(TutorialStatus.COMPLETE, 300, 10)]
		[InlineData(TutorialStatus.GATCHAR, 0, 10)]
		[InlineData(TutorialStatus.DECK, 100, 3000)]
		public void SavePlayerDecodesTheNicknameAndFixesTutorialMoney(TutorialStatus status, int gatcharPoint, int essence)
		{
			using (var game = new Game())
			{
				game.LogIn();
				// The nickname is sent Base64-encoded, and SavePlayer stores it decoded.
				SessionUtil.SavePlayer(new Player
				{
					nickname = Convert.ToBase64String(Encoding.UTF8.GetBytes("헌터")), tutorialStatus = status,
					gatcharPoint = 300, essence = 10, maxEssence = 3000,
				});
				Player player = SessionUtil.FindPlayer();
				Assert.Equal("헌터", player.nickname);
				Assert.Equal(gatcharPoint, player.gatcharPoint);
				Assert.Equal(essence, player.essence);
			}
		}

		[Fact]
		public void AMonsterCaughtElsewhereReloadsTheInventoryOnTheNextAnswer()
		{
			using (var game = new Game())
			{
				game.LogIn();
				Assert.Equal(4, InventoryData.Inventory.monsters.Count);
				// A fifth monster added on the server only; the game learns of it from the next
				// answer it receives.
				Account(game)["monsters"].Add(game.Server.State.Monster(5, null, 0));
				game.GoTo<ConfigPanel>("setup");
				Assert.True(Wait(() => InventoryData.Inventory.monsters.Count == 5));
			}
		}
	}
}
