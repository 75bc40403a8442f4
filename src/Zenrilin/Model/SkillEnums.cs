namespace Zenrilin.Model
{
	/// <summary>
	/// Grade of a skill; picks the By S/A/B description.
	/// </summary>
	public enum SkillGrade
	{
		S,
		A,
		B,
	}

	/// <summary>
	/// Kind of skill, parsed from CombatSkill.skillType. The client itself writes "ITEM" for elixirs.
	/// </summary>
	public enum SkillType
	{
		ACTIVE,
		PASSIVE,
		ITEM,
	}

	/// <summary>
	/// Phase a skill can be used in, parsed from CombatSkill.skillUsablePhase. The client itself
	/// writes "ALL".
	/// </summary>
	public enum SkillUsablePhase
	{
		ALL,
	}

	/// <summary>
	/// State of a skill.
	/// </summary>
	public enum SkillStatus
	{
		READY,
	}

	/// <summary>
	/// Skills of the same non-NONE type share the full cool down.
	/// </summary>
	public enum SkillActivateType
	{
		NONE,
		TOUCH_ENCHANT,
		INVINCIBLE,
		EXHAUST,
	}

	/// <summary>
	/// Gem slot of a monster ((GemSlotType)gem.gemSlot). HP_ATK is slot 1, CRIT slot 2, the skill
	/// slots follow; a description placeholder Pn belongs to the slot n + 2. SKILL_SLOT and
	/// GIANTKILLING_SKILL_SLOT are the first and last skill slot (declared after them so that
	/// ToString returns SKILL1 and SKILL4).
	/// </summary>
	public enum GemSlotType
	{
		NONE = 0,
		HP_ATK = 1,
		CRIT = 2,
		SKILL1 = 3,
		SKILL2 = 4,
		SKILL3 = 5,
		SKILL4 = 6,
		SKILL_SLOT = SKILL1,
		GIANTKILLING_SKILL_SLOT = SKILL4,
	}

	/// <summary>
	/// How a gem's value applies ((GemValueType)gem.gemStatKind): kind 1 is a percentage.
	/// </summary>
	public enum GemValueType
	{
	}

	/// <summary>
	/// State of a gem in the inventory.
	/// </summary>
	public enum GemStatus
	{
	}
}
