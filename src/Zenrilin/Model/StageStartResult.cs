/*
 * Start data for a stage play: play number, damage tutorial hints, enemies, new flags, daily
 * missions and a gem.
 */
using System.Collections.Generic;

namespace Zenrilin.Model
{
	public class StageStartResult
	{
		public long stagePlayNum;
		public bool showDamageTutorial;
		public short damageTurotialAdviceNum;
		public List<Enemy> enemies;
		public bool[] newFlags;
		public List<PlayerDailyMission> combatDailyMissions;
		public Gem gem;
	}
}
