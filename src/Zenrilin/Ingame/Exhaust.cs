/*
 * Enemy debuff that, while active, cuts the enemy's attack power by buffEffectStat, plays a
 * looping effect and sound, sets the background scroll speed to 1.0 and switches the monster mover
 * to "SLOW". DeActivate puts back the saved attack power, removes the debuff icon and animator,
 * sets bgSpeed to 2.0, returns the monster to "NOMAL" and stops the loop. Activate and DeActivate
 * must alternate, because a second Activate would save the already reduced attack as
 * originalDamage.
 */
using UnityEngine;

namespace Zenrilin.Ingame
{
        public class Exhaust : ISkill
        {
                private float originalScrollSpeed;
                /// <summary>
                /// Game object of the manager's MonsterMoveManager, cached in Init so Activate and
                /// DeActivate can change its state.
                /// </summary>
                private GameObject essenceMonster;
                /// <summary>
                /// Effect instance created in each Activate and told to remove itself in
                /// DeActivate.
                /// </summary>
                private GameObject clonePadSkillAnimator;
                /// <summary>
                /// Clip name handed to ExhaustEffect.PlayAnimationClip.
                /// </summary>
                private string PlayClipName = "Exhaust";

                public Exhaust ()
                {
                }

                public override void Init (CombatPlayManager gameManager, Zenrilin.Model.CombatSkill skill, int buttonSlot)
                {
                        this.gameManager = gameManager;
                        this.combatSkill = skill;
                        // EXHAUST is the activate type here, unlike the TOUCH_ENCHANT chain
                        // explosion skills.
                        this.skillActivateType = Zenrilin.Model.SkillActivateType.EXHAUST;
                        this.standbyTime = 0.5f;
                        this.iconSpriteName = "skill_icon_16";
                        this.preEffect = false;
                        this.gameManager.pauseSkillIcon [buttonSlot].transform.FindChild ("Foreground").GetComponent<UISprite> ().spriteName = iconSpriteName;
                        this.gameManager.pauseSkillIcon [buttonSlot].transform.FindChild ("Label").GetComponent<UILabel> ().text = skill.requireComboCount.ToString ();
                        this.slotNum = buttonSlot;
                        this.essenceMonster = gameManager.monsterMoveManager.gameObject;
                        this.skillSound = Resources.Load ("Sound/CombatSE/SkillSE/se_skill_16") as AudioClip;
                        // Takes the per-slot AudioSource from the manager and points it at this
                        // skill's clip with looping on, so Activate and DeActivate can start and
                        // stop one continuous sound.
                        this.skillSoundSource = gameManager.skillSound [buttonSlot];
                        this.skillSoundSource.clip = this.skillSound;
                        this.skillSoundSource.loop = true;
                        this.active = false;
                        skillSortOrder = 16;
                        this.effectPrefab = (GameObject)this.gameManager.bundleSkill.Load ("Exhaust", typeof(GameObject));
                }

                public override void Activate ()
                {
                        originalDamage = gameManager.GetEnemyCombatStat ().GetAttackPower ();
                        Debug.Log (originalDamage.ToString () + " --> " + Mathf.RoundToInt (originalDamage - originalDamage * System.Convert.ToSingle (-combatSkill.buffEffectStat)));
                        // buffEffectStat is negative, so negating it gives the cut fraction. For
                        // example, attack 200 with buffEffectStat -0.3 gives 200 - 200 * 0.3 =
                        // 140.
                        gameManager.GetEnemyCombatStat ().SetAttackPower (Mathf.RoundToInt (originalDamage - originalDamage * System.Convert.ToSingle (-combatSkill.buffEffectStat)));
                        gameManager.enemyDebuffIconPanel.GetComponent<BuffIconManager> ().SetBuffIcon (this);
                        clonePadSkillAnimator = (GameObject)Object.Instantiate (effectPrefab);
                        clonePadSkillAnimator.transform.rotation = gameManager.monsterMoveManager.gameObject.transform.rotation;
                        clonePadSkillAnimator.GetComponent<ExhaustEffect> ().PlayAnimationClip (PlayClipName, gameManager);
                        // The current scroll speed is saved here, but DeActivate sets bgSpeed to a
                        // fixed 2.0 rather than to this value.
                        originalScrollSpeed = gameManager.bgSpeed;
                        gameManager.bgSpeed = 1.0f;
                        essenceMonster.GetComponent<MonsterMoveManager> ().ChangeState ("SLOW");
                        // Play and Stop are both gated on configSFX, so turning SFX on while the
                        // skill is running leaves the loop silent until the next Activate.
                        if (gameManager.configSFX == true)
                                skillSoundSource.Play ();
                        active = true;
                }

                public override void DeActivate ()
                {
                        gameManager.GetEnemyCombatStat ().SetAttackPower (originalDamage);
                        gameManager.enemyDebuffIconPanel.SendMessage ("ResetBuffIcon", slotNum);
                        // Guarded so DeActivate works even if no animator was created.
                        if (clonePadSkillAnimator != null)
                                clonePadSkillAnimator.SendMessage ("DestroyAnimator");
                        gameManager.bgSpeed = 2.0f;
                        essenceMonster.GetComponent<MonsterMoveManager> ().ChangeState ("NOMAL");
                        if (gameManager.configSFX == true)
                                skillSoundSource.Stop ();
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
