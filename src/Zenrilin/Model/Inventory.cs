/*
 * Keeps the player's monsters, baits and gems and derives capacity checks from them. Sync applies
 * a batch of inserts, replacements and deletions to the three lists, then rebuilds the gem
 * summary. The capacity checks get the session player from SessionUtil.FindPlayer and return false
 * when there is none. CalculateGemUsedSlot fills inventoryGemSummaryObject, which Gem.Upgradable
 * reads, and sets gemUsedSlot.
 */
using System.Collections.Generic;
using System;
using Zenrilin.Model;
using Zenrilin.Util;
using UnityEngine;

namespace Zenrilin.Model
{
    public class Inventory
    {
        public int playerNum;
        public List<Monster> monsters;
        public List<Bait> baits;
        public List<Gem> playerGems;
        public Dictionary<string, Gem> gemList;
        public int gemUsedSlot;

        /// <summary>
        /// Holds two kinds of entry: stacks keyed by gem number, level and stack index, which carry
        /// a baseGem, and per-level totals keyed by the bare level, which carry none.
        /// </summary>
        public Dictionary<int, InventoryGemSummary> inventoryGemSummaryObject;

        public class InventoryGemSummary
        {
            public int no;
            public int level;
            public int amount;
            public Gem baseGem;

            public bool istempGem;
        }

        public List<Monster> GetDeck(DeckType deckType)
        {
            return monsters.FindAll(m => m.isBelongTo(deckType));
        }

        /// <summary>
        /// Within each list, inserts run first, then replacements, then deletions, so a record that
        /// is inserted and deleted in the same batch ends up removed. Null lists in the batch are
        /// skipped.
        /// </summary>
        public void Sync(ResultModifyContainer data)
        {
            if (data.insertMonsters != null)
                monsters.AddRange(data.insertMonsters);

            if(data.modifyMonsters != null)
            {
                foreach(Monster monster in data.modifyMonsters)
                {
                    var index = monsters.FindIndex(m => m.playerMonsterNum == monster.playerMonsterNum);
                    // A replacement whose number is not already in the list is dropped, not added.
                    if(index >= 0)
                    {
                        monsters[index] = monster;
                    }
                }
            }

            if (data.deleteMonsterNums != null)
                monsters.RemoveAll(m => data.deleteMonsterNums.Contains(m.playerMonsterNum));

            if (data.insertBaits != null)
                baits.AddRange(data.insertBaits);

            if (data.modifyBaits != null)
            {
                foreach (Bait bait in data.modifyBaits)
                {
                    var index = baits.FindIndex(b => b.baitNum == bait.baitNum);
                    if (index >= 0)
                    {
                        baits[index] = bait;
                    }
                }
            }

            if (data.deleteBaitNums != null)
                baits.RemoveAll(b => data.deleteBaitNums.Contains(b.baitNum));

            if (data.insertGems != null)
                playerGems.AddRange(data.insertGems);

            if (data.modifyGems != null)
            {
                foreach (Gem gem in data.modifyGems)
                {
                    var index = playerGems.FindIndex(g => g.playerGemNum == gem.playerGemNum);
                    if (index >= 0)
                    {
                        playerGems[index] = gem;
                    }
                }
            }

            if (data.deleteGemNums != null)
                playerGems.RemoveAll(g => data.deleteGemNums.Contains(g.playerGemNum));

            CalculateGemUsedSlot();
        }

        public bool IsGemInventoryFull
        {
            get
            {
                var player = SessionUtil.FindPlayer();
                if (player == null)
                    return false;

                // Recomputes first. The inventory counts as full only once used slots exceed
                // gemInventorySlot, not when they equal it.
                CalculateGemUsedSlot();
                return gemUsedSlot > player.gemInventorySlot;
            }
        }

        public bool IsMonsterInventoryFull
        {
            get
            {
                var player = SessionUtil.FindPlayer();
                if (player == null)
                    return false;

                // Here reaching the slot count already counts as full.
                return monsters.Count >= player.inventorySlot;
            }
        }

        public bool isFullCombatDeck
        {
            get
            {
                var player = SessionUtil.FindPlayer();
                if (player == null)
                    return false;

                // Uses the last combat deck number as a DeckType when it is positive, otherwise
                // ATTACH_1.
                var deckType = player.lastUseCombatDeckNum > 0 ? (DeckType)player.lastUseCombatDeckNum : DeckType.ATTACH_1;
                var combatDeck = GetDeck(deckType);
                int cost = 0;
                combatDeck.ForEach(m => { cost += m.deckCost; });
                var remainCost = player.maxDeckCost - cost;

                // A monster still fits if its cost is within the remaining cost and it is in no
                // deck or in a different combat deck. For example, max cost 50 and deck cost 44
                // leave 6, so a free monster of cost 7 does not fit.
                var availableMonsters = monsters.FindAll(m => m.deckCost <= remainCost && (m.isFreeMonster || (m.isCombatMonster && !m.isBelongTo(deckType))));
                return availableMonsters.Count <= 0;
            }
        }

