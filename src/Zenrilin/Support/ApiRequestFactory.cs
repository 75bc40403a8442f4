/*
 * Each public method builds one web API request and returns it without sending it. Every method
 * goes through one of three private builders: Get or Post for plain values, which are put in a
 * freshly made dictionary keyed by parameter name, and PostJson for form objects, which are turned
 * into a JSON string at once. GetBannerImage is the one exception: it builds a non-generic binary
 * request by hand. The class keeps no state beyond one constant, so the methods can be called in
 * any order. The type argument of each request is the only record here of what the caller gets
 * back, so it must match the server's answer.
 */
using System;
using System.Collections.Generic;
using LitJson;
using Zenrilin.Model;

namespace Zenrilin.Support
{
    /// <summary>
    /// Builds every web API call of the client. Each call goes to "/api/" + its method name. A
    /// call that takes a form object sends it as a JSON body with POST; a call that takes plain
    /// values sends them as query arguments named after the parameters, with GET when it only
    /// reads and POST when it changes something. The result type of each call is fixed here.
    /// </summary>
    public static class ApiRequestFactory
    {
        /// <summary>
        /// Joined in front of every method name to make the request path, so for example Logout
        /// goes to "/api/Logout". The name strings are the routes themselves. Renaming a C# method
        /// does not change the route, but editing a string does.
        /// </summary>
        private const string PathPrefix = "/api/";

        /// <summary>
        /// Args defaults to null, so a call that takes no values, such as GetHome, carries no
        /// arguments at all rather than an empty dictionary. GetStage(3, 5, false) makes a GET to
        /// "/api/GetStage" with themeNum 3, stageNum 5 and hard false.
        /// </summary>
        private static ApiRequest<T> Get<T>(string name, Dictionary<string, object> args = null)
        {
            // Only Method, Path and Args are set here. postData stays unset because GET calls in
            // this class never carry a body.
            return new ApiRequest<T> { Method = "GET", Path = PathPrefix + name, Args = args };
        }

        /// <summary>
        /// Same shape as Get except for the method. Calls that change server state, such as
        /// AgreeTerm or TierUp, come through here even when they send nothing, and their Args stay
        /// null.
        /// </summary>
        private static ApiRequest<T> Post<T>(string name, Dictionary<string, object> args = null)
        {
            return new ApiRequest<T> { Method = "POST", Path = PathPrefix + name, Args = args };
        }

        /// <summary>
        /// The form is serialized by LitJson when the request is built, not when it is sent.
        /// Changing the form object afterwards does not change this request; build a new one
        /// instead.
        /// </summary>
        private static ApiRequest<T> PostJson<T>(string name, object form)
        {
            // Args is left unset on JSON requests, so every value the server needs must be a field
            // of the form object.
            return new ApiRequest<T> { Method = "POST", Path = PathPrefix + name, postData = JsonMapper.ToJson(form) };
        }

        /// <summary>
        /// The key "playerNum" is the name the server reads. AcceptFriend, DeleteFriend,
        /// DeleteFriendReal, RequestFriend and SendFriendGacha all send one int under this same
        /// key.
        /// </summary>
        public static ApiRequest<object> AcceptFriend(int playerNum)
        {
            return Post<object>("AcceptFriend", new Dictionary<string, object> { { "playerNum", playerNum } });
        }

        public static ApiRequest<object> AgreeTerm()
        {
            return Post<object>("AgreeTerm");
        }

        /// <summary>
        /// AutoLogin, Login and CancelWithdraw take the same LoginForm type and expect a
        /// LoginResult.
        /// </summary>
        public static ApiRequest<LoginResult> AutoLogin(LoginForm form)
        {
            return PostJson<LoginResult>("AutoLogin", form);
        }

        /// <summary>
        /// BeginStage and BeginTowerStage post the same StageStartParameter type to different
        /// routes and both expect a StageStartResult.
        /// </summary>
        public static ApiRequest<StageStartResult> BeginStage(StageStartParameter parameter)
        {
            return PostJson<StageStartResult>("BeginStage", parameter);
        }

        public static ApiRequest<StageStartResult> BeginTowerStage(StageStartParameter parameter)
        {
            return PostJson<StageStartResult>("BeginTowerStage", parameter);
        }

