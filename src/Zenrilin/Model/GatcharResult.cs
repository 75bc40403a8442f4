/*
 * Describes what one draw returned: a bait, a monster, a gem, or money given as a type name and an
 * amount. The Is* flags only test which reference is non-null, and nothing here stops more than
 * one of them being true.
 */
using System;
using Zenrilin.Model;

namespace Zenrilin.Model {
    public class GatcharResult {
        public Bait resultBait;
        public Monster resultMonster;
        public Gem resultGem;
        public string resultMoneyType;
        public int resultMoneyAmount;
        public int resultBaitAmount;

        public bool IsMonster {
            get {
                return resultMonster != null;
            }
        }

        public bool IsBait {
            get {
                return resultBait != null;
            }
        }

        public bool IsGem {
            get {
                return resultGem != null;
            }
        }

        public MoneyType? moneyType {
            get {
                // Null or empty means no money result; any other name must match a MoneyType
                // member exactly, or Enum.Parse throws.
                if (!string.IsNullOrEmpty(resultMoneyType)) {
                    return (MoneyType)System.Enum.Parse(typeof(MoneyType), resultMoneyType);
                }
                return null;
            }
        }
    }
}
