/*
 * Runs a pad lightning buff marked INVINCIBLE. Activate sets the player buff icon and the
 * PadLightning option, shows the fade panel, spawns the lightning effect at the pad panel and
 * starts a looping sound. DeActivate clears the icon, hides the panel, releases the option, stops
 * the sound and destroys the effect.
 */
using UnityEngine;

namespace Zenrilin.Ingame
{
	public class PadLightning : ISkill
	{
		private GameObject cloneSkillAnimator;
		
		public PadLightning() : base()
		{
			
		}
		
		public override void Init(CombatPlayManager gameManager, Zenrilin.Model.CombatSkill skill, int buttonSlot)
		{
			this.gameManager = gameManager;
			this.combatSkill = skill;
			skillActivateType = global::Zenrilin.Model.SkillActivateType.INVINCIBLE;
			this.standbyTime = 0.5f;
			this.iconSpriteName = "skill_icon_13";
			this.preEffect = false;
			gameManager.pauseSkillIcon[buttonSlot].transform.FindChild("Foreground").GetComponent<UISprite>().spriteName = iconSpriteName;
			gameManager.pauseSkillIcon[buttonSlot].transform.FindChild("Label").GetComponent<UILabel>().text = skill.requireComboCount.ToString();
			slotNum = buttonSlot;
			skillSound = (AudioClip)Resources.Load("Sound/CombatSE/SkillSE/se_skill_13");
			skillSoundSource = gameManager.skillSound[buttonSlot];
			skillSoundSource.clip = skillSound;
			// The sound loops, so it keeps playing from Activate until DeActivate calls Stop.
			skillSoundSource.loop = true;
			
			active = false;
			
			effectPrefab = (GameObject)gameManager.bundleSkill.Load("PadLightning", typeof(GameObject));
			skillSortOrder = 13;
		}
		
		public override void Activate()
		{
			gameManager.playerBuffIconPanel.GetComponent<BuffIconManager>().SetBuffIcon(this);
			gameManager.SetSkillOption(GameManagerOptionEnum.PadLightning.ToString());
			gameManager.fadePanelForSkill.SetActive(true);
			
			// The instance is kept in a field because DeActivate destroys it through this
			// reference.
			this.cloneSkillAnimator = (GameObject)MonoBehaviour.Instantiate(effectPrefab);
			// This effect is offset +0.5 on z from the pad panel; the other skills here use
			// negative offsets.
			this.cloneSkillAnimator.transform.position = gameManager.padDisplayPanel.transform.position + new Vector3(0, 0f, 0.5f);
			if (gameManager.configSFX)
			{
				skillSoundSource.Play();	
			}
			active = true;
		}
		
			
		public override void DeActivate()
		{
			gameManager.playerBuffIconPanel.SendMessage("ResetBuffIcon", slotNum);
			gameManager.fadePanelForSkill.SetActive(false);
			gameManager.ReleaseSkillOption(GameManagerOptionEnum.PadLightning.ToString());
			// Stop runs under the same configSFX check that guards Play in Activate.
			if (gameManager.configSFX)
			{
				skillSoundSource.Stop();	
			}
			MonoBehaviour.Destroy(cloneSkillAnimator);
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