        /// <summary>
        /// The server's answer is read as a bool rather than as a result object.
        /// </summary>
        public static ApiRequest<bool> CalculateCombat(CombatCalculateForm form)
        {
            return PostJson<bool>("CalculateCombat", form);
        }

        public static ApiRequest<YardInfo> CancelBait()
        {
            return Post<YardInfo>("CancelBait");
        }

        /// <summary>
        /// CancelWithdraw posts a LoginForm and gets a LoginResult, the same types that Login uses.
        /// </summary>
        public static ApiRequest<LoginResult> CancelWithdraw(LoginForm form)
        {
            return PostJson<LoginResult>("CancelWithdraw", form);
        }

        public static ApiRequest<object> ChangePassword(ChangePasswordData data)
        {
            return PostJson<object>("ChangePassword", data);
        }

        public static ApiRequest<object> ChargeEssence(int productNum)
        {
            return Post<object>("ChargeEssence", new Dictionary<string, object> { { "productNum", productNum } });
        }

        /// <summary>
        /// ChargeNep and ChargeNepNew reach different routes with different body types, OZIAPData
        /// and IAPInfo.
        /// </summary>
        public static ApiRequest<object> ChargeNep(OZIAPData data)
        {
            return PostJson<object>("ChargeNep", data);
        }

        public static ApiRequest<object> ChargeNepNew(IAPInfo info)
        {
            return PostJson<object>("ChargeNepNew", info);
        }

        public static ApiRequest<object> ChargeTune(int productNum)
        {
            return Post<object>("ChargeTune", new Dictionary<string, object> { { "productNum", productNum } });
        }

        /// <summary>
        /// This is a read, so the id travels as a GET query argument. CheckNickname below does the
        /// same with its nickname.
        /// </summary>
        public static ApiRequest<bool> CheckId(string id)
        {
            return Get<bool>("CheckId", new Dictionary<string, object> { { "id", id } });
        }

        public static ApiRequest<object> CheckNickname(string nickname)
        {
            return Get<object>("CheckNickname", new Dictionary<string, object> { { "nickname", nickname } });
        }

        public static ApiRequest<bool> CheckSID()
        {
            return Get<bool>("CheckSID");
        }

        public static ApiRequest<bool> ClearUnconfirmedAchievementList()
        {
            return Post<bool>("ClearUnconfirmedAchievementList");
        }

        /// <summary>
        /// Both values go into one dictionary; the server sees two keys, "nickname" and
        /// "recommender".
        /// </summary>
        public static ApiRequest<object> CreateCharacter(string nickname, string recommender)
        {
            return Post<object>("CreateCharacter", new Dictionary<string, object> { { "nickname", nickname }, { "recommender", recommender } });
        }

        /// <summary>
        /// Some daily mission calls take a long missionNum, while Counting and NotifyComplete take
        /// a short missionId. The two are different keys and must not be swapped.
        /// </summary>
        public static ApiRequest<bool> DailyMissionCancel(long missionNum)
        {
            return Post<bool>("DailyMissionCancel", new Dictionary<string, object> { { "missionNum", missionNum } });
        }

        public static ApiRequest<object> DailyMissionCounting(short missionId, short count)
        {
            return Post<object>("DailyMissionCounting", new Dictionary<string, object> { { "missionId", missionId }, { "count", count } });
        }

        public static ApiRequest<DailyMissionResult> DailyMissionList()
        {
            return Get<DailyMissionResult>("DailyMissionList");
        }

        public static ApiRequest<object> DailyMissionNotifyComplete(short missionId, short clearCount)
        {
            return Post<object>("DailyMissionNotifyComplete", new Dictionary<string, object> { { "missionId", missionId }, { "clearCount", clearCount } });
        }

        public static ApiRequest<bool> DailyMissionPerform(long missionNum)
        {
            return Post<bool>("DailyMissionPerform", new Dictionary<string, object> { { "missionNum", missionNum } });
        }

        public static ApiRequest<bool> DailyMissionPopupConfirm()
        {
            return Post<bool>("DailyMissionPopupConfirm");
        }

        public static ApiRequest<PlayerDailyMission> DailyMissionPopupList()
        {
            return Get<PlayerDailyMission>("DailyMissionPopupList");
        }

        public static ApiRequest<DailyMissionResult> DailyMissionRefresh()
        {
            return Post<DailyMissionResult>("DailyMissionRefresh");
        }

