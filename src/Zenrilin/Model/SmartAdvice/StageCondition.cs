/*
 * Advice condition that tests its predicates against stage start parameters, which SmartAdvice
 * supplies through SetParameter before each check.
 */
namespace Zenrilin.Model.SmartAdvice {
	using System;
	using System.Collections.Generic;

	public class StageCondition : ICondition {

		private List<Predicate<StageStartParam>> conditions;

		private StageStartParam param;

		public StageCondition(params Predicate<StageStartParam>[] exps) {
			conditions = new List<Predicate<StageStartParam>>(exps);
		}

		public void SetParameter(StageStartParam p) {
			this.param = p;
		}
		
		/// <summary>
		/// Returns false without parameters. Otherwise it returns true only if every predicate
		/// passes.
		/// </summary>
		public bool CheckCondition ()
		{
			if(param == null)
				return false;
			
			foreach(var condition in conditions) {
				if(!condition (param)) return false;
			}
			
			return true;
		}
	}
	
}
