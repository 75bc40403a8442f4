/*
 * Sets up a passive skill that works only through registration. Init shows its icon with a "P"
 * label, adds a player buff icon and sets the HealCombination option on the combat manager.
 * RemovePassive undoes both. Activate, DeActivate and the duration hooks are empty, so the option
 * stays set from Init until RemovePassive runs.
 */
using UnityEngine;

namespace Zenrilin.Ingame
{
	public class HealCombination : ISkill 
	{
		public HealCombination() : base()
		{
			
		}
		
		public override void Init(CombatPlayManager gameManager, Zenrilin.Model.CombatSkill skill, int buttonSlot)
		{
			this.gameManager = gameManager;
			this.combatSkill = skill;
			this.standbyTime = 0.5f;
			this.iconSpriteName = "skill_icon_31";
			this.preEffect = false;
			this.gameManager.pauseSkillIcon[buttonSlot].transform.FindChild("Foreground").GetComponent<UISprite>().spriteName = iconSpriteName;
			this.gameManager.pauseSkillIcon[buttonSlot].transform.FindChild("Label").GetComponent<UILabel>().text = "P";
			slotNum = buttonSlot;
			skillSortOrder = 131;
			
			this.gameManager.playerBuffIconPanel.GetComponent<BuffIconManager>().SetBuffIcon(this);
			this.gameManager.SetSkillOption(GameManagerOptionEnum.HealCombination.ToString());
			
			skillSound = (AudioClip)Resources.Load("Sound/CombatSE/SkillSE/se_skill_30_short");
			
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
			// RemovePassive reverses exactly the two registrations Init made: the player buff icon
			// for this slot and the HealCombination option.
			gameManager.playerBuffIconPanel.SendMessage("ResetBuffIcon", slotNum);
			gameManager.ReleaseSkillOption(GameManagerOptionEnum.HealCombination.ToString());
		}

		public override void DurationActivateEffect()
		{
			
		}	
	}
}
