// Stand-in for the game server's API methods: one answer per ApiRequestFactory method, each result
// in the shape of the model type the client parses it into (src/Zenrilin/Model). It keeps the
// state its answers show (nickname, terms flag, sold monsters, stage results, purchases paid in
// game money) and applies no game rules beyond that. Purchases with real money are never paid.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using LitJson;

namespace StandIn.Server
{
	/// <summary>An error answer: a code other than 200 with its message.</summary>
	public class ApiError : Exception
	{
		public readonly int Code;

		public ApiError(int code, string message) : base(message)
		{
			Code = code;
		}
	}

	/// <summary>One API call: its method name, arguments, the caller's account (found by the SID
	/// header) and the inventory changes to send back as modifyData.</summary>
	public class Call
	{
		public readonly GameServer Server;
		public readonly string Name;
		public readonly NameValueCollection Query;
		public readonly JsonData Body;
		public JsonData Account;
		public JsonData Modify;

		public Call(GameServer server, string name, NameValueCollection query, string body, string sid)
		{
			Server = server;
			Name = name;
			Query = query;
			if (!string.IsNullOrEmpty(body) && (body.TrimStart().StartsWith("{") || body.TrimStart().StartsWith("[")))
				Body = JsonMapper.ToObject(body);
			Account = server.State.FindBySid(sid);
		}

		public GameState State
		{
			get { return Server.State; }
		}

		public JsonData Player
		{
			get { return Account["player"]; }
		}

		/// <summary>A scalar argument from the query string, else a field of the JSON body.</summary>
		public string Str(string key)
		{
			string value = Query[key];
			if (value == null && Body != null && Body.IsObject && Body.ContainsKey(key) && Body[key] != null)
				value = Body[key].ToString();
			return value;
		}

		public int Int(string key)
		{
			string value = Str(key);
			return string.IsNullOrEmpty(value) ? 0 : int.Parse(value);
		}

		public long Long(string key)
		{
			string value = Str(key);
			return string.IsNullOrEmpty(value) ? 0 : long.Parse(value);
		}

