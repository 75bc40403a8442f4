/*
 * Unlock flag for one stage, identified by theme and stage number.
 */
namespace Zenrilin.Model
{
	public class StageEnableInfo
	{
		public short stageNum;
		public short themeNum;
		public bool unlock;
	}
}
