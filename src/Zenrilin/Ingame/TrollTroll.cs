using UnityEngine;
using Zenrilin.Model;

namespace Zenrilin.Ingame
{
	/// <summary>
	/// Player heal over time: each duration tick heals buffEffectStat as a fraction of max HP,
	/// capped at max HP, and the last tick may be scaled (IsGemBonusLastTic). Skills 58, 59 and
	/// 65 share this class; 65 only changes the icon.
	/// </summary>
	public class TrollTroll : ISkill
	{
		public TrollTroll() : base()
		{
			
		}
		
		public override void Init(CombatPlayManager gameManager, CombatSkill skill, int buttonSlot)
		{
			this.gameManager = gameManager;
			this.combatSkill = skill;
			this.standbyTime = 0.5f;
			this.iconSpriteName = "skill_icon_35";
			if (combatSkill.skillNum == 65)
			{
				iconSpriteName = "skill_icon_41";
			}
			this.preEffect = false;
			gameManager.pauseSkillIcon[buttonSlot].transform.FindChild("Foreground").GetComponent<UISprite>().spriteName = iconSpriteName;
			gameManager.pauseSkillIcon[buttonSlot].transform.FindChild("Label").GetComponent<UILabel>().text = skill.requireComboCount.ToString();
			slotNum = buttonSlot;
			skillSound = (AudioClip)Resources.Load("Sound/CombatSE/SkillSE/se_skill_30_short");
			
			active = false;
			skillSortOrder = 35;
		}
		
		public override void Activate()
		{
			gameManager.playerBuffIconPanel.GetComponent<BuffIconManager>().SetBuffIcon(this);
			gameManager.skillNameEffectLabel.text = combatSkill.skillName;
			gameManager.skillNameEffect.SetActive(true);
			active = true;
		}
		
		public override void DeActivate()
		{
			gameManager.playerBuffIconPanel.SendMessage("ResetBuffIcon", slotNum);
			active = false;
		}
		
		public override void DurationActivate()
		{
			HealPlayer(1f);
		}

		/// <summary>
		/// Last tick scaled by multiply: 2 x 0.05 of max 1000 heals 100.
		/// </summary>
		public override void DurationActivateLastTic(float multiply)
		{
			HealPlayer(multiply);
		}

		/// <summary>
		/// Heals the full amount only if the result stays below max HP; otherwise fills up to
		/// max, and the label shows what was really gained.
		/// </summary>
		private void HealPlayer(float multiply)
		{
			PlayerCombatStat stat = gameManager.GetPlayerCombatStat();
			int recoveryAmount = (int)(multiply * (float)combatSkill.buffEffectStat * stat.GetMaxHp());
			if (stat.GetCurrentHp(gameManager.integrity) + recoveryAmount < stat.GetMaxHp())
			{
				stat.SetCurrentHp(gameManager.integrity, stat.GetCurrentHp(gameManager.integrity) + recoveryAmount);
			}
			else
			{
				recoveryAmount = stat.GetMaxHp() - stat.GetCurrentHp(gameManager.integrity);
				stat.SetCurrentHp(gameManager.integrity, stat.GetMaxHp());
			}

			gameManager.playerHpEffect.GetComponent<PlayerHpEffectManager>().SendMessage("CreateLabelEffect", "+" + recoveryAmount.ToString());
			gameManager.ShowPlayerHpLabel();
			gameManager.playerHpBarHighLight.Warning(1);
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
