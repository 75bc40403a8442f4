/*
 * Runs an invincibility buff. Init marks the skill type INVINCIBLE, binds the slot's AudioSource
 * to a non-looping clip and loads the effect prefab. Activate sets the player buff icon and the
 * Invincibility option, makes the warning sprite opaque white, shows the skill name and adds the
 * effect under the pad panel. DeActivate clears the icon and option and calls SetWarnSpriteColor
 * with no arguments. Skill 70 uses another icon.
 */
using UnityEngine;
using Zenrilin.Model;

namespace Zenrilin.Ingame
{
	public class Invincibility : ISkill
	{
		public Invincibility() : base()
		{
			
		}
		
		public override void Init(CombatPlayManager gameManager, CombatSkill skill, int buttonSlot)
		{
			this.gameManager = gameManager;
			this.combatSkill = skill;
			skillActivateType = global::Zenrilin.Model.SkillActivateType.INVINCIBLE;
			this.standbyTime = 0.5f;
			this.iconSpriteName = "skill_icon_15";

			if (combatSkill.skillNum == 70)
			{
				iconSpriteName = "skill_icon_46";
			}

			this.preEffect = false;
			gameManager.pauseSkillIcon[buttonSlot].transform.FindChild("Foreground").GetComponent<UISprite>().spriteName = iconSpriteName;
			gameManager.pauseSkillIcon[buttonSlot].transform.FindChild("Label").GetComponent<UILabel>().text = skill.requireComboCount.ToString();
			slotNum = buttonSlot;
			skillSound = (AudioClip)Resources.Load("Sound/CombatSE/SkillSE/se_skill_15");
			// Takes the manager's AudioSource at this slot index, so buttonSlot must be a valid
			// index into that array as well as into pauseSkillIcon.
			skillSoundSource = gameManager.skillSound[buttonSlot];
			skillSoundSource.clip = skillSound;
			skillSoundSource.loop = false;

			active = false;
			
			effectPrefab = (GameObject)gameManager.bundleSkill.Load("Invincibility", typeof(GameObject));
			skillSortOrder = 15;
		}
		
		public override void Activate()
		{
			gameManager.playerBuffIconPanel.GetComponent<BuffIconManager>().SetBuffIcon(this);
			gameManager.SetSkillOption(GameManagerOptionEnum.Invincibility.ToString());
			// DeActivate calls SetWarnSpriteColor with no arguments as the counterpart to this
			// explicit white color.
			gameManager.warningSprite.SetWarnSpriteColor(1f, 1f, 1f, 1f);
			
			if (gameManager.configSFX)
			{
				skillSoundSource.Play();	
			}
			gameManager.skillNameEffectLabel.text = combatSkill.skillName;
			gameManager.skillNameEffect.SetActive(true);

			// AddChild parents the effect to the pad panel. The next line offsets it by -0.1 on z
			// from the panel's position.
			GameObject skillEffect = NGUITools.AddChild(gameManager.padDisplayPanel, this.effectPrefab);
			skillEffect.transform.position = gameManager.padDisplayPanel.transform.position + new Vector3(0f, 0f, -0.1f);

			active = true;
		}
			
			
		public override void DeActivate()
		{
			gameManager.playerBuffIconPanel.SendMessage("ResetBuffIcon", slotNum);
			gameManager.ReleaseSkillOption(GameManagerOptionEnum.Invincibility.ToString());
			gameManager.warningSprite.SetWarnSpriteColor();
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
