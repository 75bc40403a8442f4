using Zenrilin.Model;

/// <summary>
/// Sprite and asset names of the models. The money icons, the rarity stars, the bait icons, the
/// gem icons and the skill icons follow the names the code uses elsewhere (PopupIcon,
/// MonsterCardAtlas, IngameManager, GemGachaChangeGemIcon, the skill classes); the card, grade,
/// frame, worker skill and achievement names are guesses.
/// </summary>
public static class SpriteName
{
	/// <summary>
	/// Resources path of the empty small card, also the atlas key of an empty slot.
	/// </summary>
	public const string SmallMonsterEmptyCard = "MonsterCard/card_s_empty";

	public static string Theme(Theme theme)
	{
		return "theme" + theme.themeNum;
	}

	public static string Theme(ThemeStageInfo theme)
	{
		return "theme" + theme.themeNum;
	}

	public static string SmallMonsterCard(Monster monster)
	{
		return "card_s_" + monster.monsterNum;
	}

	public static string SmallMonsterCard(SimpleMonster monster)
	{
		return "card_s_" + monster.monsterNum;
	}

	public static string SmallMonsterCardFrame(SimpleMonster monster)
	{
		return "card_s_frame_" + monster.monsterType.ToString().ToLower();
	}

	public static string SmallMonsterCardGrade(SimpleMonster monster)
	{
		return "icon_card_s_grade_" + monster.monsterGrade;
	}

	public static string SmallMonsterCardRarity(SimpleMonster monster)
	{
		return "icon_card_s_star_" + (int)monster.rarity;
	}

	public static string LargeMonsterCard(SimpleMonster monster)
	{
		return "card_l_" + monster.monsterNum;
	}

	public static string LargeMonsterCardFrame(SimpleMonster monster)
	{
		return "card_l_frame_" + monster.monsterType.ToString().ToLower();
	}

	public static string LargeMonsterCardGrade(SimpleMonster monster)
	{
		return "icon_card_l_grade_" + monster.monsterGrade;
	}

	public static string LargeMonsterCardRarity(SimpleMonster monster)
	{
		return "icon_card_l_star_" + (int)monster.rarity;
	}

	/// <summary>
	/// Bait numbers below 10 are padded to two digits: bait 7 is "bait_icon_07".
	/// </summary>
	public static string SmallBaitCard(BaitCommon bait)
	{
		return bait.baitNum < 10 ? "bait_icon_0" + bait.baitNum : "bait_icon_" + bait.baitNum;
	}

	public static string MoneyTypeIcon(MoneyType type)
	{
		switch (type)
		{
		case MoneyType.NEP:
			return "icon_nep";
		case MoneyType.TUNE:
			return "icon_tune";
		case MoneyType.ESSENCE:
			return "icon_essence";
		case MoneyType.GATCHAR_POINT:
			return "icon_gacha";
		default:
			return "icon_" + type.ToString().ToLower();
		}
	}

	/// <summary>
	/// The icon the combat skill class of the skill uses: skills 1 to 35 have their own icon,
	/// 36 to 59 share the icon of the skill they vary, and 60 to 70 use icons 36 to 46.
	/// No skill gives "noneSkill".
	/// </summary>
	public static string CombatSkillIcon(CombatSkill skill)
	{
		if (skill == null)
		{
			return "noneSkill";
		}

		int iconNum = skill.skillNum;
		if (skill.skillNum >= 36 && skill.skillNum <= 59)
		{
			int[] baseSkillNums = { 1, 2, 3, 11, 12, 16, 18, 19, 30, 33, 34, 35 };
			iconNum = baseSkillNums[(skill.skillNum - 36) / 2];
		}
		else if (skill.skillNum >= 60)
		{
			iconNum = skill.skillNum - 24;
		}
		return string.Format("skill_icon_{0:00}", iconNum);
	}

	public static string WorkerSkillIcon(WorkerSkill skill)
	{
		return string.Format("workerSkill_icon_{0:00}", skill.skillNum);
	}

	public static string GetGemIconSpriteName(Gem gem)
	{
		return GetGemIconSpriteName(gem.gemKind);
	}

	public static string GetGemIconSpriteName(int gemKind)
	{
		return "gem_icon_" + gemKind;
	}

	public static string AchievementSpriteName(short achievementNum)
	{
		return "achievement_icon_" + achievementNum;
	}
}
