namespace Zenrilin.Model
{
	/// <summary>
	/// Championship record shown after a stage. The stage screen only holds a reference to it.
	/// </summary>
	public class ChampionShipRecord
	{
	}
}
