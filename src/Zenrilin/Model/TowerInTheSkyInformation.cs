/*
 * Counts down the seconds left for the tower using real time since startup, closes it when the
 * count reaches zero, and formats the remaining time for display.
 */
using UnityEngine;
using Zenrilin.Util;

namespace Zenrilin.Model {
	public class TowerInTheSkyInformation {
		public int leftSeconds;
		public bool open;
		public float timeLastUpdated;

		/// <summary>
		/// The first call only records a start time. Later calls subtract whole elapsed seconds
		/// once at least one has passed, and return true when they changed anything. For example,
		/// 2.7 seconds subtracts 2, and the timestamp is reset so the 0.7 is not carried over.
		/// </summary>
		public bool UpdateLeftSeconds() {
			if(leftSeconds > 0) {
				if(timeLastUpdated == 0F) {
					timeLastUpdated = Time.realtimeSinceStartup;
					return true;
				}else if(Time.realtimeSinceStartup - timeLastUpdated >= 1F) {
					leftSeconds -= Mathf.FloorToInt(Time.realtimeSinceStartup - timeLastUpdated);
					if(leftSeconds <= 0)
						open = false;
					timeLastUpdated = Time.realtimeSinceStartup;
					return true;
				}
			}
			return false;
		}

		public string GetTimeString() {
			if(leftSeconds <= 0)
				return Localization.Localize("TOWER_IN_THE_SKY_TIMEOVER");

			var time = System.TimeSpan.FromSeconds(this.leftSeconds);
			// Under an hour the text shows minutes:seconds, otherwise hours:minutes, both with a
			// leading minus. For example, 3725 seconds gives -1:02.
			if(time.TotalMinutes < 60){
				return "-"+Mathf.FloorToInt((float)time.TotalMinutes)+":"+time.Seconds.ToString ("00");
			}else{
				return "-"+Mathf.FloorToInt((float)time.TotalHours)+":"+time.Minutes.ToString ("00");
			}				
		}
	}
}
