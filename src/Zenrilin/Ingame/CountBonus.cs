/*
 * Toggles the "CountBonus" skill option on the combat manager: Activate shows the player buff icon
 * and sets the option, and DeActivate clears the icon and releases the option. The manager decides
 * what the option changes. Init must run first, because it stores the manager and slot both
 * methods use.
 */
using UnityEngine;

namespace Zenrilin.Ingame
{
        public class CountBonus : ISkill
        {
                public CountBonus ()
                {
                }

                /// <summary>
                /// Unlike the chain explosion skills, this Init leaves skillActivateType
                /// unassigned. It also loads a sound clip that none of this class's methods play.
                /// </summary>
                public override void Init (CombatPlayManager gameManager, Zenrilin.Model.CombatSkill skill, int buttonSlot)
                {
                        this.gameManager = gameManager;
                        this.combatSkill = skill;
                        this.standbyTime = 0.5f;
                        this.iconSpriteName = "skill_icon_22";
                        this.preEffect = false;
                        this.gameManager.pauseSkillIcon [buttonSlot].transform.FindChild ("Foreground").GetComponent<UISprite> ().spriteName = iconSpriteName;
                        this.gameManager.pauseSkillIcon [buttonSlot].transform.FindChild ("Label").GetComponent<UILabel> ().text = skill.requireComboCount.ToString ();
                        this.slotNum = buttonSlot;
                        this.skillSound = Resources.Load ("Sound/CombatSE/SkillSE/se_skill_22") as AudioClip;
                        this.skillSortOrder = 22;
                        this.active = false;
                }

                public override void Activate ()
                {
                        gameManager.playerBuffIconPanel.GetComponent<BuffIconManager> ().SetBuffIcon (this);
                        // The same string must be passed to ReleaseSkillOption in DeActivate, or
                        // the option stays set.
                        gameManager.SetSkillOption ("CountBonus");
                        active = true;
                }

                public override void DeActivate ()
                {
                        // The icon is cleared through a SendMessage by slot number, while Activate
                        // registers it by passing this skill object.
                        gameManager.playerBuffIconPanel.SendMessage ("ResetBuffIcon", slotNum);
                        gameManager.ReleaseSkillOption ("CountBonus");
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
