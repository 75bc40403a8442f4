/*
 * Describes a daily event and derives UI facts from its type and end timestamp: eventScene and
 * spriteName map each type to scene names and a sprite, and inEventScene compares the loaded level
 * with those scenes.
 */
using System;
using Zenrilin.Util;

namespace Zenrilin.Model
{
	public class DailyEvent
	{
		public short day;
		public long eventBeginDtm;
		public long eventEndDtm;
		public DailyEventType eventType;
		
		public bool isInTime
		{
			get {
				// Only the end bound is checked; eventBeginDtm is not consulted here.
				DateTime endDtm = FunctionUtil.JavaTimeStampToDateTime(eventEndDtm);
				return (DateTime.Now < endDtm);
			}
		}
		
		public string[] eventScene
		{
			get {
				switch (eventType) {
				case DailyEventType.GROW:
					return new string[]{"grow"};
				case DailyEventType.COMBAT_XP:
					return new string[]{"theme","stage","ingame"};
				case DailyEventType.TUNE_YARD:
					return new string[]{"yard"};
				case DailyEventType.ESSENCE_YARD:
					return new string[]{"yard"};
				case DailyEventType.GATCHAR_POINT_YARD:
					return new string[]{"yard"};
				case DailyEventType.EVENT_STAGE:
					return new string[]{"theme","stage","ingame"};
				default:
					return null;
				}
			}
		}
		
		public bool inEventScene
		{
			get {
				// eventScene is null for an unlisted type, and foreach over null throws; for
				// COMBAT_XP, theme, stage and ingame all count.
				foreach (string scene in eventScene) {
					if (UnityEngine.Application.loadedLevelName == scene) {
						return true;
					}
				}
				return false;
			}
		}
		
		public string spriteName
		{
			get {
				switch (eventType) {
				case DailyEventType.GROW:
					return "event_01";
				case DailyEventType.COMBAT_XP:
					return "event_02";
				case DailyEventType.TUNE_YARD:
					return "event_03";
				case DailyEventType.ESSENCE_YARD:
					return "event_04";
				case DailyEventType.GATCHAR_POINT_YARD:
					return "event_05";
				case DailyEventType.EVENT_STAGE:
					return "event_06";
				default:
					return null;
				}
			}
		}
	}
}