        public Gem FindAGem(int gemNo, int gemLevel, List<long> exclude=null)
        {
            // Returns the first uninstalled gem of that number and level whose playerGemNum is not
            // excluded, or null. Adding each found gem to the exclude list between calls picks
            // distinct gems.
            return playerGems.Find(g => g.gemNum == gemNo && g.gemLevel == gemLevel && !g.IsUsing && (exclude==null||!exclude.Contains(g.playerGemNum)));
        }

        public List<Gem> FindGems(int gemNo, int gemLevel, int amount)
        {
            var gems = playerGems.FindAll(g => g.gemNum == gemNo && g.gemLevel == gemLevel && !g.IsUsing);

            // Keeps at most amount gems; if fewer match, all of them are returned, so callers must
            // check the count.
            if (gems.Count > amount)
            {
                gems.RemoveRange(amount, gems.Count - amount);
            }

            return gems;
        }

        /// <summary>
        /// Groups uninstalled gems into stacks of up to 10 per gem number and level, and charges
        /// one slot per stack.
        /// </summary>
        public void CalculateGemUsedSlot()
        {
            // gem no * 100,000

            if (inventoryGemSummaryObject == null)
            {
                inventoryGemSummaryObject = new Dictionary<int, InventoryGemSummary>();
            }

            inventoryGemSummaryObject.Clear();

            int multiplier = 1000 * 100;
            int id_multi = 100;

            var countMap = new Dictionary<int, int>();

            if (playerGems != null)
            {
                foreach (Gem pg in playerGems)
                {
                    if (pg == null)
                        continue;

                    if (pg.IsUsing)
                        continue;

                    // For example, gemNum 3 and level 2 give base 300002. The first stack uses
                    // that key, the next 300102, then 300202, because add_id counts the stacks
                    // already filled.
                    var basis_grade_id = pg.gemNum * multiplier + pg.gemLevel;
                    var add_id = countMap.ContainsKey(basis_grade_id) ? countMap[basis_grade_id] : 0;
                    var hash_id = basis_grade_id + ((add_id)*id_multi);

                    if (inventoryGemSummaryObject.ContainsKey(hash_id))
                    {
                        inventoryGemSummaryObject[hash_id].amount++;
                        inventoryGemSummaryObject[hash_id].baseGem = pg;

                        // When a stack reaches 10, the index for this base moves on, so the next
                        // gem of the same kind starts a new entry; 25 such gems make stacks of 10,
                        // 10 and 5.
                        if (inventoryGemSummaryObject[hash_id].amount >= 10)
                        {
                            if (countMap.ContainsKey(basis_grade_id))
                            {
                                countMap[basis_grade_id]++;
                            } else
                            {
                                countMap.Add(basis_grade_id, 1);
                            }
                        }
                    }
                    else
                    {
                        inventoryGemSummaryObject.Add(hash_id, new InventoryGemSummary() { no = pg.gemNum, level = pg.gemLevel, amount = 1, baseGem = pg });
                        if (!countMap.ContainsKey(basis_grade_id))
                        {
                            countMap.Add(basis_grade_id, 0);
                        }
                    }

                    // 레벨별 체크
                    hash_id = pg.gemLevel;

                    // Per-level totals across all gem numbers; Gem.Upgradable reads these by
                    // level.
                    if (inventoryGemSummaryObject.ContainsKey(hash_id))
                    {
                        inventoryGemSummaryObject[hash_id].amount++;
                    }
                    else
                    {
                        inventoryGemSummaryObject.Add(hash_id, new InventoryGemSummary() { level = pg.gemLevel, amount = 1 });
                    }
                }

                int used = 0;
                float perpage = 10f;

                foreach (var invGem in inventoryGemSummaryObject)
                {
                    // null check
                    if (invGem.Value.baseGem == null)
                        continue;

                    // Level totals have no baseGem and are skipped above. Each stack adds
                    // ceil(amount/10), which is 1 for any stack of 1 to 10 gems.
                    used += Mathf.CeilToInt(((float)invGem.Value.amount)/ perpage);

                }

                gemUsedSlot = used;
            } else
            {
                gemUsedSlot = 0;
            }



        }
    }
}
