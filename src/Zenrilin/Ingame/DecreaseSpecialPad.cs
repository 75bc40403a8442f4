/*
 * Activate shows the buff icon, sets the "DecreaseSpecialPad" option, and converts every live
 * special pad to a normal one, leaving CLEAR pads alone. DeActivate clears the icon and releases
 * the option.
 */
using UnityEngine;

namespace Zenrilin.Ingame {
	public class DecreaseSpecialPad : ISkill {

           	public DecreaseSpecialPad()
		{
				
		}
		
		public override void Init(CombatPlayManager gameManager, Zenrilin.Model.CombatSkill skill, int buttonSlot)
		{
				this.gameManager = gameManager;
				combatSkill = skill;
				standbyTime = 0.5f;
				iconSpriteName = "skill_icon_24";
				preEffect = false;
				this.gameManager.pauseSkillIcon [buttonSlot].transform.FindChild ("Foreground").GetComponent<UISprite> ().spriteName = iconSpriteName;
				this.gameManager.pauseSkillIcon [buttonSlot].transform.FindChild ("Label").GetComponent<UILabel> ().text = skill.requireComboCount.ToString ();
				slotNum = buttonSlot;
				skillSound = Resources.Load("Sound/CombatSE/SkillSE/se_skill_24") as AudioClip;
				skillSortOrder = 24;
				active = false;
		}

		public override void Activate()
		{
				gameManager.playerBuffIconPanel.GetComponent<BuffIconManager>().SetBuffIcon(this);
				gameManager.SetSkillOption("DecreaseSpecialPad");

				// Walks exactly the first 24 entries of padsList, so the list must hold at least
				// 24 pads.
				for(int i =0;i<24;i++)
				{
						if (gameManager.padsList [i].IsLive ()) 
						{
								// CLEAR pads are skipped, so they keep their type.
								if(KeypadInputManager.Pad.CLEAR != gameManager.padsList [i].padType)
								{
										gameManager.padsList [i].ChangeSpecialToNomal ();
								}
						}
				}

				active = true;
		}

		public override void DeActivate()
		{
				gameManager.playerBuffIconPanel.SendMessage("ResetBuffIcon",slotNum);
				// Only the option and the icon are undone; pads converted in Activate are not
				// changed back.
				gameManager.ReleaseSkillOption("DecreaseSpecialPad");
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

                public override void DurationActivateEffect ()
                {
                }
	}
}
