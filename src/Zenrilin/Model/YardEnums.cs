namespace Zenrilin.Model
{
	/// <summary>
	/// Kind of yard, parsed by name.
	/// </summary>
	public enum YardType
	{
		TUNE,
		ESSENCE,
		GATCHAR_POINT,
		BAIT,
	}

	/// <summary>
	/// Kind of yard buff, parsed from YardBuff.buffType.
	/// </summary>
	public enum YardBuffType
	{
	}

	/// <summary>
	/// Kind of bait, parsed by name. GROUP baits list the themes they affect. GROUP_BAIT is
	/// another name of GROUP, declared after it.
	/// </summary>
	public enum BaitType
	{
		GROUP,
		THEME,
		GROUP_BAIT = GROUP,
	}

	/// <summary>
	/// Which info panel a bait shows.
	/// </summary>
	public enum BaitShowType
	{
		COMMON,
		MONSTER,
		STAGE,
		THEME,
	}

	/// <summary>
	/// Production state of a bait yard.
	/// </summary>
	public enum BaitProductState
	{
		NOT_PRODUCT,
		PRODUCT,
		COMPLETE,
	}
}
