/*
 * Worker skill for a yard type: its grade, description texts for grades S, A and B plus a common
 * text, percentage and flat production increases, and an ignoreGrade flag.
 */
namespace Zenrilin.Model {
	using Zenrilin;

	public class WorkerSkill
	{
		public short skillNum;
		public YardType yardType;
		public string skillName;
		public SkillGrade skillGrade;
		public string skillDescriptionByS;
		public string skillDescriptionByA;
		public string skillDescriptionByB;
		public string skillCommonDescription;
		public double increaseProductionRatePrecent;
		public double increaseMaxProductionPrecent;
		public double increaseProduction;
		public bool ignoreGrade;

		public WorkerSkill()
		{
		}
	}
	
}
