/*
 * A passive skill with no activation behavior. Init registers its buff icon and the "BloodSucking"
 * skill option with the combat manager, and RemovePassive removes both. The activation methods are
 * empty.
 */
using UnityEngine;

namespace Zenrilin.Ingame
{
	public class BloodSucking : ISkill
	{
		public BloodSucking()
		{
		}

		public override void Init(CombatPlayManager gameManager, Zenrilin.Model.CombatSkill skill, int buttonSlot)
		{
			this.gameManager = gameManager;   
			combatSkill = skill;
            
			standbyTime = 0.5f;
			iconSpriteName = "skill_icon_33";
			preEffect = false;
			
			((this.gameManager.pauseSkillIcon[buttonSlot].transform.FindChild("Foreground")
                        .GetComponent("UISprite")) as UISprite).spriteName = iconSpriteName;
            ((this.gameManager.pauseSkillIcon[buttonSlot].transform.FindChild("Label")
                        .GetComponent("UILabel")) as UILabel).text = "P";
            slotNum = buttonSlot;			

			this.gameManager.playerBuffIconPanel.GetComponent<BuffIconManager>().SetBuffIcon(this);
            this.gameManager.SetSkillOption("BloodSucking"); 
            skillSortOrder = 33;
			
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
			// Undoes the registration made in Init, releasing the same option name that Init set.
			gameManager.playerBuffIconPanel.SendMessage("ResetBuffIcon", slotNum);
			gameManager.ReleaseSkillOption("BloodSucking");
			active = false;
		}
		
		public override void DurationActivateEffect()
		{
		}
	}
}
