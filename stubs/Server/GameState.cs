// Stand-in for the game server's data: the accounts, their players and inventories, and the small
// catalogue of monsters, themes, stages and products that the stand-in game server answers from.
// Everything is LitJson JsonData in the field names and types of the client's models
// (src/Zenrilin/Model), so what is kept is what the answers show. Enums go out as their names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LitJson;

namespace StandIn.Server
{
	public static class Json
	{
		/// <summary>An object from key, value pairs: J("a", 1, "b", "x").</summary>
		public static JsonData J(params object[] keyValues)
		{
			var data = new JsonData();
			data.SetJsonType(JsonType.Object);
			for (int i = 0; i < keyValues.Length; i += 2)
				data[(string)keyValues[i]] = Of(keyValues[i + 1]);
			return data;
		}

		/// <summary>An array of the items of a collection (not of a JsonData object's members).</summary>
		public static JsonData Items(IEnumerable items)
		{
			var data = new JsonData();
			data.SetJsonType(JsonType.Array);
			if (items != null)
				foreach (object item in items)
					data.Add(Of(item));
			return data;
		}

		public static JsonData List(params object[] items)
		{
			return Items(items);
		}

		public static JsonData Of(object value)
		{
			if (value == null) return null;
			if (value is JsonData) return (JsonData)value;
			if (value is string) return new JsonData((string)value);
			if (value is bool) return new JsonData((bool)value);
			if (value is int) return new JsonData((int)value);
			if (value is short) return new JsonData((int)(short)value);
			if (value is long) return new JsonData((long)value);
			if (value is float) return new JsonData((double)(float)value);
			if (value is double) return new JsonData((double)value);
			if (value is IEnumerable) return Items((IEnumerable)value);
			throw new ArgumentException("no JSON for " + value.GetType());
		}

		/// <summary>The JSON text of the data as it is now. JsonData.ToJson() would keep the text
		/// of its first call and miss later changes made inside nested members.</summary>
		public static string Text(JsonData data)
		{
			var writer = new JsonWriter();
			data.ToJson(writer);
			return writer.ToString();
		}

		public static JsonData Copy(JsonData data)
		{
			return data == null ? null : JsonMapper.ToObject(Text(data));
		}

