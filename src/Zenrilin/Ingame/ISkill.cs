/*
 * Holds the state and queries shared by every combat skill. Subclasses fill the fields in Init,
 * and the getters here read them back as cooldown, duration, status and icon data. Cooldown and
 * duration come from the CombatSkill record, with extra time added for some skill numbers when the
 * manager is a RaidCombatManager. Status keeps a one-step history so a temporary state can be
 * undone. The two tutorial methods freeze the camera animation, monster movement and background,
 * then restart them.
 */
using UnityEngine;
using Zenrilin.Model;

namespace Zenrilin.Ingame
{
	public abstract class ISkill
	{
		public CombatPlayManager gameManager;
		public CombatSkill combatSkill;
		
		public AudioSource skillSoundSource;
		public AudioClip skillSound;
		public int buffIconIndex;
		protected string iconSpriteName;

		public int slotNum;
		/// <summary>
		/// Subclasses set this while their effect is running; IsActive reports it.
		/// </summary>
		protected bool active;
		protected bool preEffect;
		protected float standbyTime;
		
		protected SkillStatus skillStatus = SkillStatus.READY;
		protected SkillStatus beforeStatus = SkillStatus.READY;
		public SkillActivateType skillActivateType;
		
		public int skillSortOrder;
		public GameObject effectPrefab;
		
		
		protected int originalHP;
		protected int originalDamage;
		protected int addedDamage;
		protected int itemCount;
		
		public abstract void Init(CombatPlayManager gameManager, CombatSkill skill, int buttonSlot);
		
		public abstract void Activate();
		public abstract void DeActivate();
		public abstract void DurationActivate();
		public abstract void PlayPreEffect();
		public abstract void RemovePassive();
		public abstract void DurationActivateEffect();

		public virtual void DurationActivateLastTic(float multiply)
		{
			
		}

		public bool IsGemBonusLastTic()
		{
			// Returns true only for the listed skill numbers and false for every other number.
			switch(combatSkill.skillNum)
			{
			case 35:case 38:case 39:case 58:case 59:case 2:case 65: 
				return true;
				
			default :
				return false;
			}	
		}

		public float GetCoolTime()
		{
			// Raid bonus example: skill 64 with coolTime 10 and dotDamageMultiply 5 gives 15 in a
			// raid and 10 elsewhere.
			if (gameManager is RaidCombatManager)
			{
				switch (combatSkill.skillNum)
				{
				case 64 :
				case 65 :
				case 70 :
					return (float)combatSkill.coolTime + (float)combatSkill.dotDamageMultiply;
				}
			}
			
			return (float)combatSkill.coolTime;
		}
		
		public float GetStandbyTime()
		{
			return standbyTime;
		}
		
		public float GetDuration()
		{
			// A nonzero buffEffectDuration takes priority. For example, buffEffectDuration 0 and
			// dotDamageDuration 6 gives 6.
			if (combatSkill.buffEffectDuration != 0)
			{
				if (gameManager is RaidCombatManager)
				{
					switch (combatSkill.skillNum)
					{
					case 60 :
					case 61 :
					case 62 :
					case 68 :
						// The multiplier is cast to int before it is added, so a duration of 8
						// with a multiplier of 2.7 gives 10, not 10.7.
						return (float)(combatSkill.buffEffectDuration + (int)combatSkill.dotDamageMultiply);
					}
				}
				
				return (float)combatSkill.buffEffectDuration;
			}
			else
				return (float)combatSkill.dotDamageDuration;
		}
		
		public SkillStatus GetSkillStatus()
		{
			return skillStatus;
		}
		
		public void SetSkillStatus(SkillStatus status)
		{
			// Only one previous state is kept. After two SetSkillStatus calls the first state is
			// lost, and SetBeforeSkillStatus restores the second.
			beforeStatus = skillStatus;
			skillStatus = status;
			
		}
		
		public void SetBeforeSkillStatus()
		{
			skillStatus = beforeStatus;
			// After a restore the history falls back to READY, so a second restore in a row sets
			// READY.
			beforeStatus = SkillStatus.READY;
		}
		
		public string GetIconSpriteName()
		{
			return iconSpriteName;
		}
		
		public bool IsActive()
		{
			return active;
		}
		
		public bool HavePreEffect()
		{
			return preEffect;
		}
		
		public int GetRequireComboCount()
		{
			return combatSkill.requireComboCount;
		}
		
		public float GetDamageRate()
		{
			return (float)combatSkill.instantDamagePercent;
		}
		
		public int GetDamage()
		{
			return (int)combatSkill.instantDamagePercent;
		}

		public bool IsPassiveSkill()
		{
			// This is an exact, case-sensitive comparison; NoneSkill sets this very value in Init.
			return combatSkill.skillType == "PASSIVE";
		}

		public int GetOriginHp()
		{
			return originalHP;
		}
		
		public int GetItemCount()
		{
			return itemCount;
		}
		
		public void AddItemCount(int val)
		{
			itemCount += val;
		}



		//튜토리얼 스킬발동
		public void TutorialPlayPreEffect()
		{
			GameObject skillEffect = (GameObject)MonoBehaviour.Instantiate(gameManager.tutorialSkillEffectPrefab);
			skillEffect.transform.position = gameManager.padDisplayPanel.transform.position + new Vector3(0f, 0f, -0.5f);
			gameManager.fadePanelForSkill.SetActive(true);
			// Speed 0 freezes the camera clip where it is; TutorialActivate sets the speed back to
			// 1.
			gameManager.camera3D.GetComponent<Animation>().animation[gameManager.camera3D.GetComponent<Animation>().clip.name].speed = 0f;
			gameManager.monsterMoveManager.pause = true;
			gameManager.bgSpeed = 0f;
			if (gameManager.configSFX)
			{
				AudioSource.PlayClipAtPoint(skillSound, gameManager.transform.position);
			}
			active = true;
			
		}
		
		public void TutorialActivate()
		{
			// The int overload of Random.Range excludes its upper bound, so the damage is the
			// tutorial enemy's HP plus 50 to 999. The hit therefore always exceeds that HP.
			gameManager.TutorialDamageToEnemy(gameManager.tutorialObject.GetComponent<CombatTutorial>().TutorialEnemyHp + Random.Range(50,1000));
			gameManager.TutorialDamageToPlayer(Random.Range(1800,2500));
			gameManager.monsterMoveManager.MonsterForcedKill();
			gameManager.monsterMoveManager.Shaking();
			gameManager.camera3D.GetComponent<Animation>().animation[gameManager.camera3D.GetComponent<Animation>().clip.name].speed = 1f;
			// The background speed is set to a fixed 2 and is not restored from a saved value.
			gameManager.bgSpeed = 2f;
			active = false;
			gameManager.tutorialObject.GetComponent<CombatTutorial>().skillUsed = true;
		}
		
	}
}
