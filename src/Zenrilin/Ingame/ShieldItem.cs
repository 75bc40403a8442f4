/*
 * Turns on the manager's Shield item option for the battle. Init registers the buff icon and sets
 * the option, and RemovePassive clears both. The other overrides do nothing.
 */
using UnityEngine;
using Zenrilin.Model;

namespace Zenrilin.Ingame
{
    public class ShieldItem : ISkill
    {
        public override void Init(CombatPlayManager gameManager, CombatSkill skill, int buttonSlot)
        {
            this.gameManager = gameManager;
            this.combatSkill = skill;
            this.standbyTime = 0.5f;
            this.iconSpriteName = "buffSkill_icon_3";
            this.preEffect = false;

            // The passed CombatSkill is changed in place, to a combo cost of -1 and type ITEM.
            combatSkill.requireComboCount = -1;
            combatSkill.skillType = "ITEM";
            this.slotNum = 201;
            // Unlike the other item classes here, this one sets itemCount, to 2.
            this.itemCount = 2;
            this.skillSortOrder = 201;

            this.gameManager.playerBuffIconPanel.GetComponent<BuffIconManager>().SetBuffIcon(this);
            // Paired with ReleaseItemOption in RemovePassive, which uses the same Shield key.
            this.gameManager.SetItemOption("Shield");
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
            this.gameManager.ReleaseItemOption("Shield");
        }

        public override void DurationActivateEffect()
        {
        }
    }
}