        /// <summary>
        /// requiredPoint is sent as a short. DailyMissionRewardList below sends its grade as a
        /// short too.
        /// </summary>
        public static ApiRequest<bool> DailyMissionReward(short requiredPoint)
        {
            return Post<bool>("DailyMissionReward", new Dictionary<string, object> { { "requiredPoint", requiredPoint } });
        }

        public static ApiRequest<DailyMissionRewardResult> DailyMissionRewardList(short grade)
        {
            return Get<DailyMissionRewardResult>("DailyMissionRewardList", new Dictionary<string, object> { { "grade", grade } });
        }

        public static ApiRequest<DailyMissionResult> DailyMissionUpgrade()
        {
            return Post<DailyMissionResult>("DailyMissionUpgrade");
        }

        public static ApiRequest<object> DamageTutorialEnd(short adviceNum)
        {
            return Post<object>("DamageTutorialEnd", new Dictionary<string, object> { { "adviceNum", adviceNum } });
        }

        public static ApiRequest<object> DeleteFriend(int playerNum)
        {
            return Post<object>("DeleteFriend", new Dictionary<string, object> { { "playerNum", playerNum } });
        }

        public static ApiRequest<object> DeleteFriendReal(int playerNum)
        {
            return Post<object>("DeleteFriendReal", new Dictionary<string, object> { { "playerNum", playerNum } });
        }

        public static ApiRequest<object> DisplayAdvice(int adviceId)
        {
            return Post<object>("DisplayAdvice", new Dictionary<string, object> { { "adviceId", adviceId } });
        }

        /// <summary>
        /// The normal monster gacha sends its quantity under "count", but DoNormalGemGacha sends it
        /// under "amount". Each key has to stay as the server reads it.
        /// </summary>
        public static ApiRequest<List<GatcharResult>> DoNormalGacha(int productNum, int count)
        {
            return Post<List<GatcharResult>>("DoNormalGacha", new Dictionary<string, object> { { "productNum", productNum }, { "count", count } });
        }

        public static ApiRequest<List<GatcharResult>> DoNormalGemGacha(int productNum, int amount)
        {
            return Post<List<GatcharResult>>("DoNormalGemGacha", new Dictionary<string, object> { { "productNum", productNum }, { "amount", amount } });
        }

        /// <summary>
        /// The premium gacha calls send only the product number. All four gacha calls expect a list
        /// of GatcharResult.
        /// </summary>
        public static ApiRequest<List<GatcharResult>> DoPremiumGacha(int productNum)
        {
            return Post<List<GatcharResult>>("DoPremiumGacha", new Dictionary<string, object> { { "productNum", productNum } });
        }

        public static ApiRequest<List<GatcharResult>> DoPremiumGemGacha(int productNum)
        {
            return Post<List<GatcharResult>>("DoPremiumGemGacha", new Dictionary<string, object> { { "productNum", productNum } });
        }

        /// <summary>
        /// EndStage posts the whole StageEndParameter as JSON and expects a StageEndResult.
        /// </summary>
        public static ApiRequest<StageEndResult> EndStage(StageEndParameter parameter)
        {
            return PostJson<StageEndResult>("EndStage", parameter);
        }

        public static ApiRequest<object> EssenceDungeonEnd(EssenceDungeonCombatResult result)
        {
            return PostJson<object>("EssenceDungeonEnd", result);
        }

        /// <summary>
        /// The short deck number and the practice flag go as two query arguments. EssenceDungeonEnd
        /// posts its result as a JSON body instead.
        /// </summary>
        public static ApiRequest<EssenceDungeonStartResult> EssenceDungeonStart(short combatDeckNum, bool practice)
        {
            return Post<EssenceDungeonStartResult>("EssenceDungeonStart", new Dictionary<string, object> { { "combatDeckNum", combatDeckNum }, { "practice", practice } });
        }

        public static ApiRequest<FriendSearch> FriendInfo(int playerNum)
        {
            return Get<FriendSearch>("FriendInfo", new Dictionary<string, object> { { "playerNum", playerNum } });
        }

