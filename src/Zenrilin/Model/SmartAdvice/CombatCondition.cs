/*
 * Advice condition that tests its predicates against a combat result supplied beforehand through
 * SetCombatResult.
 */
namespace Zenrilin.Model.SmartAdvice {
	using System;
	using System.Collections.Generic;
	
	public class CombatCondition : ICondition {
		
		private List<Predicate<CombatResult>> conditions;
		
		private CombatResult result;
		
		public CombatCondition(params Predicate<CombatResult>[] exps) {
			conditions = new List<Predicate<CombatResult>>(exps);
		}
		
		public void SetCombatResult(CombatResult r) {
			this.result = r;
		}
		
		/// <summary>
		/// Returns false until a result is set. With no predicates, any result passes. Otherwise
		/// evaluation stops at the first failing predicate.
		/// </summary>
		public bool CheckCondition ()
		{
			if(result == null)
				return false;
			
			foreach(var condition in conditions) {
				if(!condition (result)) return false;
			}
			
			return true;
		}
	}
	
}
