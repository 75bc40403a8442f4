/*
 * Touch-enchant skill that, while active, sets the manager's pad delete option to "VERTICAL" and
 * places its icon on the player buff panel. DeActivate returns the option to "SINGLE" and removes
 * the icon for slotNum. Init has to be called before either, since both use the gameManager and
 * slot it records. All other overrides are empty.
 */
using UnityEngine;

namespace Zenrilin.Ingame
{
        public class ChainExplosionVertical : ISkill
        {
                public ChainExplosionVertical ()
                {
                }

                /// <summary>
                /// buttonSlot selects which pause-menu icon gets this skill's sprite and its
                /// required combo count, and it is also kept as slotNum for clearing the buff icon
                /// later.
                /// </summary>
                public override void Init (CombatPlayManager gameManager, Zenrilin.Model.CombatSkill skill, int buttonSlot)
                {
                        this.gameManager = gameManager;
                        this.combatSkill = skill;
                        this.skillActivateType = Zenrilin.Model.SkillActivateType.TOUCH_ENCHANT;
                        this.standbyTime = 0.5f;
                        this.iconSpriteName = "skill_icon_08";
                        this.preEffect = false;
                        this.gameManager.pauseSkillIcon [buttonSlot].transform.FindChild ("Foreground").GetComponent<UISprite> ().spriteName = iconSpriteName;
                        this.gameManager.pauseSkillIcon [buttonSlot].transform.FindChild ("Label").GetComponent<UILabel> ().text = skill.requireComboCount.ToString ();
                        this.slotNum = buttonSlot;
                        // Matches the numeric suffix of the icon sprite, as in the other skills
                        // here.
                        this.skillSortOrder = 8;
                        this.active = false;
                }

                public override void Activate ()
                {
                        gameManager.playerBuffIconPanel.GetComponent<BuffIconManager> ().SetBuffIcon (this);
                        gameManager.SetPadDeleteOption ("VERTICAL");
                        active = true;
                }

                public override void DeActivate ()
                {
                        // Hard-coded back to "SINGLE", so whatever delete option existed before
                        // Activate is not restored.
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
