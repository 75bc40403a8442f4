/*
 * Skill built around a pre-effect. PlayPreEffect spawns an effect over the pad panel, shows the
 * skill's name, plays its sound and sets active. Activate then calls the player stat's
 * PhaseChange, hides fadePanel3D and clears active. It is the only skill in this document that
 * sets preEffect to true.
 */
using UnityEngine;

namespace Zenrilin.Ingame
{
        public class DecreaseDefenceTime : ISkill
        {
                public DecreaseDefenceTime ()
                {
                }

                public override void Init (CombatPlayManager gameManager, Zenrilin.Model.CombatSkill skill, int buttonSlot)
                {
                        this.gameManager = gameManager;
                        this.combatSkill = skill;
                        this.standbyTime = 0.5f;
                        this.iconSpriteName = "skill_icon_14";
                        // Marks this skill as having a pre-effect step, which PlayPreEffect below
                        // implements.
                        this.preEffect = true;
                        this.gameManager.pauseSkillIcon [buttonSlot].transform.FindChild ("Foreground").GetComponent<UISprite> ().spriteName = iconSpriteName;
                        this.gameManager.pauseSkillIcon [buttonSlot].transform.FindChild ("Label").GetComponent<UILabel> ().text = skill.requireComboCount.ToString ();
                        this.slotNum = buttonSlot;
                        this.skillSound = Resources.Load ("Sound/CombatSE/SkillSE/se_skil_14") as AudioClip;
                        active = false;
                        skillSortOrder = 14;
                        // The effect prefab comes from the manager's skill bundle, so bundleSkill
                        // must already be loaded when Init runs.
                        this.effectPrefab = (GameObject)this.gameManager.bundleSkill.Load ("DecreaseDefenceTime", typeof(GameObject));
                }

                public override void Activate ()
                {
                        // Work is done in one step and active drops straight back to false, so
                        // there is nothing for DeActivate to undo.
                        gameManager.combatStat.PhaseChange ();
                        gameManager.fadePanel3D.SetActive (false);
                        active = false;
                }

                public override void DeActivate ()
                {
                }

                public override void DurationActivate ()
                {

                }

                public override void PlayPreEffect ()
                {
                        GameObject effect = (GameObject)Object.Instantiate (effectPrefab);
                        // Placed 0.1 units in front of the pad panel on z.
                        effect.transform.position = gameManager.padDisplayPanel.transform.position + new Vector3 (0, 0, -0.1f);
                        // Scaled to 0.003 on every axis.
                        effect.transform.localScale = new Vector3 (0.003f, 0.003f, 0.003f);
                        gameManager.skillNameEffectLabel.text = combatSkill.skillName;
                        gameManager.skillNameEffect.SetActive (true);
                        // Sound plays only when the SFX setting is on. The visual effect and name
                        // label appear either way.
                        if (gameManager.configSFX == true)
                                AudioSource.PlayClipAtPoint (skillSound, gameManager.transform.position);
                        // Active stays true from the pre-effect until Activate clears it.
                        active = true;
                }

                public override void RemovePassive ()
                {

                }

                public override void DurationActivateEffect ()
                {
                }
        }
}
