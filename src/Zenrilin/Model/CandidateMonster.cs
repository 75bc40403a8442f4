/*
 * Pairs a monster number with whether the player has collected it.
 */
namespace Zenrilin.Model
{
	public class CandidateMonster
	{
		public CandidateMonster()
		{
		}
		public int monsterNum{get;set;}
		public bool collected{get;set;}
	}
}
