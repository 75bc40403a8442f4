/*
 * Fires a Missile through the MissileManager and plays its sound when SFX is enabled. The other
 * hooks are empty, and active is never set true, so IsActive stays false for this skill.
 */
using UnityEngine;

namespace Zenrilin.Ingame
{
	public class Missile : ISkill
	{
		public Missile() : base()
		{
			
		}
		
		public override void Init(CombatPlayManager gameManager, Zenrilin.Model.CombatSkill skill, int buttonSlot)
		{
			this.gameManager = gameManager;
			this.combatSkill = skill;
			this.standbyTime = 0.5f;
			this.iconSpriteName = "skill_icon_01";
			this.preEffect = false;
			gameManager.pauseSkillIcon[buttonSlot].transform.FindChild("Foreground").GetComponent<UISprite>().spriteName = iconSpriteName;
			gameManager.pauseSkillIcon[buttonSlot].transform.FindChild("Label").GetComponent<UILabel>().text = skill.requireComboCount.ToString();
			slotNum = buttonSlot;
			skillSound = (AudioClip)Resources.Load("Sound/CombatSE/SkillSE/se_skill_1");
			skillSortOrder = 1;

			active = false;
		}
		
		public override void Activate()
		{
			gameManager.MissileManager.GetComponent<MissileManager>().Fire("Missile", this);
					
			if (gameManager.configSFX)
			{
				// PlayClipAtPoint plays the clip once at the manager's position, without using a
				// per-slot AudioSource.
				AudioSource.PlayClipAtPoint(skillSound, gameManager.transform.position);	
			}
		}
		
		
		public override void DeActivate()
		{
		}
		
		
		public override void DurationActivate()
		{
		}
		
		
		public override void PlayPreEffect()
		{
		}
		
		public override void RemovePassive()
		{
		}

		public override void DurationActivateEffect()
		{
			
		}	
	}
}
