/*
 * Holds one reward row keyed by leftHp with sixteen comLevel values; SetRewardNep copies them into
 * rewardNepList so they can be read by index.
 */
using System.Collections.Generic;

namespace Zenrilin.Model
{
	public class RaidRewardComtable
	{
		public int leftHp;
		public int comLevel1;
		public int comLevel2;
		public int comLevel3;
		public int comLevel4;
		public int comLevel5;
		public int comLevel6;
		public int comLevel7;
		public int comLevel8;
		public int comLevel9;
		public int comLevel10;
		public int comLevel11;
		public int comLevel12;
		public int comLevel13;
		public int comLevel14;
		public int comLevel15;
		public int comLevel16;
		public List<int> rewardNepList;
		
		/// <summary>
		/// Builds a new list on each call, so repeated calls replace rather than append; index i
		/// holds comLevel(i+1), so index 0 is comLevel1, and rewardNepList stays null until this
		/// runs.
		/// </summary>
		public void SetRewardNep()
		{
			rewardNepList = new List<int>();
			rewardNepList.Add(comLevel1);
			rewardNepList.Add(comLevel2);
			rewardNepList.Add(comLevel3);
			rewardNepList.Add(comLevel4);
			rewardNepList.Add(comLevel5);
			rewardNepList.Add(comLevel6);
			rewardNepList.Add(comLevel7);
			rewardNepList.Add(comLevel8);
			rewardNepList.Add(comLevel9);
			rewardNepList.Add(comLevel10);
			rewardNepList.Add(comLevel11);
			rewardNepList.Add(comLevel12);
			rewardNepList.Add(comLevel13);
			rewardNepList.Add(comLevel14);
			rewardNepList.Add(comLevel15);
			rewardNepList.Add(comLevel16);
			
		}
	}
}
