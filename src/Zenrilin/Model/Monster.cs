/*
 * Models a player's monster: base stats, skills, deck memberships and three gem slots. The gem
 * slots store playerGemNum values, which are looked up in the shared inventory on each call.
 * monsterStat applies the first two gems to the base stat and caches the result. Deck helpers keep
 * a list of deck type and slot pairs, and the combat, yard and free checks come from that list.
 * SetWorth scores a monster for automatic deck building.
 */
using System;
using System.Collections.Generic;
using Zenrilin.Model;
using Zenrilin.Util;
using UnityEngine;

namespace Zenrilin.Model {
    public class MonsterDeck {
        public DeckType deckType;
        public short deckNum;
    }

    public class Monster : ICloneable {
        public int monsterNum;
        public long playerMonsterNum;
        public MonsterGrade monsterGrade;
        public int xp;
        public string monsterRarity;
        public int deckCost;
        public int level;
        public MonsterType monsterType;
        public int sellPrice;
        public MoneyType sellMoneyType;
        public bool newCollected;
        public List<MonsterPhaseData> monsterPhaseDatas;
        public bool growable;
        public int sacrificeXp;
        public bool upgradable;
        public bool mixable;
        public int levelXp;
        public int levelupRemainXp;
        public int levelupProgressRate;
        public MonsterStat _gemEquipedStat;
        public MonsterStat _monsterStat;
        public int maxLevelByGrade;
        public int maxLevelByRarity;
        public string monsterName;
        public string monsterStory;
        public int combatSkillNum;
        public int workerSkillNum;
        public List<CombatSkill> combatSkills;
        public List<WorkerSkill> workerSkills;
        public System.Object createDtm;
        public List<ThemeStageInfo> appearThemes;
        public bool awaken;
        public bool awakenBefore;
        public bool useUpgradeSource;
        public List<MonsterDeck> monsterDecks;
        public WorkerSkill prevWorkerSkill;
        public CombatSkill prevCombatSkill;
        public string imgUrl;
        public string awakenImgUrl;

        public bool myMonster = true;

        public bool owned = true;

        public float worth;
        public float worthValue;

        //gem

        public long gemFirst;
        public Gem _gemFirst;
        public long gemSecond;
        public Gem _gemSecond;
        public long gemSkill;
        public Gem _gemSkill;
        public GemSlotType gemSkillKind;


        public MonsterRarity rarity {
            get {
                // Null or empty gives UNKNOWN; any other value must name a MonsterRarity member
                // exactly, or Enum.Parse throws.
                if (string.IsNullOrEmpty(monsterRarity)) {
                    return MonsterRarity.UNKNOWN;
                }
                return (MonsterRarity)System.Enum.Parse(typeof(MonsterRarity), monsterRarity);
            }
        }

