/*
 * Links a player number and a stage number to one score.
 */
namespace Zenrilin.Model
{
	public class PlayerCombatRecord
	{
		public short stageNum;
		public int playerNum;
		public int score;
	}
}
