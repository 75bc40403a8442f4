/*
 * Applies an HP boost item when it is set up. Init registers the buff icon, raises max HP by ten
 * percent and refills current HP to the new maximum. RemovePassive clears the icon, and the other
 * overrides do nothing.
 */
using UnityEngine;
using Zenrilin.Model;

namespace Zenrilin.Ingame
{
    public class HPBoostItem : ISkill
    {
        public override void Init(CombatPlayManager gameManager, CombatSkill skill, int buttonSlot)
        {
            this.gameManager = gameManager;
            this.combatSkill = skill;
            this.standbyTime = 0.5f;
            this.iconSpriteName = "buffSkill_icon_2";
            this.preEffect = false;

            // The passed CombatSkill is changed in place, to a combo cost of -1 and type ITEM.
            combatSkill.requireComboCount = -1;
            combatSkill.skillType = "ITEM";
            this.slotNum = 202;
            this.skillSortOrder = 202;

            // After the icon is registered, max HP is multiplied by 1.1 and truncated, so 1000
            // becomes 1100.
            this.gameManager.playerBuffIconPanel.GetComponent<BuffIconManager>().SetBuffIcon(this);

            //intitalize
            this.gameManager.GetPlayerCombatStat().SetMaxHp((int)(this.gameManager.GetPlayerCombatStat().GetMaxHp() * 1.1f));
            // Current HP is set to the new maximum, so the item also fully heals. The value is
            // passed along with the manager's integrity.
            this.gameManager.GetPlayerCombatStat().SetCurrentHp(gameManager.integrity, this.gameManager.GetPlayerCombatStat().GetMaxHp());
        }

        public override void Activate()
        {
        }

        public override void DeActivate()
        {
        }

        public override void DurationActivate()
        {
        }

        public override void PlayPreEffect()
        {
        }

        /// <summary>
        /// Only the icon is cleared; this class leaves max HP at its raised value.
        /// </summary>
        public override void RemovePassive()
        {
            this.gameManager.playerBuffIconPanel.SendMessage("ResetBuffIcon", this.iconSpriteName);
        }

        public override void DurationActivateEffect()
        {
        }
    }
}
