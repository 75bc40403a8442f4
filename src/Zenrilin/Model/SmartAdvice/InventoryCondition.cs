/*
 * Advice condition that tests its predicates against the inventory held by SceneManager.Instance.
 */
namespace Zenrilin.Model.SmartAdvice {
	using System;
	using System.Collections.Generic;
	
	public class InventoryCondition : ICondition {
		
		private List<Predicate<Inventory>> conditions;
		
		public InventoryCondition(params Predicate<Inventory>[] exps) {
			conditions = new List<Predicate<Inventory>>(exps);
		}
		
		/// <summary>
		/// Returns false when there is no scene manager or no inventory. Otherwise every predicate
		/// must pass, and an empty list passes.
		/// </summary>
		public bool CheckCondition ()
		{
			
			if(SceneManager.Instance == null || SceneManager.Instance.Inventory == null)
				return false;
			
			var inventory = SceneManager.Instance.Inventory;
			
			foreach(var condition in conditions) {
				if(!condition (inventory)) return false;
			}
			
			return true;
		}
	}
	
}
