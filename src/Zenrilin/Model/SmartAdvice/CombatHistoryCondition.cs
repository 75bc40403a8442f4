/*
 * Keeps today's combat win and loss counts for each player in PlayerPrefs as JSON, and tests
 * predicates against them. DailyCombatHistory splits results by whether bait was used and tracks
 * consecutive failures to get the target. Load resets the record when its date is not today, and
 * AddHistory updates and saves it. CombatHistoryCondition reloads the record on every check.
 */
using UnityEngine;
namespace Zenrilin.Model.SmartAdvice {
	using Zenrilin.Util;
	using Zenrilin.Support;
	
	using System;
	using System.Collections.Generic;
	
	
	public class CombatHistory {
		public int countWin;
		public int countLose;
		
		public int CountAll() {
			return this.countWin + this.countLose;
		}
	}
	
	/// <summary>
	/// The constructor sets only the date and leaves withBait and withoutBait null. Load assigns
	/// both counters when it creates a fresh record; the count methods need them to be set.
	/// </summary>
	[Serializable]
	public class DailyCombatHistory {
		public DateTime date;
		public CombatHistory withBait;
		public CombatHistory withoutBait;
		
		public int noTargetMonster;
		
		public DailyCombatHistory() {
			this.date = DateTime.Now.Date;
		}
		
		public int WinCount() {
			return withBait.countWin + withoutBait.countWin;
		}
		
		public int LoseCount() {
			return withBait.countLose + withoutBait.countLose;
		}
		
		public int WithoutBaitCount() {
			return withoutBait.countWin + withoutBait.countLose;
		}
		
		public int Count() {
			return withBait.CountAll() + withoutBait.CountAll();
		}
		
		/// <summary>
		/// A given-up combat changes no counts but still triggers a save. noTargetMonster counts
		/// consecutive non-given-up combats that failed to get the target, and resets to 0 on any
		/// other result.
		/// </summary>
		public void AddHistory(CombatResult combatResult) {
			if (combatResult == null)
				return;
			
			if (!combatResult.giveUp) {
				var history = combatResult.baitUsed ? withBait : withoutBait;
				
				if (combatResult.IsWinning())
					history.countWin++;
				else
					history.countLose++;
				
				if (combatResult.isFailToGetTarget)
					this.noTargetMonster++;
				else
					this.noTargetMonster = 0;
				
				Debug.Log("CombatHistoryAdded win: " + WinCount () + ", lose: " + LoseCount());
			}
			
			this.Save();
		}
		
		/// <summary>
		/// Writes nothing when no player is found. The key includes playerNum, so each player keeps
		/// a separate record.
		/// </summary>
		public void Save() {
			
			var player = SessionUtil.FindPlayer();
			if (player == null) return;
			
			var key = string.Format("combat-history-{0}", player.playerNum);
			
			PlayerPrefs.SetString(key,  LitJson.JsonMapper.ToJson(this));
			PlayerPrefs.Save();
		}
		
		/// <summary>
		/// Returns null when there is no player. A stored record from another day is deleted, and
		/// unreadable JSON is ignored. In either case a fresh record with zeroed counters takes its
		/// place and is saved immediately.
		/// </summary>
		public static DailyCombatHistory Load() {
			var player = SessionUtil.FindPlayer();
			if (player == null) return null;
			
			DailyCombatHistory history = null;
			
			var key = string.Format("combat-history-{0}", player.playerNum);
			
			if (PlayerPrefs.HasKey(key)) {
				try {
					history = LitJson.JsonMapper.ToObject<DailyCombatHistory>(PlayerPrefs.GetString(key));
					if (history.date.Date != DateTime.Now.Date) {
						PlayerPrefs.DeleteKey(key);
						history = null;
					}
				} catch {
					history = null;
				}
			}
			
			if (history == null) {
				history = new DailyCombatHistory();
				history.withBait = new CombatHistory();
				history.withoutBait = new CombatHistory();
			}
			
			history.Save();
			return history;
		}
	}
	
	public class CombatHistoryCondition : ICondition {
		private List<Predicate<DailyCombatHistory>> conditions;
		
		private DailyCombatHistory history;
		
		public CombatHistoryCondition(params Predicate<DailyCombatHistory>[] exps) {
			conditions = new List<Predicate<DailyCombatHistory>>(exps);
		}
		
		public bool CheckCondition ()
		{
			// Loads from PlayerPrefs on every check, so each result reflects the latest saved
			// counts. With no player it returns false.
			if ((history = DailyCombatHistory.Load()) == null)
				return false;
			
			foreach(var condition in conditions) {
				if(!condition (history)) return false;
			}
			
			return true;
		}
	}
	
}
