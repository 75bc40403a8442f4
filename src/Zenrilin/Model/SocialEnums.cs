namespace Zenrilin.Model
{
	/// <summary>
	/// State of a friend entry.
	/// </summary>
	public enum FriendStatus
	{
		NORMAL,
		PENDING,
		REQUESTING,
		DELETING,
	}

	/// <summary>
	/// How a friend candidate was found; SYSTEM means recommended.
	/// </summary>
	public enum FriendSearchType
	{
		SEARCH,
		SYSTEM,
	}

	/// <summary>
	/// Scene a feed entry comes from.
	/// </summary>
	public enum SceneType
	{
		MAIN,
		ALL,
	}

	/// <summary>
	/// Kind of notice.
	/// </summary>
	public enum NoticeType
	{
	}

	/// <summary>
	/// What the url of a notice opens.
	/// </summary>
	public enum NoticeUrlType
	{
		LINK,
		MENU,
	}

	/// <summary>
	/// Shop a mailbox item comes from.
	/// </summary>
	public enum PostboxType
	{
	}

	/// <summary>
	/// Kind of product in a mailbox item.
	/// </summary>
	public enum PostboxItemType
	{
	}

	/// <summary>
	/// Icon kind of a NEP shop row.
	/// </summary>
	public enum NepIconType
	{
		SPRITE1,
	}
}
