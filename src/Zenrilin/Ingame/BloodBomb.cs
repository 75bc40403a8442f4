/*
 * A two-step instant skill that trades the player's HP for damage to the enemy. PlayPreEffect runs
 * first: it spawns the effect, freezes the camera animation, monster movement and background,
 * saves their original speeds, shows the skill name and plays the sound. Activate then takes a
 * fraction of the player's current HP and deals a multiplied amount to the enemy, shakes the
 * monster and restores the saved state. DeActivate restores the same state only if the skill is
 * still active after the pre-effect.
 */
using UnityEngine;

namespace Zenrilin.Ingame
{
    public class BloodBomb : ISkill
    {
        /// <summary>
        /// Saved by PlayPreEffect and written back by Activate or DeActivate. If PlayPreEffect has
        /// not run, the speeds written back are 0.
        /// </summary>
        private float originBgSpeed;
        private float originCameraSpeed;

        public BloodBomb()
        {
        }

        public override void Init(CombatPlayManager gameManager, Zenrilin.Model.CombatSkill skill, int buttonSlot)
        {
            this.gameManager = gameManager;   
            combatSkill = skill;
                        
            standbyTime = 0.5f;
            iconSpriteName = "skill_icon_04";
            preEffect = true;
            
            ((this.gameManager.pauseSkillIcon[buttonSlot].transform.FindChild("Foreground")
                        .GetComponent("UISprite")) as UISprite).spriteName = iconSpriteName;
            ((this.gameManager.pauseSkillIcon[buttonSlot].transform.FindChild("Label")
                        .GetComponent("UILabel")) as UILabel).text = skill.requireComboCount.ToString();
            slotNum = buttonSlot;
            
			skillSound = (AudioClip) Resources.Load("Sound/CombatSE/SkillSE/se_skill_4");
			skillSoundSource = this.gameManager.skillSound[buttonSlot];
  			skillSoundSource.clip = skillSound;
  			skillSoundSource.loop = false;
			
            active = false;
            skillSortOrder = 4;
                        
            effectPrefab = (GameObject) this.gameManager.bundleSkill.Load("BloodBomb", typeof(GameObject));
        }
        
        public override void Activate()
        {   
            // The player loses this fraction of current HP. For example, 1000 HP at 0.3 costs 300,
            // and a multiplier of 2.5 deals 750 to the enemy, truncated by the int cast.
            int calculatedDamage = Mathf.RoundToInt(gameManager.GetPlayerCombatStat().GetCurrentHp(gameManager.integrity) * (float)combatSkill.instantDamagePercent);
            
            gameManager.DamageToPlayer(calculatedDamage);
            gameManager.DamageToEnemyNoEffect(((int)(calculatedDamage*(float)combatSkill.instantDamageMultiply)));
    gameManager.CreateMonsterDamageLabel(((int)(calculatedDamage*(float)combatSkill.instantDamageMultiply)), false);
            
            gameManager.monsterMoveManager.Shaking();
            
            gameManager.fadePanelForSkill.SetActive(false);
            gameManager.monsterMoveManager.pause = false;
            gameManager.bgSpeed = originBgSpeed;
            gameManager.camera3D.GetComponent<Animation>().animation[gameManager.camera3D.GetComponent<Animation>().clip.name].speed = originCameraSpeed;
            
            // Clearing active here means a later DeActivate does not restore the speeds a second
            // time.
            active = false;
        }
                
        public override void DeActivate()
        {
            if(active)
            {
                gameManager.fadePanelForSkill.SetActive(false);
                gameManager.monsterMoveManager.pause = false;
                gameManager.bgSpeed = originBgSpeed;
                gameManager.camera3D.GetComponent<Animation>().animation[gameManager.camera3D.GetComponent<Animation>().clip.name].speed = originCameraSpeed;
                active = false;
            }
        }
        
        public override void DurationActivate()
        {
        }
        
        public override void PlayPreEffect()
        {
            GameObject skill = (GameObject) Object.Instantiate(effectPrefab);
            skill.transform.position = gameManager.padDisplayPanel.transform.position + new Vector3(0.0f, 0.0f, -0.5f);            
            skill.transform.position = gameManager.padDisplayPanel.transform.position + new Vector3(0.0f, 0.0f, -0.1f);
            gameManager.fadePanelForSkill.SetActive(true);
            // The camera clip's speed is saved before it is set to 0, so it can be restored later.
            originCameraSpeed = gameManager.camera3D.GetComponent<Animation>().animation[gameManager.camera3D.GetComponent<Animation>().clip.name].speed;
            gameManager.camera3D.GetComponent<Animation>().animation[gameManager.camera3D.GetComponent<Animation>().clip.name].speed = 0f; 
            gameManager.monsterMoveManager.pause = true;
            // The background speed is saved before it is set to 0.
            originBgSpeed = gameManager.bgSpeed;
            gameManager.bgSpeed = 0f;

            gameManager.skillNameEffectLabel.text = combatSkill.skillName;
			gameManager.skillNameEffect.SetActive(true);
            
            if(gameManager.configSFX)
            {
                AudioSource.PlayClipAtPoint(skillSound, gameManager.transform.position);
            }
            
            active = true;
        }
        
        public override void RemovePassive()
        {
        }
        
        public override void DurationActivateEffect()
        {
        }
    }
}