        public MonsterStat monsterStat {
            get {
                // With neither stat gem found, the base stat object itself is returned.
                if (GetFirstGem() == null && GetSecondGem() == null)
                    return _monsterStat;

                // Built once and cached. Later reads return the cached object unchanged, even
                // after gems change, until _gemEquipedStat is set back to null.
                if(_gemEquipedStat == null)
                {
                    _gemEquipedStat = new MonsterStat();

                    if (GetFirstGem() == null)
                    {
                        _gemEquipedStat.hp = _monsterStat.hp;
                        _gemEquipedStat.attackPower = _monsterStat.attackPower;
                    }
                    else
                    {
                        if (GetFirstGem().gemKind == 1 || GetFirstGem().gemKind == 2)
                        {
                            // Gem kinds 1 and 2 change hp. Stat kind 1 is a percentage, so hp 200
                            // with value 15 gives 230. Any other stat kind adds deckCost times
                            // value, so deck cost 4 gives 260. Rounding is half away from zero,
                            // before the cast to short.
                            _gemEquipedStat.hp = GetFirstGem().gemStatKind == 1 ? (short)Math.Round(_monsterStat.hp * (1 + GetFirstGem().gemValue / 100), 0, MidpointRounding.AwayFromZero) : (short)Math.Round(_monsterStat.hp + (deckCost * GetFirstGem().gemValue), 0, MidpointRounding.AwayFromZero);
                        }
                        else
                        {
                            _gemEquipedStat.hp = _monsterStat.hp;
                        }

                        if (GetFirstGem().gemKind == 3 || GetFirstGem().gemKind == 4)
                        {
                            // The same rule applies to attack power, for gem kinds 3 and 4.
                            _gemEquipedStat.attackPower = GetFirstGem().gemStatKind == 1 ? (short)Math.Round(_monsterStat.attackPower * (1 + GetFirstGem().gemValue / 100), 0, MidpointRounding.AwayFromZero) : (short)Math.Round(_monsterStat.attackPower + (deckCost * GetFirstGem().gemValue), 0, MidpointRounding.AwayFromZero);
                        }
                        else
                        {
                            _gemEquipedStat.attackPower = _monsterStat.attackPower;
                        }
                    }

                    if (GetSecondGem() == null)
                    {
                        _gemEquipedStat.criticalAttackRate = _monsterStat.criticalAttackRate;
                        _gemEquipedStat.criticalAttackFactor = _monsterStat.criticalAttackFactor;
                    }
                    else
                    {
                        // Kind 5 adds value/100 to the critical rate, so 10 adds 0.1; kind 6 adds
                        // value to the critical factor. Any other kind sets neither field here.
                        if (GetSecondGem().gemKind == 5)
                        {
                            _gemEquipedStat.criticalAttackRate = _monsterStat.criticalAttackRate + (GetSecondGem().gemValue / 100);
                            _gemEquipedStat.criticalAttackFactor = _monsterStat.criticalAttackFactor;
                        }

                        if (GetSecondGem().gemKind == 6)
                        {
                            _gemEquipedStat.criticalAttackRate = _monsterStat.criticalAttackRate;
                            _gemEquipedStat.criticalAttackFactor = _monsterStat.criticalAttackFactor + GetSecondGem().gemValue;
                        }
                    }

                    _gemEquipedStat.diligency = _monsterStat.diligency;
                    _gemEquipedStat.combatSec = _monsterStat.combatSec;
                }

                return _gemEquipedStat;
                }

            set {
                _monsterStat = value;
            }
        }

        /// <summary>
        /// Returns the stat without gem adjustments.
        /// </summary>
        public MonsterStat GetOriginMonsterStat()
        {
            return _monsterStat;
        }

        public CombatSkill combatSkill {
            get {
                if (combatSkills != null && combatSkills.Count > 0) {
                    // Mutates the shared skill object by setting the gem slot type, and the gem,
                    // which is null when none is equipped.
                    CombatSkill skill = combatSkills.Find(s => s != null && s.skillNum == combatSkillNum);
                    if (skill != null)
                    {
                        skill.gemSlotType = gemSkillKind;

                        skill.gem = GetSkillGem();
                        }

                    return skill;
                }

                return null;
            }
            // Only the skill number is stored, and a null skill clears it to 0; the getter looks
            // the number up in combatSkills.
            set {
                if (value != null) {
                    combatSkillNum = value.skillNum;
                }
                else {
                    combatSkillNum = 0;
                }
            }
        }

        public WorkerSkill workerSkill {
            get {
                if (workerSkills != null) {
                    // The found skill is returned without any gem fields being set on it.
                    return workerSkills.Find(s => s.skillNum == workerSkillNum);
                }

                return null;
            }
            set {
                if (value != null) {
                    workerSkillNum = value.skillNum;
                }
                else {
                    workerSkillNum = 0;
                }
            }
        }

        public long CreateDtm {
            get {
                // A null createDtm converts to 0; a value that Convert.ToInt64 cannot convert
                // throws.
                return Convert.ToInt64(createDtm);
            }
        }

