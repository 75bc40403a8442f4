/*
 * Applies an attack power item as a buff when it is set up. Init registers the buff icon and
 * raises attack power once, while RemovePassive clears the icon. The other overrides do nothing.
 */
using UnityEngine;
using Zenrilin.Model;

namespace Zenrilin.Ingame
{
    public class AttackPowerItem : ISkill
    {
        public override void Init(CombatPlayManager gameManager, CombatSkill skill, int buttonSlot)
        {
            this.gameManager = gameManager;
            this.combatSkill = skill;
            this.standbyTime = 0.5f;
            this.iconSpriteName = "buffSkill_icon_1";
            this.preEffect = false;

            // The passed CombatSkill is changed in place, to a combo cost of -1 and type ITEM.
            combatSkill.requireComboCount = -1;
            combatSkill.skillType = "ITEM";
            this.slotNum = 203;
            this.skillSortOrder = 203;
            
            // After the icon is registered, attack power is multiplied by 1.1 and truncated, so
            // 1234 becomes 1357.
            this.gameManager.playerBuffIconPanel.GetComponent<BuffIconManager>().SetBuffIcon(this);

            //intitalize
            this.gameManager.GetPlayerCombatStat().SetAttackPower((int)(this.gameManager.GetPlayerCombatStat().GetAttackPower() * 1.1f));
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
        /// Only the buff icon is cleared here; this class does not restore the raised attack power.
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
