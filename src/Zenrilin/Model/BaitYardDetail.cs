/*
 * Tracks one bait yard's production and state, and advances currentProduction locally between
 * server updates through Update.
 */
namespace Zenrilin.Model {
	
	using System.Collections.Generic;
	using Zenrilin;
	
	
	public class BaitYardDetail {
		
		public int baitNum;
		
		public string baitName;
		
		public string baitDescription;
		
		public List<Monster> deckMonsters;
		
		public double currentProduction;
		
		public int maxProduction;
		
		public int productionTime;
		
		public object baitProductionEndDtm;
		
		public BaitProductState baitProductState;
		
		public bool doubleProduct;
		
		public int baitProductionRemainSec;

		public void Update(int elapsedSec) {
			if(currentProduction < maxProduction) {
				// The division by 60 turns a per-productionTime rate into a per-second one. For
				// example, maxProduction 120 over productionTime 60 gives 2, then 1/30 per second,
				// so 30 elapsed seconds add 1 before the clamp to maxProduction.
				double productivityPerSec = (double) maxProduction / (double) productionTime / 60;
				currentProduction += productivityPerSec * elapsedSec;
				if(currentProduction > maxProduction)
					currentProduction = maxProduction;
			}
		}

		public bool IsProducting {
			get {
				return baitProductState == BaitProductState.PRODUCT;
			}
		}
		
	}
}