        /// <summary>
        /// The YardType value goes into the dictionary as the enum itself, not as a string. How it
        /// is written into the query is left to ApiRequest. GetFeedList and TutorialStatus pass
        /// their enums the same way.
        /// </summary>
        public static ApiRequest<YardInfo> GatherYard(YardType yardType)
        {
            return Post<YardInfo>("GatherYard", new Dictionary<string, object> { { "yardType", yardType } });
        }

        /// <summary>
        /// GemInstall and GemUninstall send the same three keys, one int slot and two long player
        /// numbers, and differ only in route.
        /// </summary>
        public static ApiRequest<object> GemInstall(int slotNo, long playerMonsterNum, long playerGemNum)
        {
            return Post<object>("GemInstall", new Dictionary<string, object> { { "slotNo", slotNo }, { "playerMonsterNum", playerMonsterNum }, { "playerGemNum", playerGemNum } });
        }

        public static ApiRequest<object> GemUninstall(int slotNo, long playerMonsterNum, long playerGemNum)
        {
            return Post<object>("GemUninstall", new Dictionary<string, object> { { "slotNo", slotNo }, { "playerMonsterNum", playerMonsterNum }, { "playerGemNum", playerGemNum } });
        }

        public static ApiRequest<AchievementInfo> GetAchievementList()
        {
            return Get<AchievementInfo>("GetAchievementList");
        }

        /// <summary>
        /// The result is read as a single Product, even though the route name is plural.
        /// </summary>
        public static ApiRequest<Product> GetAdviceProducts(int adviceId)
        {
            return Get<Product>("GetAdviceProducts", new Dictionary<string, object> { { "adviceId", adviceId } });
        }

        public static ApiRequest<List<BaitProduct>> GetBaitShopList(int themeNum, int stageNum)
        {
            return Get<List<BaitProduct>>("GetBaitShopList", new Dictionary<string, object> { { "themeNum", themeNum }, { "stageNum", stageNum } });
        }

        /// <summary>
        /// Fetches an image as raw bytes from its absolute URL (binary mode: Path and Args are not
        /// used). Read it with GetBinary.
        /// </summary>
        public static ApiRequest GetBannerImage(string url)
        {
            return new ApiRequest { Method = "GET", Path = PathPrefix + "GetBannerImage", isBinaryMode = true, binaryUrl = url };
        }

        public static ApiRequest<CollectionInfo> GetCollectionList()
        {
            return Get<CollectionInfo>("GetCollectionList");
        }

        public static ApiRequest<ConfigurationResult> GetConfiguration()
        {
            return Get<ConfigurationResult>("GetConfiguration");
        }

        public static ApiRequest<List<Ranking>> GetEssenceDungeonFriendRanking()
        {
            return Get<List<Ranking>>("GetEssenceDungeonFriendRanking");
        }

        public static ApiRequest<RankingContainer> GetEssenceDungeonRanking(int page)
        {
            // The ranking is paged; the page number is the only argument. The friend ranking above
            // takes none and returns a plain list.
            return Get<RankingContainer>("GetEssenceDungeonRanking", new Dictionary<string, object> { { "page", page } });
        }

        public static ApiRequest<List<Feeds>> GetFeedList(SceneType sceneType)
        {
            return Get<List<Feeds>>("GetFeedList", new Dictionary<string, object> { { "sceneType", sceneType } });
        }

        public static ApiRequest<Monster> GetFeedMonsterInfo(int feedListNum)
        {
            return Get<Monster>("GetFeedMonsterInfo", new Dictionary<string, object> { { "feedListNum", feedListNum } });
        }

        public static ApiRequest<FriendsList> GetFriendList()
        {
            return Get<FriendsList>("GetFriendList");
        }

        public static ApiRequest<GatcharProduct> GetGachaFee()
        {
            return Get<GatcharProduct>("GetGachaFee");
        }

        public static ApiRequest<Home> GetHome()
        {
            return Get<Home>("GetHome");
        }

        public static ApiRequest<List<ImagePopupNotice>> GetImagePopupNotice()
        {
            return Get<List<ImagePopupNotice>>("GetImagePopupNotice");
        }

        public static ApiRequest<InventoryFee> GetInventoryFee()
        {
            return Get<InventoryFee>("GetInventoryFee");
        }

        public static ApiRequest<MailboxList> GetMailboxList()
        {
            return Get<MailboxList>("GetMailboxList");
        }

