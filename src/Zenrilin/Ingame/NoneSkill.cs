/*
 * Fills a skill slot with a skill that sets no pause icon, loads no sound and has empty hooks.
 */
using UnityEngine;

namespace Zenrilin.Ingame
{
	public class NoneSkill : ISkill
	{
		public NoneSkill() : base()
		{
			
		}
		
		public override void Init(CombatPlayManager gameManager, Zenrilin.Model.CombatSkill skill, int buttonSlot)
		{
			this.gameManager = gameManager;
			this.combatSkill = skill;
			this.standbyTime = 0.5f;
			this.iconSpriteName = "noneSkill";
			this.preEffect = false;
			// These assignments change the shared CombatSkill record itself. As a result,
			// IsPassiveSkill returns true and GetRequireComboCount returns -1.
			this.combatSkill.requireComboCount = -1;
			this.combatSkill.skillType = "PASSIVE";
			slotNum = buttonSlot;
			active = false;
		}
		
		public override void Activate()
		{
			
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
