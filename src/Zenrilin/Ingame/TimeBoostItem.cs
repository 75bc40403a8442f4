/*
 * Turns on the manager's Time item option for the battle. Init registers the buff icon and sets
 * the option, and RemovePassive clears the icon. The other overrides do nothing.
 */
using UnityEngine;
using Zenrilin.Model;

namespace Zenrilin.Ingame
{
    public class TimeBoostItem : ISkill
    {
        public override void Init(CombatPlayManager gameManager, CombatSkill skill, int buttonSlot)
        {
            this.gameManager = gameManager;
            this.combatSkill = skill;
            this.standbyTime = 0.5f;
            this.iconSpriteName = "buffSkill_icon_4";
            this.preEffect = false;
            // The passed CombatSkill is changed in place, to a combo cost of -1 and type ITEM.
            combatSkill.requireComboCount = -1;
            combatSkill.skillType = "ITEM";
            this.slotNum = 204;
            this.skillSortOrder = 204;

            // After the icon is registered, the Time option is set. Unlike ShieldItem,
            // RemovePassive here does not release the option.
            this.gameManager.playerBuffIconPanel.GetComponent<BuffIconManager>().SetBuffIcon(this);

            //intitalize
            this.gameManager.SetItemOption("Time");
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

        public override void RemovePassive()
        {
            this.gameManager.playerBuffIconPanel.SendMessage("ResetBuffIcon", this.iconSpriteName);
        }

        public override void DurationActivateEffect()
        {
        }
    }
}