        public static ApiRequest<MonsterCollectionData> GetMonsterCollectionInformation(short monsterNum)
        {
            // monsterNum is sent as a short here, unlike the int and long numbers used by most
            // other calls.
            return Get<MonsterCollectionData>("GetMonsterCollectionInformation", new Dictionary<string, object> { { "monsterNum", monsterNum } });
        }

        public static ApiRequest<Home> GetPlayerDailyRewawrd(bool isLogin)
        {
            // The route string and the method name are spelled alike, and the string is what
            // reaches the server. isLogin is the only argument, and the answer is read as a Home.
            return Get<Home>("GetPlayerDailyRewawrd", new Dictionary<string, object> { { "isLogin", isLogin } });
        }

        public static ApiRequest<PlayerInfo> GetPlayerInformation()
        {
            return Get<PlayerInfo>("GetPlayerInformation");
        }

        public static ApiRequest<Shop> GetShopInformation()
        {
            return Get<Shop>("GetShopInformation");
        }

        public static ApiRequest<StageContainer> GetStage(int themeNum, int stageNum, bool hard)
        {
            // hard is a bool query argument, so the caller picks the difficulty of the same theme
            // and stage pair.
            return Get<StageContainer>("GetStage", new Dictionary<string, object> { { "themeNum", themeNum }, { "stageNum", stageNum }, { "hard", hard } });
        }

        public static ApiRequest<StageListContainer> GetStageList(int themeNum)
        {
            return Get<StageListContainer>("GetStageList", new Dictionary<string, object> { { "themeNum", themeNum } });
        }

        public static ApiRequest<TermAndCondition> GetTerms()
        {
            return Get<TermAndCondition>("GetTerms");
        }

        public static ApiRequest<List<Theme>> GetThemeList()
        {
            return Get<List<Theme>>("GetThemeList");
        }

        public static ApiRequest<List<UnConfirmAchievement>> GetUnconfirmedAchievementList()
        {
            return Get<List<UnConfirmAchievement>>("GetUnconfirmedAchievementList");
        }

        public static ApiRequest<List<YardBait>> GetYardBaits(int themeNum, int stageNum)
        {
            return Get<List<YardBait>>("GetYardBaits", new Dictionary<string, object> { { "themeNum", themeNum }, { "stageNum", stageNum } });
        }

        public static ApiRequest<YardInfo> GetYardMain()
        {
            return Get<YardInfo>("GetYardMain");
        }

        public static ApiRequest<LoginResult> Join(JoinForm form)
        {
            return PostJson<LoginResult>("Join", form);
        }

        public static ApiRequest<LoginResult> Login(LoginForm form)
        {
            return PostJson<LoginResult>("Login", form);
        }

        public static ApiRequest<bool> Logout()
        {
            return Post<bool>("Logout");
        }

        public static ApiRequest<string> MN()
        {
            // A GET with no arguments; the answer is read as a plain string.
            return Get<string>("MN");
        }

        public static ApiRequest<NoticeResult> NoticeList(int lastNoticeNo)
        {
            // lastNoticeNo is passed through as given; this class puts no limit on its value.
            return Get<NoticeResult>("NoticeList", new Dictionary<string, object> { { "lastNoticeNo", lastNoticeNo } });
        }

        public static ApiRequest<bool> PurchaseBait(int productNum)
        {
            return Post<bool>("PurchaseBait", new Dictionary<string, object> { { "productNum", productNum } });
        }

        public static ApiRequest<List<GatcharResult>> PurchaseProducts(int productNum)
        {
            return Post<List<GatcharResult>>("PurchaseProducts", new Dictionary<string, object> { { "productNum", productNum } });
        }

        public static ApiRequest<RaidFriendBonus> RaidFriendBonus(RaidInfo raidInfo)
        {
            // Posts as JSON a RaidInfo, the type that RaidInfomation returns, and expects a
            // RaidFriendBonus.
            return PostJson<RaidFriendBonus>("RaidFriendBonus", raidInfo);
        }

        public static ApiRequest<object> RaidEnd(RaidCombatResult result)
        {
            // RaidEnd posts the combat result as a JSON body.
            return PostJson<object>("RaidEnd", result);
        }

        public static ApiRequest<object> RaidGetReward(int statusNum)
        {
            // RaidGetReward, RaidHistory and RaidStart all send a statusNum under the same key.
            return Post<object>("RaidGetReward", new Dictionary<string, object> { { "statusNum", statusNum } });
        }

