/*
 * Builds the request data for updating one combat deck: the deck type's name, plus each monster's
 * number and its slot in that deck.
 */
using System.Collections.Generic;
using System;

namespace Zenrilin.Model
{
    public class MonsterDeckSlot
    {
        public long playerMonsterNum;
        public short deckNum;
    }

    public class UpdateCombatDeckData
    {
        public string deckType;
        public List<MonsterDeckSlot> deckUpdates;

        public static UpdateCombatDeckData FromMonsterList(DeckType type, List<Monster> list)
        {
            var deckData = new UpdateCombatDeckData { deckType = type.ToString(), deckUpdates = new List<MonsterDeckSlot>() };

            UnityEngine.Debug.Log(type.ToString());
            foreach (var m in list)
            {
                if(m == null)
                    continue;
                
                var slot = m.GetSlotNumber(type);
                // Every non-null monster must already hold a slot for this deck type, for example
                // one set by Monster.AddDeckType. The first monster without one is logged with its
                // deck count and name, and the call throws without returning a partial list.
                if (slot <= 0)
                {
                    var x = m.monsterDecks.Count;
                    UnityEngine.Debug.Log(x.ToString() + m.monsterName);
                    throw new Exception("no slot number");
                }
                else
                {
                    deckData.deckUpdates.Add(new MonsterDeckSlot { playerMonsterNum = m.playerMonsterNum, deckNum = (short)slot });
                }
            }

            return deckData;
        }
    }
}
