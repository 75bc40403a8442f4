/*
 * An activated attack buff. Init loads the effect prefab and records the attack power at that
 * moment. Activate adds originalDamage × buffEffectStat to the current attack, keeps the added
 * amount and shows the skill name and effect. DeActivate subtracts exactly that amount. For
 * example, base 300 with 0.2 adds 60.
 */
using UnityEngine;

namespace Zenrilin.Ingame
{
    public class AttackPowerIncrease : ISkill
    {
        public AttackPowerIncrease()
        {
        }

        public override void Init(CombatPlayManager gameManager, Zenrilin.Model.CombatSkill skill, int buttonSlot)
        {
            this.gameManager = gameManager;   
            combatSkill = skill;
            
            standbyTime = 0.5f;
            iconSpriteName = "skill_icon_03";
            if(skill.skillNum == 60)
            {
            	iconSpriteName = "skill_icon_36";
            }
            preEffect = false;
            ((this.gameManager.pauseSkillIcon[buttonSlot].transform.FindChild("Foreground")
                        .GetComponent("UISprite")) as UISprite).spriteName = iconSpriteName;
            ((this.gameManager.pauseSkillIcon[buttonSlot].transform.FindChild("Label")
                        .GetComponent("UILabel")) as UILabel).text = skill.requireComboCount.ToString();
            slotNum = buttonSlot;
            
            effectPrefab = (GameObject) this.gameManager.bundleSkill.Load("AttackPowerIncrease", typeof(GameObject));
                        
            // The bonus is based on the attack captured here, not on the attack at activation
            // time, so other boosts applied later do not enlarge it.
            originalDamage = gameManager.playerCombatStat.GetAttackPower();
            skillSortOrder = 3;
  			
            active = false;
        }
        
        public override void Activate()
        {
            // addedDamage is stored so DeActivate can remove the same amount the buff added, even
            // if attack changed in between.
            addedDamage = Mathf.RoundToInt(originalDamage * (float)combatSkill.buffEffectStat);
            gameManager.GetPlayerCombatStat().SetAttackPower(Mathf.RoundToInt(gameManager.playerCombatStat.GetAttackPower() + addedDamage));

            gameManager.SetSkillOption(iconSpriteName);
            gameManager.playerBuffIconPanel.GetComponent<BuffIconManager>().SetBuffIcon(this);
            
            gameManager.skillNameEffectLabel.text = combatSkill.skillName;
			gameManager.skillNameEffect.SetActive(true);
            
            // The effect is parented to the pad panel and moved 0.1 toward the camera on z, in
            // front of the pads.
            GameObject skill = NGUITools.AddChild(gameManager.padDisplayPanel, effectPrefab);
            skill.transform.position = gameManager.padDisplayPanel.transform.position + new Vector3(0.0f, 0.0f, -0.1f);

            active = true;                
        }
                
        public override void DeActivate()
        {
            // The amount is subtracted only if one was added, then zeroed, so a second DeActivate
            // does not lower attack again.
            if(addedDamage > 0)
            {
                gameManager.GetPlayerCombatStat().SetAttackPower(gameManager.GetPlayerCombatStat().GetAttackPower() - addedDamage);
            }
            addedDamage = 0;
            
            gameManager.ReleaseSkillOption(iconSpriteName);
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
