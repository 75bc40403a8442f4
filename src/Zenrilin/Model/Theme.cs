/*
 * A theme's name, description, event and unlock settings, collection progress, begin and end
 * times, per-stage unlock info, cut scene flag and tower data.
 */
using System.Collections.Generic;

namespace Zenrilin.Model
{
	public class Theme
	{
		public int themeNum;
		public string themeName;
		public string themeDescription;
		public bool eventTheme;
		public int unlockTier;
		public int totalMonster;
		public int collectedMonster;
		public bool collectionCompleted;
		public long beginDtm;
		public long endDtm;
		public List<StageEnableInfo> stageInfos;
		public bool dailyEvent; //이 테마가 이벤트 기간인지
		public bool displayCutScene;
        public TowerInTheSkyInformation hole;
	}
}
