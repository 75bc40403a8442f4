/*
 * Implements an ice skill in two steps. Activate fires an IceBall missile, and
 * DurationActivateEffect applies the hit. The hit deals damage scaled by attack power. Unless the
 * last monster is dead, it also puts a debuff icon on the enemy, sets the IceBall option, slows
 * the background and the monster, adds time to every live pad and, outside raids, spawns a break
 * effect at the monster. DeActivate reverses these changes. Skill 67 uses its own icon and doubles
 * the damage in raids.
 */
using UnityEngine;

namespace Zenrilin.Ingame
{
	public class IceBall : ISkill
	{
		private string PlayClipName = "IceBallLoop";
		
		bool isSetDotAnimator = false;
		private GameObject clonePadSkillAnimator;
		private GameObject essenceMonster;
		private float originalScrollSpeed;
		
		
		public IceBall() : base()
		{
			
		}
		
		public override void Init(CombatPlayManager gameManager, Zenrilin.Model.CombatSkill skill, int buttonSlot)
		{
			this.gameManager = gameManager;
			this.combatSkill = skill;
			this.standbyTime = 0.5f;
			this.iconSpriteName = "skill_icon_12";

			if (combatSkill.skillNum == 67)
			{
				iconSpriteName = "skill_icon_43";
			}
			
			this.preEffect = false;
			this.gameManager.pauseSkillIcon[buttonSlot].transform.FindChild("Foreground").GetComponent<UISprite>().spriteName = iconSpriteName;
			this.gameManager.pauseSkillIcon[buttonSlot].transform.FindChild("Label").GetComponent<UILabel>().text = skill.requireComboCount.ToString();
			slotNum = buttonSlot;
			// The monster object is cached here. Later steps read its MonsterMoveManager and
			// transform through this reference.
			this.essenceMonster = gameManager.monsterMoveManager.gameObject;
			
			skillSound = (AudioClip)Resources.Load("Sound/CombatSE/SkillSE/se_skill_12");
			active = false;
			
			this.effectPrefab = (GameObject)this.gameManager.bundleSkill.Load("IceBallBreak", typeof(GameObject));
			skillSortOrder = 12;
		}
		
		public override void Activate()
		{
			// Cleared on each cast; DurationActivateEffect sets it again when it spawns the
			// effect.
			isSetDotAnimator = false;
			gameManager.MissileManager.GetComponent<MissileManager>().Fire("IceBall", this);
					
			if (gameManager.configSFX)
			{
				AudioSource.PlayClipAtPoint(skillSound, gameManager.transform.position);	
			}
			active = true;
			
		}
		
		
		public override void DeActivate()
		{
			gameManager.enemyDebuffIconPanel.SendMessage("ResetBuffIcon", slotNum);
			
			// Raids never spawn the effect, so only non-raid managers have one to destroy. Setting
			// the field to null stops a repeated DeActivate from destroying it twice.
			if (!(gameManager is RaidCombatManager) && (clonePadSkillAnimator != null))
			{
				MonoBehaviour.Destroy(clonePadSkillAnimator);
				clonePadSkillAnimator = null;
			}
			
			// The speed is reset to a fixed 2; the originalScrollSpeed saved earlier is not used
			// here.
			gameManager.bgSpeed = 2f;
			this.essenceMonster.GetComponent<MonsterMoveManager>().ChangeState("NOMAL");
			gameManager.ReleaseSkillOption(GameManagerOptionEnum.IceBall.ToString());
			active = false;
		}
		
		
		public override void DurationActivate()
		{
			gameManager.enemyDebuffIconPanel.SendMessage("ActivateBuffIconEffect", iconSpriteName);
		}
		
		
		public override void PlayPreEffect()
		{
			
		}
		
		public override void RemovePassive()
		{
			
		}

		public override void DurationActivateEffect()
		{
			if ((gameManager is RaidCombatManager) && (combatSkill.skillNum == 67))
			{
				// Example: instantDamagePercent 3 with attack power 100 gives 600 for raid skill
				// 67 and 300 in the other branch.
				gameManager.DamageToEnemy((int)((float)combatSkill.instantDamagePercent * 2.0f * gameManager.GetPlayerCombatStat().GetAttackPower()));
			}
			else
				gameManager.DamageToEnemy((int)((float)combatSkill.instantDamagePercent * gameManager.GetPlayerCombatStat().GetAttackPower()));

			
			// If the last monster is already dead, only the damage applies; no debuff, slow or
			// effect is set.
			if (essenceMonster.GetComponent<MonsterMoveManager>().monsterState != MonsterMoveManager.MonsterState.LAST_MONSTER_DEAD)
			{
				// The icon is reset before it is set again, so a repeated hit keeps a single icon
				// for this slot.
				gameManager.enemyDebuffIconPanel.SendMessage("ResetBuffIcon", slotNum);
				gameManager.enemyDebuffIconPanel.GetComponent<BuffIconManager>().SetBuffIcon(this);
				gameManager.SetSkillOption(GameManagerOptionEnum.IceBall.ToString());

				if (!(gameManager is RaidCombatManager))
				{
					clonePadSkillAnimator = (GameObject)MonoBehaviour.Instantiate(effectPrefab);
					if (gameManager is IngameManager)
					{
						// IngameManager uses a smaller scale for the effect than other non-raid
						// managers.
						clonePadSkillAnimator.transform.localScale = new Vector3(0.08f, 0.05f, 1f);
					}
					else
					{
						clonePadSkillAnimator.transform.localScale = new Vector3(0.18f, 0.12f, 1f);
					}
				clonePadSkillAnimator.transform.rotation = essenceMonster.transform.rotation;
				// The effect is placed at the monster's x and y, one unit further along z.
				clonePadSkillAnimator.transform.position = new Vector3(gameManager.monsterMoveManager.gameObject.transform.position.x,
																		gameManager.monsterMoveManager.gameObject.transform.position.y,
																		gameManager.monsterMoveManager.gameObject.transform.position.z + 1f);
				clonePadSkillAnimator.SendMessage("PlayAnimationClip", PlayClipName);
					clonePadSkillAnimator.SendMessage("SetAnimatorType", "MONSTER");
					isSetDotAnimator = true;				
				}
				originalScrollSpeed = gameManager.bgSpeed;
				gameManager.bgSpeed = 1f;
				this.essenceMonster.GetComponent<MonsterMoveManager>().ChangeState("SLOW");
				// Checks all 24 pad slots and skips dead ones. Each live pad gets buffEffectStat
				// added to its time.
				for (int i = 0; i < 24; i++)
				{
					if (gameManager.padsList[i].IsLive())
					{
						gameManager.padsList[i].AddTime((float)combatSkill.buffEffectStat);
					}
				}
				
				active = true;
				
			}
		}
	}
}
