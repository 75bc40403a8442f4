using UnityEngine;
using Zenrilin.Model;

namespace Zenrilin.Ingame
{
	/// <summary>
	/// Touch-enchant buff: while the "TouchMaster" option is set, a tap clears the live pads
	/// around the touched pad (CombatPlayManager.TouchMasterActivate, which also plays this
	/// skill's sound). Skill 61 shares this class and only changes the icon.
	/// </summary>
	public class TouchMaster : ISkill
	{
		public TouchMaster() : base()
		{
			
		}
		
		public override void Init(CombatPlayManager gameManager, CombatSkill skill, int buttonSlot)
		{
			this.gameManager = gameManager;
			this.combatSkill = skill;
			skillActivateType = SkillActivateType.TOUCH_ENCHANT;
			this.standbyTime = 0.5f;
			this.iconSpriteName = "skill_icon_06";
			if (combatSkill.skillNum == 61)
			{
				iconSpriteName = "skill_icon_37";
			}
			this.preEffect = false;
			gameManager.pauseSkillIcon[buttonSlot].transform.FindChild("Foreground").GetComponent<UISprite>().spriteName = iconSpriteName;
			gameManager.pauseSkillIcon[buttonSlot].transform.FindChild("Label").GetComponent<UILabel>().text = skill.requireComboCount.ToString();
			slotNum = buttonSlot;
			skillSound = (AudioClip)Resources.Load("Sound/CombatSE/SkillSE/se_skill_6");
			
			active = false;
			skillSortOrder = 6;
		}
		
		public override void Activate()
		{
			gameManager.playerBuffIconPanel.GetComponent<BuffIconManager>().SetBuffIcon(this);
			gameManager.SetSkillOption("TouchMaster");
			gameManager.skillNameEffectLabel.text = combatSkill.skillName;
			gameManager.skillNameEffect.SetActive(true);
			active = true;
		}
		
		public override void DeActivate()
		{
			gameManager.playerBuffIconPanel.SendMessage("ResetBuffIcon", slotNum);
			gameManager.ReleaseSkillOption("TouchMaster");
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
