/*
 * While active, this skill turns every live, non-critical pad critical if the combat phase is
 * OFFENCE. It shows a double-size effect and plays a looping sound. Init loads the sound into this
 * slot's audio source and loads the effect prefab. Activate creates the effect instance and starts
 * the sound, and DeActivate destroys the instance and stops the sound.
 */
using UnityEngine;

namespace Zenrilin.Ingame
{
    public class Berserker : ISkill
    {
        /// <summary>
        /// The effect instance created by Activate and destroyed by DeActivate. It holds only the
        /// most recent instance.
        /// </summary>
        GameObject cloneSkillPrefab;
        public Berserker()
        {
        }

        public override void Init(CombatPlayManager gameManager, Zenrilin.Model.CombatSkill skill, int buttonSlot)
        {
            this.gameManager = gameManager;    
            combatSkill = skill;           
            
            standbyTime = 0.5f;
            iconSpriteName = "skill_icon_23";
            preEffect = false;
            
            ((this.gameManager.pauseSkillIcon[buttonSlot].transform.FindChild("Foreground")
                        .GetComponent("UISprite")) as UISprite).spriteName = iconSpriteName;
            ((this.gameManager.pauseSkillIcon[buttonSlot].transform.FindChild("Label")
                        .GetComponent("UILabel")) as UILabel).text = skill.requireComboCount.ToString();
            slotNum = buttonSlot;
			
			skillSound = (AudioClip) Resources.Load("Sound/CombatSE/SkillSE/se_skill_23");
			skillSoundSource = this.gameManager.skillSound[buttonSlot];
  			skillSoundSource.clip = skillSound;
  			// The sound loops so it plays for the whole active period until DeActivate stops it.
  			skillSoundSource.loop = true;
			
            active = false;
            skillSortOrder = 23;
                        
            effectPrefab = (GameObject) this.gameManager.bundleSkill.Load("Berserker", typeof(GameObject));         
        }
        
        public override void Activate()
        {   
            gameManager.playerBuffIconPanel.GetComponent<BuffIconManager>().SetBuffIcon(this);
            gameManager.SetSkillOption("Berserker");
            
            // Exactly 24 pads are scanned, so padsList must hold at least 24 entries. The phase is
            // checked per pad, so outside OFFENCE no pad changes, and pads that are already
            // critical are skipped.
            for(int i=0; i<24; i++)
            {
                if(gameManager.padsList[i].IsLive() && gameManager.combatStat.GetCurrentPhase() == Zenrilin.Model.Phase.OFFENCE
                    && !gameManager.padsList[i].IsCritical())
                {
                    gameManager.padsList[i].ChangePadToCritcal();
                }   
            }
            
            active = true;
            cloneSkillPrefab = (GameObject) Object.Instantiate(effectPrefab);
            // Each axis of the prefab's scale is doubled.
            cloneSkillPrefab.transform.localScale = new Vector3(cloneSkillPrefab.transform.localScale.x*2,
                                                                cloneSkillPrefab.transform.localScale.y*2,
                                                                cloneSkillPrefab.transform.localScale.z*2);
            
            cloneSkillPrefab.transform.position = gameManager.padDisplayPanel.transform.position;
            
            if(gameManager.configSFX)
            {
                skillSoundSource.Play();
            }
            
            active = true;                
        }
                
        public override void DeActivate()
        {
            gameManager.playerBuffIconPanel.SendMessage("ResetBuffIcon", slotNum);
            gameManager.ReleaseSkillOption("Berserker");
            active = false;
            
            Object.Destroy(cloneSkillPrefab);
            
            // The sound is stopped only under the same configSFX condition that started it.
            if(gameManager.configSFX)
            {
                skillSoundSource.Stop();
            }   
              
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
