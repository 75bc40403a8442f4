/*
 * Damage skill with two stages. Activate fires a "FireBall" missile through the manager's
 * MissileManager, passing this skill, and plays a sound. DurationActivateEffect deals instant
 * damage and, if the last monster is not dead, refreshes the enemy debuff icon and spawns a
 * looping burn animator once, except in raid combat. DurationActivate deals each tick of damage
 * over time. DeActivate removes the icon and destroys the animator.
 */
using UnityEngine;

namespace Zenrilin.Ingame
{
	public class FireBall : ISkill {

		/// <summary>
		/// Looping animator over the monster, created at most once until DeActivate nulls it.
		/// </summary>
		private GameObject clonePadSkillAnimator;
		private bool isSetDotAnimator;
		private GameObject essenceMonster;
		private string PlayClipName = "FireBallLoop";
        	/// <summary>
        	/// Clip name sent to the spawned animator through PlayAnimationClip.
        	/// </summary>
        	public FireBall()
		{
				
		}
		
		public override void Init(CombatPlayManager gameManager, Zenrilin.Model.CombatSkill skill, int buttonSlot)
		{
				this.gameManager = gameManager;
				combatSkill = skill;
				
				standbyTime = 0.5f;
				iconSpriteName = "skill_icon_11";
				preEffect = false;
				this.gameManager.pauseSkillIcon [buttonSlot].transform.FindChild ("Foreground").GetComponent<UISprite> ().spriteName = iconSpriteName;
				this.gameManager.pauseSkillIcon [buttonSlot].transform.FindChild ("Label").GetComponent<UILabel> ().text = skill.requireComboCount.ToString ();
				slotNum = buttonSlot;
				essenceMonster = gameManager.monsterMoveManager.gameObject;
				skillSound = Resources.Load("Sound/CombatSE/SkillSE/se_skill_11") as AudioClip;
				this.active = false;
				skillSortOrder = 11;
				this.effectPrefab = (GameObject)this.gameManager.bundleSkill.Load("FireBallBreak", typeof(GameObject));
		}

		public override void Activate()
		{
				isSetDotAnimator = false;
				// The missile gets this skill object, presumably so impact code can call
				// DurationActivateEffect back.
				gameManager.MissileManager.GetComponent<MissileManager>().Fire("FireBall", this);

			if (gameManager.configSFX == true) {
				AudioSource.PlayClipAtPoint(skillSound, gameManager.transform.position);
			}
				active = true;
		}
		
		public override void DeActivate()
		{
				gameManager.enemyDebuffIconPanel.SendMessage("ResetBuffIcon",slotNum);
				// This unbraced if controls the null check under it, so raid combat never destroys
				// an animator. It also never creates one.
				if(!(gameManager is RaidCombatManager))
				if(clonePadSkillAnimator != null)
				{
                                        Object.Destroy(clonePadSkillAnimator);
						clonePadSkillAnimator = null;
				}
				active = false;
		}

		public override void DurationActivate(){
			// Damage over time is a fraction of the player's current attack. For example,
			// dotDamagePercent 0.1 with attack 500 deals (int)50.0 = 50.
			gameManager.DamageToEnemy((int)((float)this.combatSkill.dotDamagePercent*gameManager.GetPlayerCombatStat().GetAttackPower()));
			gameManager.enemyDebuffIconPanel.SendMessage ("ActivateBuffIconEffect", iconSpriteName);
		}

		
		public override void PlayPreEffect()
		{
		}

		public override void RemovePassive()
		{
		}

		public override void DurationActivateEffect()
		{
				// Instant damage is computed like the tick damage but with instantDamagePercent,
				// and it is applied even when the last monster is already dead.
				gameManager.DamageToEnemy((int)((float)this.combatSkill.instantDamagePercent*gameManager.GetPlayerCombatStat().GetAttackPower()));
				if( essenceMonster.GetComponent<MonsterMoveManager> ().monsterState != MonsterMoveManager.MonsterState.LAST_MONSTER_DEAD )
				{
						// Resetting the icon before setting it again keeps a second hit from
						// stacking a duplicate icon for this slot.
						gameManager.enemyDebuffIconPanel.GetComponent<BuffIconManager> ().ResetBuffIcon( slotNum );
						gameManager.enemyDebuffIconPanel.GetComponent<BuffIconManager> ().SetBuffIcon( this );
						if(!(gameManager is RaidCombatManager))
						if( clonePadSkillAnimator == null )
						{
								clonePadSkillAnimator = (GameObject)Object.Instantiate(effectPrefab);
								// The standard ingame manager uses half the scale that other
								// managers use.
								if( gameManager is IngameManager )
								{
										clonePadSkillAnimator.transform.localScale = new Vector3 (0.06f, 0.08f, 1.0f);
								}
								else
								{
										clonePadSkillAnimator.transform.localScale = new Vector3 (0.12f, 0.16f, 1.0f);
								}
								clonePadSkillAnimator.transform.rotation = essenceMonster.transform.rotation;
								// Placed on the monster, one unit further on z.
								clonePadSkillAnimator.transform.position = new Vector3(gameManager.monsterMoveManager.gameObject.transform.position.x, gameManager.monsterMoveManager.gameObject.transform.position.y, gameManager.monsterMoveManager.gameObject.transform.position.z + 1.0f);
								clonePadSkillAnimator.SendMessage("PlayAnimationClip",PlayClipName);
								clonePadSkillAnimator.SendMessage("SetAnimatorType", "MONSTER");
						}
						active = true;
				}
		}
	}
}
