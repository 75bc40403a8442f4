/*
 * Pairs a Stage with a combat flag and a PlayerTowerHistory, which holds hole history and player
 * numbers, join count, nep and tune as long values.
 */
namespace Zenrilin.Model
{
	public class StageContainer
	{
		public Stage stage;
		public bool possibleCombat;
		public PlayerTowerHistory playerHoleHistory;
	}
	
	public class PlayerTowerHistory
	{
		public long holeHistoryNum;
		public long playerNum;
		public long holeNum;
		public long joinCount;
		public long nep;
		public long tune;
	}
}
