/*
 * Advice condition that tests its predicates against the player returned by
 * SessionUtil.FindPlayer.
 */
namespace Zenrilin.Model.SmartAdvice {
	using System;
	using System.Collections.Generic;
	
	using Zenrilin.Util;
	
	public class PlayerCondition : ICondition {
		
		private List<Predicate<Player>> conditions;
		
		public PlayerCondition(params Predicate<Player>[] exps) {
			conditions = new List<Predicate<Player>>(exps);
		}
		
		/// <summary>
		/// Returns false when no player is found. Otherwise every predicate must hold, stopping at
		/// the first one that fails.
		/// </summary>
		public bool CheckCondition ()
		{
			var player = SessionUtil.FindPlayer();
			if(player == null) 
				return false;
			
			foreach(var condition in conditions) {
				if(!condition (player)) return false;
			}
			
			return true;
		}
	}
}