        public static ApiRequest<List<PlayerRaidHistory>> RaidHistory(int statusNum)
        {
            return Get<List<PlayerRaidHistory>>("RaidHistory", new Dictionary<string, object> { { "statusNum", statusNum } });
        }

        public static ApiRequest<RaidInfo> RaidInfomation()
        {
            return Get<RaidInfo>("RaidInfomation");
        }

        public static ApiRequest<List<RaidRewardComtable>> RaidRewardInfo()
        {
            return Get<List<RaidRewardComtable>>("RaidRewardInfo");
        }

        public static ApiRequest<RaidStartResult> RaidStart(int statusNum, short combatDeckNum)
        {
            // The deck number goes as a short, the same key and type that EssenceDungeonStart
            // uses.
            return Post<RaidStartResult>("RaidStart", new Dictionary<string, object> { { "statusNum", statusNum }, { "combatDeckNum", combatDeckNum } });
        }

        public static ApiRequest<object> ReceiveMailbox(int mailboxNum)
        {
            return Post<object>("ReceiveMailbox", new Dictionary<string, object> { { "mailboxNum", mailboxNum } });
        }

        public static ApiRequest<List<FriendRecommends>> RecommendedFriends()
        {
            return Get<List<FriendRecommends>>("RecommendedFriends");
        }

        public static ApiRequest<object> RegistGCMKey(GCMRequestData data)
        {
            // RegistGCMKey posts its data as JSON; UnregistGCMKey further down sends nothing.
            return PostJson<object>("RegistGCMKey", data);
        }

        public static ApiRequest<object> RequestFriend(int playerNum)
        {
            return Post<object>("RequestFriend", new Dictionary<string, object> { { "playerNum", playerNum } });
        }

        public static ApiRequest<List<GatcharResult>> RequestReward(int rewardLevel)
        {
            return Post<List<GatcharResult>>("RequestReward", new Dictionary<string, object> { { "rewardLevel", rewardLevel } });
        }

        public static ApiRequest<object> ResetPassword(string email)
        {
            return Post<object>("ResetPassword", new Dictionary<string, object> { { "email", email } });
        }

        public static ApiRequest<object> RetryStage(StageResult stageResult)
        {
            // RetryStage posts a StageResult as JSON; its answer is read as a plain object.
            return PostJson<object>("RetryStage", stageResult);
        }

        public static ApiRequest<object> RewardCommentEvent()
        {
            return Post<object>("RewardCommentEvent");
        }

        public static ApiRequest<List<FriendRecommends>> SearchFriend(string nickname)
        {
            // A read, so the nickname is a GET query argument. The answer uses the same
            // FriendRecommends list type as RecommendedFriends.
            return Get<List<FriendRecommends>>("SearchFriend", new Dictionary<string, object> { { "nickname", nickname } });
        }

        /// <summary>
        /// The numbers go out as one repeated query key: playerGemNums=1&amp;playerGemNums=2.
        /// </summary>
        public static ApiRequest<object> SellGem(long[] playerGemNums)
        {
            // The array is placed in the dictionary as a single value under one key.
            return Post<object>("SellGem", new Dictionary<string, object> { { "playerGemNums", playerGemNums } });
        }

        public static ApiRequest<object> SendCustomerRequest(CustomerRequestData data)
        {
            return PostJson<object>("SendCustomerRequest", data);
        }

        public static ApiRequest<object> SendFriendGacha(int playerNum)
        {
            return Post<object>("SendFriendGacha", new Dictionary<string, object> { { "playerNum", playerNum } });
        }

        public static ApiRequest<object> SetPushStatus(PushSettingUpdateData data)
        {
            return PostJson<object>("SetPushStatus", data);
        }

        public static ApiRequest<LoginResult> Switch(SwitchForm form)
        {
            // Switch takes its own SwitchForm but expects the same LoginResult as Login and Join.
            return PostJson<LoginResult>("Switch", form);
        }

        public static ApiRequest<object> TierUp()
        {
            return Post<object>("TierUp");
        }

