/*
 * Applies a long-life change to pads. Activate sets a player buff icon and the LongLifePad option,
 * then converts each live pad among the 24 slots. DeActivate clears the icon and option. Nothing
 * here converts pads created after Activate or turns converted pads back.
 */
using UnityEngine;

namespace Zenrilin.Ingame
{
	public class LongLifePad : ISkill
	{
		public LongLifePad() : base()
		{
			
		}
		
		public override void Init(CombatPlayManager gameManager, Zenrilin.Model.CombatSkill skill, int buttonSlot)
		{
			this.gameManager = gameManager;
			this.combatSkill = skill;
			this.standbyTime = 0.5f;
			this.iconSpriteName = "skill_icon_28";
			
			// Skill 68 gets its own icon, and GetDuration adds raid time for skill 68.
			if (combatSkill.skillNum == 68)
			{
				iconSpriteName = "skill_icon_44";
			}
			this.preEffect = false;
			gameManager.pauseSkillIcon[buttonSlot].transform.FindChild("Foreground").GetComponent<UISprite>().spriteName = iconSpriteName;
			gameManager.pauseSkillIcon[buttonSlot].transform.FindChild("Label").GetComponent<UILabel>().text = skill.requireComboCount.ToString();
			slotNum = buttonSlot;
			skillSortOrder = 28;

			active = false;
		}
		
		public override void Activate()
		{
			gameManager.playerBuffIconPanel.GetComponent<BuffIconManager>().SetBuffIcon(this);
			gameManager.SetSkillOption(GameManagerOptionEnum.LongLifePad.ToString());
			
			// Only pads that are live at the moment of activation are changed; dead slots are
			// skipped.
			for (int i = 0; i < 24; i++)
			{
				if (gameManager.padsList[i].IsLive())
				{
					gameManager.padsList[i].ChangePadToLongLife();
				}
			}
			
			active = true;
		}
		
			
		public override void DeActivate()
		{
			gameManager.playerBuffIconPanel.SendMessage("ResetBuffIcon", slotNum);
			gameManager.ReleaseSkillOption(GameManagerOptionEnum.LongLifePad.ToString());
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