        /// <summary>
        /// Attack power, diligency and hp go through monsterStat and so include gem bonuses.
        /// CREATE_DTM returns the raw object, and any field not listed gives null.
        /// </summary>
        public System.Object GetField(MonsterField field) {
            switch (field) {
            case MonsterField.MONSTER_NAME:
                return monsterName;
            case MonsterField.MONSTER_RARITY:
                return rarity;
            case MonsterField.LEVEL:
                return level;
            case MonsterField.MONSTER_GRADE:
                return monsterGrade;
            case MonsterField.ATTACK_POWER:
                return monsterStat.attackPower;
            case MonsterField.DILIGENCY:
                return monsterStat.diligency;
            case MonsterField.CREATE_DTM:
                return createDtm;
            case MonsterField.HP:
                return monsterStat.hp;
            default:
                return null;
            }
        }

        public SimpleMonster ToSimpleMonster() {
            return SimpleMonster.Create(this);
        }


        /// <summary>
        /// Worth is value per point of deck cost, and worthValue keeps the raw value. A type not
        /// listed leaves both unchanged.
        /// </summary>
        public void SetWorth(CombatDeckSettingPanel.AutoOrganizationType type) {
            switch (type) {
            case CombatDeckSettingPanel.AutoOrganizationType.AttackPower:
                worth = (float)monsterStat.attackPower / (float)deckCost;
                worthValue = monsterStat.attackPower;
                break;
            case CombatDeckSettingPanel.AutoOrganizationType.HP:
                worth = (float)monsterStat.hp / (float)deckCost;
                worthValue = monsterStat.hp;
                break;
            case CombatDeckSettingPanel.AutoOrganizationType.Balance:
                // Balance weighs hp at one fifth: hp 500, attack 100 and deck cost 4 give
                // worthValue 200 and worth 50. With deck cost 0, float division gives an infinite
                // or NaN worth, not an exception.
                worth = (float)((monsterStat.hp / (float)5) + monsterStat.attackPower) / (float)deckCost;
                worthValue = (monsterStat.hp / (float)5) + monsterStat.attackPower;
                break;
            default:
                break;
            }
        }

        public bool isBelongTo(DeckType decktype) {
            return monsterDecks != null && monsterDecks.Exists(md => md.deckType == decktype);
        }

        public int GetSlotNumber(DeckType decktype) {
            if (monsterDecks != null) {
                MonsterDeck deck = monsterDecks.Find(m => m.deckType == decktype);
                // 0 means the monster has no slot in that deck type.
                return deck == null ? 0 : deck.deckNum;
            }

            return 0;
        }

        public DeckType? FirstDeckType() {
            if (monsterDecks != null && monsterDecks.Count > 0) {
                // Takes the first entry in list order, which nothing here sorts; null when the
                // monster is in no deck.
                return monsterDecks[0].deckType;
            }

            return null;
        }

        public void ClearDeckType() {
            if (monsterDecks != null) {
                monsterDecks.Clear();
            }
        }

        public void RemoveDeckType(DeckType decktype) {
            if (monsterDecks != null) {
                monsterDecks.RemoveAll(md => md.deckType == decktype);
            }
        }

        /// <summary>
        /// Keeps at most one entry per deck type: an existing entry for the type is replaced, and
        /// the list is created when it is null.
        /// </summary>
        public void AddDeckType(DeckType decktype, int deckNum) {
            if (monsterDecks == null) {
                monsterDecks = new List<MonsterDeck>() { new MonsterDeck() { deckType = decktype, deckNum = (short)deckNum } };
            }
            else {
                monsterDecks.RemoveAll(m => m.deckType == decktype);
                monsterDecks.Add(new MonsterDeck() { deckType = decktype, deckNum = (short)deckNum });
            }
        }

