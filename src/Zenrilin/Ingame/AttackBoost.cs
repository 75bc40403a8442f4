/*
 * A passive skill that raises attack power as soon as it is set up and restores the old value when
 * removed. Init records the current attack, scales it by buffEffectStat and registers the buff
 * icon and skill option. RemovePassive undoes those steps. The activation methods do nothing. For
 * example, attack 200 with buffEffectStat 0.1 becomes 220.
 */
using UnityEngine;

namespace Zenrilin.Ingame
{
    public class AttackBoost : ISkill
    {
        public AttackBoost()
        {
        }

        public override void Init(CombatPlayManager gameManager, Zenrilin.Model.CombatSkill skill, int buttonSlot)
        {
            this.gameManager = gameManager;   
            combatSkill = skill;
                        
            standbyTime = 0.5f;
            iconSpriteName = "skill_icon_19";
            if(combatSkill.skillNum == 63)
            {
            	iconSpriteName = "skill_icon_39";
            }
            preEffect = false;
            
            ((this.gameManager.pauseSkillIcon[buttonSlot].transform.FindChild("Foreground")
                        .GetComponent("UISprite")) as UISprite).spriteName = iconSpriteName;
            ((this.gameManager.pauseSkillIcon[buttonSlot].transform.FindChild("Label")
                        .GetComponent("UILabel")) as UILabel).text = "P";
            slotNum = buttonSlot;
            
            // The attack power before the boost is saved so RemovePassive can write it back. Any
            // other change made in between is overwritten at that point.
            originalDamage = gameManager.GetPlayerCombatStat().GetAttackPower();
            // Skill 63 in raid combat also adds dotDamageMultiply to the boost fraction. For
            // example, 0.1 + 0.05 on attack 200 gives 230.
            if(this.gameManager is RaidCombatManager && combatSkill.skillNum == 63)
            	gameManager.GetPlayerCombatStat().SetAttackPower(Mathf.RoundToInt(originalDamage + originalDamage * (float)(combatSkill.buffEffectStat + combatSkill.dotDamageMultiply)));
            else
            	gameManager.GetPlayerCombatStat().SetAttackPower(Mathf.RoundToInt(originalDamage + originalDamage * (float)combatSkill.buffEffectStat));
            
            skillSortOrder = 119;
            
            this.gameManager.SetSkillOption(iconSpriteName);
            this.gameManager.playerBuffIconPanel.GetComponent<BuffIconManager>().SetBuffIcon(this);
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
        
        /// <summary>
        /// Undoes each step of Init: the attack power, the skill option and the buff icon in this
        /// slot.
        /// </summary>
        public override void RemovePassive()
        {
            gameManager.GetPlayerCombatStat().SetAttackPower(originalDamage);
            gameManager.ReleaseSkillOption(iconSpriteName);
            gameManager.playerBuffIconPanel.SendMessage("ResetBuffIcon", slotNum);
        }
        
        public override void DurationActivateEffect()
        {
        }
    }
}
