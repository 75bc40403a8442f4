/*
 * Moves one projectile whose mode comes from the string given to SetTarget. "NextMonster" flies an
 * incoming monster onto the current one. "EssenceMissile", "FireBall" and "IceBall" first charge
 * for maxWaitTime at the MissileManager position, then home in on the monster. On impact they
 * spawn a break effect, play the hit sound if configSFX is set, and apply their skill effect
 * during phase-related stage states. Start loads the break prefabs through target, so SetTarget
 * must run right after Instantiate, before Start.
 */
using UnityEngine;
using Zenrilin.Model;

namespace Zenrilin.Ingame
{
	public class MissileScript : MonoBehaviour {

		public GameObject target;
		public float speed = 0.01f;
		public bool fire;
		private string type;
		public float waitTime;
		public float maxWaitTime = 1.0f;
		/// <summary>
		/// Only the two-argument SetTarget sets this. Every skill-type impact reads it.
		/// </summary>
		private ISkill skill;
		//응축된 맞는 모션
		public GameObject EssenceAfterAnimator; 
		
		//파이어 볼 맞는 모션
		public GameObject FireBallAfterAnimator; 
		
		public GameObject IceBallAfterAnimator; 

		/// <summary>
		/// This is the slerp fraction for "NextMonster". It drops to 0.05 once, near arrival in an
		/// essence dungeon.
		/// </summary>
		private float nextMonsterSpeed = 0.1f;

