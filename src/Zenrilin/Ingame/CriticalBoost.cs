/*
 * Passive skill whose effect begins in Init rather than Activate. Init raises the player's
 * critical rate by buffEffectStat, sets the "CriticalBoost" option and shows the buff icon.
 * RemovePassive reverses all three. Activate, DeActivate and the other overrides do nothing.
 */
using UnityEngine;

namespace Zenrilin.Ingame
{
        public class CriticalBoost : ISkill
        {
                /// <summary>
                /// Critical rate read just before the boost, kept so RemovePassive can restore it.
                /// </summary>
                private float originalCriticalRate;

                public CriticalBoost ()
                {
                }

                public override void  Init (CombatPlayManager gameManager, Zenrilin.Model.CombatSkill skill, int buttonSlot)
                {
                        this.gameManager = gameManager;
                        combatSkill = skill;
                        standbyTime = 0.5f;
                        iconSpriteName = "skill_icon_17";
                        preEffect = false;
                        this.gameManager.pauseSkillIcon [buttonSlot].transform.FindChild ("Foreground").GetComponent<UISprite> ().spriteName = iconSpriteName;
                        // "P" replaces the combo count on the pause icon, the same label the other
                        // passive skills here use.
                        this.gameManager.pauseSkillIcon [buttonSlot].transform.FindChild ("Label").GetComponent<UILabel> ().text = "P";
                        slotNum = buttonSlot;
                        originalCriticalRate = gameManager.GetPlayerCombatStat ().GetCriticalRate ();
                        // Additive boost. For example, a rate of 0.1 with buffEffectStat 0.05
                        // becomes 0.15.
                        gameManager.GetPlayerCombatStat ().SetCriticalRate (originalCriticalRate + (float)combatSkill.buffEffectStat);
                        skillSortOrder = 117;
                        this.gameManager.SetSkillOption ("CriticalBoost");
                        this.gameManager.playerBuffIconPanel.GetComponent<BuffIconManager> ().SetBuffIcon (this);
                        active = false;
                }

                public override void  Activate ()
                {
                }

                public override void  DeActivate ()
                {
                }

                public override void  DurationActivate ()
                {
                }

                public override void  PlayPreEffect ()
                {
                }

                public override void RemovePassive ()
                {
                        gameManager.ReleaseSkillOption ("CriticalBoost");
                        gameManager.playerBuffIconPanel.SendMessage ("ResetBuffIcon", slotNum);
                        // Restores the saved value outright, so any other change to the critical
                        // rate made while the boost was on is overwritten.
                        gameManager.GetPlayerCombatStat ().SetCriticalRate (originalCriticalRate);
                }

                public override void  DurationActivateEffect ()
                {

                }
        }
}
