/*
 * One pattern step inside a phase: its order, grid column and row, and its timing values.
 */
namespace Zenrilin.Model {
	public class PatternData {

		public PatternData()
		{
		}

		public int patternOrder { get; set; }
		public int columnOrder { get; set; }
		public int rowOrder { get; set; }
		public double interval { get; set; }
		public double padForecastTime { get; set; }
		public double padDelayTime { get; set; }
		public double padCoolTime { get; set; }
	}
	
}
