/*
 * Touch-enchant skill that, while active, switches the manager's pad delete option to "HORIZON"
 * and shows its icon on the player buff panel. DeActivate puts the option back to "SINGLE" and
 * clears the icon for this skill's slot. Init must run first, because Activate and DeActivate rely
 * on the gameManager and slotNum it stores. The remaining overrides are empty.
 */
using UnityEngine;

namespace Zenrilin.Ingame
{
        public class ChainExplosionHorizon : ISkill
        {
                public ChainExplosionHorizon ()
                {
                }

                /// <summary>
                /// Writes the icon sprite and the required combo count onto the pause-menu icon at
                /// buttonSlot, so buttonSlot must be a valid index into gameManager.pauseSkillIcon.
                /// </summary>
                public override void Init (CombatPlayManager gameManager, Zenrilin.Model.CombatSkill skill, int buttonSlot)
                {
                        this.gameManager = gameManager;
                        this.combatSkill = skill;
                        this.skillActivateType = Zenrilin.Model.SkillActivateType.TOUCH_ENCHANT;
                        // Same half-second standby time as the other skills in this document.
                        this.standbyTime = 0.5f;
                        this.iconSpriteName = "skill_icon_09";
                        this.preEffect = false;
                        this.gameManager.pauseSkillIcon [buttonSlot].transform.FindChild ("Foreground").GetComponent<UISprite> ().spriteName = iconSpriteName;
                        this.gameManager.pauseSkillIcon [buttonSlot].transform.FindChild ("Label").GetComponent<UILabel> ().text = skill.requireComboCount.ToString ();
                        this.slotNum = buttonSlot;
                        this.skillSortOrder = 9;
                        this.active = false;
                }

                public override void Activate ()
                {
                        gameManager.playerBuffIconPanel.GetComponent<BuffIconManager> ().SetBuffIcon (this);
                        gameManager.SetPadDeleteOption ("HORIZON");
                        active = true;
                }

                public override void DeActivate ()
                {
                        // Always resets to "SINGLE" rather than to a saved value, so any other
                        // delete option in place before Activate is not brought back.
                        gameManager.SetPadDeleteOption ("SINGLE");
                        gameManager.playerBuffIconPanel.SendMessage ("ResetBuffIcon", slotNum);
                        active = false;
                }

                public override void DurationActivate ()
                {

                }

                public override void PlayPreEffect ()
                {
                }

                public override void RemovePassive ()
                {
                }

                public override void DurationActivateEffect ()
                {
                }
        }
}
