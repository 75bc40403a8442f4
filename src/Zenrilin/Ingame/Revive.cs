/*
 * Sets up a one-time revive passive. If the manager's reviveUsed flag is clear, Init sets the
 * Revive option and a player buff icon; otherwise it marks the slot's button as used.
 * PlayPreEffect shows the fade panel, revive animation, skill name, sound and heal particles.
 * RemovePassive clears the icon and option. Activate and DeActivate are empty.
 */
using UnityEngine;

namespace Zenrilin.Ingame
{
	public class Revive : ISkill
	{
		public Revive() : base()
		{
			
		}
		
		public override void Init(CombatPlayManager gameManager, Zenrilin.Model.CombatSkill skill, int buttonSlot)
		{
			this.gameManager = gameManager;
			combatSkill = skill;
			standbyTime = 0.5f;
			iconSpriteName = "skill_icon_32";
			preEffect = true;
			this.gameManager.pauseSkillIcon[buttonSlot].transform.FindChild("Foreground").GetComponent<UISprite>().spriteName = iconSpriteName;
			this.gameManager.pauseSkillIcon[buttonSlot].transform.FindChild("Label").GetComponent<UILabel>().text = "P";
			slotNum = buttonSlot;
			skillSortOrder = 132;
			
			// The flag is checked only once, in Init. If reviveUsed is already true, the option is
			// never set and the button gets a used mark instead.
			if (!this.gameManager.reviveUsed)
			{
				this.gameManager.SetSkillOption(GameManagerOptionEnum.Revive.ToString());
				this.gameManager.playerBuffIconPanel.GetComponent<BuffIconManager>().SetBuffIcon(this);
			}
			else
			{
				this.gameManager.skillButtons[buttonSlot].GetComponent<SkillButtonScript>().UsedMarkOn();
			}
			
			skillSound = (AudioClip)Resources.Load("Sound/CombatSE/SkillSE/se_skill_32");
			active = false;
			
			effectPrefab = (GameObject)this.gameManager.bundleSkill.Load("Revive", typeof(GameObject));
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
			gameManager.fadePanelForSkill.SetActive(true);
			GameObject reviveEffect = (GameObject)MonoBehaviour.Instantiate(effectPrefab);
			// The effect is scaled to 0.4 and centered on the pad panel, with no z offset.
			reviveEffect.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
			reviveEffect.transform.position = gameManager.padDisplayPanel.transform.position;
			// The prefab must carry a SkillAnimator, because the GetComponent result is used
			// without a check.
			reviveEffect.GetComponent<SkillAnimator>().PlayAnimationClip("Revive");
			gameManager.skillNameEffectLabel.text = combatSkill.skillName;
			gameManager.skillNameEffect.SetActive(true);
			if (gameManager.configSFX)
			{
				AudioSource.PlayClipAtPoint(skillSound, gameManager.transform.position);
			}
			gameManager.playerHealParticle.Play();
		}
		
		public override void RemovePassive()
		{
			gameManager.playerBuffIconPanel.SendMessage("ResetBuffIcon", slotNum);
			gameManager.ReleaseSkillOption(GameManagerOptionEnum.Revive.ToString());
		}

		public override void DurationActivateEffect()
		{
			
		}	
	}
}