		public bool Bool(string key)
		{
			return string.Equals(Str(key), "true", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>A list argument: the repeated query key.</summary>
		public List<long> Longs(string key)
		{
			var list = new List<long>();
			string[] values = Query.GetValues(key);
			if (values != null)
				foreach (string value in values)
					list.Add(long.Parse(value));
			return list;
		}

		/// <summary>Adds an item to one list of modifyData (insertMonsters, deleteGemNums, ...).</summary>
		public void Changed(string list, object item)
		{
			if (Modify == null)
				Modify = Json.J();
			if (!Modify.ContainsKey(list))
				Modify[list] = Json.List();
			Modify[list].Add(Json.Of(item));
		}
	}

	public static class GameApi
	{
		// Methods that answer without a session: the log-in steps, the terms and their agreement, which
		// the client sends before its first log-in.
		static readonly HashSet<string> Open = new HashSet<string>
		{
			"MN", "Login", "AutoLogin", "Join", "CheckId", "CancelWithdraw", "ResetPassword", "GetTerms", "AgreeTerm",
		};

		static readonly Dictionary<string, Func<Call, object>> Methods = new Dictionary<string, Func<Call, object>>();

		/// <summary>The envelope for a call: {code, msg, result, modifyData, dailyEvent}.</summary>
		public static JsonData Answer(Call call)
		{
			Func<Call, object> method;
			int code = 200;
			string msg = "OK";
			object result = null;
			if (!Methods.TryGetValue(call.Name, out method))
			{
				code = 404;
				msg = "No such API method: " + call.Name;
			}
			else if (call.Account == null && !Open.Contains(call.Name))
			{
				code = 300;
				msg = "ACCESS_DENIED";
			}
			else
			{
				try
				{
					result = method(call);
				}
				catch (ApiError e)
				{
					code = e.Code;
					msg = e.Message;
				}
				catch (Exception e)
				{
					code = 500;
					msg = e.GetType().Name + ": " + e.Message;
				}
			}
			// The day's event, when the state holds one ("dailyEvent", a DailyEvent), goes with every answer.
			JsonData envelope = Json.J("code", code, "msg", msg, "modifyData", call.Modify,
				"dailyEvent", call.State.Data.ContainsKey("dailyEvent") ? call.State.Data["dailyEvent"] : null);
			// No result is left out rather than sent as null, which a value-type T cannot take.
			if (result != null)
				envelope["result"] = Json.Of(result);
			return envelope;
		}

		static void On(string name, Func<Call, object> method)
		{
			Methods[name] = method;
		}

		static JsonData Item(JsonData list, string key, long value)
		{
			foreach (JsonData item in list)
				if ((long)item[key] == value) return item;
			throw new ApiError(800, "No item " + key + " " + value);
		}

		static void Pay(Call c, JsonData product, int count)
		{
			Charge(c, (string)product["priceMoneyType"], (int)product["price"] * count);
		}

		static void Charge(Call c, string moneyType, int amount)
		{
			if (!GameState.HasMoney(c.Account, moneyType, amount))
				throw new ApiError(800, "NOT_ENOUGH_MONEY");
			GameState.AddMoney(c.Account, moneyType, -amount);
		}

		static JsonData LoginResult(JsonData account)
		{
			return Json.J("memberNum", (string)account["memberNum"], "sid", (string)account["sid"],
				"status", GameState.Status(account), "guestId", (string)account["memberNum"]);
		}

		/// <summary>The player's log-in account becomes the call's account, so the answer carries its
		/// Player header.</summary>
		static JsonData LogIn(Call c, JsonData account)
		{
			if ((bool)account["withdrawn"])
				throw new ApiError(2005, "USER_DELETED");
			c.Account = account;
			account["updateDtm"] = Json.Now();
			return LoginResult(account);
		}

		static string DeckName(string deckType)
		{
			// The client sends DeckType.ToString(); aliases of one value name the same deck.
			if (deckType == "ONE") return "COMBAT1";
			if (deckType != null && deckType.StartsWith("ATTACH_")) return "COMBAT" + deckType.Substring(7);
			return deckType;
		}

		static JsonData Home(Call c, JsonData reward)
		{
			JsonData notices = c.State.Notices();
			return Json.J(
				"playerDailyReward", reward, "notices", notices, "newNotice", notices.Count > 0, "newMonster", false,
				"gatcharEvent", false, "shopEvent", false, "themeEvent", false, "remainDailyMissionCount", (int)c.Account["dailyMission"]["remainMissionCount"],
				"newCollectionMonster", false, "newArrivalMail", c.Account.ContainsKey("mailbox") && c.Account["mailbox"].Count > 0, "emergencyDailyMission", false, "yardFull", false,
				"playableTheme", c.State.Theme(c.Account, (int)c.Player["recentThemeNum"]), "stageNum", (int)c.Player["recentStageNum"],
				"newRecommenderCompensation", false, "approchAchievement", false, "onTimeEventReward", false,
				"essenceDungeonPlayCount", (int)c.Account["essenceDungeon"]["playCount"], "hole", c.State.Hole(),
				"tierUpComplete", false, "reviveEnable", false, "reviveCost", Json.List(), "reincarnation", false);
		}

		/// <summary>The first call of a day with isLogin pays the attendance reward (100 tune) once.</summary>
		static JsonData DailyReward(Call c, bool isLogin)
		{
			string today = DateTime.Now.ToString("yyyy-MM-dd");
			var todayReward = Json.J("moneyType", "TUNE", "amount", 100, "monster", null);
			string rewardType = "ALREADY_TODAY_REWARDED";
			if (isLogin && (string)c.Account["lastDailyReward"] != today)
			{
				c.Account["lastDailyReward"] = today;
				c.Account["dailyRewardDays"] = (int)c.Account["dailyRewardDays"] + 1;
				GameState.AddMoney(c.Account, "TUNE", 100);
				rewardType = "BREAK_CONTINUE_ATTEND";
			}
			return Json.J("dayCount", (int)c.Account["dailyRewardDays"], "breakDayCount", 0, "rewardType", rewardType,
				"todayReward", todayReward, "tomorrowReward", Json.J("moneyType", "TUNE", "amount", 100, "monster", null),
				"accumulateReward", null);
		}

		static JsonData Inventory(Call c)
		{
			return Json.J("playerNum", (int)c.Player["playerNum"], "monsters", c.Account["monsters"], "baits", c.Account["baits"],
				"playerGems", c.Account["gems"], "gemList", Json.J(), "gemUsedSlot", 0);
		}

		/// <summary>What the yards hold: the production waiting in each money yard, the bait
		/// yard's bait and state (NOT_PRODUCT, PRODUCT or COMPLETE), whether the worker gacha can be
		/// pulled and the yard its buff is on. Nothing is produced here over time; gathering moves
		/// what is held to the player.</summary>
		static JsonData YardState(JsonData account)
		{
			if (!account.ContainsKey("yard"))
				account["yard"] = Json.J("TUNE", 0, "ESSENCE", 0, "GATCHAR_POINT", 0, "baitNum", 0, "baitState", "NOT_PRODUCT",
					"gatcharAvailable", false, "buff", null);
			return account["yard"];
		}

		static JsonData YardDetail(int maxProduction, string deckType, JsonData account)
		{
			var deck = Json.List();
			foreach (JsonData m in account["monsters"])
				foreach (JsonData d in m["monsterDecks"])
					if ((string)d["deckType"] == deckType) deck.Add(m);
			string yardType = deckType.Substring(0, deckType.Length - "_YARD".Length);
			JsonData state = YardState(account);
			double production = state.ContainsKey(yardType) ? (int)state[yardType] : 0;
			JsonData buff = state["buff"] != null && (string)state["buff"] == yardType ? YardBuff(yardType) : null;
			return Json.J("currentProduction", production, "buffedProduction", 0, "maxProduction", maxProduction, "maxDeckCost", 20,
				"defaultProductivityPerSec", 0.0, "productivityPerSec", 0.0, "deckMonsters", deck, "buffEndDtm", 0L,
				"productivityPerSecBuffed", 0.0, "productivityPerSecSkilled", 0.0, "buffRemainSec", buff == null ? 0 : 600, "buff", buff);
		}

		static JsonData YardBuff(string yardType)
		{
			return Json.J("buffNum", 1, "buffName", "Busy " + yardType.ToLower() + " workers", "buffDescription", "The workers of the yard hurry.",
				"yardType", yardType, "buffType", "PRODUCTIVITY");
		}

		static JsonData Yard(Call c)
		{
			JsonData state = YardState(c.Account);
			int baitNum = (int)state["baitNum"];
			string baitState = (string)state["baitState"];
			return Json.J(
				"tuneYard", YardDetail((int)c.Player["maxYardTune"], "TUNE_YARD", c.Account),
				"essenceYard", YardDetail((int)c.Player["maxYardEssence"], "ESSENCE_YARD", c.Account),
				"gatcharPointYard", YardDetail((int)c.Player["maxYardGatcharPoint"], "GATCHAR_POINT_YARD", c.Account),
				"baitYard", Json.J("baitNum", baitNum, "baitName", baitNum == 0 ? "" : "Bait " + baitNum, "baitDescription", "",
					"deckMonsters", YardDetail(0, "BAIT_YARD", c.Account)["deckMonsters"],
					"currentProduction", baitState == "COMPLETE" ? 3.0 : 0.0, "maxProduction", baitNum == 0 ? 0 : 3, "productionTime", 60, "baitProductionEndDtm", 0L,
					"baitProductState", baitState, "doubleProduct", false, "baitProductionRemainSec", baitState == "PRODUCT" ? 3600 : 0),
				"freeGatchar", false, "gatcharAvailable", (bool)state["gatcharAvailable"],
				"yardBuff", state["buff"] == null ? null : YardBuff((string)state["buff"]), "yardGatcharResult", null,
				"productionUpdateDtm", Json.Now(), "gatcharFee", 10, "freeGatcharRequiredSec", 3600, "buffRemainSec", state["buff"] == null ? 0 : 600);
		}

		/// <summary>A friend of the list; leftTime: the minutes until a free gacha can be sent to
		/// the friend again, a day after the last one.</summary>
		static JsonData Friend(JsonData account, JsonData entry)
		{
			JsonData p = account["player"];
			string status = (string)entry["status"];
			long sent = entry.ContainsKey("gachaSentDtm") ? (long)entry["gachaSentDtm"] : 0L;
			long leftTime = Math.Max(0L, (sent + 24L * 60 * 60 * 1000 - Json.Now()) / (60 * 1000));
			return Json.J("playerNum", (int)p["playerNum"], "requestNum", 0, "pend", status == "NORMAL" ? 1 : 0, "leftTime", leftTime,
				"nickname", (string)p["nickname"], "createDtm", Json.Now(), "updateDtm", (long)account["updateDtm"], "recommend", true,
				"reviveCount", 0, "status", status);
		}

		static JsonData FriendEntry(Call c, int playerNum)
		{
			foreach (JsonData f in c.Account["friends"])
				if ((int)f["playerNum"] == playerNum) return f;
			return null;
		}

		static void SetFriend(JsonData account, int playerNum, string status)
		{
			JsonData friends = account["friends"];
			for (int i = 0; i < friends.Count; i++)
				if ((int)friends[i]["playerNum"] == playerNum)
				{
					if (status == null) ((IList)friends).RemoveAt(i);
					else friends[i]["status"] = status;
					return;
				}
			if (status != null)
				friends.Add(Json.J("playerNum", playerNum, "status", status));
		}

		static JsonData Recommends(Call c, string nickname, string searchType)
		{
			var list = Json.List();
			foreach (JsonData account in c.State.Data["accounts"])
			{
				JsonData p = account["player"];
				if (account == c.Account || !(bool)account["characterCreated"] || FriendEntry(c, (int)p["playerNum"]) != null) continue;
				if (nickname != null && ((string)p["nickname"]).IndexOf(nickname, StringComparison.OrdinalIgnoreCase) < 0) continue;
				list.Add(Json.J("playerNum", (int)p["playerNum"], "nickname", (string)p["nickname"], "updateDtm", (long)account["updateDtm"],
					"recommend", true, "reviveCount", 0, "searchType", searchType));
			}
			return list;
		}

		// The daily mission rewards of each grade (1 to 3) are at these points, 10 NEP a grade each;
		// a refresh of the missions to take costs 10 NEP.
		static readonly int[] RewardPoints = { 10, 20, 30 };
		const int MaxMissionGrade = 3, MissionRefreshPrice = 10;

		/// <summary>A reward of the grade; "reward" tells that it can be taken now: it is of the
		/// player's grade, its points are reached and it is not taken yet.</summary>
		static JsonData DailyMissionReward(JsonData mission, int grade, int requiredPoint)
		{
			bool taken = false;
			foreach (JsonData point in mission["taken"])
				taken |= (int)point == requiredPoint;
			bool reward = grade == (int)mission["grade"] && (int)mission["rewardPoint"] >= requiredPoint && !taken;
			return Json.J("missionGrade", grade, "requiredPoint", requiredPoint, "amount", 10 * grade, "monster", null, "reward", reward);
		}

		static JsonData DailyMissionRewards(JsonData mission, int grade)
		{
			var rewards = Json.List();
			foreach (int point in RewardPoints)
				rewards.Add(DailyMissionReward(mission, grade, point));
			return rewards;
		}

		/// <summary>The player's daily missions: the last reward reached and the next one.</summary>
		static JsonData DailyMissions(Call c)
		{
			JsonData mission = c.Account["dailyMission"];
			int grade = (int)mission["grade"], points = (int)mission["rewardPoint"];
			JsonData current = null, next = null;
			foreach (JsonData reward in DailyMissionRewards(mission, grade))
			{
				if ((int)reward["requiredPoint"] <= points) current = reward;
				else if (next == null) next = reward;
			}
			return Json.J("playerDailyMissions", mission["missions"], "currentReward", current, "nextReward", next,
				"currentGradeRewards", DailyMissionRewards(mission, grade), "dailyMissionGradeUp", (bool)mission["gradeUp"],
				"missionGrade", grade, "maxRewardPoint", RewardPoints[RewardPoints.Length - 1], "rewardPoint", points,
				"missionCount", (int)mission["missionCount"], "remainMissionCount", (int)mission["remainMissionCount"], "refreshPrice", MissionRefreshPrice);
		}

		static JsonData DailyMission(Call c, string status)
		{
			foreach (JsonData m in c.Account["dailyMission"]["missions"])
				if ((long)m["num"] == c.Long("missionNum") && (string)m["status"] == status) return m;
			throw new ApiError(800, "NO_SUCH_MISSION");
		}

		// The report's level groups; here each covers ten levels, the last one the rest.
		static readonly string[] LevelBands = { "FIRST", "SECOND", "THIRD", "FOURTH", "FIFTH", "SIXTH" };

		/// <summary>The player's monsters counted by one of their values: every key present, other
		/// values (aliases such as grade "R") under their own name.</summary>
		static JsonData Counts(JsonData account, Func<JsonData, string> value, params string[] keys)
		{
			JsonData counts = Json.J();
			foreach (string key in keys)
				counts[key] = 0;
			foreach (JsonData monster in account["monsters"])
			{
				string key = value(monster);
				counts[key] = (counts.ContainsKey(key) ? (int)counts[key] : 0) + 1;
			}
			return counts;
		}

		const int EssenceDungeonPlays = 3;

		/// <summary>The essence dungeon ranking (Ranking, Model/Ranking.cs): the best ranked run of
		/// each player (of the player and the friends only, when friendsOnly), best score first.</summary>
		static List<JsonData> Rankings(Call c, bool friendsOnly)
		{
			var list = new List<JsonData>();
			foreach (JsonData account in c.State.Data["accounts"])
			{
				JsonData run = account["essenceDungeon"], p = account["player"];
				JsonData friend = FriendEntry(c, (int)p["playerNum"]);
				if (!(bool)run["ranked"] || (friendsOnly && account != c.Account && (friend == null || (string)friend["status"] != "NORMAL"))) continue;
				list.Add(Json.J("playerNum", (int)p["playerNum"], "nickname", (string)p["nickname"], "rank", 0, "score", (int)run["score"],
					"level", (int)run["level"], "playTime", (double)run["playTime"], "createDtm", Json.Now(), "reviveCount", (int)p["reviveCount"]));
			}
			list.Sort((x, y) => (int)y["score"] - (int)x["score"]);
			for (int i = 0; i < list.Count; i++)
				list[i]["rank"] = i + 1;
			return list;
		}

		static JsonData Ranking(Call c)
		{
			JsonData run = c.Account["essenceDungeon"];
			int myRank = 0;
			var rankings = Rankings(c, false);
			foreach (JsonData r in rankings)
				if ((int)r["playerNum"] == (int)c.Player["playerNum"]) myRank = (int)r["rank"];
			return Json.J("rankings", Json.Items(rankings), "possiblePlayCount", (int)run["playCount"], "maxPlayCount", EssenceDungeonPlays,
				"myRank", myRank, "scrore", (int)run["score"], "level", (int)run["level"], "predictRewardEssence", 0,
				"playTime", (double)run["playTime"], "possibleCombat", true);
		}

		/// <summary>The account's mail (MailboxItem, and the baitNum of its baits).</summary>
		static JsonData Mailbox(Call c)
		{
			if (!c.Account.ContainsKey("mailbox"))
				c.Account["mailbox"] = Json.List();
			return c.Account["mailbox"];
		}

		const int RaidNepPoint = 10, RaidMinDamage = 100;

		/// <summary>The raid running now (a new one after the last has ended for an hour).</summary>
		static JsonData Raid(Call c)
		{
			JsonData data = c.State.Data;
			if (!data.ContainsKey("raid") || (long)data["raid"]["endDtm"] + 3600L * 1000 < Json.Now())
				data["raid"] = Json.J("statusNum", (int)c.State.NextNum(), "monsterNum", 1, "monsterHp", 100000L, "monsterAp", 100,
					"damage", 0L, "healHp", 0, "raidStatus", "RUNNING", "endDtm", Json.Now() + 3600L * 1000);
			return data["raid"];
		}

		static JsonData RaidRunningStatus(JsonData raid, int joins)
		{
			return Json.J("statusNum", (int)raid["statusNum"], "monsterNum", (int)raid["monsterNum"], "monsterHp", (long)raid["monsterHp"],
				"monsterAp", (int)raid["monsterAp"], "joinCount", joins, "damage", (int)(long)raid["damage"], "healHp", (int)raid["healHp"],
				"raidStatus", (string)raid["raidStatus"]);
		}

		/// <summary>A player's attempts at the raid running now and whether the reward is taken.</summary>
		static JsonData RaidEntry(Call c, JsonData account)
		{
			int statusNum = (int)Raid(c)["statusNum"];
			if (!account.ContainsKey("raid") || (int)account["raid"]["statusNum"] != statusNum)
				account["raid"] = Json.J("statusNum", statusNum, "attempts", Json.List(), "rewarded", false);
			return account["raid"];
		}

		/// <summary>A PlayerRaidHistory of the player's attempts so far, under an attempt's number.</summary>
		static JsonData RaidSummary(Call c, JsonData entry, int raidHistoryNum)
		{
			int damage = 0;
			foreach (JsonData a in entry["attempts"]) damage += (int)a["raidDamage"];
			return Json.J("raidHistoryNum", raidHistoryNum, "raidStatusNum", (int)entry["statusNum"], "playerNum", (int)c.Player["playerNum"],
				"raidDamage", damage, "joinCount", entry["attempts"].Count, "raidStatus", (string)Raid(c)["raidStatus"]);
		}

		/// <summary>The player's friends who have joined the raid.</summary>
		static List<JsonData> RaidFriends(Call c)
		{
			var list = new List<JsonData>();
			foreach (JsonData f in c.Account["friends"])
			{
				JsonData other = c.State.FindByPlayerNum((int)f["playerNum"]);
				if ((string)f["status"] == "NORMAL" && other != null && RaidEntry(c, other)["attempts"].Count > 0) list.Add(other);
			}
			return list;
		}

		/// <summary>Each friend in the raid adds 5 percent to the HP and the attack power.</summary>
		static JsonData RaidFriendBonus(Call c)
		{
			double bonus = 5.0 * RaidFriends(c).Count;
			return Json.J("addAttackPower", bonus, "addHp", bonus);
		}

		/// <summary>The player's place by damage among the players of the raid (0 before joining),
		/// and the share of the players up to that place in percent.</summary>
		static JsonData RaidRank(Call c)
		{
			var damages = new List<(int damage, bool mine)>();
			foreach (JsonData account in c.State.Data["accounts"])
			{
				JsonData entry = RaidEntry(c, account);
				if (entry["attempts"].Count == 0) continue;
				int damage = 0;
				foreach (JsonData a in entry["attempts"]) damage += (int)a["raidDamage"];
				damages.Add((damage, account == c.Account));
			}
			damages.Sort((x, y) => y.damage - x.damage);
			int rank = damages.FindIndex(d => d.mine) + 1;
			return Json.J("rank", (long)rank, "persent", damages.Count == 0 ? 0.0 : 100.0 * rank / damages.Count, "cutLineDamages", Json.List());
		}

		/// <summary>The reward line of a rank: 1, 2-10, 11-50, then the top 1, 5, 8, 10, 20, ... 100 percent.</summary>
		static int RaidRankLine(JsonData rank)
		{
			long place = (long)rank["rank"];
			if (place == 1) return 0;
			if (place <= 10) return 1;
			if (place <= 50) return 2;
			double[] shares = { 1, 5, 8, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100 };
			int line = 0;
			while (line < shares.Length - 1 && (double)rank["persent"] > shares[line]) line++;
			return 3 + line;
		}

		/// <summary>The raid rewards (RaidRewardComtable): one row for each share of HP left (10, 30, 50
		/// and 100 percent), the NEP of each of the 16 rank lines.</summary>
		static JsonData RaidRewardTable()
		{
			var rows = Json.List();
			int[] leftHp = { 10, 30, 50, 100 };
			for (int row = 0; row < leftHp.Length; row++)
			{
				JsonData line = Json.J("leftHp", leftHp[row]);
				for (int level = 1; level <= 16; level++)
					line["comLevel" + level] = (17 - level) * (4 - row) * 5;
				rows.Add(line);
			}
			return rows;
		}

		/// <summary>New monsters from a gacha, added to the inventory and sent as insertMonsters.</summary>
		static JsonData GachaMonsters(Call c, int count)
		{
			var results = Json.List();
			var random = new Random();
			for (int i = 0; i < count; i++)
			{
				JsonData monster = c.State.Monster(random.Next(1, GameState.SpeciesCount + 1), null, 0);
				monster["newCollected"] = true;
				c.Account["monsters"].Add(monster);
				c.Changed("insertMonsters", monster);
				results.Add(Json.J("resultMonster", monster, "resultMoneyAmount", 0, "resultBaitAmount", 0));
			}
			return results;
		}

		static JsonData GachaGems(Call c, int count)
		{
			var results = Json.List();
			for (int i = 0; i < count; i++)
			{
				JsonData gem = c.State.Gem(1, 1, 1, "HP +##", 5.0);
				c.Account["gems"].Add(gem);
				c.Changed("insertGems", gem);
				results.Add(Json.J("resultGem", gem, "resultMoneyAmount", 0, "resultBaitAmount", 0));
			}
			return results;
		}

		/// <summary>Adds baits of one kind: more of a bait already held, else a new entry.</summary>
		static void AddBaits(Call c, int baitNum, int amount)
		{
			foreach (JsonData bait in c.Account["baits"])
				if ((int)bait["baitNum"] == baitNum)
				{
					bait["amount"] = (int)bait["amount"] + amount;
					c.Changed("modifyBaits", bait);
					return;
				}
			JsonData added = c.State.Bait(baitNum, amount);
			c.Account["baits"].Add(added);
			c.Changed("insertBaits", added);
		}

		/// <summary>The fee table of grow and upgrade (InventoryFee, Model/InventoryFee.cs).</summary>
		static JsonData InventoryFee()
		{
			return Json.J(
				"growBaseFee", 10, "growMoneyType", "ESSENCE",
				"normalUpgradeFee", Json.J("R1", 100, "R2", 200, "R3", 300, "R4", 400, "R5", 500), "normalUpgradeMoneyType", "ESSENCE",
				"premiumUpgradeBaseFee", Json.J("R1", Json.J("D", 10, "C", 10, "B", 10, "A", 10, "S", 10), "R2", Json.J("D", 20, "C", 20, "B", 20, "A", 20, "S", 20),
					"R3", Json.J("D", 30, "C", 30, "B", 30, "A", 30, "S", 30), "R4", Json.J("D", 40, "C", 40, "B", 40, "A", 40, "S", 40),
					"R5", Json.J("D", 50, "C", 50, "B", 50, "A", 50, "S", 50)),
				"premiumUpgradeSubtractionFee", Json.J("R1", 1, "R2", 2, "R3", 3, "R4", 4, "R5", 5),
				"premiumUpgradeBonusRate", Json.J("D", 0, "C", 5, "B", 10, "A", 15, "S", 20), "premiumUpgradeMoneyType", "NEP");
		}

		// The grades from the lowest up; "R" names grade B.
		static readonly string[] Grades = { "D", "C", "B", "A", "S" };

		static string Grade(JsonData monster)
		{
			return (string)monster["monsterGrade"] == "R" ? "B" : (string)monster["monsterGrade"];
		}

		/// <summary>The source monsters of a grow or upgrade.</summary>
		static List<JsonData> Sources(Call c)
		{
			var sources = new List<JsonData>();
			foreach (long num in c.Longs("sourcePlayerMonsterNums"))
				sources.Add(Item(c.Account["monsters"], "playerMonsterNum", num));
			return sources;
		}

		// The fee to take a gem out, by gem level 1 to 8 (Gem.gemRemoveInfo), and the price of a gem sold.
		static readonly int[] GemRemoveFees = { 200, 400, 1000, 2000, 50, 100, 170, 250 };
		const int GemSellPrice = 50;

		static void RemoveMonster(Call c, long playerMonsterNum)
		{
			JsonData monster = Item(c.Account["monsters"], "playerMonsterNum", playerMonsterNum);
			((IList)c.Account["monsters"]).Remove(monster);
			c.Changed("deleteMonsterNums", playerMonsterNum);
		}

		static GameApi()
		{
			// Log-in, account and terms.
			On("MN", c => "");
			On("Login", c =>
			{
				string memberNum = c.Str("memberNum");
				bool naver = c.Str("loginType") == "NAVER";
				JsonData account = naver ? c.State.Find("naverMemberNo", memberNum) : c.State.Find("memberNum", memberNum);
				// A game account (LoginPanel) is the one Join stored with that id and password.
				if (c.Str("id") != null)
				{
					account = c.State.Find("loginId", c.Str("id"));
					if (account == null || (string)account["password"] != c.Str("password"))
						throw new ApiError(2003, "WRONG_ID_OR_PASSWORD");
				}
				if (account == null)
				{
					account = c.State.CreateAccount();
					if (naver) account["naverMemberNo"] = memberNum;
				}
				account["sid"] = GameState.NewSid();
				return LogIn(c, account);
			});
			On("AutoLogin", c =>
			{
				JsonData account = c.State.FindBySid(c.Str("otp"));
				// 2001 is the client's wrong-checksum code; a session nobody holds is no such user.
				if (account == null)
					throw new ApiError(2003, "NO_SUCH_USER");
				return LogIn(c, account);
			});
			On("Join", c =>
			{
				if (c.State.Find("loginId", c.Str("id")) != null)
					throw new ApiError(2002, "ID_ALREADY_USED");
				JsonData account = c.State.CreateAccount();
				account["loginId"] = c.Str("id");
				account["password"] = c.Str("password");
				// A joined account has no character yet: RegisterPanel reads that as NONE.
				JsonData result = LogIn(c, account);
				result["status"] = "NONE";
				return result;
			});
			On("CheckId", c => c.State.Find("loginId", c.Str("id")) == null);
			On("CancelWithdraw", c =>
			{
				JsonData account = c.State.Find("naverMemberNo", c.Str("memberNum")) ?? c.State.Find("memberNum", c.Str("memberNum"));
				if (account == null)
					throw new ApiError(2003, "NO_SUCH_USER");
				account["withdrawn"] = false;
				account["sid"] = GameState.NewSid();
				return LogIn(c, account);
			});
			On("Switch", c =>
			{
				c.Account["naverMemberNo"] = c.Str("naverMemberNum");
				return LoginResult(c.Account);
			});
			On("ResetPassword", c => null);
			On("ChangePassword", c =>
			{
				if ((string)c.Account["password"] != c.Str("passwd"))
					throw new ApiError(2003, "WRONG_PASSWORD");
				c.Account["password"] = c.Str("newPasswd");
				return null;
			});
			On("GetTerms", c =>
			{
				if (!c.State.Data.ContainsKey("terms"))
					c.State.Data["terms"] = Json.J("useTermContent", "Terms of use of the stand-in server.",
						"personTermContent", "The stand-in server keeps the accounts in its state file only.");
				return c.State.Data["terms"];
			});
			On("AgreeTerm", c =>
			{
				if (c.Account != null) c.Account["termAgreed"] = true;
				return true;
			});
			On("CheckSID", c => true);
			On("Logout", c =>
			{
				c.Account["sid"] = GameState.NewSid();
				c.Account = null;
				return true;
			});
			On("Withdraw", c =>
			{
				c.Account["withdrawn"] = true;
				c.Account["sid"] = GameState.NewSid();
				c.Account = null;
				return null;
			});
			On("CheckNickname", c =>
			{
				string nick = c.Str("nickname") ?? "";
				if (nick.Trim().Length == 0 || nick.Length > 12)
					throw new ApiError(2500, "BAD_NICKNAME");
				foreach (JsonData account in c.State.Data["accounts"])
					if (account != c.Account && (string)account["player"]["nickname"] == nick)
						throw new ApiError(2502, "DUPLICATED_NICKNAME");
				return true;
			});
			On("CreateCharacter", c =>
			{
				Methods["CheckNickname"](c);
				string recommender = c.Str("recommender");
				if (!string.IsNullOrEmpty(recommender))
				{
					bool found = false;
					foreach (JsonData account in c.State.Data["accounts"])
						found |= (string)account["player"]["nickname"] == recommender;
					if (!found) throw new ApiError(2503, "RECOMMENDER_NOT_FOUND");
				}
				c.Player["nickname"] = c.Str("nickname");
				c.Account["characterCreated"] = true;
				foreach (JsonData account in c.State.Data["accounts"])
					if (!string.IsNullOrEmpty(recommender) && (string)account["player"]["nickname"] == recommender)
						account["recommendCount"] = (int)account["recommendCount"] + 1;
				return true;
			});
			On("TutorialStatus", c =>
			{
				c.Player["tutorialStatus"] = c.Str("tutorialStatus");
				return true;
			});
			// The first fight's damage help shows until the client reports it seen.
			On("DamageTutorialEnd", c =>
			{
				c.Account["damageTutorialEnded"] = true;
				return true;
			});

			// Start-up, home and notices.
			// The image notices kept in the state under "imagePopupNotices"; none unless set.
			On("GetImagePopupNotice", c => c.State.Data.ContainsKey("imagePopupNotices") ? c.State.Data["imagePopupNotices"] : Json.List());
			On("GetPlayerDailyRewawrd", c => Home(c, DailyReward(c, c.Bool("isLogin"))));
			On("GetHome", c => Home(c, DailyReward(c, false)));
			// Pages run newest first: the page after lastNoticeNo holds the older notices; the counts cover the page.
			On("NoticeList", c =>
			{
				int last = c.Int("lastNoticeNo");
				var page = Json.List();
				foreach (JsonData notice in Home(c, null)["notices"])
					if (last == 0 || (int)notice["num"] < last) page.Add(notice);
				return Json.J("notices", page, "checkNoticeCount", 0, "totalNoticeCount", page.Count);
			});
			// The device's push key ("dt"), kept until unregistered.
			On("RegistGCMKey", c =>
			{
				c.Account["gcmKey"] = c.Str("dt");
				return null;
			});
			On("UnregistGCMKey", c =>
			{
				((IDictionary)c.Account).Remove("gcmKey");
				return null;
			});
			On("GetFeedList", c => c.State.Feeds());
			On("GetFeedMonsterInfo", c => c.State.Monster((int)Item(c.State.Feeds(), "feedListNum", c.Int("feedListNum"))["monsterNum"], null, 0));
			On("GetConfiguration", c =>
			{
				JsonData push = c.Account["push"];
				return Json.J("playerNum", (int)c.Player["playerNum"], "tuneYardPush", (bool)push["tuneYardPush"],
					"essenceYardPush", (bool)push["essenceYardPush"], "gatcharPointYardPush", (bool)push["gatcharPointYardPush"],
					"baitYardPush", (bool)push["baitYardPush"], "appVersion", "1.0.0", "iapProductTypes", Json.List("NEP"),
					"questionTypes", Json.List("GAME", "PAYMENT", "ETC"));
			});
			On("SetPushStatus", c =>
			{
				foreach (string key in new[] { "tuneYardPush", "essenceYardPush", "gatcharPointYardPush", "baitYardPush" })
					c.Account["push"][key] = c.Bool(key);
				return true;
			});
			// No coupons are known here: every code is not found (3001, the client's NOT_FOUND_COUPON).
			On("UseCoupon", c => { throw new ApiError(3001, "NOT_FOUND_COUPON"); });
			On("SendCustomerRequest", c =>
			{
				if (!c.State.Data.ContainsKey("customerRequests"))
					c.State.Data["customerRequests"] = Json.List();
				c.State.Data["customerRequests"].Add(c.Body);
				return null;
			});
			// An advice is shown once: it joins the player's playerRemoveAdvices.
			On("DisplayAdvice", c =>
			{
				JsonData shown = c.Player["playerRemoveAdvices"];
				foreach (JsonData id in shown)
					if ((int)id == c.Int("adviceId")) return true;
				shown.Add(c.Int("adviceId"));
				return true;
			});
			On("GetAdviceProducts", c => c.State.Product(501));

			// Inventory, monsters, gems and baits.
			On("GetInventory", c => Inventory(c));
			On("UpdateInventory", c =>
			{
				foreach (JsonData m in c.Account["monsters"])
					m["newCollected"] = false;
				return null;
			});
			On("GetInventoryFee", c => InventoryFee());
			On("GetCollectionList", c => c.State.Collection(c.Account));
			On("GetMonsterCollectionInformation", c => c.State.CollectionData(c.Int("monsterNum"), false));
			On("SellMonster", c =>
			{
				var results = Json.List();
				foreach (long num in c.Longs("playerMonsterNums"))
				{
					JsonData monster = Item(c.Account["monsters"], "playerMonsterNum", num);
					GameState.AddMoney(c.Account, (string)monster["sellMoneyType"], (int)monster["sellPrice"]);
					results.Add(Json.J("playerMonsterNum", (int)num, "moneyType", (string)monster["sellMoneyType"], "price", (int)monster["sellPrice"]));
					RemoveMonster(c, num);
				}
				return results;
			});
			On("SellBait", c =>
			{
				JsonData bait = Item(c.Account["baits"], "baitNum", c.Int("baitNum"));
				int amount = (int)bait["amount"];
				int total = amount * (int)bait["sellPrice"];
				((IList)c.Account["baits"]).Remove(bait);
				c.Changed("deleteBaitNums", (int)bait["baitNum"]);
				GameState.AddMoney(c.Account, (string)bait["sellMoneyType"], total);
				return Json.J("baitNum", (int)bait["baitNum"], "moneyType", (string)bait["sellMoneyType"], "sellPrice", (int)bait["sellPrice"],
					"sellAmount", amount, "totalPrice", total);
			});
			// Grow and upgrade take the fee of the fee table and use up the source monsters: grow adds
			// their xp to the target, upgrade raises its grade by one.
			On("GrowMonster", c =>
			{
				JsonData fee = InventoryFee(), target = Item(c.Account["monsters"], "playerMonsterNum", c.Long("targetPlayerMonsterNum"));
				List<JsonData> sources = Sources(c);
				Charge(c, (string)fee["growMoneyType"], (int)target["level"] * (int)fee["growBaseFee"] * sources.Count);
				int xp = (int)target["xp"];
				foreach (JsonData source in sources)
				{
					xp += (int)source["sacrificeXp"];
					RemoveMonster(c, (long)source["playerMonsterNum"]);
				}
				GameState.SetMonsterXp(target, xp);
				c.Changed("modifyMonsters", target);
				return true;
			});
			On("UpgradeMonster", c =>
			{
				JsonData fee = InventoryFee(), target = Item(c.Account["monsters"], "playerMonsterNum", c.Long("targetPlayerMonsterNum"));
				List<JsonData> sources = Sources(c);
				string rarity = (string)target["monsterRarity"], grade = Grade(target);
				int cost = (int)fee["normalUpgradeFee"][rarity] * sources.Count;
				if (c.Bool("premium"))
				{
					int subtraction = 0, bonusRate = 100;
					foreach (JsonData source in sources)
					{
						subtraction += (int)fee["premiumUpgradeSubtractionFee"][(string)source["monsterRarity"]];
						bonusRate += (int)fee["premiumUpgradeBonusRate"][Grade(source)];
					}
					cost = Math.Max(0, (int)Math.Floor((int)fee["premiumUpgradeBaseFee"][rarity][grade] - (float)subtraction * bonusRate / 100));
				}
				Charge(c, (string)fee[c.Bool("premium") ? "premiumUpgradeMoneyType" : "normalUpgradeMoneyType"], cost);
				foreach (JsonData source in sources)
					RemoveMonster(c, (long)source["playerMonsterNum"]);
				target["monsterGrade"] = Grades[Math.Min(Grades.Length - 1, Array.IndexOf(Grades, grade) + 1)];
				c.Changed("modifyMonsters", target);
				return true;
			});
			On("ExtendInventory", c =>
			{
				if (!GameState.HasMoney(c.Account, "NEP", 50))
					throw new ApiError(800, "NOT_ENOUGH_MONEY");
				GameState.AddMoney(c.Account, "NEP", -50);
				c.Player["inventorySlot"] = (int)c.Player["inventorySlot"] + 10;
				return true;
			});
			On("ExpandCombatDeck", c =>
			{
				if (!GameState.HasMoney(c.Account, "NEP", 10))
					throw new ApiError(800, "NOT_ENOUGH_MONEY");
				GameState.AddMoney(c.Account, "NEP", -10);
				c.Player["usableCombatDeckCount"] = Math.Min(5, (int)c.Player["usableCombatDeckCount"] + 1);
				return (int)c.Player["usableCombatDeckCount"];
			});
			// Deck saves carry UpdateCombatDeckData / UpdateYardDeckData: the deck's new members.
			On("SaveCombatDeck", c =>
			{
				string deckType = DeckName(c.Str("deckType"));
				foreach (JsonData monster in c.Account["monsters"])
				{
					JsonData decks = monster["monsterDecks"];
					for (int i = decks.Count - 1; i >= 0; i--)
						if (DeckName((string)decks[i]["deckType"]) == deckType) ((IList)decks).RemoveAt(i);
				}
				foreach (JsonData slot in c.Body["deckUpdates"])
				{
					JsonData monster = Item(c.Account["monsters"], "playerMonsterNum", (long)slot["playerMonsterNum"]);
					monster["monsterDecks"].Add(Json.J("deckType", deckType, "deckNum", (int)slot["deckNum"]));
				}
				foreach (JsonData monster in c.Account["monsters"])
					c.Changed("modifyMonsters", monster);
				if (deckType.StartsWith("COMBAT"))
					c.Player["lastUseCombatDeckNum"] = int.Parse(deckType.Substring(6));
				return true;
			});
			On("UpdateYardDeck", c =>
			{
				Methods["SaveCombatDeck"](c);
				return Yard(c);
			});
			On("UpdateBaitYardDeck", c =>
			{
				YardState(c.Account)["baitNum"] = c.Int("targetBaitNum");
				YardState(c.Account)["baitState"] = "PRODUCT";
				return Methods["UpdateYardDeck"](c);
			});
			On("GemInstall", c =>
			{
				string slot = c.Int("slotNo") == 1 ? "gemFirst" : c.Int("slotNo") == 2 ? "gemSecond" : "gemSkill";
				JsonData monster = Item(c.Account["monsters"], "playerMonsterNum", c.Long("playerMonsterNum"));
				JsonData gem = Item(c.Account["gems"], "playerGemNum", c.Long("playerGemNum"));
				bool install = c.Name == "GemInstall";
				monster[slot] = install ? c.Long("playerGemNum") : 0L;
				gem["installed"] = install ? 1 : 0;
				c.Changed("modifyMonsters", monster);
				c.Changed("modifyGems", gem);
				return true;
			});
			// Taking a gem out costs the fee of its level (Gem.gemRemoveInfo): essence up to level 4, then NEP.
			On("GemUninstall", c =>
			{
				int level = (int)Item(c.Account["gems"], "playerGemNum", c.Long("playerGemNum"))["gemLevel"];
				Charge(c, level <= 4 ? "ESSENCE" : "NEP", GemRemoveFees[level - 1]);
				return Methods["GemInstall"](c);
			});
			// Each gem sold pays 50 tune, up to the player's most tune (GemInventory.SellGem).
			On("SellGem", c =>
			{
				List<long> nums = c.Longs("playerGemNums");
				foreach (long num in nums)
				{
					((IList)c.Account["gems"]).Remove(Item(c.Account["gems"], "playerGemNum", num));
					c.Changed("deleteGemNums", num);
				}
				GameState.AddMoney(c.Account, "TUNE", Math.Max(0, Math.Min(GemSellPrice * nums.Count, (int)c.Player["maxTune"] - (int)c.Player["tune"])));
				return null;
			});

			// Themes, stages and combat.
			On("GetThemeList", c => c.State.Themes(c.Account));
			On("GetStageList", c =>
			{
				int theme = c.Int("themeNum");
				var stages = Json.List();
				for (int s = 1; GameState.ValidStage(theme, s); s++)
					stages.Add(c.State.Stage(c.Account, theme, s, false));
				return Json.J("stages", stages, "hardStages", Json.List(), "theme", c.State.Theme(c.Account, theme),
					"hardOpen", false, "possibleCombat", true, "remainDailyMissionCount", (int)c.Account["dailyMission"]["remainMissionCount"]);
			});
			On("GetStage", c =>
			{
				int theme = c.Int("themeNum"), stage = c.Int("stageNum");
				if (!GameState.ValidStage(theme, stage))
					throw new ApiError(3500, "NO_SUCH_STAGE");
				return Json.J("stage", c.State.Stage(c.Account, theme, stage, c.Bool("hard")), "possibleCombat", true, "playerHoleHistory", null);
			});
			On("BeginStage", c =>
			{
				int theme = c.Int("themeNum"), stage = c.Int("stageNum");
				if (!GameState.ValidStage(theme, stage))
					throw new ApiError(3500, "NO_SUCH_STAGE");
				// The play fee is paid and the bait thrown (one of those held) when the stage begins.
				int fee = (int)c.State.Stage(c.Account, theme, stage, false)["playFee"];
				if (!GameState.HasMoney(c.Account, "TUNE", fee))
					throw new ApiError(800, "NOT_ENOUGH_MONEY");
				JsonData bait = null;
				foreach (JsonData held in c.Account["baits"])
					if ((int)held["baitNum"] == c.Int("baitNum") && (int)held["amount"] > 0) bait = held;
				if (c.Int("baitNum") > 0 && bait == null)
					throw new ApiError(800, "NO_BAIT");
				GameState.AddMoney(c.Account, "TUNE", -fee);
				if (bait != null)
				{
					bait["amount"] = (int)bait["amount"] - 1;
					c.Changed("modifyBaits", bait);
				}
				c.Player["recentThemeNum"] = theme;
				c.Player["recentStageNum"] = stage;
				c.Player["totalStagePlay"] = (int)c.Player["totalStagePlay"] + 1;
				int first = (theme - 1) * 3 + stage;
				return Json.J("stagePlayNum", c.State.NextNum(), "showDamageTutorial", c.Account.ContainsKey("damageTutorialEnded"), "damageTurotialAdviceNum", 0,
					"enemies", Json.List(GameState.Enemy(first), GameState.Enemy(first + 1), GameState.Enemy(first + 2)),
					"newFlags", Json.List(false, false, false), "combatDailyMissions", Json.List(), "gem", null);
			});
			On("BeginTowerStage", c => Methods["BeginStage"](c));
			// The combat's score is the stage's best when it beats it.
			On("CalculateCombat", c =>
			{
				JsonData results = c.Account["stageResults"];
				string key = c.Int("themeNum") + "-" + c.Int("stageNum");
				if (results.ContainsKey(key))
					results[key]["bestScore"] = Math.Max((int)results[key]["bestScore"], c.Int("score"));
				return true;
			});
			On("EndStage", c =>
			{
				int theme = c.Int("themeNum"), stage = c.Int("stageNum");
				bool cleared = c.Body["turnResults"].Count > 0;
				foreach (JsonData turn in c.Body["turnResults"])
					cleared &= (bool)turn;
				string key = theme + "-" + stage;
				JsonData results = c.Account["stageResults"];
				if (!results.ContainsKey(key))
					results[key] = Json.J("clearedCount", 0, "bestScore", 0);
				if (cleared)
				{
					results[key]["clearedCount"] = (int)results[key]["clearedCount"] + 1;
					c.Player["totalStageClear"] = (int)c.Player["totalStageClear"] + 1;
				}
				results[key]["bestScore"] = Math.Max((int)results[key]["bestScore"], c.Int("score"));
				// Each enemy beaten gives its xp; a cleared stage gives the player its three enemies
				// as new monsters. A level takes 100 xp.
				int first = (theme - 1) * 3 + stage, gained = 0;
				var gainedXp = Json.List();
				var monsters = Json.List();
				for (int i = 0; i < 3; i++)
				{
					bool won = i < c.Body["turnResults"].Count && (bool)c.Body["turnResults"][i];
					int xp = won ? (int)GameState.Enemy(first + i)["xp"] : 0;
					gainedXp.Add(xp);
					gained += xp;
					if (cleared)
					{
						JsonData monster = c.State.Monster(first + i, null, 0);
						monster["newCollected"] = true;
						c.Account["monsters"].Add(monster);
						c.Changed("insertMonsters", monster);
						monsters.Add(monster);
					}
				}
				int level = (int)c.Player["level"];
				int total = (int)c.Player["xp"] + gained;
				c.Player["xp"] = total;
				c.Player["level"] = 1 + total / 100;
				c.Player["levelXp"] = total % 100;
				c.Player["levelupRemainXp"] = 100 - total % 100;
				c.Player["levelupProgressRate"] = total % 100;
				return Json.J("cleared", cleared, "gainedXp", gainedXp, "levelup", (int)c.Player["level"] > level, "levelupRequiredXp", 100,
					"levelupResultXp", total % 100, "monsters", monsters, "newFlags", Json.List(false, false, false),
					"bestCombatRecord", null, "playerCombatRecord", null);
			});
			On("RetryStage", c => true);
			On("RewardCommentEvent", c => true);
			On("DailyMissionCounting", c => true);

			// Shops and gacha. Real-money purchases (ChargeNep, ChargeNepNew) are never paid.
			On("GetShopInformation", c => Json.J("tuneProduct", c.State.Product(101), "essenceProduct", c.State.Product(102),
				"nepProducts", Json.List(c.State.Product(201), c.State.Product(202))));
			On("ChargeTune", c =>
			{
				JsonData product = c.State.Product(c.Int("productNum"));
				Pay(c, product, 1);
				GameState.AddMoney(c.Account, c.Name == "ChargeTune" ? "TUNE" : "ESSENCE", (int)product["moneyAmount"]);
				return null;
			});
			On("ChargeEssence", c => Methods["ChargeTune"](c));
			On("ChargeNep", c => { throw new ApiError(800, "PAYMENT_NOT_VERIFIED"); });
			On("ChargeNepNew", c => { throw new ApiError(800, "PAYMENT_NOT_VERIFIED"); });
			On("GetBaitShopList", c => Json.List(c.State.BaitProduct(c.Account, 1), c.State.BaitProduct(c.Account, 2)));
			// A product's goods: the baits it sells, else its amount of the money of its shop.
			On("PurchaseProducts", c =>
			{
				int productNum = c.Int("productNum"), baitNum;
				JsonData product = c.State.Product(productNum);
				Pay(c, product, 1);
				if (!GameState.ProductBaits.TryGetValue(productNum, out baitNum))
				{
					GameState.AddMoney(c.Account, (string)product["shopType"], (int)product["moneyAmount"]);
					return Json.List(Json.J("resultMoneyType", (string)product["shopType"], "resultMoneyAmount", (int)product["moneyAmount"], "resultBaitAmount", 0));
				}
				AddBaits(c, baitNum, (int)product["baitAmount"]);
				return Json.List(Json.J("resultBait", c.State.Bait(baitNum, (int)product["baitAmount"]), "resultMoneyAmount", 0,
					"resultBaitAmount", (int)product["baitAmount"]));
			});
			On("PurchaseBait", c => Methods["PurchaseProducts"](c) != null);
			On("GetGachaFee", c => Json.J("normalGatchars", c.State.Product(301), "betterGatchars", Json.List(c.State.Product(302)),
				"bestGatchars", Json.List(c.State.Product(303)), "gemGatchars", Json.List(c.State.Product(304))));
			On("DoNormalGacha", c =>
			{
				int count = Math.Max(1, c.Int("count"));
				Pay(c, c.State.Product(c.Int("productNum")), count);
				return GachaMonsters(c, count);
			});
			On("DoPremiumGacha", c =>
			{
				Pay(c, c.State.Product(c.Int("productNum")), 1);
				return GachaMonsters(c, 1);
			});
			On("DoNormalGemGacha", c =>
			{
				int amount = Math.Max(1, c.Int("amount"));
				Pay(c, c.State.Product(c.Int("productNum")), amount);
				return GachaGems(c, amount);
			});
			On("DoPremiumGemGacha", c =>
			{
				Pay(c, c.State.Product(c.Int("productNum")), 1);
				return GachaGems(c, 1);
			});

			// Player, achievements and daily missions.
			On("GetPlayerInformation", c =>
			{
				int count = c.Account["monsters"].Count;
				return Json.J("captureMonsterCount", count, "stagePlayCount", (int)c.Player["totalStagePlay"],
					"stageClearCount", (int)c.Player["totalStageClear"], "ownedMonsterCount", count,
					"tuneProductivityPerSec", 0.0, "tuneProductivityPerSecByBuffed", 0.0, "essenceProductivityPerSec", 0.0,
					"essenceProductivityPerSecByBuffed", 0.0, "gatcharPointProductivityPerSec", 0.0, "gatcharPointProductivityPerSecByBuffed", 0.0,
					"tuneProductivityPerSecBySkilled", 0.0, "essenceProductivityPerSecBySkilled", 0.0, "gatcharPointProductivityPerSecBySkilled", 0.0,
					"monsterGradeCount", Counts(c.Account, m => (string)m["monsterGrade"], "S", "A", "B", "C", "D"),
					"monsterRarityCount", Counts(c.Account, m => (string)m["monsterRarity"], "R1", "R2", "R3", "R4", "R5"),
					"monsterLevelCount", Counts(c.Account, m => LevelBands[Math.Min(((int)m["level"] - 1) / 10, 5)], LevelBands),
					"monsterTypeCount", Counts(c.Account, m => (string)m["monsterType"], "FIGHTER", "WORKER"),
					"tierUp", (bool)c.Player["tierUpEnable"], "nextTierMaxTune", (int)c.Player["nextTierMaxTune"],
					"nextTierEssenceTune", (int)c.Player["nextTierMaxEssence"], "tierUpCost", (int)c.Player["tierUpCost"],
					"tierUpMoneyType", "NEP", "openThemeName", "Theme 2");
			});
			On("TierUp", c =>
			{
				int cost = (int)c.Player["tierUpCost"];
				if (!GameState.HasMoney(c.Account, "NEP", cost))
					throw new ApiError(1100, "NOT_ENOUGH_MONEY");
				GameState.AddMoney(c.Account, "NEP", -cost);
				c.Player["tier"] = (int)c.Player["tier"] + 1;
				return true;
			});
			On("GetAchievementList", c =>
			{
				JsonData cleared = Json.List(), open = Json.List();
				foreach (JsonData a in c.Account["achievements"])
					((bool)a["achieved"] ? cleared : open).Add(a);
				return Json.J("clearedAchievements", cleared, "unClearedAchievements", open);
			});
			// Achievements reached and not yet shown to the player; the Player header's
			// needConfirmAchievement tells there are some.
			On("GetUnconfirmedAchievementList", c => c.Account["unconfirmedAchievements"]);
			On("ClearUnconfirmedAchievementList", c =>
			{
				c.Account["unconfirmedAchievements"] = Json.List();
				return true;
			});
			// Daily missions: one at a time is taken (PERFORM) out of the missions left for the day; a
			// cancelled one can be taken again. Completing one is not known here.
			On("DailyMissionList", c => DailyMissions(c));
			On("DailyMissionPerform", c =>
			{
				JsonData mission = c.Account["dailyMission"];
				foreach (JsonData m in mission["missions"])
					if ((string)m["status"] == "PERFORM") throw new ApiError(800, "MISSION_ALREADY_PERFORM");
				if ((int)mission["remainMissionCount"] <= 0) throw new ApiError(800, "NO_MISSION_LEFT");
				DailyMission(c, "RECEIVE")["status"] = "PERFORM";
				mission["remainMissionCount"] = (int)mission["remainMissionCount"] - 1;
				return true;
			});
			On("DailyMissionCancel", c =>
			{
				DailyMission(c, "PERFORM")["status"] = "RECEIVE";
				return true;
			});
			// A refresh replaces the missions to take by the next ones of the catalogue.
			On("DailyMissionRefresh", c =>
			{
				if (!GameState.HasMoney(c.Account, "NEP", MissionRefreshPrice)) throw new ApiError(800, "NOT_ENOUGH_MONEY");
				GameState.AddMoney(c.Account, "NEP", -MissionRefreshPrice);
				JsonData missions = c.Account["dailyMission"]["missions"];
				for (int i = 0; i < missions.Count; i++)
					if ((string)missions[i]["status"] == "RECEIVE")
						missions[i] = c.State.DailyMission((int)missions[i]["missionId"] + missions.Count);
				return DailyMissions(c);
			});
			// The grade-up ticket, when the player has one, raises the grade by one.
			On("DailyMissionUpgrade", c =>
			{
				JsonData mission = c.Account["dailyMission"];
				if (!(bool)mission["gradeUp"] || (int)mission["grade"] >= MaxMissionGrade) throw new ApiError(800, "NO_GRADE_UP");
				mission["grade"] = (int)mission["grade"] + 1;
				mission["gradeUp"] = false;
				return DailyMissions(c);
			});
			On("DailyMissionReward", c =>
			{
				JsonData mission = c.Account["dailyMission"];
				JsonData reward = DailyMissionReward(mission, (int)mission["grade"], c.Int("requiredPoint"));
				if (!(bool)reward["reward"]) throw new ApiError(800, "NO_REWARD");
				mission["taken"].Add(c.Int("requiredPoint"));
				GameState.AddMoney(c.Account, "NEP", (int)reward["amount"]);
				return true;
			});
			On("DailyMissionRewardList", c =>
			{
				JsonData mission = c.Account["dailyMission"];
				int grade = c.Int("grade");
				return Json.J("dailyMissionRewards", DailyMissionRewards(mission, grade), "missionGrade", grade,
					"maxRewardPoint", RewardPoints[RewardPoints.Length - 1], "rewardPoint", (int)mission["rewardPoint"],
					"prevGradeMission", grade > 1, "nextGradeMission", grade < MaxMissionGrade);
			});
			// A completed mission is shown once; the Player header's needConfirmDailyMission tells
			// there is one.
			On("DailyMissionPopupList", c => GameState.UnconfirmedMission(c.Account));
			On("DailyMissionPopupConfirm", c =>
			{
				foreach (JsonData m in c.Account["dailyMission"]["missions"])
					if ((string)m["status"] == "COMPLETE") m["confirmed"] = true;
				return true;
			});
			On("DailyMissionNotifyComplete", c => null);

			// Friends. A request waits as REQUESTING on one side and PENDING on the other; a deleted
			// friend waits as DELETING on the deleting side until it is removed for good.
			On("GetFriendList", c =>
			{
				var lists = new Dictionary<string, JsonData> { { "NORMAL", Json.List() }, { "PENDING", Json.List() }, { "REQUESTING", Json.List() }, { "DELETING", Json.List() } };
				foreach (JsonData f in c.Account["friends"])
				{
					JsonData other = c.State.FindByPlayerNum((int)f["playerNum"]);
					if (other != null) lists[(string)f["status"]].Add(Friend(other, f));
				}
				return Json.J("friendsCount", lists["NORMAL"].Count, "pendingCount", lists["PENDING"].Count,
					"requestCount", lists["REQUESTING"].Count, "deleteCount", lists["DELETING"].Count, "friendsList", lists["NORMAL"],
					"pendingList", lists["PENDING"], "requestList", lists["REQUESTING"], "deleteList", lists["DELETING"],
					"recommenderLevelList", c.Account["recommenderLevels"], "recommendCount", (int)c.Account["recommendCount"],
					"friendDeleteDtm", (long)c.Account["friendDeleteDtm"]);
			});
			On("RecommendedFriends", c => Recommends(c, null, "SYSTEM"));
			On("SearchFriend", c => Recommends(c, c.Str("nickname") ?? "", "SEARCH"));
			On("RequestFriend", c =>
			{
				JsonData other = c.State.FindByPlayerNum(c.Int("playerNum"));
				if (other == null) throw new ApiError(3001, "NO_SUCH_PLAYER");
				SetFriend(c.Account, c.Int("playerNum"), "REQUESTING");
				SetFriend(other, (int)c.Player["playerNum"], "PENDING");
				return 1;
			});
			On("AcceptFriend", c =>
			{
				JsonData other = c.State.FindByPlayerNum(c.Int("playerNum"));
				if (other == null) throw new ApiError(3001, "NO_SUCH_PLAYER");
				SetFriend(c.Account, c.Int("playerNum"), "NORMAL");
				SetFriend(other, (int)c.Player["playerNum"], "NORMAL");
				return 1;
			});
			On("DeleteFriend", c =>
			{
				JsonData other = c.State.FindByPlayerNum(c.Int("playerNum"));
				SetFriend(c.Account, c.Int("playerNum"), "DELETING");
				if (other != null) SetFriend(other, (int)c.Player["playerNum"], null);
				c.Account["friendDeleteDtm"] = Json.Now();
				return true;
			});
			On("DeleteFriendReal", c =>
			{
				JsonData other = c.State.FindByPlayerNum(c.Int("playerNum"));
				SetFriend(c.Account, c.Int("playerNum"), null);
				if (other != null) SetFriend(other, (int)c.Player["playerNum"], null);
				return true;
			});
			On("SendFriendGacha", c =>
			{
				JsonData entry = FriendEntry(c, c.Int("playerNum"));
				if (entry == null || (string)entry["status"] != "NORMAL") throw new ApiError(3001, "NO_SUCH_FRIEND");
				entry["gachaSentDtm"] = Json.Now();
				return true;
			});
			// A referral reward (reward level 10, 20, ... for the players who named this one as their
			// recommender) is paid once, in NEP as many as the level's number.
			On("RequestReward", c =>
			{
				int level = c.Int("rewardLevel");
				foreach (JsonData taken in c.Account["recommenderLevels"])
					if ((int)taken == level) return Json.List();
				c.Account["recommenderLevels"].Add(level);
				int amount = level;
				GameState.AddMoney(c.Account, "NEP", amount);
				return Json.List(Json.J("resultMoneyType", "NEP", "resultMoneyAmount", amount, "resultBaitAmount", 0));
			});
			On("FriendInfo", c =>
			{
				JsonData other = c.State.FindByPlayerNum(c.Int("playerNum"));
				if (other == null) throw new ApiError(3001, "NO_SUCH_PLAYER");
				JsonData p = other["player"];
				var deck = Json.List();
				foreach (JsonData m in other["monsters"])
					if (m["monsterDecks"].Count > 0 && ((string)m["monsterDecks"][0]["deckType"]).StartsWith("COMBAT")) deck.Add(m);
				return Json.J("friendNum", (int)p["playerNum"], "stageNum", (int)p["recentStageNum"], "themeNum", (int)p["recentThemeNum"],
					"playCount", (int)p["totalStagePlay"], "clearCount", (int)p["totalStageClear"], "recommend", true, "deckInfo", deck,
					"baseHP", (int)p["baseHp"], "baseAttackPower", (int)p["baseAttackPower"], "raidDamage", 0, "raidCount", 0,
					"nickname", Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes((string)p["nickname"])),
					"maxDeckCost", (int)p["maxDeckCost"], "level", (int)p["level"], "reviveCount", 0);
			});

			// Mail: receiving one pays its money as NEP and its baits (of its baitNum), and removes it.
			On("GetMailboxList", c => Json.J("totalCount", Mailbox(c).Count, "mailboxList", Mailbox(c)));
			On("ReceiveMailbox", c =>
			{
				JsonData mail = Item(Mailbox(c), "mailboxNum", c.Long("mailboxNum"));
				GameState.AddMoney(c.Account, "NEP", mail.ContainsKey("moneyAmount") ? (int)mail["moneyAmount"] : 0);
				if (mail.ContainsKey("baitCount") && (int)mail["baitCount"] > 0)
					AddBaits(c, (int)mail["baitNum"], (int)mail["baitCount"]);
				((IList)Mailbox(c)).Remove(mail);
				return true;
			});

			// Essence dungeon and raid.
			On("GetEssenceDungeonRanking", c => Ranking(c));
			On("GetEssenceDungeonFriendRanking", c => Json.Items(Rankings(c, true)));
			// A run: three monsters one after another, each holding the essence of the bowl so far. A
			// ranked run uses up one of the day's plays; a practice run is not ranked.
			On("EssenceDungeonStart", c =>
			{
				JsonData run = c.Account["essenceDungeon"];
				bool practice = c.Bool("practice");
				if (!practice && (int)run["playCount"] <= 0) throw new ApiError(800, "NO_PLAY_LEFT");
				if (!practice) run["playCount"] = (int)run["playCount"] - 1;
				run["playNum"] = c.State.NextNum();
				run["practice"] = practice;
				var enemies = Json.List();
				for (int i = 1; i <= 3; i++)
				{
					JsonData enemy = GameState.Enemy(i);
					enemy["level"] = i;
					enemy["gainEssence"] = 5 * i;
					enemies.Add(enemy);
				}
				return Json.J("enemies", enemies, "playNum", (long)run["playNum"]);
			});
			// The best ranked run counts in the ranking: its score, level (counted from 1) and time.
			On("EssenceDungeonEnd", c =>
			{
				JsonData run = c.Account["essenceDungeon"];
				if (c.Long("playNum") != (long)run["playNum"]) throw new ApiError(800, "NO_SUCH_PLAY");
				run["playNum"] = 0L;
				if (!(bool)run["practice"] && (!(bool)run["ranked"] || c.Int("score") > (int)run["score"]))
				{
					run["ranked"] = true;
					run["score"] = c.Int("score");
					run["level"] = c.Int("level") + 1;
					run["playTime"] = double.Parse(c.Str("playTime"), System.Globalization.CultureInfo.InvariantCulture);
				}
				return true;
			});
			// The raid: one boss for every player, fought until its HP is gone (END) or its time is
			// over. Each player joins up to 12 times, the last 3 for NEP.
			On("RaidInfomation", c =>
			{
				JsonData raid = Raid(c), mine = RaidEntry(c, c.Account);
				int players = 0, joins = 0;
				foreach (JsonData account in c.State.Data["accounts"])
				{
					JsonData entry = RaidEntry(c, account);
					players += entry["attempts"].Count > 0 ? 1 : 0;
					joins += entry["attempts"].Count;
				}
				return Json.J(
					"activeUserCount", players, "demandJoinCount", 10, "nowJoinCount", joins, "nepPoint", RaidNepPoint,
					"leftSeconds", Math.Max(0L, ((long)raid["endDtm"] - Json.Now()) / 1000), "compCount", (bool)mine["rewarded"] ? 1 : 0,
					"serverTime", Json.Now(), "activeSkill", false, "enable", true, "raidActiveSkill", null,
					"raidRunningStatus", RaidRunningStatus(raid, joins),
					"playerRaidHistory", mine["attempts"].Count > 0 ? RaidSummary(c, mine, (int)mine["attempts"][mine["attempts"].Count - 1]["raidHistoryNum"]) : null,
					"raidMonster", Json.J("monsterNum", (int)raid["monsterNum"], "needCount", 10, "minDamage", RaidMinDamage, "monsterName", "Sprout King",
						"monsterStory", "The raid boss.", "imgUrl", c.State.ImageUrl + "raid1.png", "createDtm", Json.Now(), "updateDtm", Json.Now(),
						"monsterRarity", "R5"),
					"friendBonus", RaidFriendBonus(c), "comTable", RaidRewardTable(), "raidRank", RaidRank(c), "raidHistories", mine["attempts"]);
			});
			On("RaidStart", c =>
			{
				JsonData raid = Raid(c), mine = RaidEntry(c, c.Account);
				if (c.Int("statusNum") != (int)raid["statusNum"] || (string)raid["raidStatus"] != "RUNNING") throw new ApiError(6001, "TIMEOUT_EXPIRED");
				int joined = mine["attempts"].Count;
				if (joined >= 12) throw new ApiError(6005, "FAIL_INVALID_PARAMETER");
				if (joined >= 9)
				{
					if (!GameState.HasMoney(c.Account, "NEP", RaidNepPoint)) throw new ApiError(800, "NOT_ENOUGH_MONEY");
					GameState.AddMoney(c.Account, "NEP", -RaidNepPoint);
				}
				c.Player["totalRaidPlay"] = (int)c.Player["totalRaidPlay"] + 1;
				JsonData summary = RaidSummary(c, mine, (int)c.State.NextNum());
				mine["attempts"].Add(Json.J("raidHistoryNum", (int)summary["raidHistoryNum"], "raidStatusNum", (int)raid["statusNum"],
					"playerNum", (int)c.Player["playerNum"], "raidDamage", 0, "joinCount", joined + 1, "raidStatus", "RUNNING"));
				summary["joinCount"] = joined + 1;
				JsonData boss = GameState.Enemy((int)raid["monsterNum"]);
				boss["raidMonsterPhaseData"] = boss["monsterPhaseDatas"];
				var names = Json.List();
				var levels = Json.List();
				foreach (JsonData friend in RaidFriends(c))
				{
					names.Add((string)friend["player"]["nickname"]);
					levels.Add((int)friend["player"]["level"]);
				}
				return Json.J("playerRaidHistory", summary, "raidRunningStatus", RaidRunningStatus(raid, 0), "raidEnemy", boss,
					"friendsNames", names, "friendsLevel", levels);
			});
			// The damage of an attempt is its score; the boss is beaten when the damage reaches its HP.
			On("RaidEnd", c =>
			{
				JsonData raid = Raid(c), attempt = null;
				foreach (JsonData a in RaidEntry(c, c.Account)["attempts"])
					if ((int)a["raidHistoryNum"] == c.Int("num") && (string)a["raidStatus"] == "RUNNING") attempt = a;
				if (attempt == null) throw new ApiError(6008, "FAIL_INVALID_HISTORY_NUM");
				int damage = (int)c.Body["combatResult"]["score"];
				attempt["raidDamage"] = damage;
				attempt["raidStatus"] = "END";
				raid["damage"] = (long)raid["damage"] + damage;
				if ((long)raid["damage"] >= (long)raid["monsterHp"]) raid["raidStatus"] = "END";
				return true;
			});
			On("RaidHistory", c => RaidEntry(c, c.Account)["attempts"]);
			On("RaidRewardInfo", c => RaidRewardTable());
			On("RaidFriendBonus", c => RaidFriendBonus(c));
			// The reward of a beaten boss, once: the NEP of the table for the HP left and the player's rank.
			On("RaidGetReward", c =>
			{
				JsonData raid = Raid(c), mine = RaidEntry(c, c.Account), rank = RaidRank(c);
				int damage = 0;
				foreach (JsonData a in mine["attempts"]) damage += (int)a["raidDamage"];
				if ((string)raid["raidStatus"] != "END" || (bool)mine["rewarded"] || (long)rank["rank"] == 0 || damage <= RaidMinDamage) return false;
				mine["rewarded"] = true;
				double left = (double)((long)raid["monsterHp"] - (long)raid["damage"]) / (long)raid["monsterHp"];
				int column = left <= 0.1 ? 0 : left <= 0.3 ? 1 : left <= 0.5 ? 2 : 3;
				GameState.AddMoney(c.Account, "NEP", (int)RaidRewardTable()[column]["comLevel" + (RaidRankLine(rank) + 1)]);
				return true;
			});

			// Yard.
			On("GetYardMain", c => Yard(c));
			On("GatherYard", c =>
			{
				JsonData state = YardState(c.Account);
				string yardType = c.Str("yardType");
				if (yardType == "BAIT")
				{
					if ((string)state["baitState"] == "COMPLETE")
						AddBaits(c, (int)state["baitNum"], 3);
					state["baitState"] = "NOT_PRODUCT";
					state["baitNum"] = 0;
					return Yard(c);
				}
				// The player takes what the yard holds, up to the cap of the money; the rest stays.
				string field = yardType == "TUNE" ? "tune" : yardType == "ESSENCE" ? "essence" : "gatcharPoint";
				string max = yardType == "TUNE" ? "maxTune" : yardType == "ESSENCE" ? "maxEssence" : "maxGatcharPoint";
				int gained = Math.Max(0, Math.Min((int)state[yardType], (int)c.Player[max] - (int)c.Player[field]));
				GameState.AddMoney(c.Account, yardType, gained);
				state[yardType] = (int)state[yardType] - gained;
				return Yard(c);
			});
			On("CancelBait", c =>
			{
				YardState(c.Account)["baitState"] = "NOT_PRODUCT";
				YardState(c.Account)["baitNum"] = 0;
				return Yard(c);
			});
			// The worker gacha: paid in NEP unless free, it puts a buff on the tune yard.
			On("YardGacha", c =>
			{
				if (!(bool)YardState(c.Account)["gatcharAvailable"])
					throw new ApiError(800, "GATCHAR_NOT_AVAILABLE");
				if (!c.Bool("isFree"))
				{
					if (!GameState.HasMoney(c.Account, "NEP", 10))
						throw new ApiError(800, "NOT_ENOUGH_MONEY");
					GameState.AddMoney(c.Account, "NEP", -10);
				}
				YardState(c.Account)["buff"] = "TUNE";
				JsonData yard = Yard(c);
				yard["yardGatcharResult"] = YardBuff("TUNE");
				return yard;
			});
			On("YardTierUp", c =>
			{
				c.Player["yardTier"] = (int)c.Player["tier"];
				return true;
			});
			// The baits the bait yard can make: bait 1, needing no particular workers.
			On("GetYardBaits", c => Json.List(Json.J("baitNum", 1, "baitType", "THEME", "baitName", "Bait 1",
				"baitDescription", "Draws the monsters of theme 1.", "runHour", 1, "productionAmount", 3, "playerOwnedAmount", 0,
				"effectiveMonsterCollected", false, "effectiveMonster", null, "effectiveMonsterOwned", false,
				"firstWorkerMonsterCollected", false, "firstWorkerMonster", null, "firstWorkerMonsterOwned", false,
				"secondWorkerMonsterCollected", false, "secondWorkerMonster", null, "secondWorkerMonsterOwned", false,
				"thirdWorkerMonsterCollected", false, "thirdWorkerMonster", null, "thirdWorkerMonsterOwned", false,
				"effectThemes", Json.List(GameState.ThemeStageInfo(1)), "doubleProduct", false, "possibleProduct", true,
				"minTier", 1, "baitShowType", "THEME", "unlockTier", true)));
		}
	}
}
