/*
 * A touch-enchant skill that changes how pads are cleared while it is active. Init marks the skill
 * as TOUCH_ENCHANT and sets the icon and combo-count label. Activate switches the pad delete
 * option to "CROSS", or "CROSS_R" for skill 62. DeActivate sets it to "SINGLE".
 */
using UnityEngine;

namespace Zenrilin.Ingame
{
    public class ChainExplosionCross : ISkill
    {
        public ChainExplosionCross()
        {
        }

        public override void Init(CombatPlayManager gameManager, Zenrilin.Model.CombatSkill skill, int buttonSlot)
        {
            this.gameManager = gameManager;    
            combatSkill = skill;
            skillActivateType = Zenrilin.Model.SkillActivateType.TOUCH_ENCHANT;
            
            standbyTime = 0.5f;
            iconSpriteName = "skill_icon_10";
            if(combatSkill.skillNum == 62)
            {
            	iconSpriteName = "skill_icon_38";
            }
            preEffect = false;
            
            ((this.gameManager.pauseSkillIcon[buttonSlot].transform.FindChild("Foreground")
                        .GetComponent("UISprite")) as UISprite).spriteName = iconSpriteName;
            ((this.gameManager.pauseSkillIcon[buttonSlot].transform.FindChild("Label")
                        .GetComponent("UILabel")) as UILabel).text = skill.requireComboCount.ToString();
            slotNum = buttonSlot;
            skillSortOrder = 10;
            active = false;
        }
        
        public override void Activate()
        {
        	gameManager.playerBuffIconPanel.GetComponent<BuffIconManager>().SetBuffIcon(this);
        	if(combatSkill.skillNum == 62)
        	{
        		gameManager.SetPadDeleteOption("CROSS_R");
        	}
        	else
        	{
        		gameManager.SetPadDeleteOption("CROSS");
        	}
            active = true;     
        }
                
        public override void DeActivate()
        {
            // DeActivate sets "SINGLE" whatever the option was before Activate, rather than
            // restoring a saved value.
            gameManager.SetPadDeleteOption("SINGLE");
            gameManager.playerBuffIconPanel.SendMessage("ResetBuffIcon", slotNum);
            active = false;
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
