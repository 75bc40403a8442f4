/*
 * Stores one player monster number in PlayerPrefs as text. Save with a value of zero or less
 * clears it instead. Get returns 0 when the key is missing or its text does not parse.
 */
using UnityEngine;
using System;

public class MonsterSaver {
		
		private const string PlayerPrefsKey = "SavedPlayerMonster";
	
		public MonsterSaver ()
		{
		}

		public static void Save(long playerMonsterNo) {
			if (playerMonsterNo <= 0) {
				Clear();
				return;
			}
			PlayerPrefs.SetString(PlayerPrefsKey, playerMonsterNo.ToString());
			PlayerPrefs.Save();
		}
		
		public static void Clear() {
			if (PlayerPrefs.HasKey(PlayerPrefsKey)) {
				PlayerPrefs.DeleteKey(PlayerPrefsKey);
				PlayerPrefs.Save();
			}
		}

		public static long Get() {
			try {
				var data = PlayerPrefs.GetString(PlayerPrefsKey, "0");
				return Convert.ToInt64(data);
			} catch {
				return 0;
			}
		}

}
