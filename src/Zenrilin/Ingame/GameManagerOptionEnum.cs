namespace Zenrilin.Ingame
{
	/// <summary>
	/// Skill options set on the combat manager. The name is the option string.
	/// </summary>
	public enum GameManagerOptionEnum
	{
		HealCombination,
		IceBall,
		Invincibility,
		LongLifePad,
		PadLightning,
		Revive,
	}
}