		void Start ()
		{
			EssenceAfterAnimator = (GameObject)target.GetComponent<MonsterMoveManager>().ingameManager.bundleSkill.Load(
					"EssenceBreak", typeof(GameObject));
			FireBallAfterAnimator = (GameObject)target.GetComponent<MonsterMoveManager>().ingameManager.bundleSkill.Load(
					"FireBallBreak", typeof(GameObject));
			IceBallAfterAnimator = (GameObject)target.GetComponent<MonsterMoveManager>().ingameManager.bundleSkill.Load(
					"IceBallBreak", typeof(GameObject));
		}
		
		
		void Update () {
			if (type != "NextMonster")
			{
				if (fire)
				{
					if(type == "IceBall")
					{
						//camera pos from resion gameobject pos
						//WatchCamera 고개돌림 방지
						
						Vector3 Pos_resion = target.GetComponent<MonsterMoveManager>().ingameManager.camera3D.transform.position - base.gameObject.transform.position;
						
						// The up hint for the ice ball comes from the monster position, projected
						// with Math3d relative to the missile.
						Vector3 yProjection  = Math3d.ProjectPointOnPlane(Pos_resion, base.gameObject.transform.position , (target.transform.position));
						
						// Forward is the camera-to-missile direction, so the ball keeps one face
						// to the camera.
						base.transform.rotation = Quaternion.LookRotation(-Pos_resion, (yProjection - base.gameObject.transform.position) );
					}
					// While charging, the missile is re-snapped to MissileManager each frame, so
					// it follows that object.
					if (waitTime < maxWaitTime)
					{
						base.gameObject.transform.position = target.GetComponent<MonsterMoveManager>().ingameManager.MissileManager.transform.position;
						waitTime += Time.deltaTime;	
						if(type =="FireBall")
						{
							// The fire ball swells by 0.02 particle size each charging frame.
							base.gameObject.GetComponentInChildren<ParticleSystem>().startSize += 0.02f;
						}
						else
						{
              // Other types grow 0.002 per axis per frame until x reaches the cap. From zero, the
              // 0.08 cap takes 40 frames.
              float maxScale = type == "EssenceMissile" ? 0.08f : 0.06f;
							if(base.gameObject.transform.localScale.x < maxScale)
							{
								base.gameObject.transform.localScale = new Vector3(base.gameObject.transform.localScale.x + 0.002f
															   , base.gameObject.transform.localScale.y + 0.002f
															   , base.gameObject.transform.localScale.z + 0.002f);
							}
						}
					}	 
					else 
					{
						// Impact means being within 0.1 units of the monster.
						if (Vector3.Distance(base.gameObject.transform.position, target.transform.position) < 0.1f )
						{	
							
							switch(type)
							{
								case "EssenceMissile":
									GameObject clone = (GameObject)GameObject.Instantiate(EssenceAfterAnimator);
									clone.transform.localScale = new Vector3(0.1f,0.1f,1f);
									clone.transform.rotation = target.transform.rotation ; 
									clone.transform.position = target.transform.position ; 
									clone.GetComponent<SkillAnimator>().PlayAnimationClip("EssenceMissileBreak");
									clone.GetComponent<SkillAnimator>().SetAnimatorType("MONSTER");
									if (target.GetComponent<MonsterMoveManager>().ingameManager.configSFX)
									{
										AudioSource.PlayClipAtPoint(target.GetComponent<MonsterMoveManager>().ingameManager.audioClipMonsterHit ,target.GetComponent<MonsterMoveManager>().ingameManager.transform.position);
									}
									if (target.GetComponent<MonsterMoveManager>().ingameManager.stageStatus == StageStatus.PHASE
				        			 || target.GetComponent<MonsterMoveManager>().ingameManager.stageStatus == StageStatus.PHASE_END_WAIT
										|| target.GetComponent<MonsterMoveManager>().ingameManager.stageStatus == StageStatus.SHOW_SKILL_EFFECT
										|| target.GetComponent<MonsterMoveManager>().ingameManager.stageStatus  == StageStatus.PHASE_CHANGE)
									{
											// Damage is instantDamagePercent times attack power,
											// truncated to an int. Example: 1.5 * 1000 gives 1500.
											target.GetComponent<MonsterMoveManager>().ingameManager.DamageToEnemy((int)((float)skill.combatSkill.instantDamagePercent
									   				* skill.gameManager.GetPlayerCombatStat().GetAttackPower()));
									}
									break;
								case "FireBall":
									clone = (GameObject)GameObject.Instantiate(FireBallAfterAnimator);
									clone.transform.localScale = new Vector3(0.1f,0.1f,1f);
									clone.transform.rotation = target.transform.rotation; 
									clone.transform.position = target.transform.position; 
									clone.GetComponent<SkillAnimator>().PlayAnimationClip("FireBallBreak");
									clone.GetComponent<SkillAnimator>().SetAnimatorType("MONSTER");
									if (target.GetComponent<MonsterMoveManager>().ingameManager.configSFX)
									{
										AudioSource.PlayClipAtPoint(target.GetComponent<MonsterMoveManager>().ingameManager.audioClipMonsterHit ,target.GetComponent<MonsterMoveManager>().ingameManager.transform.position);
									}
									if (target.GetComponent<MonsterMoveManager>().ingameManager.stageStatus == StageStatus.PHASE
				        			 || target.GetComponent<MonsterMoveManager>().ingameManager.stageStatus == StageStatus.PHASE_END_WAIT
										|| target.GetComponent<MonsterMoveManager>().ingameManager.stageStatus == StageStatus.SHOW_SKILL_EFFECT
										|| target.GetComponent<MonsterMoveManager>().ingameManager.stageStatus  == StageStatus.PHASE_CHANGE)
									{
				        				// The fire ball and ice ball deal no instant damage here.
				        				// They start the skill's duration effect instead.
				        				skill.DurationActivateEffect();
				        			}
									break;
								case "IceBall":
									clone = (GameObject)GameObject.Instantiate(IceBallAfterAnimator);
									clone.transform.localScale = new Vector3(0.1f,0.1f,1f);
									clone.transform.rotation = target.transform.rotation;
									clone.transform.position = target.transform.position;
									clone.GetComponent<SkillAnimator>().PlayAnimationClip("IceBallBreak");
									clone.GetComponent<SkillAnimator>().SetAnimatorType("MONSTER");
									if (target.GetComponent<MonsterMoveManager>().ingameManager.configSFX)
									{
										AudioSource.PlayClipAtPoint(target.GetComponent<MonsterMoveManager>().ingameManager.audioClipMonsterHit ,target.GetComponent<MonsterMoveManager>().ingameManager.transform.position);
									}
									if (target.GetComponent<MonsterMoveManager>().ingameManager.stageStatus == StageStatus.PHASE
				        			 || target.GetComponent<MonsterMoveManager>().ingameManager.stageStatus == StageStatus.PHASE_END_WAIT
										|| target.GetComponent<MonsterMoveManager>().ingameManager.stageStatus == StageStatus.SHOW_SKILL_EFFECT
										|| target.GetComponent<MonsterMoveManager>().ingameManager.stageStatus  == StageStatus.PHASE_CHANGE)
									{
				        				skill.DurationActivateEffect();
				        			}
									break;
							}
							Debug.Log ("Destroy:" + skill.combatSkill.skillName);
							// Destroy takes effect at the end of the frame, so the movement step
							// below still runs this frame.
							Destroy (base.gameObject);
						}
						// Homing freezes during PAUSE and RESUME_WAIT_COUNTDOWN. Otherwise each
						// frame closes 30% of the gap: 1.0, 0.7, 0.49.
						if (target.GetComponent<MonsterMoveManager>().ingameManager.stageStatus  != StageStatus.PAUSE
							&& target.GetComponent<MonsterMoveManager>().ingameManager.stageStatus  != StageStatus.RESUME_WAIT_COUNTDOWN)
						{
							base.gameObject.transform.position = Vector3.Slerp(base.gameObject.transform.position, target.transform.position,0.3f);
						}
					}	
				} 
				
			} else {
				
				if(target.GetComponent<MonsterMoveManager>().ingameManager is EssenceDungeonManager )
				{
					// The nextMonsterSpeed check makes the stun clip and slowdown happen only
					// once.
					if(Vector3.Distance(base.transform.position, target.transform.position) < 0.25f && nextMonsterSpeed>0.05f)
					{
						base.gameObject.transform.FindChild("Monster2DAni").GetComponent<tk2dSpriteAnimator>().Play("ED_stunStart2");
						nextMonsterSpeed = 0.05f;
					}
				}
				
				base.gameObject.transform.position = Vector3.Slerp(base.gameObject.transform.position, target.transform.position,nextMonsterSpeed);
				
				// Arrival within 0.05 flags nextEnemyEnter and removes this incoming monster.
				if(Vector3.Distance(base.transform.position, target.transform.position) < 0.05f)
				{
					target.GetComponent<MonsterMoveManager>().ingameManager.nextEnemyEnter = true;
					
					Destroy(base.gameObject);
				}
			}
		}
		
		/// <summary>
		/// This overload does not set skill and does not activate the object, so it suits only
		/// "NextMonster".
		/// </summary>
		public void SetTarget(string val){
			type = val;
			fire = true;
			target = GameObject.FindWithTag("monster");
			waitTime = 0;
		}
		
		public void SetTarget(string val,ISkill skill){
			type = val;
			this.skill = skill;
			fire = true;
			target = GameObject.FindWithTag("monster");
			waitTime = 0;
			gameObject.SetActive(true);
		}
		
	}
}