		public static long Now()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		}
	}

	/// <summary>
	/// The server's memory: accounts (each with its player, monsters, gems, baits, stage results and
	/// friends) and the counters for new numbers. Saved whole to a file when one is given.
	/// </summary>
	public class GameState
	{
		public JsonData Data;
		public string ImageUrl;

		// monsterNum, name, rarity, grade, type, hp, attackPower
		static readonly object[][] Species =
		{
			new object[] { 1, "Sprout", "R1", "D", "FIGHTER", 120, 30 },
			new object[] { 2, "Pebble", "R1", "D", "FIGHTER", 150, 25 },
			new object[] { 3, "Ember", "R2", "D", "FIGHTER", 110, 40 },
			new object[] { 4, "Drizzle", "R2", "R", "WORKER", 100, 20 },
			new object[] { 5, "Thorn", "R3", "R", "FIGHTER", 180, 50 },
			new object[] { 6, "Comet", "R4", "S", "FIGHTER", 240, 70 },
		};

		const int ThemeCount = 2;
		const int StagesPerTheme = 3;

		public GameState(string imageUrl)
		{
			ImageUrl = imageUrl;
			Data = Json.J("nextMemberNum", 100001, "nextNum", 1L, "accounts", Json.List());
		}

		public long NextNum()
		{
			long num = (long)Data["nextNum"];
			Data["nextNum"] = num + 1;
			return num;
		}

		public JsonData FindBySid(string sid)
		{
			if (string.IsNullOrEmpty(sid)) return null;
			foreach (JsonData account in Data["accounts"])
				if ((string)account["sid"] == sid) return account;
			return null;
		}

		public JsonData Find(string key, string value)
		{
			if (string.IsNullOrEmpty(value)) return null;
			foreach (JsonData account in Data["accounts"])
				if (account[key] != null && account[key].ToString() == value) return account;
			return null;
		}

		public JsonData FindByPlayerNum(int playerNum)
		{
			foreach (JsonData account in Data["accounts"])
				if ((int)account["player"]["playerNum"] == playerNum) return account;
			return null;
		}

		/// <summary>A new account with a fresh player: three monsters in the first combat deck, one
		/// spare worker, two gems and a bait.</summary>
		public JsonData CreateAccount()
		{
			int memberNum = (int)Data["nextMemberNum"];
			Data["nextMemberNum"] = memberNum + 1;
			var account = Json.J(
				"memberNum", memberNum.ToString(),
				"sid", NewSid(),
				"naverMemberNo", null,
				"loginId", null,
				"password", null,
				"termAgreed", true,
				"characterCreated", false,
				"withdrawn", false,
				"lastDailyReward", "",
				"dailyRewardDays", 0,
				"push", Json.J("tuneYardPush", true, "essenceYardPush", true, "gatcharPointYardPush", true, "baitYardPush", true),
				"stageResults", Json.J(),
				"friends", Json.List(),
				"recommendCount", 0,
				"recommenderLevels", Json.List(),
				"friendDeleteDtm", 0L,
				"updateDtm", Json.Now(),
				"achievements", Json.List(
					Achievement(1, "Hunter", "Clear stages.", "MULTIPLE", 1, 10, 50),
					Achievement(2, "First draw", "Draw a gacha.", "SINGLE_ONCE", 1)),
				"unconfirmedAchievements", Json.List(),
				"essenceDungeon", Json.J("playCount", 3, "ranked", false, "score", 0, "level", 0, "playTime", 0.0, "playNum", 0L, "practice", false),
				"dailyMission", Json.J("grade", 1, "rewardPoint", 0, "missionCount", 3, "remainMissionCount", 3, "gradeUp", false,
					"taken", Json.List(), "missions", Json.List(DailyMission(1), DailyMission(2), DailyMission(3))),
				"player", NewPlayer(memberNum - 100000),
				"monsters", Json.List(),
				"gems", Json.List(),
				"baits", Json.List());
			for (int i = 1; i <= 3; i++)
				account["monsters"].Add(Monster(i, "COMBAT1", i));
			account["monsters"].Add(Monster(4, null, 0));
			account["gems"].Add(Gem(1, 1, 1, "HP +##", 5.0));
			account["gems"].Add(Gem(5, 2, 5, "Critical +##%", 2.0));
			account["baits"].Add(Bait(1, 3));
			Data["accounts"].Add(account);
			return account;
		}

		public static string NewSid()
		{
			return Guid.NewGuid().ToString("N");
		}

		JsonData NewPlayer(int playerNum)
		{
			return Json.J(
				"playerNum", playerNum, "nickname", "", "level", 1, "tier", 1, "xp", 0, "levelXp", 0,
				"levelupRemainXp", 100, "levelupProgressRate", 0,
				"nep", 500, "tune", 1000, "essence", 500, "gatcharPoint", 300, "gatcharMileage", 0,
				"maxTune", 5000, "maxEssence", 3000, "maxGatcharPoint", 1000,
				"baseHp", 1000, "maxFriend", 30, "maxDeckCost", 30, "tierUpEnable", false, "maxLevel", false, "tierUpCost", 100,
				"maxYardTune", 2000, "maxYardEssence", 1000, "maxYardGatcharPoint", 500,
				"yardProductivityies", Json.List(
					Json.J("yardType", "TUNE", "productivity", 1.0),
					Json.J("yardType", "ESSENCE", "productivity", 0.5),
					Json.J("yardType", "GATCHAR_POINT", "productivity", 0.2)),
				"totalCollectedMonster", 4, "totalRaidPlay", 0, "totalStagePlay", 0, "totalStageClear", 0,
				"nextTierMaxTune", 6000, "nextTierMaxEssence", 4000, "nextTierNewTheme", null,
				"playerRemoveAdvices", Json.List(), "gemInventorySlot", 20, "baseAttackPower", 100,
				"recentThemeNum", 1, "recentStageNum", 1, "needConfirmAchievement", false, "needConfirmDailyMission", false,
				"status", "NORMAL", "tutorialStatus", "COMPLETE", "sid", "",
				"yardTier", 1, "usableCombatDeckCount", 1, "lastUseCombatDeckNum", 1, "inventorySlot", 50,
				"unlockThemeNum", 1, "unlockStageNum", 1, "unlockThemeNumToEffectStage", 0,
				"unlockHardThemeNum", 0, "unlockHardStageNum", 0, "ownedMonsterCount", 0, "reviveCount", 0, "costUp", false);
		}

		/// <summary>The player as the "Player" response header carries it: nickname in Base64, the
		/// session id, and the monster count of the inventory.</summary>
		public static string PlayerHeader(JsonData account)
		{
			JsonData player = Json.Copy(account["player"]);
			player["nickname"] = Convert.ToBase64String(Encoding.UTF8.GetBytes((string)player["nickname"]));
			player["sid"] = (string)account["sid"];
			player["ownedMonsterCount"] = account["monsters"].Count;
			player["status"] = Status(account);
			player["needConfirmAchievement"] = account.ContainsKey("unconfirmedAchievements") && account["unconfirmedAchievements"].Count > 0;
			player["needConfirmDailyMission"] = UnconfirmedMission(account) != null;
			return Json.Text(player);
		}

		/// <summary>An Achievement (Model/AchievementInfo.cs) not yet begun: one level for each
		/// count to reach, 10 NEP a level.</summary>
		static JsonData Achievement(int num, string name, string description, string viewType, params int[] counts)
		{
			var details = Json.List();
			for (int i = 0; i < counts.Length; i++)
				details.Add(Json.J("num", num, "level", i + 1, "clearCount", counts[i], "rewardMoneyType", "NEP", "rewardAmount", 10, "achieved", false));
			return Json.J("num", num, "rewardMoneyType", "NEP", "rewardAmount", 10, "clearedCount", counts[0], "accumulateCount", 0,
				"level", 0, "achieved", false, "almostComplete", false, "achievementDetails", details, "viewType", viewType,
				"name", name, "description", description, "iconNum", num);
		}

		// missionId, name, description
		static readonly object[][] Missions =
		{
			new object[] { 1, "Play a stage", "Play any stage once." },
			new object[] { 2, "Clear a stage", "Clear any stage once." },
			new object[] { 3, "Grow a monster", "Grow any monster once." },
			new object[] { 4, "Draw a gacha", "Draw any gacha once." },
			new object[] { 5, "Gather the yard", "Gather the tune of the yard." },
		};

		/// <summary>A PlayerDailyMission (Model/PlayerDailyMission.cs) of the catalogue, to take.</summary>
		public JsonData DailyMission(int missionId)
		{
			object[] m = Missions[(missionId - 1) % Missions.Length];
			return Json.J("num", NextNum(), "missionId", (int)m[0], "status", "RECEIVE", "displayType", "NORMAL",
				"name", (string)m[1], "description", (string)m[2], "rewardPoint", 10, "performCount", 1, "clearCount", 0,
				"combatDailyMissionType", null, "iconNum", (int)m[0], "themeNum", 1, "stageNum", 1, "missionMonsters", Json.List(),
				"bait", null, "confirmed", false);
		}

		/// <summary>A completed daily mission not yet shown to the player.</summary>
		public static JsonData UnconfirmedMission(JsonData account)
		{
			if (account.ContainsKey("dailyMission"))
				foreach (JsonData m in account["dailyMission"]["missions"])
					if ((string)m["status"] == "COMPLETE" && !(bool)m["confirmed"]) return m;
			return null;
		}

		public static string Status(JsonData account)
		{
			if (!(bool)account["termAgreed"]) return "NEED_TERM_AGREEMENT";
			if (!(bool)account["characterCreated"]) return "NOT_CREATE_PLAYER";
			return "NORMAL";
		}

		public static void AddMoney(JsonData account, string moneyType, int amount)
		{
			string field = MoneyField(moneyType);
			if (field != null)
				account["player"][field] = (int)account["player"][field] + amount;
		}

		/// <summary>Whether the player holds the amount; never for a money the player does not hold
		/// (real money, which only the store takes).</summary>
		public static bool HasMoney(JsonData account, string moneyType, int amount)
		{
			string field = MoneyField(moneyType);
			return field != null && (int)account["player"][field] >= amount;
		}

		static string MoneyField(string moneyType)
		{
			switch (moneyType)
			{
				case "NEP": return "nep";
				case "TUNE": return "tune";
				case "ESSENCE": return "essence";
				case "GATCHAR_POINT": return "gatcharPoint";
				default: return null;
			}
		}

		static object[] SpeciesOf(int monsterNum)
		{
			return Species[(monsterNum - 1 + Species.Length) % Species.Length];
		}

		public static JsonData Stat(int hp, int attackPower)
		{
			return Json.J("hp", hp, "attackPower", attackPower, "diligency", 10, "criticalAttackRate", 0.05,
				"criticalAttackFactor", 1.5, "combatSec", 30.0);
		}

		/// <summary>A Monster (Model/Monster.cs) of the given species, in a deck slot when deckType is
		/// given.</summary>
		public JsonData Monster(int monsterNum, string deckType, int deckNum)
		{
			object[] s = SpeciesOf(monsterNum);
			return Json.J(
				"monsterNum", (int)s[0], "playerMonsterNum", NextNum(), "monsterGrade", (string)s[3], "xp", 0,
				"monsterRarity", (string)s[2], "deckCost", 5, "level", 1, "monsterType", (string)s[4],
				"sellPrice", 100, "sellMoneyType", "TUNE", "newCollected", false, "monsterPhaseDatas", Json.List(),
				"growable", true, "sacrificeXp", 10, "upgradable", true, "mixable", false,
				"levelXp", 0, "levelupRemainXp", MonsterLevelXp, "levelupProgressRate", 0,
				"monsterStat", Stat((int)s[5], (int)s[6]), "maxLevelByGrade", 20, "maxLevelByRarity", 30,
				"monsterName", (string)s[1], "monsterStory", "A " + (string)s[1] + ".",
				"combatSkillNum", 0, "workerSkillNum", 0, "combatSkills", Json.List(), "workerSkills", Json.List(),
				"createDtm", Json.Now(), "appearThemes", Json.List(ThemeStageInfo(1)),
				"awaken", false, "awakenBefore", false, "useUpgradeSource", false,
				"monsterDecks", deckType == null ? Json.List() : Json.List(Json.J("deckType", deckType, "deckNum", deckNum)),
				"imgUrl", ImageUrl + "monster" + (int)s[0] + ".png", "awakenImgUrl", ImageUrl + "monster" + (int)s[0] + "a.png",
				"gemFirst", 0L, "gemSecond", 0L, "gemSkill", 0L, "gemSkillKind", "NONE");
		}

		/// <summary>The xp a monster level takes.</summary>
		public const int MonsterLevelXp = 50;

		/// <summary>Sets a monster's xp and the level it makes, up to the level its grade allows.</summary>
		public static void SetMonsterXp(JsonData monster, int xp)
		{
			int level = Math.Min(1 + xp / MonsterLevelXp, (int)monster["maxLevelByGrade"]);
			int levelXp = xp - (level - 1) * MonsterLevelXp;
			monster["xp"] = xp;
			monster["level"] = level;
			monster["levelXp"] = levelXp;
			monster["levelupRemainXp"] = Math.Max(0, MonsterLevelXp - levelXp);
			monster["levelupProgressRate"] = Math.Min(100, levelXp * 100 / MonsterLevelXp);
		}

		/// <summary>A MonsterCollectionData (Model/CollectionInfo.cs) of the species.</summary>
		public JsonData CollectionData(int monsterNum, bool owned)
		{
			object[] s = SpeciesOf(monsterNum);
			return Json.J(
				"monsterNum", (int)s[0], "monsterRarity", (string)s[2], "deckCost", 5, "monsterGrade", (string)s[3],
				"monsterName", (string)s[1], "monsterStory", "A " + (string)s[1] + ".",
				"captureFighterType", owned, "captureWorkerType", false, "owned", owned,
				"fighterStat", Stat((int)s[5], (int)s[6]), "workerStat", Stat((int)s[5], (int)s[6]),
				"maxLevelFightStat", Stat((int)s[5] * 3, (int)s[6] * 3), "maxLevelWorkerStat", Stat((int)s[5] * 3, (int)s[6] * 3),
				"combatSkills", Json.List(), "workerSkills", Json.List(), "appearThemes", Json.List(ThemeStageInfo(1)),
				"baits", Json.List(), "awaken", false, "newCollected", false, "collectedByCombat", false,
				"imgUrl", ImageUrl + "monster" + (int)s[0] + ".png", "awakenImgUrl", ImageUrl + "monster" + (int)s[0] + "a.png",
				"unique", false, "eventStageAppear", false, "disableFrame", false, "misteryMonster", false);
		}

		public JsonData Collection(JsonData account)
		{
			var owned = new HashSet<int>();
			foreach (JsonData m in account["monsters"])
				owned.Add((int)m["monsterNum"]);
			var list = Json.List();
			foreach (object[] s in Species)
				list.Add(CollectionData((int)s[0], owned.Contains((int)s[0])));
			return Json.J("monsterCount", Species.Length, "captureMonsterCount", owned.Count, "monsters", list);
		}

		public static int SpeciesCount
		{
			get { return Species.Length; }
		}

		/// <summary>A Gem (Model/Gem.cs); kinds 1-4 fill the first slot, 5-6 the second.</summary>
		public JsonData Gem(int gemNum, int gemKind, int gemSlot, string info, double value)
		{
			return Json.J(
				"name", "Gem " + gemNum, "description", info, "playerGemNum", NextNum(), "gemNum", gemNum,
				"gemKind", gemKind, "gemStatKind", 2, "gemSlot", gemSlot, "gemColor", gemKind, "gemLevel", 1,
				"gemStatNum", gemNum, "gemValue", value, "gemName", "Gem " + gemNum,
				"gemLevelValueMap", Json.J("1", value), "gemInfo", info, "amount", 1, "installed", 0);
		}

		/// <summary>A Bait (Model/Bait.cs) that works on the stages of theme 1.</summary>
		public JsonData Bait(int baitNum, int amount)
		{
			return Json.J(
				"baitNum", baitNum, "playerBaitNum", (int)NextNum(), "baitType", "THEME", "amount", amount,
				"baitName", "Bait " + baitNum, "baitDescription", "Draws the monsters of theme 1.",
				"effectMonster", null, "effectThemes", Json.List(ThemeStageInfo(1)),
				"sellPrice", 10, "sellMoneyType", "TUNE", "baitShowType", "THEME");
		}

		public static JsonData ThemeStageInfo(int themeNum)
		{
			var stages = new List<int>();
			for (int s = 1; s <= StagesPerTheme; s++) stages.Add(s);
			return Json.J("themeNum", themeNum, "stageNums", stages, "allStageEffect", true, "themeName", "Theme " + themeNum);
		}

		public static bool Cleared(JsonData account, int themeNum, int stageNum)
		{
			JsonData results = account["stageResults"];
			string key = themeNum + "-" + stageNum;
			return results.ContainsKey(key) && (int)results[key]["clearedCount"] > 0;
		}

		/// <summary>A stage is open when it is the first one or the one before it is cleared.</summary>
		public static bool Unlocked(JsonData account, int themeNum, int stageNum)
		{
			if (themeNum == 1 && stageNum == 1) return true;
			if (stageNum == 1) return Cleared(account, themeNum - 1, StagesPerTheme);
			return Cleared(account, themeNum, stageNum - 1);
		}

		public static bool ValidStage(int themeNum, int stageNum)
		{
			return themeNum >= 1 && themeNum <= ThemeCount && stageNum >= 1 && stageNum <= StagesPerTheme
				|| themeNum == TowerThemeNum && stageNum == TowerStageNum;
		}

		/// <summary>The stage the client asks for as the tower in the sky.</summary>
		public const int TowerThemeNum = 101, TowerStageNum = 101;

		/// <summary>The tower in the sky event (Model/TowerInTheSkyInformation.cs): closed unless
		/// Data["hole"] says otherwise.</summary>
		public JsonData Hole()
		{
			return Data.ContainsKey("hole") ? Data["hole"] : Json.J("leftSeconds", 0, "open", false, "timeLastUpdated", 0.0);
		}

		/// <summary>The notices of the home screen, newest first: a welcome one until others are put there.</summary>
		public JsonData Notices()
		{
			if (!Data.ContainsKey("notices"))
				Data["notices"] = Json.List(Json.J("num", 1, "title", "Welcome", "content", "The stand-in server is running.",
					"url", null, "createDtm", Json.Now(), "confirmed", false));
			return Data["notices"];
		}

		/// <summary>The entries of the social feed (Model/Feeds.cs): none until put there.</summary>
		public JsonData Feeds()
		{
			if (!Data.ContainsKey("feeds"))
				Data["feeds"] = Json.List();
			return Data["feeds"];
		}

		/// <summary>A Theme (Model/Theme.cs) with the open state of its stages.</summary>
		public JsonData Theme(JsonData account, int themeNum)
		{
			var infos = Json.List();
			for (int s = 1; s <= StagesPerTheme; s++)
				infos.Add(Json.J("stageNum", s, "themeNum", themeNum, "unlock", Unlocked(account, themeNum, s)));
			return Json.J(
				"themeNum", themeNum, "themeName", "Theme " + themeNum, "themeDescription", "Stages of theme " + themeNum + ".",
				"eventTheme", false, "unlockTier", 1, "totalMonster", SpeciesCount, "collectedMonster", 0,
				"collectionCompleted", false, "beginDtm", 0L, "endDtm", 0L, "stageInfos", infos,
				"dailyEvent", false, "displayCutScene", CutSceneShown(account, themeNum), "hole", Hole());
		}

		/// <summary>Whether the theme's story cut scene has been shown to the player: yes unless the
		/// account's "cutScenes" record says no for it.</summary>
		static bool CutSceneShown(JsonData account, int themeNum)
		{
			return !account.ContainsKey("cutScenes") || !account["cutScenes"].ContainsKey(themeNum.ToString()) || (bool)account["cutScenes"][themeNum.ToString()];
		}

		public JsonData Themes(JsonData account)
		{
			var list = Json.List();
			for (int t = 1; t <= ThemeCount; t++)
				list.Add(Theme(account, t));
			return list;
		}

		/// <summary>A Stage (Model/Stage.cs) with the player's own results.</summary>
		public JsonData Stage(JsonData account, int themeNum, int stageNum, bool hard)
		{
			string key = themeNum + "-" + stageNum;
			JsonData result = account["stageResults"].ContainsKey(key) ? account["stageResults"][key] : null;
			int monsterNum = (themeNum - 1) * StagesPerTheme + stageNum;
			return Json.J(
				"stageNum", stageNum, "themeNum", themeNum, "playFee", 10, "playFeeNep", 0,
				"stageQualifyType", "WIN_COUNT", "qualifyWinCount", 3, "cleared", result != null && (int)result["clearedCount"] > 0,
				"completePrecedeStage", Unlocked(account, themeNum, stageNum),
				"uniqueMonster", CollectionData(monsterNum, false), "qualifyMonster", CollectionData(monsterNum, false),
				"clearedCount", result == null ? 0 : (int)result["clearedCount"], "collectedMonsterCount", 0, "appearMonsterCount", 3,
				"stageBestScore", result == null ? 0 : (int)result["bestScore"], "bestScorePlayerNickname", (string)account["player"]["nickname"],
				"playerBestScore", result == null ? 0 : (int)result["bestScore"],
				"stageAppearMonsters", Json.List(CollectionData(monsterNum, false), CollectionData(monsterNum + 1, false)),
				"baitProducts", Json.List(BaitProduct(account, 1)),
				"powerElixirPrice", 100, "powerElixirMoneyType", "TUNE", "hpElixirPrice", 100, "hpElixirMoneyType", "TUNE",
				"shieldMasterPrice", 5, "shieldMasterMoneyType", "NEP", "timeElixirPrice", 5, "timeElixirMoneyType", "NEP",
				"qualifyMonsterName", (string)SpeciesOf(monsterNum)[1], "dailyEvent", false, "isHardMode", hard,
				"needMapEffect", false, "possibleCombat", true);
		}

		/// <summary>An Enemy (Model/Enemy.cs) of the species, with one combat phase.</summary>
		public static JsonData Enemy(int monsterNum)
		{
			object[] s = SpeciesOf(monsterNum);
			return Json.J(
				"monsterNum", (int)s[0], "monsterRarity", (string)s[2], "level", 1, "deckCost", 5, "monsterGrade", (string)s[3],
				"unique", false, "statMultiplier", 1.0, "monsterType", "FIGHTER", "criticalAttackRate", 0.05,
				"criticalAttackFactor", 1.5, "combatSec", 30, "hp", (int)s[5], "attackPower", (int)s[6],
				"monsterName", (string)s[1], "monsterStory", "A " + (string)s[1] + ".", "xp", 10, "gainEssence", 5,
				"eventStage", false, "monsterPhaseDatas", Json.List(PhaseData((int)s[0])), "raidMonsterPhaseData", Json.List());
		}

		/// <summary>A MonsterPhaseData (Model/MonsterPhaseData.cs): an attack phase that shows one to
		/// three pads at a time on the 6 x 4 grid, each a second to touch, and no special pads.</summary>
		public static JsonData PhaseData(int monsterNum)
		{
			return Json.J(
				"monsterNum", monsterNum, "monsterType", "FIGHTER", "phaseOrder", 1, "phaseType", "OFFENCE", "combatType", "CONTINUOUS",
				"phaseTime", 10.0, "ticInterval", 0.5, "timescale", 1.0, "offset", 0.0, "phaseInterval", 1.0,
				"padForecastTime", 0.5, "padAppearTime", 1.0, "padCoolTime", 0.3, "padSizeFactor", 1.0,
				"minConcurrentPad", 1, "maxConcurrentPad", 3, "maxShowPad", 24, "gridColumnCount", 6, "gridRowCount", 4,
				"patternDatas", Json.List());
		}

		// productNum, name, price, priceMoneyType, moneyAmount, shopType, iap
		static readonly object[][] Products =
		{
			new object[] { 101, "Tune pack", 10, "NEP", 1000, "TUNE", false },
			new object[] { 102, "Essence pack", 10, "NEP", 500, "ESSENCE", false },
			new object[] { 201, "100 NEP", 1000, "WON", 100, "NEP", true },
			new object[] { 202, "550 NEP", 5000, "WON", 550, "NEP", true },
			new object[] { 301, "Normal gacha", 100, "GATCHAR_POINT", 1, "GATCHAR", false },
			new object[] { 302, "Better gacha", 30, "NEP", 1, "GATCHAR", false },
			new object[] { 303, "Best gacha", 100, "NEP", 1, "GATCHAR", false },
			new object[] { 304, "Gem gacha", 300, "ESSENCE", 1, "GEM_GATCHAR", false },
			new object[] { 401, "Bait x3", 50, "TUNE", 3, "BAIT", false },
			new object[] { 402, "Bait 2 x3", 80, "TUNE", 3, "BAIT", false },
			new object[] { 501, "Special offer", 50, "NEP", 3, "ADVICE", false },
		};

		/// <summary>The bait that a product sells (its baitAmount of it), by product number.</summary>
		public static readonly Dictionary<int, int> ProductBaits = new Dictionary<int, int> { { 401, 1 }, { 402, 2 }, { 501, 1 } };

		/// <summary>A Product (Model/Product.cs); an unknown number is refused.</summary>
		public JsonData Product(int productNum)
		{
			object[] p = null;
			foreach (object[] candidate in Products)
				if ((int)candidate[0] == productNum) p = candidate;
			if (p == null)
				throw new ApiError(800, "NO_SUCH_PRODUCT");
			return Json.J(
				"productNum", (int)p[0], "name", (string)p[1], "description", (string)p[1], "imgUrl", ImageUrl + "product" + (int)p[0] + ".png",
				"imgWidth", 1, "imgHeight", 1, "price", (int)p[2], "originalPrice", (int)p[2], "priceMoneyType", (string)p[3],
				"discountRate", 0.0, "bonusRate", 0.0, "bonusAmount", 0, "eventFlag", false, "amount", (int)p[4],
				"moneyAmount", (int)p[4], "baitAmount", ProductBaits.ContainsKey((int)p[0]) ? (int)p[4] : 0, "shopType", (string)p[5],
				"iap", (bool)p[6], "iapAppId", "", "iapProductId", (bool)p[6] ? "nep" + (int)p[0] : "");
		}

		/// <summary>A BaitProduct (Model/BaitProduct.cs) selling the bait in the bait shop, with the
		/// amount of it the player holds.</summary>
		public JsonData BaitProduct(JsonData account, int baitNum)
		{
			var products = Json.List();
			foreach (object[] p in Products)
				if ((string)p[5] == "BAIT" && ProductBaits[(int)p[0]] == baitNum) products.Add(Product((int)p[0]));
			int amount = 0;
			foreach (JsonData bait in account["baits"])
				if ((int)bait["baitNum"] == baitNum) amount += (int)bait["amount"];
			return Json.J(
				"baitNum", baitNum, "baitType", "THEME", "baitName", "Bait " + baitNum, "baitDescription", "Draws the monsters of theme 1.",
				"effectiveMonster", CollectionData(1, false), "products", products,
				"effectiveStages", Json.List(ThemeStageInfo(1)), "amount", amount, "baitShowType", "THEME", "shopBait", true);
		}
	}
}