        public bool isCombatMonster
        {
            get
            {
                // True when any entry lies in the enum range ATTACH_1 to ATTACH_5.
                return monsterDecks != null && monsterDecks.Exists(md => md.deckType >= DeckType.ATTACH_1 && md.deckType <= DeckType.ATTACH_5);
            }
        }

        public bool isYardMonster
        {
            get
            {
                return monsterDecks != null && monsterDecks.Exists(md => md.deckType == DeckType.BAIT_YARD || md.deckType == DeckType.ESSENCE_YARD || md.deckType == DeckType.GATCHAR_POINT_YARD || md.deckType == DeckType.TUNE_YARD);
            }
        }

        public bool isFreeMonster
        {
            get
            {
                // True when the deck list is null or empty.
                return monsterDecks == null || !(monsterDecks.Count > 0);
            }
        }

        public System.Object Clone() {
            // MemberwiseClone makes a shallow copy, so monsterDecks and the skill lists are shared
            // with the original, and editing a clone's decks changes the original's.
            return MemberwiseClone();
        }

        public MonsterStat monsterStatByGem {
            get {
                return new MonsterStat();
            }
        }

        //gem
        public Gem GetGem(int slotNo)
        {
            // Slot numbers 1, 2 and 3 map to the first, second and skill gem; any other number
            // gives null.
            switch(slotNo)
            {
                case 1:
                    return GetFirstGem();

                case 2:
                    return GetSecondGem();

                case 3:
                    return GetSkillGem();

                default:
                    return null;
            }
        }

        public Gem GetFirstGem()
        {
            // A number of 0 or below means the slot is empty.
            if(gemFirst <= 0)
            {
                return null;
            }

            if(InventoryData.Inventory == null)
            {
                return null;
            }

            // Searches the list on every call and overwrites _gemFirst with the result, including
            // null when the gem is no longer in playerGems. The second and skill lookups follow
            // the same pattern.
            _gemFirst = InventoryData.Inventory.playerGems.Find(g => g.playerGemNum == gemFirst);
            return _gemFirst;
        }

        public Gem GetSecondGem()
        {
            if (gemSecond <= 0)
            {
                return null;
            }

            if (InventoryData.Inventory == null)
            {
                return null;
            }
            
            _gemSecond = InventoryData.Inventory.playerGems.Find(g => g.playerGemNum == gemSecond);
            return _gemSecond;
        }

        public Gem GetSkillGem()
        {
            if (gemSkill <= 0)
            {
                return null;
            }

            if (InventoryData.Inventory == null)
            {
                return null;
            }
            
            _gemSkill = InventoryData.Inventory.playerGems.Find(g => g.playerGemNum == gemSkill);
            return _gemSkill;
        }

        /// <summary>
        /// Returns either the equipped Gem or, for an empty slot, the GemSlotType that slot
        /// accepts: HP_ATK for order 0, CRIT for order 1. Other orders give null.
        /// </summary>
        public System.Object GetGemByOrder(int order)
        {
            switch(order)
            {
                case 0:
                    if (GetFirstGem() == null)
                    {
                        return GemSlotType.HP_ATK;
                    }
                    else
                    {
                        return GetFirstGem();
                    }

                case 1:
                    if (GetSecondGem() == null)
                    {
                        return GemSlotType.CRIT;
                    }
                    else
                    {
                        return GetSecondGem();
                    }

                case 2:
                    // The skill slot reports gemSkillKind only when the monster has a combat
                    // skill. Otherwise, or when a gem is equipped, it returns GetSkillGem, which
                    // may be null. Reading combatSkill here also writes gem fields onto that
                    // skill.
                    if (GetSkillGem() == null && combatSkill != null)
                    {
                        return gemSkillKind;
                    }
                    else
                    {
                        return GetSkillGem();
                    }
            }

            return null;
        }

        public bool HasSkillSlot(GemSlotType type)
        {
            // Compares only the stored gemSkillKind; no gem needs to be equipped.
            return gemSkillKind == type;
        }
    }
}
