/*
 * Keeps the session id and the current player. FindSID falls back to the sid stored in
 * PlayerPrefs. SavePlayer adjusts an incoming player, puts it in Constant.CurrentPlayer, then
 * calls each registered listener with the previous and the new player.
 */
namespace Zenrilin.Util {
	using System;
	using System.Text;
	using System.Collections.Generic;
	using UnityEngine;
	using Zenrilin.Model;
	using Zenrilin.Support;
	using LitJson;

	public class SessionUtil {
		/// <summary>
		/// Run in registration order on each SavePlayer, including a null player; an action may be
		/// added twice, and Remove drops one occurrence.
		/// </summary>
		private static List<Action<Player, Player>> playerDataChangeActions = new List<Action<Player, Player>>();
		public static string SessionID;

		public static Player FindPlayer() {
			return Constant.CurrentPlayer;
		}

		public static string FindSID() {
			// A non-empty in-memory id is returned trimmed; otherwise the PlayerPrefs value is
			// returned untrimmed and cached in SessionID.
			var sid = !string.IsNullOrEmpty(SessionID) ? SessionID.Trim() : PlayerPrefs.GetString("sid");
			
			if (string.IsNullOrEmpty(SessionID))
				SessionID = PlayerPrefs.GetString("sid");
			return sid;
		}

		public static string FindNick() {
			Player player = FindPlayer();
			if (player != null) {
				return player.nickname;
			}

			return null;
		}

		public static void SaveDailyEvent(DailyEvent dailyEvent)
		{
			Constant.dailyEvent = dailyEvent;
		}


		public static void SavePlayer(Player player) {
			if (player != null) {
                // The nickname must arrive as Base64 of UTF-8 text and is replaced in place by its
                // decoded form.
                player.nickname = ASCIIEncoding.UTF8.GetString(Convert.FromBase64String(player.nickname));
				// While the tutorial is incomplete: the GATCHAR step sets points to 0 in the main
				// scene and 500 elsewhere, any other step sets 100, and DECK also refills essence.
				if (player.tutorialStatus != Zenrilin.Model.TutorialStatus.COMPLETE)
				{
					if (player.tutorialStatus == Zenrilin.Model.TutorialStatus.GATCHAR)
					{
						if (Application.loadedLevelName == "main")
						{
							player.gatcharPoint = 0;
						}
						else
						{
							player.gatcharPoint = 500;
						}
					}
					else
					{
						player.gatcharPoint = 100;
					}
					if (player.tutorialStatus == Zenrilin.Model.TutorialStatus.DECK)
					{
						player.essence = player.maxEssence;
					}
				}

				// Reloads the inventory when the server's monster count differs from the loaded
				// one; a count of 0 skips this.
				if (player.ownedMonsterCount != 0)
                {
                    if (SceneManager.Instance != null && SceneManager.Instance.Inventory != null)
                    {
                        int currentcount = SceneManager.Instance.Inventory.monsters.Count;
                        if (currentcount != player.ownedMonsterCount)
                        {
                            SceneManager.Instance.LoadInventoryObject();
                        }
                    }
                }

				
			}

			Player prev = Constant.CurrentPlayer;
			Constant.CurrentPlayer = player;

			playerDataChangeActions.ForEach(a => a(prev, player));
		}

		public static void RegisterPlayerDataChangeAction(Action<Player, Player> action) {
			playerDataChangeActions.Add(action);
		}

		public static void UnregisterPlayerDataChangeAction(Action<Player, Player> action) {
			playerDataChangeActions.Remove(action);
		}
	}
}
