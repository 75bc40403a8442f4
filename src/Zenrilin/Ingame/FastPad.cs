/*
 * Activate shows the player buff icon, sets the "FastPad" skill option and, if SFX is enabled,
 * plays the skill sound once at the manager's position. DeActivate clears the icon and releases
 * the option. What the option changes is handled by the manager.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Zenrilin.Ingame
{
        public class FastPad : ISkill
        {
                /// <summary>
                /// These three fields and originInterval are not read by any method of this class.
                /// </summary>
                private int originMaxConcurrentPad;
                private int originMinConcurrentPad;
                private List<double> originInterval;

                public FastPad ()
                {
                }

                public override void Init (CombatPlayManager gameManager, Zenrilin.Model.CombatSkill skill, int buttonSlot)
                {
                        this.gameManager = gameManager;
                        combatSkill = skill;
			
                        standbyTime = 0.5f;
                        iconSpriteName = "skill_icon_29";
                        preEffect = false;
                        this.gameManager.pauseSkillIcon [buttonSlot].transform.FindChild ("Foreground").GetComponent<UISprite> ().spriteName = iconSpriteName;
                        this.gameManager.pauseSkillIcon [buttonSlot].transform.FindChild ("Label").GetComponent<UILabel> ().text = skill.requireComboCount.ToString ();
                        slotNum = buttonSlot;

                        // Created empty on every Init.
                        originInterval = new List<double> ();
                        // Played as a one-shot clip with PlayClipAtPoint, not through a per-slot
                        // AudioSource as Exhaust does.
                        skillSound = Resources.Load ("Sound/CombatSE/SkillSE/se_skill_29") as AudioClip;

                        skillSortOrder = 29;
                        active = false;
                }

                public override void Activate ()
                {
                        gameManager.playerBuffIconPanel.GetComponent<BuffIconManager> ().SetBuffIcon (this);
                        gameManager.SetSkillOption ("FastPad");

                        if (gameManager.configSFX == true) {
                                // Uses the manager's own transform position as the point the
                                // one-shot clip plays from.
                                AudioSource.PlayClipAtPoint (skillSound, gameManager.gameObject.transform.position);
                        }

                        active = true;
                }

                public override void DeActivate ()
                {
                        gameManager.playerBuffIconPanel.SendMessage ("ResetBuffIcon", slotNum);
                        // The released name must match the one set in Activate exactly.
                        gameManager.ReleaseSkillOption ("FastPad");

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
