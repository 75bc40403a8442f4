/*
 * Declares an empty model class that carries no data.
 */
namespace Zenrilin.Model
{
	public class ChampionShipInfo
	{
	}
}
