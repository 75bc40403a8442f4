/*
 * Tracks a resource yard's production and active buff, and advances both locally through Update.
 */
namespace Zenrilin.Model {
	
	using System.Collections.Generic;
	
	
	public class YardDetail {
		
		public double currentProduction;
		
		public int buffedProduction;
		
		public int maxProduction;
		
		public int maxDeckCost;
		
		public double defaultProductivityPerSec;
		
		public double productivityPerSec;
		
		public List<Monster> deckMonsters;
		
		public object buffEndDtm;
		
		public double productivityPerSecBuffed;
		
		public double productivityPerSecSkilled;
		
		public int buffRemainSec;
		
		public YardBuff buff;

		public void Update(int elapsedSec, bool holdEvent) {
			if(currentProduction < maxProduction) {
				// Adds the base, buffed and skilled per-second rates and doubles the total during
				// an event. For example, 0.5 + 0.2 + 0.1 over 10 seconds adds 8, or 16 with
				// holdEvent, capped at maxProduction.
				currentProduction += (productivityPerSec + productivityPerSecBuffed + productivityPerSecSkilled) * elapsedSec*(holdEvent ? 2 : 1);
				if(currentProduction > maxProduction)
					currentProduction = maxProduction;
			}
			// The buffed rate is zeroed once the remaining buff seconds run out, so it stops
			// counting from the next Update onward.
			if(buffRemainSec > 0) {
				buffRemainSec -= elapsedSec;
				if(buffRemainSec <= 0)
					productivityPerSecBuffed = 0;
			}
		}
	}
}
