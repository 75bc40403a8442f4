/*
 * Models a player's gem and the static fee tables for removing and upgrading gems. Derived
 * properties map the raw ints to GemSlotType and GemValueType and fill the description text.
 * Upgradable reads the shared inventory's gem summary, so Inventory.CalculateGemUsedSlot must have
 * filled it first. Compare orders gems by number, then by level.
 */
using System;
using System.Collections.Generic;
using Zenrilin.Model;
using Zenrilin.Util;

namespace Zenrilin.Model
{
	public class Gem
    {
        /// <summary>
        /// Keyed 1 to 8: keys 1 to 4 charge only essence and keys 5 to 8 only nep, so the other
        /// field stays 0.
        /// </summary>
        public static readonly Dictionary<int, GemFee> gemRemoveInfo = new Dictionary<int, GemFee>
        {
            { 1, new GemFee{essence = 200 }},
            { 2, new GemFee{essence = 400 }},
            { 3, new GemFee{essence = 1000 }},
            { 4, new GemFee{essence = 2000 }},
            { 5, new GemFee{nep = 50 }},
            { 6, new GemFee{nep = 100 }},
            { 7, new GemFee{nep = 170 }},
            { 8, new GemFee{nep = 250 }},
        };

        /// <summary>
        /// Keyed 2 to 8: rate is 1.0 up to key 5 and falls to 0.5 by key 8, and from key 6 both
        /// essence and nep are charged.
        /// </summary>
        public static readonly Dictionary<int, GemFee> gemUpgradeInfo = new Dictionary<int, GemFee>
        {
            { 2, new GemFee{rate = 1.0f, essence = 500 }},
            { 3, new GemFee{rate = 1.0f, essence = 1000 }},
            { 4, new GemFee{rate = 1.0f, essence = 1500 }},
            { 5, new GemFee{rate = 1.0f, essence = 3000 }},
            { 6, new GemFee{rate = 0.8f, essence = 5000, nep = 300 }},
            { 7, new GemFee{rate = 0.65f, essence = 7500, nep = 500 }},
            { 8, new GemFee{rate = 0.5f, essence = 10000, nep = 1000 }},
        };

        public string name;
        public string description;
        public long playerGemNum;
        public int gemNum;
        public int gemKind;
        public int gemStatKind;
        public int gemSlot;
        public int gemColor;
        public int gemLevel;
        public int gemStatNum;
        public double gemValue;
        public string gemName;
        public Dictionary<string, double> gemLevelValueMap;

        public string _gemInfo;
        public int amount = 1;
        public int installed;

        public int deltaAmount;

        public string gemInfo {
            get {
                // Each "##" marker is replaced by gemValue wrapped in a colour tag pair, so a
                // value of 12 shows as the tagged text 12.
                return _gemInfo.Replace("##", "[a3ff3a]"+gemValue.ToString()+"[-]");
            }
            set {
                _gemInfo = value;
            } 
        }

        public bool IsUsing
        {
            get
            {
                return installed > 0;
            }
        }

        public bool IsSkillGem
        {
            get
            {
                // Relies on the skill slot types forming one contiguous enum range from SKILL_SLOT
                // to GIANTKILLING_SKILL_SLOT.
                return gemSlot >= (int)GemSlotType.SKILL_SLOT && gemSlot <= (int)GemSlotType.GIANTKILLING_SKILL_SLOT;
            }
        }

        public GemSlotType slotType
        {
            get
            {
                return (GemSlotType)gemSlot;
            }
        }

        public GemValueType valueType
        {
            get
            {
                return (GemValueType)gemStatKind;
            }
        }

        public int DisplayAmount
        {
            get
            {
                return amount + deltaAmount;
            }
        }

        public bool Upgradable
        {
            get
            {
                // Needs a level below 8 and enough spare gems in the summary's entry for that
                // level. Installed gems are left out of that count, so an installed gem needs 4
                // spares, while a loose one, which counts itself, needs 5.
                return gemLevel < 8 && InventoryData.Inventory.inventoryGemSummaryObject != null && 
                    InventoryData.Inventory.inventoryGemSummaryObject.ContainsKey(gemLevel) &&
                       InventoryData.Inventory.inventoryGemSummaryObject[gemLevel].amount >= (IsUsing ? 4 : 5);
            }
        }

        /// <summary>
        /// Null sorts after any gem. Otherwise gems sort by gemNum, then gemLevel, so (gemNum 2,
        /// level 5) comes before (gemNum 3, level 1).
        /// </summary>
        public static int Compare(Gem x, Gem y)
        {
            if (x == null)
            {
                if (y == null)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                if (y == null)
                {
                    if (x == null)
                    {
                        return 0;
                    }
                    else
                    {
                        return -1;
                    }
                }
                else
                {
                    return x.gemNum != y.gemNum ? x.gemNum.CompareTo(y.gemNum) : x.gemLevel.CompareTo(y.gemLevel);
                }
            }
        }

        public int CompareTo(Gem y)
        {
            return Compare(this, y);
        }
    }

    public class GemFee
    {
        public int essence;
        public int nep;
        public float rate;
    }
}
