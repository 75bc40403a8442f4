// Stand-in for the Unity scenes: Unity builds each scene from its serialized file; there are no
// scene files here, so the host builds each scene's root object with SceneManager, the panels and
// popups the scene's code looks up by name, and blank widgets for the fields that the Inspector
// would have filled in. Nothing here lays out or plays the game.
using System;
using System.Collections.Generic;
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
		{ "main", new[] { ("RewardPanel", typeof(RewardPanel)), ("UIPanel", typeof(MainPanel)), ("NoticePanel", typeof(NoticePanel)) } },
		{ "theme", new[] { ("ThemePanel", typeof(ThemePanel)) } },
		{ "stage", new[] { ("StagePanel", typeof(StagePanel)), ("StageReadyPanel", typeof(StageReadyPanel)), ("CombatDeckSelectPanel", typeof(CombatDeckSelectPanel)) } },
		{ "loading", new[] { ("LoadingPanel", typeof(LoadingPanel)) } },
		{ "ingame", new[] { ("IngamePanel", typeof(IngamePanel)), ("StageReadyPanel", typeof(StageReadyPanel)), ("CombatDeckSelectPanel", typeof(CombatDeckSelectPanel)) } },
		{ "essenceDungeonIngame", new[] { ("IngamePanel", typeof(IngamePanel)) } },
		{ "raidIngame", new[] { ("IngamePanel", typeof(IngamePanel)) } },
		{ "deck", new[] { ("CombatDeckSettingPanel", typeof(CombatDeckSettingPanel)) } },
		{ "inventory", new[] { ("MonsterInventoryPanel", typeof(MonsterInventoryPanel)), ("MonsterInfoPanel", typeof(MonsterInfoPanel)), ("BaitInventoryPanel", typeof(BaitInventoryPanel)) } },
		{ "grow", new[] { ("GrowMonsterPanel", typeof(GrowMonsterPanel)) } },
		{ "upgrade", new[] { ("UpgradeMonsterPanel", typeof(UpgradeMonsterPanel)) } },
		{ "gem", new[] { ("GemPanel", typeof(GemPanel)) } },
		{ "yard", new[] { ("YardPanel", typeof(YardPanel)), ("BaitYardDeckPanel", typeof(BaitYardDeckPanel)) } },
		{ "gacha", new[] { ("GachaPanel", typeof(GachaPanel)) } },
		{ "shop", new[] { ("ShopPanel", typeof(ShopPanel)), ("BaitShopPanel", typeof(BaitShopPanel)) } },
		{ "myinfo", new[] { ("MyInfoPanel", typeof(MyInfoPanel)) } },
		{ "setup", new[] { ("ConfigPanel", typeof(ConfigPanel)), ("Inquiry", typeof(InquiryPanel)), ("Terms&Conditions", typeof(TermsConditionsPanel)) } },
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
			go.SetActive(false);
			Component panel = go.AddComponent(type);
			if (panel is ResourceDownloadPanel)
				((ResourceDownloadPanel)panel).backgroundImages = new[] { Image(go, "Background1"), Image(go, "Background2"), Image(go, "Background3") };
			if (panel is PopupBanner)
				Child(Child(go, "Banner"), "BannerImage");
			Wire(panel, 0);
			if (manager.InitialPanel == null)
				manager.InitialPanel = (PanelBase)panel;
		}

		GameObject popupRoot = Child(root, "Popup");
		foreach (var (name, type) in popups)
		{
			GameObject go = Child(popupRoot, name);
			go.SetActive(type == typeof(AchievementPopup));
			Wire(go.AddComponent(type), 0);
			if (type == typeof(SceneTransition))
				go.AddComponent<TweenAlpha>();
		}

		if (managers.TryGetValue(scene, out var combat))
		{
			foreach (string tag in new[] { "2DCamera", "3DCamera" })
				new GameObject(tag) { tag = tag }.AddComponent<Camera>();
			GameObject go = new GameObject(combat.type.Name);
			go.tag = combat.tag;
			Wire(go.AddComponent(combat.type), 0);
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
	/// serializable class.
	/// </summary>
	static void Wire(Component component, int depth)
	{
		Wire(component, component.gameObject, depth);
	}

	static void Wire(object target, GameObject owner, int depth)
	{
		for (Type t = target.GetType(); t != null && t.Assembly != typeof(MonoBehaviour).Assembly; t = t.BaseType)
		{
			foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				// A prefab field refers to an asset, not to an object of the scene: the art is missing.
				if ((!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null) || field.GetValue(target) != null
					|| field.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0)
					continue;

				Type type = field.FieldType;
				if (type.IsArray && (type.GetElementType() == typeof(GameObject) || typeof(Component).IsAssignableFrom(type.GetElementType())))
				{
					field.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
				}
				else if (type == typeof(GameObject))
				{
					field.SetValue(target, Child(owner, field.Name));
				}
				else if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(Transform) && Wirable(type, depth))
				{
					Component value = Child(owner, field.Name).AddComponent(type);
					field.SetValue(target, value);
					if (type.Assembly != typeof(MonoBehaviour).Assembly)
						Wire(value, depth + 1);
				}
				else if (type.IsClass && type.IsSerializable && !typeof(UnityEngine.Object).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null && depth < 3)
				{
					object value = Activator.CreateInstance(type);
					field.SetValue(target, value);
					Wire(value, owner, depth + 1);
				}
			}
		}
	}

	static bool Wirable(Type type, int depth)
	{
		if (type.Assembly == typeof(MonoBehaviour).Assembly)
			return true;
		return depth < 2 && !typeof(PanelBase).IsAssignableFrom(type) && !typeof(SceneManager).IsAssignableFrom(type) && !typeof(CombatPlayManager).IsAssignableFrom(type);
	}
}
