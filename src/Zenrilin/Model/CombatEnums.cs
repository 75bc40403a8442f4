namespace Zenrilin.Model
{
	/// <summary>
	/// Phase of a fight: the player attacks (OFFENCE) or defends (DEFENCE). The table's phaseType
	/// is matched upper-cased against ToString. ATTACK and ATTACK_MONSTER are older names of the
	/// attack phase, declared after OFFENCE so that ToString returns OFFENCE. SLOW is a tutorial
	/// phase.
	/// </summary>
	public enum Phase
	{
		OFFENCE,
		DEFENCE,
		SLOW,
		ATTACK = OFFENCE,
		ATTACK_MONSTER = OFFENCE,
	}

	/// <summary>
	/// How the pads of a phase are spawned; matched upper-cased against the table's combatType.
	/// Each value picks one ICombat class.
	/// </summary>
	public enum CombatType
	{
		CONTINUOUS,
		PATTERN,
		TIC_DEPENDENT,
		TIC_INDEPENDENT,
	}

	/// <summary>
	/// State machine of a stage.
	/// </summary>
	public enum StageStatus
	{
		NONE,
		LOADING,
		INIT_STAGE,
		INIT_ENEMY,
		TUTORIAL,
		THROW_BAIT,
		PHASE,
		PHASE_CHANGE,
		PHASE_END_WAIT,
		SHOW_SKILL_EFFECT,
		PAUSE,
		RESUME_WAIT_COUNTDOWN,
		DEFEAT_MONSTER,
		NEXT_ENEMY,
		NEXT_ENEMY_WAIT,
		FAIL,
		FAIL_WAIT,
		RETRY_WAIT,
		FINISH,
	}

	/// <summary>
	/// Kind of pad. The values are the special pad ids of the phase table ((PadType)id, 0 is
	/// NORMAL): 1 is the slice pad and 2 the multi-touch pad of the tutorial, 3 the amoeba core,
	/// 8 the amoeba piece a core splits into. 4 appears only in defence (a counter pad starts in
	/// its defence form). 5 to 7 and 9 are guesses.
	/// </summary>
	public enum PadType
	{
		NORMAL = 0,
		SLICE = 1,
		MULTI_TOUCH = 2,
		AMOEBA_CORE = 3,
		COUNTER_DEFENCE = 4,
		MOVING = 5,
		LONG_TOUCH = 6,
		RANDOM = 7,
		AMOEBA_PIECE = 8,
		COUNTER_OFFENCE = 9,
	}

	/// <summary>
	/// Life cycle of a pad: forecast (not touchable), touchable, cool down.
	/// </summary>
	public enum PadStatus
	{
		NONE,
		IMPOSSIBLE_TOUCH_DELAY,
		POSSIBLE_TOUCH_DELAY,
		COOL,
		PAD_TYPE_CHANGE,
	}

	/// <summary>
	/// Swipe direction of a slice pad.
	/// </summary>
	public enum Direction
	{
		NONE,
		UP,
		DOWN,
		LEFT,
		RIGHT,
	}

	/// <summary>
	/// Kind of play an enemy's stats are built for.
	/// </summary>
	public enum PlayType
	{
		INGAME_COMBAT,
	}

	/// <summary>
	/// What clears a stage: catching its target monster (0) or a number of wins.
	/// </summary>
	public enum StageQualifyType
	{
		MONSTER_COLLECT = 0,
		WIN_COUNT,
	}

	/// <summary>
	/// Counter of a combat daily mission.
	/// </summary>
	public enum CombatDailyMissionType
	{
		ATTACK_PAD,
		DEFENCE_PAD,
		MAX_COMBO_COUNT,
		MULTI_TOUCH_PAD,
		SLICE_PAD,
	}
}
