/*
 * Adds a timed skill that strikes pads with lightning. Init must run first, because it stores the
 * manager, effect prefab and sound that the other methods use. Activate sets the "SummonLightning"
 * option and the buff icon, and DeActivate removes both. Each DurationActivate call clears one
 * random touchable pad with an effect and flashes the buff icon.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Model;

namespace Zenrilin.Ingame
{
	/// <summary>
	/// Lightning strikes a random touchable pad on every duration tick and clears it as if it had
	/// been tapped. While the "SummonLightning" option is set, missed touches are not charged.
	/// </summary>
	public class SummonLightning : ISkill
	{
		public SummonLightning() : base()
		{
			
		}
		
		public override void Init(CombatPlayManager gameManager, CombatSkill skill, int buttonSlot)
		{
			this.gameManager = gameManager;
			this.combatSkill = skill;
			skillActivateType = SkillActivateType.INVINCIBLE;
			this.standbyTime = 0.5f;
			this.iconSpriteName = "skill_icon_07";
			this.preEffect = false;
			gameManager.pauseSkillIcon[buttonSlot].transform.FindChild("Foreground").GetComponent<UISprite>().spriteName = iconSpriteName;
			// The pause-screen slot shows the combo count this skill needs.
			gameManager.pauseSkillIcon[buttonSlot].transform.FindChild("Label").GetComponent<UILabel>().text = skill.requireComboCount.ToString();
			slotNum = buttonSlot;
			skillSound = (AudioClip)Resources.Load("Sound/CombatSE/SkillSE/se_skill_7");
			
			// The skill stays inactive until Activate runs.
			active = false;
			
			effectPrefab = (GameObject)gameManager.bundleSkill.Load("SummonLightning", typeof(GameObject));
			skillSortOrder = 7;
		}
		
		public override void Activate()
		{
			gameManager.playerBuffIconPanel.GetComponent<BuffIconManager>().SetBuffIcon(this);
			gameManager.SetSkillOption("SummonLightning");
			gameManager.skillNameEffectLabel.text = combatSkill.skillName;
			gameManager.skillNameEffect.SetActive(true);
			active = true;
		}
		
		public override void DeActivate()
		{
			// The buff icon is reset by the slot that Init stored.
			gameManager.playerBuffIconPanel.SendMessage("ResetBuffIcon", slotNum);
			gameManager.ReleaseSkillOption("SummonLightning");
			active = false;
		}
		
		/// <summary>
		/// One strike: a tick with no touchable pad strikes nothing.
		/// </summary>
		public override void DurationActivate()
		{
			// Only live pads that are waiting for a touch can be struck.
			List<Pad> touchablePads = new List<Pad>();
			foreach (Pad pad in gameManager.padsList)
			{
				if (pad.IsLive() && pad.GetStatus() == PadStatus.POSSIBLE_TOUCH_DELAY)
				{
					touchablePads.Add(pad);
				}
			}
			if (touchablePads.Count == 0)
			{
				return;
			}
			
			// The integer Random.Range excludes its upper bound, so with 3 pads the index is 0, 1
			// or 2.
			Pad target = touchablePads[Random.Range(0, touchablePads.Count)];
			GameObject skillEffect = NGUITools.AddChild(gameManager.padDisplayPanel, effectPrefab);
			// The effect is placed before the pad is deleted, while the pad's position can still
			// be read.
			skillEffect.transform.localPosition = target.transform.localPosition;
			target.DeletePadByType();
			
			gameManager.playerBuffIconPanel.SendMessage("ActivateBuffIconEffect", iconSpriteName);
			if (gameManager.configSFX)
			{
				AudioSource.PlayClipAtPoint(skillSound, gameManager.transform.position);
			}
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
