namespace Zenrilin.Model
{
	/// <summary>
	/// Currency, sent by name. WON and DOLLOR are in-app purchase price currencies; TAK is a
	/// gacha result money.
	/// </summary>
	public enum MoneyType
	{
		NEP,
		TUNE,
		ESSENCE,
		GATCHAR_POINT,
		TAK,
		WON,
		DOLLOR,
	}

	/// <summary>
	/// Account state after login. NONE means the account has no character.
	/// </summary>
	public enum UserStatus
	{
		NONE,
		NORMAL,
		BLOCK,
		NEED_TERM_AGREEMENT,
		NOT_CREATE_PLAYER,
	}

	/// <summary>
	/// Kind of account.
	/// </summary>
	public enum UserType
	{
	}

	/// <summary>
	/// How the client logs in; the name is sent as LoginForm.loginType and hashed into the checksum.
	/// </summary>
	public enum LoginType
	{
		TEMP,
		TEMP_AUTO,
		NAVER,
		NAVER_AUTO,
	}

	/// <summary>
	/// Tutorial step of the player.
	/// </summary>
	public enum TutorialStatus
	{
		NEED_DOING,
		COMBAT,
		YARD,
		GATCHAR,
		DECK,
		COMPLETE,
	}

	/// <summary>
	/// Kind of the player's own rank.
	/// </summary>
	public enum RankType
	{
	}
}
