// Stand-in for the Unity scenes: Unity builds each scene from its serialized file; there are no
// scene files here, so the host builds each scene's root object with SceneManager, the panels and
// popups the scene's code looks up by name, and blank widgets for the fields that the Inspector
// would have filled in. Nothing here lays out or plays the game.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Scenes
{
	/// <summary>Each scene: its initial panel (first entry) and the panels its code shows by name.</summary>
	static readonly Dictionary<string, (string name, Type type)[]> panels = new Dictionary<string, (string, Type)[]>
	{
		{ "login", new[] { ("ResourceDownloadPanel", typeof(ResourceDownloadPanel)), ("Panel2_SelectMethod", typeof(SelectLoginMethodPanel)),
			("Panel3_NeptuneLogin", typeof(LoginPanel)), ("Panel4_Register", typeof(RegisterPanel)), ("Panel5_FindPassword", typeof(FindPasswordPanel)),
			("Panel6_Terms&Conditions", typeof(TermsConditionsPanel)), ("Panel7_InputCharacter", typeof(InputNicknamePanel)), ("Panel9_PopupNotice", typeof(PopupBanner)) } },
		{ "main", new[] { ("RewardPanel", typeof(RewardPanel)), ("UIPanel", typeof(MainPanel)), ("NoticePanel", typeof(NoticePanel)), ("MonsterInfoPanel", typeof(MonsterInfoPanel)) } },
		{ "theme", new[] { ("ThemePanel", typeof(ThemePanel)) } },
		{ "stage", new[] { ("StagePanel", typeof(StagePanel)), ("StageReadyPanel", typeof(StageReadyPanel)), ("CombatDeckSelectPanel", typeof(CombatDeckSelectPanel)) } },
		{ "loading", new[] { ("LoadingPanel", typeof(LoadingPanel)) } },
		{ "cutScene0", new[] { ("Tutorial_CutScene01", typeof(Tutorial_CutScene01)) } }, { "cutScene1", new[] { ("CutSceneManager", typeof(CutSceneManager)) } },
		{ "ingame", new[] { ("IngamePanel", typeof(IngamePanel)), ("StageReadyPanel", typeof(StageReadyPanel)), ("CombatDeckSelectPanel", typeof(CombatDeckSelectPanel)) } },
		{ "essenceDungeonIngame", new[] { ("IngamePanel", typeof(IngamePanel)) } },
		{ "raidIngame", new[] { ("IngamePanel", typeof(IngamePanel)) } },
		{ "deck", new[] { ("CombatDeckSettingPanel", typeof(CombatDeckSettingPanel)), ("MonsterInventoryPanel", typeof(MonsterInventoryPanel)), ("MonsterInfoPanel", typeof(MonsterInfoPanel)) } },
		{ "inventory", new[] { ("MonsterInventoryPanel", typeof(MonsterInventoryPanel)), ("MonsterInfoPanel", typeof(MonsterInfoPanel)), ("BaitInventoryPanel", typeof(BaitInventoryPanel)) } },
		{ "grow", new[] { ("GrowMonsterPanel", typeof(GrowMonsterPanel)), ("MonsterInventoryPanel", typeof(MonsterInventoryPanel)), ("MonsterInfoPanel", typeof(MonsterInfoPanel)) } },
		{ "upgrade", new[] { ("UpgradeMonsterPanel", typeof(UpgradeMonsterPanel)), ("MonsterInventoryPanel", typeof(MonsterInventoryPanel)), ("MonsterInfoPanel", typeof(MonsterInfoPanel)) } },
		{ "gem", new[] { ("GemPanel", typeof(GemPanel)) } },
		{ "yard", new[] { ("YardPanel", typeof(YardPanel)), ("BaitYardDeckPanel", typeof(BaitYardDeckPanel)), ("MonsterInventoryPanel", typeof(MonsterInventoryPanel)) } },
		{ "gacha", new[] { ("GachaPanel", typeof(GachaPanel)) } },
		{ "shop", new[] { ("ShopPanel", typeof(ShopPanel)), ("BaitShopPanel", typeof(BaitShopPanel)) } },
		{ "myinfo", new[] { ("MyInfoPanel", typeof(MyInfoPanel)) } },
		{ "setup", new[] { ("ConfigPanel", typeof(ConfigPanel)), ("Inquiry", typeof(InquiryPanel)), ("Terms&Conditions", typeof(TermsConditionsPanel)),
			("ChangePasswordPanel", typeof(ChangePasswordPanel)) } },
		{ "notice", new[] { ("NoticePanel", typeof(NoticePanel)) } },
		{ "achievement", new[] { ("AchievementPanel", typeof(AchievementPanel)) } },
		{ "dailyMission", new[] { ("DailyMissionPanel", typeof(DailyMissionPanel)), ("DailyMissionRewardPanel", typeof(DailyMissionRewardPanel)) } },
		{ "friend", new[] { ("FriendPanel", typeof(FriendPanel)), ("FriendInformationPopup", typeof(FriendInformationPopup)) } },
		{ "monsterBook", new[] { ("MonsterBookPanel", typeof(MonsterBookPanel)), ("BookMonsterInfoPanel", typeof(BookMonsterInfoPanel)) } },
		{ "essenceDungeon", new[] { ("EssenceDungeonEntrancePanel", typeof(EssenceDungeonEntrancePanel)), ("FriendInformationPopup", typeof(FriendInformationPopup)) } },
		{ "raid", new[] { ("RaidReadyManager", typeof(RaidReadyManager)), ("RaidCombatReadyPanel", typeof(RaidCombatReadyPanel)), ("RaidRewardPanel", typeof(RaidRewardPanel)) } },
		{ "championShip", new[] { ("ChampionShipPanel", typeof(ChampionShipPanel)), ("FriendInformationPopup", typeof(FriendInformationPopup)) } },
	};

	/// <summary>The popups the code opens by name (their prefabs come from the "popup" bundle).</summary>
	static readonly (string name, Type type)[] popups =
	{
		("CommonPopup", typeof(CommonPopup)), ("LoadingPopup", typeof(LoadingPopup)), ("AlertPopup", typeof(CommonPopup)), ("CouponPopup", typeof(CommonPopup)),
		("SceneTransition", typeof(SceneTransition)), ("BannerText", typeof(BannerText)), ("SkillInfoPopup", typeof(SkillInfoPopup)), ("NepPopup", typeof(NepPopup)),
		("GemInfoPopup", typeof(GemInfoPopup)), ("StageSelectPopup", typeof(StageSelectPopup)), ("PopupIconInfo", typeof(PopupIconInfo)), ("PopupCardInfo", typeof(PopupCardInfo)),
		("TunePopup", typeof(MoneyPopup)), ("EssencePopup", typeof(MoneyPopup)), ("MonsterStoryPopup", typeof(MonsterStoryPopup)), ("MonsterGenPosPopup", typeof(MonsterGenPosPopup)),
		("MonsterCardPopup", typeof(MonsterCardPopup)), ("FullInventoryPopup", typeof(FullInventoryPopup)), ("SpecialChancePopup", typeof(SpecialChangePopup)),
		("ReincarnationPopup", typeof(ReincarnationPopup)), ("PopupGacha", typeof(PopupGacha)), ("BuyBaitPopup", typeof(PopupBuyBait)), ("MonsterSortByPopup", typeof(MonsterSortByPopup)),
		("GiftPopup", typeof(GiftPopup)), ("ChampionShipRewardPopup", typeof(ChampionShipRewardPopup)), ("ChampionShipRecordPopup", typeof(ChampionShipRecordPopup)),
		("BaitInfoPopup", typeof(BaitInfoPopup)), ("AchievementPopup", typeof(AchievementPopup)),
	};

	/// <summary>
	/// The prefabs that the code instantiates and then uses, by "Class.field": the components the
	/// code takes from each copy.
	/// </summary>
	static readonly Dictionary<string, Type[]> prefabs = new Dictionary<string, Type[]>
	{
		{ "FriendPanel.friendBarPrefab", new[] { typeof(FriendBar) } }, { "FriendPanel.friendSearchBarPrefab", new[] { typeof(FriendSearchBar) } },
		{ "AchievementPanel.achievementPrefab", new[] { typeof(AchievementPane), typeof(UIButtonMessage), typeof(UIDragPanelContents), typeof(BoxCollider) } },
		{ "DetailIcon.iconPrefab", new[] { typeof(AchievementDetailIcon) } }, { "MonsterGridView.MonsterCardPrefab", new[] { typeof(MonsterCard) } }, { "MonsterInfoPanel.CardPrefab", new[] { typeof(MonsterCard) } }, { "GrowMonsterPanel.TargetCardPrefab", new[] { typeof(MonsterCard) } },
		{ "GrowMonsterPanel.SourceCardPrefab", new[] { typeof(MonsterCard) } }, { "UpgradeMonsterPanel.TargetCardPrefab", new[] { typeof(MonsterCard) } },
		{ "UpgradeMonsterPanel.SourceCardPrefab", new[] { typeof(MonsterCard) } }, { "GemInventory.gemPrefab", new[] { typeof(GemObject) } },
		{ "GemEquip.gemObjectPrefab", new[] { typeof(GemObject) } }, { "BookMonsterInfoPanel.CardPrefab", new[] { typeof(MonsterCard) } }, { "AchievementPopup.achievementPane", new[] { typeof(AchievementPopupPane) } },
		{ "MoneyPopup.CommonHeaderPrefab", new[] { typeof(CommonHeader) } }, { "NepPopup.ButtonNepPrefab", new[] { typeof(NepListItem) } },
		{ "NepPopup.IAPobject", new[] { typeof(IAPobject) } }, { "DeckListPanel.CardPrefab", new[] { typeof(MonsterCard) } },
		{ "ResultScene.capsulePrefab", new[] { typeof(GachaCapsule), typeof(CenterZoom), typeof(ClickToCenter), typeof(BoxCollider) } },
		{ "GachaCapsule.cardLargePrefab", new[] { typeof(MonsterCard) } }, { "EggDrop.eggPrefab", new[] { typeof(TweenPosition), typeof(TweenScale), typeof(tk2dSpriteAnimator) } },
		{ "NepGachaPopup.bannerPrefab", new[] { typeof(NepGachaBannerButton) } },
		{ "YardDeckPanel.MonsterCardPrefab", new[] { typeof(MonsterCard) } }, { "BaitYardDeckPanel.MonsterCardPrefab", new[] { typeof(MonsterCard) } },
		{ "BaitYardDeckPanel.BaitCardPrefab", new[] { typeof(BaitCard) } }, { "YardPanel.smokePrefab", new[] { typeof(tk2dSpriteAnimator) } },
		{ "MonsterBaitPanel.MonsterCardPrefab", new[] { typeof(MonsterCard) } }, { "BaitShopPanel.buttonBuyBaitPrefab", new[] { typeof(ButtonBuyBait) } },
		{ "DailyMissionPanel.rewardCardPrefab", new[] { typeof(DailyMissionRewardCard) } }, { "DailyMissionRewardPanel.rewardCardPrefab", new[] { typeof(DailyMissionRewardCard) } },
		{ "DailyMissionPanel.missionPanePrefab", new[] { typeof(DailyMissionPane), typeof(UIDragPanelContents) } },
		{ "DailyMissionPanel.missionPaneMonsterPrefab", new[] { typeof(DailyMissionPane), typeof(UIDragPanelContents) } },
		{ "DailyMissionPanel.missionPaneBaitPrefab", new[] { typeof(DailyMissionPane), typeof(UIDragPanelContents) } },
		{ "ChampionShipPanel.rankBarPrefab", new[] { typeof(ChampionShipRankBar), typeof(UIButtonMessage) } },
		{ "PostBox.mailPrefab", new[] { typeof(PostBoxMail), typeof(UIButtonMessage) } },
		{ "EssenceDungeonRecord.rankBarPrefab", new[] { typeof(EssenceDungeonRankBar), typeof(UIButtonMessage) } },
		{ "EssenceDungeonManager.essenceEffect", new[] { typeof(ED_GainEssenceEffect) } },
		{ "NoticePanel.noticePanePrefab", new[] { typeof(NoticePane) } }, { "SocialFeed.socialFeedItemPrefab", new[] { typeof(SocialFeedItem), typeof(TweenPosition) } },
		{ "MonsterDeckInfo.CardPrefab", new[] { typeof(MonsterCard) } }, { "StageSelectPopup.itemPrefab", new[] { typeof(UIButtonMessage), typeof(UILabel) } },
	};

	/// <summary>
	/// The prefabs that a scene loads by name from the "tutorial" and "cutscene" bundles or from
	/// Resources and then drives through a component of its own: a blank placeholder holding that
	/// component (a cut scene is driven by its tweens alone), by scene.
	/// </summary>
	static readonly Dictionary<string, (string name, Type[] types)[]> scripted = new Dictionary<string, (string, Type[])[]>
	{
		{ "main", new[] { ("Tutorial_01_Main", new[] { typeof(Tutorial_01_Main) }) } }, { "gacha", new[] { ("Tutorial_02_Gacha", new[] { typeof(Tutorial_02_Gacha) }) } },
		{ "yard", new[] { ("Tutorial_03_Yard", new[] { typeof(Tutorial_03_Yard) }) } }, { "deck", new[] { ("Tutorial_04_Deck", new[] { typeof(Tutorial_04_Deck) }) } },
		{ "theme", new[] { ("Tutorial_04_Theme", new[] { typeof(Tutorial_04_Theme) }) } },
		{ "ingame", new[] { ("Ingame/Prefab/IngameTutorial", new[] { typeof(Zenrilin.Ingame.CombatTutorial), typeof(BoxCollider) }) } },
		// One cut scene a theme of the theme map.
		{ "cutScene1", Enumerable.Range(1, 5).Select(n => ("CutSceneTheme" + n, new Type[0])).ToArray() },
	};

	/// <summary>The components that sit on the same object as a wired one in the scene files, by
	/// the wired type (a grid view clips its cards with its own panel).</summary>
	static readonly Dictionary<Type, Type[]> companions = new Dictionary<Type, Type[]>
	{
		{ typeof(MonsterGridView), new[] { typeof(UIPanel) } }, { typeof(StringFormat), new[] { typeof(UILabel) } }, { typeof(UIDraggablePanel), new[] { typeof(UIPanel) } },
		{ typeof(MonsterInfoPanel), new[] { typeof(MonsterItem) } },
	};

	/// <summary>The Inspector values of wired components that the code relies on, by type.</summary>
	static readonly Dictionary<Type, Action<Component>> values = new Dictionary<Type, Action<Component>>
	{
		// A monster grid shows 8 cards a row (5 beside the open detail panel, see MonsterGridView.Fold).
		{ typeof(MonsterGridView), c => ((MonsterGridView)c).Grid.maxPerLine = 8 },
		// The yard's three worker slots are numbered from 1.
		{ typeof(YardPanel), c => { for (int i = 0; i < 3; i++) ((YardPanel)c).YardDeck.Monsters[i].slotNumber = i + 1; } },
		// The worker gacha's sun rises and sets with the tween of group 1.
		{ typeof(HelpGacha), c => ((HelpGacha)c).buffSun.GetComponent<TweenPosition>().tweenGroup = 1 },
		// A monster slot's level label (its card is made by the slot's owner, under the child "Card").
		{ typeof(MonsterItem), c => ((MonsterItem)c).UI.Level = Child(c.gameObject, "Level").AddComponent<UILabel>() },
	};

	/// <summary>The components that the code takes from the objects of GameObject fields (or of the
	/// items of GameObject lists, or beside the component of a component field), by "Class.field".</summary>
	static readonly Dictionary<string, Type[]> objects = new Dictionary<string, Type[]>
	{
		{ "MonsterCard.DisabledSprite", new[] { typeof(UISprite) } }, { "CommonPopup.DimBG", new[] { typeof(UISprite) } }, { "RaidReadyManager.bg", new[] { typeof(TweenColor) } },
		{ "SpecialChangePopup.bannerImageLayer", new[] { typeof(MeshRenderer) } },
		{ "ED_ResultPanel.papers", new[] { typeof(ClickToCenter) } }, { "ED_ResultPanel.paperDragPanel", new[] { typeof(ED_ResultDragIndexCheck) } },
		{ "ED_ResultPanel.sumScoreLabel", new[] { typeof(CommonLabelCountEffect) } }, { "ED_ResultPanel.LeftArrowButton", new[] { typeof(BoxCollider) } },
		{ "ED_ResultPanel.RightArrowButton", new[] { typeof(BoxCollider) } }, { "ED_ResultPaper.baseScoreLabel", new[] { typeof(CommonLabelCountEffect) } },
		{ "ED_ResultPaper.paperSumScoreLabel", new[] { typeof(CommonLabelCountEffect) } }, { "ED_ResultPaper.comboBonusLabel", new[] { typeof(CommonLabelCountEffectRandom) } },
		{ "ED_ResultPaper.clearBonusLabel", new[] { typeof(CommonLabelCountEffectRandom) } },
		{ "CombatPlayManager.skillButtons", new[] { typeof(BoxCollider), typeof(SkillButtonScript) } }, { "CombatPlayManager.timeWarningSprite", new[] { typeof(WarningScript) } },
		{ "CombatPlayManager.playerBuffIconPanel", new[] { typeof(BuffIconManager) } }, { "CombatPlayManager.playerDebuffIconPanel", new[] { typeof(BuffIconManager) } },
		{ "CombatPlayManager.enemyBuffIconPanel", new[] { typeof(BuffIconManager) } }, { "CombatPlayManager.enemyDebuffIconPanel", new[] { typeof(BuffIconManager) } },
		{ "CombatPlayManager.playerHpEffect", new[] { typeof(PlayerHpEffectManager) } }, { "CombatPlayManager.camera3D", new[] { typeof(CameraShake) } },
		{ "CombatPlayManager.firstCombatHelperPanel", new[] { typeof(FirstCombatHelperPanel) } }, { "CombatPlayManager.combatTimeLabel", new[] { typeof(TweenScale) } },
		{ "CombatPlayManager.skillPointLabel", new[] { typeof(CommonLabelCountEffect) } },
		{ "CombatPlayManager.roundSprite", new[] { typeof(UISprite) } }, { "CombatPlayManager.monsterSkillNameSprite", new[] { typeof(UISprite) } }, { "IngameManager.captureMonsterPanel", new[] { typeof(BoxCollider) } }, { "CombatPlayManager.playerCardTween", new[] { typeof(TweenScale) } },
		{ "MonsterMoveManager.damageEffectAnimator", new[] { typeof(tk2dSprite), typeof(tk2dSpriteAnimator) } },
		{ "MonsterMoveManager.monsterMissile", new[] { typeof(ParticleSystem), typeof(MonsterMissile) } },
		{ "MonsterMoveManager.playerMissile", new[] { typeof(ParticleSystem), typeof(PlayerMissile) } },
		{ "MonsterMoveManager.missileBreakAniamtor", new[] { typeof(tk2dSprite), typeof(tk2dSpriteAnimator), typeof(MissileBreakAnimator) } },
		{ "IngameManager.expLabel", new[] { typeof(CommonLabelCountEffect) } }, { "IngameManager.expProgressLabel", new[] { typeof(CommonLabelCountEffectRandom) } },
		{ "IngameManager.expProgressBar", new[] { typeof(CommonSliderEffect) } }, { "IngameManager.failExpLabel", new[] { typeof(CommonLabelCountEffect) } },
		{ "IngameManager.failExpProgressLabel", new[] { typeof(CommonLabelCountEffectRandom) } }, { "IngameManager.failExpProgressBar", new[] { typeof(CommonSliderEffect) } },
		{ "IngameManager.timeBonusScoreLabel", new[] { typeof(CommonLabelCountEffect) } }, { "IngameManager.sumScoreLabel", new[] { typeof(CommonLabelCountEffect) } },
		{ "IngameManager.comboBonusScoreLabel", new[] { typeof(CommonLabelCountEffectRandom) } }, { "IngameManager.clearBonusScoreLabel", new[] { typeof(CommonLabelCountEffectRandom) } },
		{ "IngameManager.failPanelMonsterGrid", new[] { typeof(UIGrid) } }, { "IngameManager.pausePanelMonsterGrid", new[] { typeof(UIGrid) } },
		{ "IngameManager.captureMonsterInfoPanel", new[] { typeof(MonsterItem), typeof(MonsterInfoPanel) } }, { "IngameManager.captureMonsterInfoCard", new[] { typeof(MonsterCard) } },
		{ "IngameManager.beforeStageButton", new[] { typeof(UIImageButton) } }, { "IngameManager.reStageButton", new[] { typeof(UIImageButton) } },
		{ "IngameManager.retryButton", new[] { typeof(UIImageButton) } }, { "IngameManager.captureMonsterGem", new[] { typeof(GainGemAniEventReceiver) } },
		{ "GainGemAniEventReceiver.gem", new[] { typeof(UIButtonMessage) } }, { "IngameManager.baitObject", new[] { typeof(Animation), typeof(UISprite) } },
		{ "IngameManager.baitPumping", new[] { typeof(TweenPosition) } }, { "IngameManager.baitPanel", new[] { typeof(TweenPosition) } },
		{ "IngameManager.baitHighlight", new[] { typeof(TweenScale), typeof(TweenRotation), typeof(TweenAlpha) } }, { "IngameManager.resultBottom", new[] { typeof(TweenPosition) } },
		{ "ResultScene.alphaLayer", new[] { typeof(TweenAlpha) } }, { "ResultScene.capsuleGrid", new[] { typeof(UIGrid), typeof(UIPanel), typeof(UIDraggablePanel) } },
		{ "EggDrop.alphaLayer", new[] { typeof(TweenAlpha) } }, { "NepGachaPopup.GridPanel", new[] { typeof(UIGrid) } },
		{ "NepGachaBannerButton.banner", new[] { typeof(MeshRenderer) } }, { "YardItem.Root", new[] { typeof(CenterZoom), typeof(ClickToCenter) } },
		{ "HelpGacha.buffSun", new[] { typeof(TweenPosition) } }, { "ChampionShipPanel.rankGrid", new[] { typeof(UIGrid) } },
		{ "ReportPrinter.printerMachine", new[] { typeof(TweenPosition) } }, { "ReportPrinter.paper", new[] { typeof(TweenPosition) } },
		{ "ReportPrinter.toggleButton", new[] { typeof(TweenPosition) } }, { "ReportPrinter.sideButtonGroup", new[] { typeof(TweenPosition) } },
	};

	/// <summary>The children that the code finds by name under an object of a wired type: each
	/// path (from the scene's root when it starts with "/") with the components taken from it.</summary>
	static readonly Dictionary<Type, (string path, Type[] parts)[]> children = new Dictionary<Type, (string, Type[])[]>
	{
		{ typeof(MonsterItem), new[] { ("Card", new Type[0]) } },
		// Each enemy card of the essence dungeon's result marks the fight that ended the run.
		{ typeof(ED_ResultPanel), Enumerable.Range(0, 10).Select(i => ("cards" + i + "/CurrentCombatFocus", new Type[0])).ToArray() },
		{ typeof(CombatDeckSettingPanel), new[] { ("Navigator/Grid", new[] { typeof(ZenrilinUIGrid) }), ("Navigator/SampleSprite1", new[] { typeof(UISprite) }),
			("Navigator/SampleSprite2", new[] { typeof(UISprite) }), ("Navigator/Background", new Type[0]) } },
		{ typeof(MyInfoPanel), new[] { ("ReportPrinter", new[] { typeof(ReportPrinter) }) } },
		// The upgrade scene's background, which SceneManager.Background finds under the root, colours the chosen mode.
		{ typeof(UpgradeMonsterPanel), new[] { ("/Background/UpgradeMonsterBG", new[] { typeof(UpgradeMonsterBG) }) } },
		{ typeof(BannerText), new[] { ("Letter", new[] { typeof(UILabel), typeof(TweenScale), typeof(TweenPosition) }) } },
		{ typeof(NepListItem), new[] { ("LabelPrice", new[] { typeof(UILabel) }), ("LabelAmount", new[] { typeof(UILabel) }), ("SpriteIcon", new[] { typeof(UISprite) }) } },
		{ typeof(GachaPanel), new[] { ("/Camera/Anchor/Popup/CommonDimBG", new[] { typeof(CommonDimBG) }),
			("/Camera/Anchor/Background/ZoomAnimation", new[] { typeof(TweenScale), typeof(TweenPosition) }),
			("CheapGachaPopup", new[] { typeof(TweenPosition), typeof(CheapGachaPopup) }), ("NepGachaPopup", new[] { typeof(TweenPosition), typeof(NepGachaPopup) }),
			("GemGachaPopup", new[] { typeof(TweenPosition), typeof(GemGachaPopup) }), ("CutScene", new[] { typeof(CutScenePlayer) }),
			("ResultScene", new[] { typeof(ResultScene) }), ("EggDrop", new[] { typeof(EggDrop) }), ("Phone1", new[] { typeof(ObjectPhone) }),
			("Phone2", new[] { typeof(ObjectPhone) }), ("Phone3", new[] { typeof(ObjectPhone) }),
			("Phone4", new[] { typeof(ObjectPhone), typeof(TweenScale), typeof(AudioSource), typeof(GemVendingMachine) }),
			("Character", new Type[0]), ("SkipButton", new Type[0]) } },
		{ typeof(CheapGachaPopup), new[] { ("Button1/Label", new[] { typeof(UILabel) }), ("Button2/Label", new[] { typeof(UILabel) }), ("Button2/LabelCaption", new[] { typeof(UILabel) }) } },
		{ typeof(GemVendingMachine), new[] { ("gemPhone/gachaIdle", new Type[0]), ("gemPhone/gachaPlay", new Type[0]) } },
		{ typeof(ResultScene), new[] { ("DragArea", new[] { typeof(BoxCollider) }), ("LeftPopup/FeelGood", new Type[0]), ("LeftPopup", new[] { typeof(LeftPopup) }),
			("capsuleCounterLayer/countGacha/SpriteIcon", new[] { typeof(UISprite) }) } },
		{ typeof(GachaCapsule), new[] { ("Capsule/Animation", new Type[0]) } },
	};

	/// <summary>The length of the arrays and lists that a scene file fills, by "Class.field"; the
	/// other arrays stay empty.</summary>
	static readonly Dictionary<string, int> arrays = new Dictionary<string, int>
	{
		{ "CutScenePlayer.sceneList", 0 }, { "YardDeckPanel.Monsters", 3 }, { "BaitYardDeckPanel.MonsterCard", 3 }, { "BaitYardDeckPanel.WorkerSlotPos", 3 }, { "FriendPanel.checkboxes", 4 }, { "GrowMonsterPanel.SourceCardSlot", 5 }, { "UpgradeMonsterPanel.SourceCardSlot", 5 }, { "MonsterInfoPanel.Skills", 3 }, { "RewardFriend.gifts", 4 }, { "AchievementTopButton.buttonLabels", 2 }, { "ThemePanel.ThemeListItems", 5 },
		{ "CombatPlayManager.padsList", 24 }, { "CombatPlayManager.playerMonster", 3 }, { "CombatPlayManager.playerCardTween", 3 },
		{ "CombatPlayManager.pauseSkillIcon", 3 }, { "CombatPlayManager.skillButtons", 3 }, { "CombatPlayManager.skillSound", 3 },
		{ "IngameManager.captureMonsterCard", 3 }, { "IngameManager.targetMark", 3 }, { "IngameManager.pauseMonsterCard", 3 },
		{ "IngameManager.failMonsterCard", 3 }, { "IngameManager.failMonsterFocus", 3 }, { "MonsterMoveManager.wayPoint", 9 },
		{ "SpecialPadTutorial.amoebaTweenObjects", 3 }, { "FirstCombatHelperPanel.Steps", 3 }, { "CombatPlayManager.HitSound", 4 }, { "CombatPlayManager.ComboSound", 6 },
		{ "IngameManager.baitSound", 2 }, { "IngameManager.largeCardPop", 2 }, { "IngameManager.levelUpInfoText", 4 }, { "IngameManager.levelUpInfoNum", 4 },
		{ "IngameRoulettePanel.cards", 3 }, { "IngameRoulettePanel.newLabels", 3 }, { "IngameRoulettePanel.names", 3 }, { "IngameRoulettePanel.highlihgts", 3 },
		{ "DeckListPanel.Monsters", 3 }, { "CombatDeckSelectPanel.elixirs", 4 },
		{ "ED_ResultPanel.papers", 5 }, { "ED_ResultPanel.cards", 10 }, { "ED_ResultPanel.cardEssenceAnimator", 10 },
		{ "RaidResultPanel.totalDamageLabel", 7 }, { "RaidCombatManager.friendFlights", 3 },
		{ "RaidReadyManager.monsterSprites", 3 }, { "RaidReadyManager.nepIcons", 3 }, { "RaidDamageSumPanel.damageLabels", 12 },
		{ "RaidRewardPanel.rewardLineList", 16 }, { "RaidRewardPanel.verticalHighLight", 4 }, { "RaidRewardPanel.categoryHighlightlabels", 4 },
		{ "RaidRewardLine.rewardByRateLabel", 4 }, { "RaidRewardLine.focusHighLight", 4 },
		{ "CombatTutorial.steps", 7 }, { "CombatTutorial.talkLabel", 18 }, { "CombatTutorial.step2Pads", 3 }, { "CombatTutorial.step5Pads", 1 },
		{ "TutorialPad.audioClipAttack", 8 }, { "TutorialPad.audioClipDefence", 8 }, { "TutorialPad.audioClipSlice", 8 },
		{ "CombatTutorial.step2Fingers", 3 }, { "CombatTutorial.step3Highlights", 3 }, { "CombatTutorial.step5_6Fingers", 2 },
		{ "ChampionShipInfoView.infoByTargets", 3 }, { "ChampionShipBanner.titleIcons", 2 }, { "MonsterDeckInfo.monsters", 3 }, { "ChampionShipRewardPopup.rewardTabs", 3 }, { "ChampionShipRecordPopup.rankCounts", 3 },
	};

	/// <summary>
	/// The prefabs of the in-game scenes that the code loads by name from Resources or from the
	/// "ingameMonster" and "playerSkill" bundles: the components the code takes from each copy,
	/// with the children it finds by name.
	/// </summary>
	static readonly Dictionary<string, Type[]> combatAssets = new Dictionary<string, Type[]>
	{
		{ "Monster", new[] { typeof(tk2dSprite), typeof(tk2dSpriteAnimator), typeof(TweenScale) } }, { "Monster/TailAnimation", new[] { typeof(tk2dSprite) } },
		{ "BabyMonster", new[] { typeof(MonsterBaby) } }, { "BabyMonster/BabyAnimator", new[] { typeof(tk2dSprite), typeof(tk2dSpriteAnimator) } },
		{ "NextMonster", new[] { typeof(Zenrilin.Ingame.MissileScript) } }, { "NextMonster/Monster2DAni", new[] { typeof(tk2dSprite), typeof(tk2dSpriteAnimator) } }, { "NextMonster/TailAnimation", new[] { typeof(tk2dSprite) } }, { "WindLeft", new Type[0] }, { "WindRight", new Type[0] }, { "AttackPowerIncrease", new Type[0] }, { "SummonLightning", new Type[0] },
		{ "Revive", new[] { typeof(tk2dSprite), typeof(tk2dSpriteAnimator), typeof(SkillAnimator) } },
		{ "TouchMaster", new[] { typeof(tk2dSpriteAnimator) } }, { "BloodSuckingAnimator", new[] { typeof(tk2dSpriteAnimator) } },
		{ "Ingame/FollowingGem", new[] { typeof(SpringPosition), typeof(FollowingGem) } },
		{ "Ingame/Prefab/PadBreakAnimator", new[] { typeof(tk2dSprite), typeof(tk2dSpriteAnimator) } },
		{ "Ingame/TimeOutEffect", new[] { typeof(UISprite), typeof(TweenPosition), typeof(TweenAlpha), typeof(TweenScale) } },
		{ "Ingame/Prefab/MissTextSprite", new[] { typeof(UISprite) } }, { "Ingame/Prefab/CriticalTextSprite", new[] { typeof(UISprite) } },
		{ "Ingame/Prefab/CounterTextSprite", new[] { typeof(UISprite) } }, { "Ingame/Prefab/GuardTextSprite", new[] { typeof(UISprite) } },
		{ "Ingame/Prefab/TouchPointSprite", new[] { typeof(UISprite) } }, { "Ingame/Prefab/PadParticleEffect", new[] { typeof(ParticleSystem) } },
		{ "Ingame/Prefab/PadBackAnimator", new[] { typeof(tk2dSprite), typeof(tk2dSpriteAnimator) } }, { "Ingame/Prefab/PadBackSkillAnimator", new[] { typeof(tk2dSprite), typeof(tk2dSpriteAnimator) } },
		{ "Ingame/Prefab/MovingPadEffect", new[] { typeof(ParticleSystem) } }, { "Ingame/Prefab/DamageLabel", new[] { typeof(UILabel), typeof(DamageLabel) } }, { "Ingame/Skill/HPToSkillCountEffectLabel", new[] { typeof(UILabel), typeof(DamageLabel) } },
		{ "Ingame/Prefab/PadComboEffect", new[] { typeof(TweenScale), typeof(PadComboEffect) } }, { "Ingame/Prefab/PadComboEffect/Label", new[] { typeof(UILabel) } },
	};

	/// <summary>The combat manager of each in-game scene, found by its tag.</summary>
	static readonly Dictionary<string, (string tag, Type type)> managers = new Dictionary<string, (string, Type)>
	{
		{ "ingame", ("IngameManager", typeof(IngameManager)) },
		{ "essenceDungeonIngame", ("EssenceDungeonManager", typeof(EssenceDungeonManager)) },
		{ "raidIngame", ("IngameManager", typeof(RaidCombatManager)) },
	};

	/// <summary>Registers every scene with the engine.</summary>
	public static void RegisterAll()
	{
		foreach (var scene in panels)
		{
			string name = scene.Key;
			Engine.RegisterScene(name, () => Build(name));
		}
		Engine.RegisterScene("emptyScene", () => new GameObject("emptyScene").AddComponent<emptyScene>());

		// The small card frame that MonsterCardAtlas draws monster cards with.
		for (int i = 1; i <= 5; i++)
			Engine.Assets["MonsterCard/FrameSmall/icon_card_s_star_" + i] = new Texture2D(2, 2, TextureFormat.ARGB32, false);
		Engine.Assets["MonsterCard/FrameSmall/NANUMGOTHICEXTRABOLD_18_DIGIT"] = new Font { material = new Material((Shader)null) { mainTexture = new Texture2D(2, 2, TextureFormat.ARGB32, false) } };
	}

	static void Build(string scene)
	{
		if (GameObject.Find("IAPobject") == null)
		{
			GameObject iap = new GameObject("IAPobject");
			iap.AddComponent<IAPobject>();
			UnityEngine.Object.DontDestroyOnLoad(iap);
		}

		GameObject root = new GameObject("UI Root");
		root.AddComponent<UIRoot>();
		SceneManager manager = root.AddComponent<SceneManager>();
		manager.InventoryRequired = scene != "login";

		GameObject header = Child(root, "Header");
		Wire(Child(header, "CommonHeader").AddComponent<CommonHeader>(), 0);

		GameObject panelRoot = Child(root, "Panel");
		foreach (var (name, type) in panels[scene])
		{
			GameObject go = Child(panelRoot, name);
			// A panel whose Awake hides it is saved active in its scene file.
			go.SetActive(type == typeof(EssenceDungeonEntrancePanel));
			Type[] with;
			if (companions.TryGetValue(type, out with))
				foreach (Type companion in with)
					go.AddComponent(companion);
			Component panel = go.AddComponent(type);
			if (panel is ResourceDownloadPanel)
				((ResourceDownloadPanel)panel).backgroundImages = new[] { Image(go, "Background1"), Image(go, "Background2"), Image(go, "Background3") };
			if (panel is PopupBanner)
				Child(Child(go, "Banner"), "BannerImage").AddComponent<MeshRenderer>();
			if (panel is ConfigPanel)
				Toggles((ConfigPanel)panel);
			Wire(panel, 0);
			if (panel is StagePanel)
				((StagePanel)panel).StageListItemPrefab = StageListItem(((StagePanel)panel).StageListPanel);
			// The raid lobby's damage list opens on its button.
			if (panel is RaidReadyManager)
				((RaidReadyManager)panel).raidDamageSumPanel.gameObject.SetActive(false);
			if (panel is StageReadyPanel)
				MapImage(((StageReadyPanel)panel).WinCountClearPanel.Panel);
			if (manager.InitialPanel == null)
				manager.InitialPanel = (PanelBase)panel;
		}

		// A panel's fields of panel types refer to the scene's panels.
		foreach (PanelBase panel in panelRoot.GetComponentsInChildren<PanelBase>(true))
			foreach (FieldInfo field in panel.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
				if (typeof(PanelBase).IsAssignableFrom(field.FieldType) && field.GetValue(panel) == null)
					field.SetValue(panel, panelRoot.GetComponentsInChildren(field.FieldType, true).FirstOrDefault());

		// The daily event banner, the championship banner and the social feed placed in the main scene.
		if (scene == "main")
			foreach (Type type in new[] { typeof(DailyEventBanner), typeof(ChampionShipBanner), typeof(SocialFeed) })
				Wire(Child(root, type.Name).AddComponent(type), 0);

		GameObject popupRoot = Child(root, "Popup");
		foreach (var (name, type) in popups)
		{
			GameObject go = Child(popupRoot, name);
			go.SetActive(type == typeof(AchievementPopup));
			Wire(go.AddComponent(type), 0);
			if (name == "CouponPopup")
				Child(go, "CouponInput").AddComponent<UIInput>();
			if (name == "TunePopup" || name == "EssencePopup")
				go.GetComponent<MoneyPopup>().chargeType = name == "TunePopup" ? Zenrilin.Model.MoneyType.TUNE : Zenrilin.Model.MoneyType.ESSENCE;
			if (type == typeof(SceneTransition))
				go.AddComponent<TweenAlpha>();
			// The special offer has its own buy and close buttons in place of OK.
			if (type == typeof(SpecialChangePopup))
				go.GetComponent<CommonPopup>().OkButton.SetActive(false);
			// The full-inventory popup relabels its OK button through the button's "Label".
			if (type == typeof(FullInventoryPopup))
			{
				GameObject label = Child(go.GetComponent<CommonPopup>().OkButton, "Label");
				label.AddComponent<UILabel>();
				label.AddComponent<UILocalize>();
			}
		}
		// A banner or a scene transition destroys itself when it has played; the next one comes from the "popup" bundle.
		Engine.Assets["BannerText"] = Prefab("BannerText", new[] { typeof(BannerText) });
		Engine.Assets["SceneTransition"] = Prefab("SceneTransition", new[] { typeof(SceneTransition), typeof(TweenAlpha) });
		Engine.Assets["SmartAdviceGameObject"] = Prefab("SmartAdviceGameObject", new[] { typeof(SmartAdviceGameObject) });
		if (scripted.TryGetValue(scene, out var assets))
			foreach (var (name, types) in assets)
				Engine.Assets[name] = Prefab(name.Substring(name.LastIndexOf('/') + 1), types);

		if (managers.TryGetValue(scene, out var combat))
		{
			// The 2D camera looks at the pads of the UI (the UI root scales the screen to two units high).
			foreach (string tag in new[] { "2DCamera", "3DCamera" })
				new GameObject(tag) { tag = tag }.AddComponent<Camera>().orthographic = tag == "2DCamera";
			GameObject.FindWithTag("2DCamera").GetComponent<Camera>().orthographicSize = 1f;
			foreach (var asset in combatAssets)
			{
				int slash = asset.Key.LastIndexOf('/');
				Engine.Assets.TryGetValue(slash < 0 ? "" : asset.Key.Substring(0, slash), out UnityEngine.Object parent);
				GameObject prefab = parent is GameObject ? Child((GameObject)parent, asset.Key.Substring(slash + 1)) : Prefab(asset.Key, new Type[0]);
				foreach (Type part in asset.Value)
					Wire(prefab.AddComponent(part), 1);
				if (!(parent is GameObject))
					Engine.Assets[asset.Key] = prefab;
			}
			GameObject go = new GameObject(combat.type.Name);
			go.tag = combat.tag;
			go.AddComponent<AudioSource>();
			Component combatManager = go.AddComponent(combat.type);
			// The manager's panel fields refer to the scene's panels (the in-game panel refers back to the manager).
			foreach (FieldInfo field in combat.type.GetFields(BindingFlags.Instance | BindingFlags.Public))
				if (typeof(PanelBase).IsAssignableFrom(field.FieldType))
					field.SetValue(combatManager, panelRoot.GetComponentsInChildren(field.FieldType, true).FirstOrDefault());
			IngamePanel ingamePanel = panelRoot.GetComponentsInChildren<IngamePanel>(true).FirstOrDefault();
			if (ingamePanel != null)
				ingamePanel.ingameManager = (CombatPlayManager)combatManager;
			Wire(combatManager, 0);
			// The combat objects refer to the scene's manager; the pads lie on a 6 x 4 grid, the skill buttons under it.
			foreach (MonoBehaviour behaviour in root.GetComponentsInChildren<MonoBehaviour>(true).Concat(go.GetComponentsInChildren<MonoBehaviour>(true)))
				foreach (FieldInfo field in behaviour.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
					if (typeof(CombatPlayManager).IsAssignableFrom(field.FieldType) && field.FieldType.IsAssignableFrom(combat.type) && field.GetValue(behaviour) == null)
						field.SetValue(behaviour, combatManager);
			// A part refers back to the object it sits in (a result sheet to its result panel).
			foreach (MonoBehaviour behaviour in go.GetComponentsInChildren<MonoBehaviour>(true))
				foreach (FieldInfo field in behaviour.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
					if (typeof(MonoBehaviour).IsAssignableFrom(field.FieldType) && field.GetValue(behaviour) == null)
						for (Transform parent = behaviour.transform.parent; parent != null; parent = parent.parent)
							if (parent.GetComponent(field.FieldType) != null)
							{
								field.SetValue(behaviour, parent.GetComponent(field.FieldType));
								break;
							}
			// The essence flies from a beaten monster to the bowl, found by its tag; the result shows at the end.
			if (combatManager is EssenceDungeonManager)
			{
				((EssenceDungeonManager)combatManager).essenceBowlTween.gameObject.tag = "EssenceBowl";
				((EssenceDungeonManager)combatManager).resultPanel.gameObject.SetActive(false);
			}
			// The raid's result shows at the end; the friends' flights when the fight starts.
			if (combatManager is RaidCombatManager)
			{
				((RaidCombatManager)combatManager).raidResultPanel.gameObject.SetActive(false);
				foreach (RaidFriendFlightMove flight in ((RaidCombatManager)combatManager).friendFlights)
					flight.gameObject.SetActive(false);
			}
			// An in-game scene saves its manager in the loading status, which Update starts from.
			((CombatPlayManager)combatManager).stageStatus = Zenrilin.Model.StageStatus.LOADING;
			List<Pad> pads = ((CombatPlayManager)combatManager).padsList;
			for (int i = 0; i < pads.Count; i++)
				pads[i].transform.localPosition = new Vector3((i % 6 - 2.5f) * 0.25f, (i / 6 - 1.5f) * 0.25f, 0f);
			// Each player card moves with its tweened holder; when the cards are in, the HP bar fills.
			for (int i = 0; i < ((CombatPlayManager)combatManager).playerMonster.Count; i++)
			{
				TweenPosition cardTween = ((CombatPlayManager)combatManager).playerCardTween[i];
				((CombatPlayManager)combatManager).playerMonster[i].transform.parent = cardTween.transform;
				cardTween.eventReceiver = go;
				cardTween.callWhenFinished = "PlayerHpSliding";
			}
			CombatPlayManager playManager = (CombatPlayManager)combatManager;
			// The shots and the followers find the moving monster by its tag; the camera shakes on a critical.
			playManager.monsterMoveManager.gameObject.tag = "monster";
			GameObject.FindWithTag("3DCamera").AddComponent<CameraShake>();
			GameObject countDown = Child(playManager.resumeWaitCountDown, "Label");
			countDown.AddComponent<UILabel>();
			countDown.AddComponent<TweenScale>();
			countDown.AddComponent<TweenAlpha>();
			foreach (GameObject icon in playManager.pauseSkillIcon)
			{
				Child(icon, "Foreground").AddComponent<UISprite>();
				Child(icon, "Label").AddComponent<UILabel>();
			}
			playManager.timeBonusSlider.foreground = Child(playManager.timeBonusSlider.gameObject, "Foreground").transform;
			playManager.timeBonusSlider.foreground.gameObject.AddComponent<TweenAlpha>();
			// The pads' sounds, one a combo step.
			foreach (Pad pad in playManager.padsList)
				foreach (List<AudioClip> clips in new[] { pad.audioClipAttack, pad.audioClipDefence, pad.audioClipSlice })
					for (int i = 0; i < 8; i++)
						clips.Add(new AudioClip());
			// The help, pause and result panels are shown when the fight comes to them.
			foreach (GameObject hidden in new[] { playManager.firstCombatHelperPanel, playManager.pausePanel, playManager.resumeWaitCountDown, playManager.fadePanel, playManager.fadePanel3D, playManager.changeDeckPanel })
				hidden.SetActive(false);
			if (combatManager is IngameManager)
			{
				IngameRoulettePanel roulette = ((IngameManager)combatManager).roulettePanel;
				foreach (GameObject result in new[] { ((IngameManager)combatManager).captureMonsterPanel, ((IngameManager)combatManager).failPanel, ((IngameManager)combatManager).failExpPanel, ((IngameManager)combatManager).levelUpPanel, ((IngameManager)combatManager).cheatPanel, roulette.gameObject })
					result.SetActive(false);
				// The tower's roulette shows each card in its own frame.
				foreach (MonsterCard card in roulette.cards)
					card.transform.parent = Child(roulette.gameObject, card.name + "Frame").transform;
			}
			List<GameObject> skillButtons = ((CombatPlayManager)combatManager).skillButtons;
			for (int i = 0; i < skillButtons.Count; i++)
			{
				skillButtons[i].transform.localPosition = new Vector3((i - 1) * 0.3f, -0.85f, 0f);
				skillButtons[i].transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
			}
		}
	}

	/// <summary>The settings' toggles as the Inspector lists them: the code matches "YARD" and a
	/// digit, "RAID", "EVENT" and "YARD_ALL" exactly.</summary>
	static void Toggles(ConfigPanel config)
	{
		string[] keys = { "BGM", "SFX", "VIBRATE", "YARD1", "YARD2", "YARD3", "YARD4", "RAID", "EVENT", "YARD_ALL" };
		config.toggleButtons = Array.ConvertAll(keys, key => new ConfigPanel.ConfigToggleButton { key = key });
		foreach (ConfigPanel.ConfigToggleButton button in config.toggleButtons)
			Wire(button, Child(config.gameObject, button.key), 1);
	}

	/// <summary>The stage button that the stage map shows first and copies for the other stages.</summary>
	static GameObject StageListItem(GameObject parent)
	{
		GameObject go = Child(parent, "StageListItem");
		go.SetActive(false);
		Wire(go.AddComponent<StageListItem>(), 1);
		MapImage(Child(go, "Unlocked"));
		return go;
	}

	/// <summary>The map of a win-count stage: "mapImage/map{n}" for each win goal, one sprite a win.</summary>
	static void MapImage(GameObject parent)
	{
		GameObject root = Child(parent, "mapImage");
		for (int n = 1; n <= 5; n++)
		{
			GameObject map = Child(root, "map" + n);
			for (int i = 0; i < n; i++)
				Child(map, "piece" + (i + 1)).AddComponent<UISprite>();
		}
	}

	/// <summary>A background image that fades in and out.</summary>
	static GameObject Image(GameObject parent, string name)
	{
		GameObject go = Child(parent, name);
		go.AddComponent<TweenAlpha>();
		return go;
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	/// <summary>
	/// Fills the null fields that a scene file would have set, as Unity's serializer does: a blank
	/// child object for each GameObject or widget field, empty arrays, and a new instance of each
	/// serializable class; then the children the code finds by name, and the Inspector values.
	/// </summary>
	static void Wire(Component component, int depth)
	{
		Wire(component, component.gameObject, depth);
		(string path, Type[] parts)[] named;
		if (children.TryGetValue(component.GetType(), out named))
			foreach (var (path, parts) in named)
			{
				GameObject go = path.StartsWith("/") ? component.transform.root.gameObject : component.gameObject;
				foreach (string name in path.TrimStart('/').Split('/'))
				{
					Transform found = go.transform.FindChild(name);
					go = found != null ? found.gameObject : Child(go, name);
				}
				foreach (Type part in parts)
					if (go.GetComponent(part) == null)
					{
						Component added = go.AddComponent(part);
						if (part.Assembly != typeof(MonoBehaviour).Assembly)
							Wire(added, depth + 1);
					}
			}
		Action<Component> set;
		if (values.TryGetValue(component.GetType(), out set))
			set(component);
	}

	static void Wire(object target, GameObject owner, int depth)
	{
		for (Type t = target.GetType(); t != null && t.Assembly != typeof(MonoBehaviour).Assembly; t = t.BaseType)
		{
			foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if ((!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null) || field.IsNotSerialized || field.GetValue(target) != null)
					continue;
				string key = t.Name + "." + field.Name;
				Type[] prefabTypes;
				if (prefabs.TryGetValue(key, out prefabTypes))
				{
					field.SetValue(target, Prefab(field.Name, prefabTypes));
					continue;
				}
				// A list's item prefab is an asset, which the list copies because it has no parent: here an
				// object at the scene's root, with the list's item component (a filter would show a template
				// kept inactive under the grid).
				if (field.Name == "ItemPrefab" && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(ListViewBase<,>))
				{
					GameObject item = new GameObject(field.Name);
					Wire(item.AddComponent(t.GetGenericArguments()[0]), depth + 1);
					field.SetValue(target, item);
					continue;
				}
				// Any other prefab field refers to an asset, not to an object of the scene: the art is missing.
				if (field.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0)
					continue;

				Type type = field.FieldType;
				int length;
				if (arrays.TryGetValue(key, out length))
				{
					Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
					Array items = Array.CreateInstance(element, length);
					for (int i = 0; i < length; i++)
					{
						GameObject item = Child(owner, field.Name + i);
						if (element == typeof(GameObject))
						{
							items.SetValue(item, i);
							Parts(item, key, depth);
						}
						else if (typeof(Component).IsAssignableFrom(element))
						{
							items.SetValue(item.AddComponent(element), i);
							// A deck's slots are numbered from 1.
							if (element == typeof(MonsterItem))
								((MonsterItem)items.GetValue(i)).slotNumber = i + 1;
							if (element.Assembly != typeof(MonoBehaviour).Assembly)
								Wire((Component)items.GetValue(i), depth + 1);
							Parts(item, key, depth);
						}
						else
						{
							items.SetValue(Activator.CreateInstance(element), i);
							Wire(items.GetValue(i), item, depth + 1);
						}
					}
					field.SetValue(target, type.IsArray ? items : Activator.CreateInstance(type, items));
				}
				// (A tutorial's dialog, a list of localization keys, is empty too.)
				else if (type.IsArray && (type.GetElementType() == typeof(GameObject) || type.GetElementType() == typeof(string) || typeof(Component).IsAssignableFrom(type.GetElementType())))
				{
					field.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
				}
				else if (type == typeof(AudioClip))
				{
					// A sound of the scene: a blank placeholder (the sounds are missing).
					field.SetValue(target, new AudioClip { name = field.Name });
				}
				else if (type == typeof(GameObject))
				{
					GameObject child = Child(owner, field.Name);
					Parts(child, key, depth);
					field.SetValue(target, child);
				}
				else if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(Transform) && Wirable(type, depth))
				{
					GameObject child = Child(owner, field.Name);
					Type[] with;
					if (companions.TryGetValue(type, out with))
						foreach (Type companion in with)
							child.AddComponent(companion);
					Component value = child.AddComponent(type);
					Parts(child, key, depth);
					field.SetValue(target, value);
					Action<Component> set;
					if (type.Assembly != typeof(MonoBehaviour).Assembly)
						Wire(value, depth + 1);
					else if (values.TryGetValue(type, out set))
						set(value);
				}
				else if (type.IsClass && type.IsSerializable && !typeof(UnityEngine.Object).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null && depth < 3)
				{
					object value = Activator.CreateInstance(type);
					field.SetValue(target, value);
					// A list shows and hides its grid's parent: its own section of the panel.
					Wire(value, ListView(type) ? Child(owner, field.Name) : owner, depth + 1);
				}
			}
		}
	}

	/// <summary>The components that the code takes from the object of a field ("Class.field"), wired.</summary>
	static void Parts(GameObject go, string key, int depth)
	{
		Type[] parts;
		if (objects.TryGetValue(key, out parts))
			foreach (Type part in parts)
			{
				Component added = go.AddComponent(part);
				if (part.Assembly != typeof(MonoBehaviour).Assembly)
					Wire(added, depth + 1);
			}
	}

	/// <summary>
	/// A prefab as an asset: a template under an inactive holder outside the scene's tree, so it
	/// wakes only in its copies, with the component the code takes from the copy, wired.
	/// </summary>
	static GameObject Prefab(string name, Type[] types)
	{
		// A destroyed holder (from the scene before) compares equal to null.
		if (prefabHolder == null)
		{
			prefabHolder = new GameObject("Prefabs");
			prefabHolder.SetActive(false);
		}
		GameObject go = Child(prefabHolder, name);
		foreach (Type type in types)
		{
			Component component = go.AddComponent(type);
			if (type.Assembly != typeof(MonoBehaviour).Assembly)
				Wire(component, 0);
		}
		return go;
	}

	static GameObject prefabHolder;

	static bool ListView(Type type)
	{
		for (; type != null; type = type.BaseType)
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(ListViewBase<,>))
				return true;
		return false;
	}

	static bool Wirable(Type type, int depth)
	{
		if (type.Assembly == typeof(MonoBehaviour).Assembly)
			return true;
		return depth < 2 && !typeof(PanelBase).IsAssignableFrom(type) && !typeof(SceneManager).IsAssignableFrom(type) && !typeof(CombatPlayManager).IsAssignableFrom(type);
	}
}
