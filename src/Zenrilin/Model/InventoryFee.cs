/*
 * Computes the money cost of growing and upgrading a monster from fee tables keyed by enum member
 * names. A missing key makes the dictionary indexer throw KeyNotFoundException.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenrilin.Model
{
    public class InventoryFee
    {
        public short growBaseFee;
        public MoneyType growMoneyType;
        public Dictionary<string, short> normalUpgradeFee;
        public MoneyType normalUpgradeMoneyType;
        public Dictionary<string, Dictionary<string, short>> premiumUpgradeBaseFee;
        public Dictionary<string, short> premiumUpgradeSubtractionFee;
        public Dictionary<string, short> premiumUpgradeBonusRate;
        public MoneyType premiumUpgradeMoneyType;

        public int CalcGrowCost(Monster target, List<Monster> source)
        {
            // For example, target level 10, growBaseFee 5 and 3 source monsters cost 150.
            return target.level * growBaseFee * source.Count;
        }

        public int CalcNormalUpgradeCost(Monster target, List<Monster> source)
        {
            return normalUpgradeFee[target.rarity.ToString()] * source.Count;
        }

        public int CalcPremiumUpgradeCost(Monster target, List<Monster> source)
        {
            int baseCost = premiumUpgradeBaseFee[target.rarity.ToString()][target.monsterGrade.ToString()];
            int totalSubtractionFee = 0;
            int totalBonusRate = 100;

            foreach (var m in source)
            {
                totalSubtractionFee += premiumUpgradeSubtractionFee[m.rarity.ToString()];
                totalBonusRate += premiumUpgradeBonusRate[m.monsterGrade.ToString()];
            }

            // Subtraction fees are summed by source rarity and scaled by 100 plus each source's
            // grade bonus, over 100. For example, base 1000 and two sources subtracting 100 each
            // with bonus 10 each give 1000 - 200 x 120 / 100 = 760, floored and never below 0.
            int calcCost = Mathf.FloorToInt(baseCost - (float)totalSubtractionFee * (float)totalBonusRate / (float)100);

            return Mathf.Max(0, calcCost);
        }

    }
}
