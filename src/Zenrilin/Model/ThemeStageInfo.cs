/*
 * Theme number and name with the affected stage numbers or an all-stages flag.
 */
using System.Collections.Generic;

namespace Zenrilin.Model
{
	public class ThemeStageInfo
	{
		public short themeNum;
		public List<short> stageNums;
		public bool allStageEffect;
		public string themeName;
		
	}
}
