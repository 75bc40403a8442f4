namespace Zenrilin.Model
{
	/// <summary>
	/// Daily event; the name builds the localisation keys DAILY_EVENT_{name}.
	/// </summary>
	public enum DailyEventType
	{
		GROW,
		COMBAT_XP,
		TUNE_YARD,
		ESSENCE_YARD,
		GATCHAR_POINT_YARD,
		EVENT_STAGE,
	}

	/// <summary>
	/// Daily attendance reward state, parsed by name.
	/// </summary>
	public enum DailyRewardType
	{
		ALREADY_TODAY_REWARDED,
		BREAK_CONTINUE_ATTEND,
	}

	/// <summary>
	/// Event of a shop product.
	/// </summary>
	public enum EventType
	{
	}

	/// <summary>
	/// Kind of daily mission.
	/// </summary>
	public enum MissionType
	{
	}

	/// <summary>
	/// State of a daily mission. PERFORM is the running mission.
	/// </summary>
	public enum MissionStatus
	{
		PERFORM,
		COMPLETE,
		RECEIVE,
	}

	/// <summary>
	/// How a daily mission is shown.
	/// </summary>
	public enum MissionDisplyType
	{
		NORMAL,
		MONSTER,
		BAIT,
	}

	/// <summary>
	/// How an achievement is shown, parsed by name. SINGLE_ONCE hides the progress bar.
	/// </summary>
	public enum AchievementViewType
	{
		SINGLE_ONCE,
		MULTIPLE,
	}

	/// <summary>
	/// Goal of a championship. Only 0 to 2 are drawn; 3 shares the panel of 0 (index % 3).
	/// </summary>
	public enum ChampionShipTargetType
	{
		STAGE_CLEAR = 0,
		MONSTER = 1,
		GEM = 2,
		STAGE_SCORE = 3,
	}

	/// <summary>
	/// State of the tower in the sky.
	/// </summary>
	public enum TowerInTheSkyStatus
	{
		OPEN,
		CLOSED,
		LOCKED,
	}

	/// <summary>
	/// State of a raid. ACCOUNTS means the results are being tallied.
	/// </summary>
	public enum RaidStatus
	{
		RUNNING,
		END,
		EXPIRED,
		ACCOUNTS,
	}

	/// <summary>
	/// State of the raid-ready screen.
	/// </summary>
	public enum RaidState
	{
		NONE,
		PEACE,
		COMBAT,
		BOSS_KILLED,
	}

	/// <summary>
	/// Result of a raid run.
	/// </summary>
	public enum RaidResultStatus
	{
	}
}
