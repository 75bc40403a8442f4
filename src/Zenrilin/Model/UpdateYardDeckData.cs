/*
 * Builds a deck update request for a yard deck, adding a target bait number to the combat deck
 * update fields.
 */
using System.Collections.Generic;

namespace Zenrilin.Model {
	public class UpdateYardDeckData : UpdateCombatDeckData {
		
		public int targetBaitNum;

		public UpdateYardDeckData()
		{
		}

		/// <summary>
		/// Each monster becomes one slot entry, using the slot number it reports for the given deck
		/// type cast to short. An empty list gives an empty update list.
		/// </summary>
		public static UpdateYardDeckData FromMonsterList(DeckType type, List<Monster> list)
		{
			UpdateYardDeckData data = new UpdateYardDeckData();
			data.deckType = type.ToString();
			data.deckUpdates = new List<MonsterDeckSlot>();
			foreach (var monster in list) {
				int slot = monster.GetSlotNumber(type);
				data.deckUpdates.Add(new MonsterDeckSlot() { playerMonsterNum=monster.playerMonsterNum, deckNum=(short)slot });
				
			}
			return data;
		}
	}
}
