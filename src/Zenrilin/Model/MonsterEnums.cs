namespace Zenrilin.Model
{
	/// <summary>
	/// Rarity of a monster. R1 to R5 are 1 to 5 (star count). The server sends the names, and
	/// ToString of a value is a key of the fee tables, so the first name of a value is the one
	/// the server uses. R and LEGEND are thresholds ("at least R", "Legend or higher"); they are
	/// declared after R3 and R4 so that ToString keeps returning R3 and R4.
	/// </summary>
	public enum MonsterRarity
	{
		UNKNOWN = 0,
		R1 = 1,
		R2 = 2,
		R3 = 3,
		R4 = 4,
		R5 = 5,
		R = R3,
		LEGEND = R4,
	}

	/// <summary>
	/// Grade of a monster, sent by name. D is the grade of a new monster and S the top grade.
	/// C, B and A are not named in the code (guess); the code compares grades as numbers
	/// ((int)grade &lt;= 4 means "not yet S", grade &gt;= 3 or &gt;= R means "B or higher").
	/// R is a threshold alias declared after B so that ToString keeps returning B.
	/// </summary>
	public enum MonsterGrade
	{
		D = 1,
		C = 2,
		B = 3,
		A = 4,
		S = 5,
		R = B,
	}

	/// <summary>
	/// Grade names matched upper-cased against MonsterBase.monsterGrade (same names as MonsterGrade).
	/// </summary>
	public enum Grade
	{
		D = 1,
		C = 2,
		B = 3,
		A = 4,
		S = 5,
	}

	/// <summary>
	/// Kind of monster, matched upper-cased against the server's names. COMBAT is the older name
	/// of FIGHTER and is declared after it so that ToString returns FIGHTER.
	/// </summary>
	public enum MonsterType
	{
		FIGHTER,
		WORKER,
		COMBAT = FIGHTER,
	}

	/// <summary>
	/// Sort and display field of the monster lists. The name is a localisation key.
	/// DECK_COST is the same field as MONSTER_COST.
	/// </summary>
	public enum MonsterField
	{
		MONSTER_NAME,
		MONSTER_RARITY,
		LEVEL,
		MONSTER_GRADE,
		ATTACK_POWER,
		DILIGENCY,
		CREATE_DTM,
		HP,
		MONSTER_COST,
		DECK_COST = MONSTER_COST,
	}

	/// <summary>
	/// Mode of the monster inventory panel.
	/// </summary>
	public enum MonsterInventoryMode
	{
		INVENTORY_MAIN,
		INVENTORY_SELL,
		GROW_TARGET_SELECT,
		GROW_SOURCE_SINGLE_SELECT,
		GROW_SOURCE_MULTI_SELECT,
		UPGRADE_NORMAL_TARGET_SELECT,
		UPGRADE_PREMIUM_TARGET_SELECT,
		// The names UpgradeMonsterPanel opens the target picker with.
		UPGRADE_TARGET_NORMAL = UPGRADE_NORMAL_TARGET_SELECT,
		UPGRADE_TARGET_PREMIUM = UPGRADE_PREMIUM_TARGET_SELECT,
		UPGRADE_SOURCE_SINGLE_SELECT,
		UPGRADE_SOURCE_MULTI_SELECT,
		MIX_SINGLE_SELECT,
		COMBATDECK_MONSTER_SELECT,
		YARD_SINGLE_SELECT,
		BAIT_YARD_SINGLE_SELECT,
		GEM_EQUIP_TARGET_SELECT,
	}

	/// <summary>
	/// Variant of the "inventory full" popup.
	/// </summary>
	public enum InventoryType
	{
		MONSTER,
		GEM,
		MONSTER_GEM,
	}

	/// <summary>
	/// Deck a monster belongs to, sent to the server by name. COMBAT1 to COMBAT5 are 1 to 5
	/// (the player's deck number). ONE, ATTACH_1 and ATTACH_5 are older names of the combat
	/// decks, declared after them so that ToString returns the COMBAT names.
	/// </summary>
	public enum DeckType
	{
		NONE = 0,
		COMBAT1 = 1,
		COMBAT2 = 2,
		COMBAT3 = 3,
		COMBAT4 = 4,
		COMBAT5 = 5,
		TUNE_YARD,
		ESSENCE_YARD,
		GATCHAR_POINT_YARD,
		BAIT_YARD,
		ONE = COMBAT1,
		ATTACH_1 = COMBAT1,
		ATTACH_5 = COMBAT5,
	}
}