        /// <summary>
        /// The parameter's type is written in full: inside this class the bare name is this
        /// method.
        /// </summary>
        public static ApiRequest<object> TutorialStatus(Zenrilin.Model.TutorialStatus tutorialStatus)
        {
            // The enum is passed as the value itself, as GatherYard does with its enum.
            return Post<object>("TutorialStatus", new Dictionary<string, object> { { "tutorialStatus", tutorialStatus } });
        }

        public static ApiRequest<object> UnregistGCMKey()
        {
            return Post<object>("UnregistGCMKey");
        }

        public static ApiRequest<object> UpdateInventory()
        {
            return Post<object>("UpdateInventory");
        }

        public static ApiRequest<string> UseCoupon(string coupon)
        {
            // Unlike most POST calls here, the answer is read as a string.
            return Post<string>("UseCoupon", new Dictionary<string, object> { { "coupon", coupon } });
        }

        public static ApiRequest<object> Withdraw()
        {
            return Post<object>("Withdraw");
        }

        public static ApiRequest<YardInfo> YardGacha(bool isFree)
        {
            // isFree is a bool query argument; the changed yard comes back as a YardInfo.
            return Post<YardInfo>("YardGacha", new Dictionary<string, object> { { "isFree", isFree } });
        }

        public static ApiRequest<object> YardTierUp()
        {
            return Post<object>("YardTierUp");
        }

        // Calls made by InventoryData. Their changes to monsters, baits and gems come back in the
        // response's modifyData.

        public static ApiRequest<Inventory> GetInventory()
        {
            // A GET with no arguments that returns the whole Inventory.
            return Get<Inventory>("GetInventory");
        }

        public static ApiRequest<bool> ExtendInventory()
        {
            // ExtendInventory returns a bool, while ExpandCombatDeck returns an int.
            return Post<bool>("ExtendInventory");
        }

        public static ApiRequest<int> ExpandCombatDeck()
        {
            return Post<int>("ExpandCombatDeck");
        }

        public static ApiRequest<object> SaveCombatDeck(UpdateCombatDeckData data)
        {
            // The deck update is posted as a JSON body.
            return PostJson<object>("SaveCombatDeck", data);
        }

        public static ApiRequest<YardInfo> UpdateYardDeck(UpdateYardDeckData data)
        {
            // UpdateYardDeck and UpdateBaitYardDeck take the same UpdateYardDeckData type and
            // return a YardInfo. Only the route tells the server which deck to change.
            return PostJson<YardInfo>("UpdateYardDeck", data);
        }

        public static ApiRequest<YardInfo> UpdateBaitYardDeck(UpdateYardDeckData data)
        {
            return PostJson<YardInfo>("UpdateBaitYardDeck", data);
        }

        public static ApiRequest<List<MonsterSellResult>> SellMonster(long[] playerMonsterNums)
        {
            // The array of monster numbers goes in under one key, the same way SellGem sends its
            // gem numbers. One MonsterSellResult per entry is expected back as a list.
            return Post<List<MonsterSellResult>>("SellMonster", new Dictionary<string, object> { { "playerMonsterNums", playerMonsterNums } });
        }

        public static ApiRequest<BaitSellResult> SellBait(int baitNum)
        {
            // A bait is sold by its baitNum as one int, not by a player-owned number, and a single
            // BaitSellResult is expected.
            return Post<BaitSellResult>("SellBait", new Dictionary<string, object> { { "baitNum", baitNum } });
        }

        public static ApiRequest<object> GrowMonster(long targetPlayerMonsterNum, long[] sourcePlayerMonsterNums)
        {
            // One target number and an array of source numbers go as two keys. UpgradeMonster
            // below uses the same two keys plus "premium".
            return Post<object>("GrowMonster", new Dictionary<string, object> { { "targetPlayerMonsterNum", targetPlayerMonsterNum }, { "sourcePlayerMonsterNums", sourcePlayerMonsterNums } });
        }

        public static ApiRequest<object> UpgradeMonster(bool premium, long targetPlayerMonsterNum, long[] sourcePlayerMonsterNums)
        {
            // premium is the first of three arguments; the rest match GrowMonster, so an upgrade
            // names its target and sources the same way.
            return Post<object>("UpgradeMonster", new Dictionary<string, object> { { "premium", premium }, { "targetPlayerMonsterNum", targetPlayerMonsterNum }, { "sourcePlayerMonsterNums", sourcePlayerMonsterNums } });
        }
    }
}
