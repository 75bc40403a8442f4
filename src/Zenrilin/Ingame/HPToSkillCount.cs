/*
 * One-shot skill that trades HP for skill count. Activate damages the player by a share of current
 * HP, plays an effect over the pad panel, shows a floating "+N" label and adds a bonus set by
 * skill grade to the skill count. Active and the skill fade panel are switched on and back off
 * within the same call.
 */
using UnityEngine;

namespace Zenrilin.Ingame
{
	public class HPToSkillCount : ISkill {
		GameObject clonePreEffect;

		public HPToSkillCount()
		{}

		public override void Init(CombatPlayManager gameManager, Zenrilin.Model.CombatSkill skill, int buttonSlot)
		{
				this.gameManager = gameManager;
				combatSkill = skill;
				standbyTime = 0.5f;
				iconSpriteName = "skill_icon_26";
				preEffect = false;
				this.gameManager.pauseSkillIcon [buttonSlot].transform.FindChild ("Foreground").GetComponent<UISprite> ().spriteName = iconSpriteName;
				this.gameManager.pauseSkillIcon [buttonSlot].transform.FindChild ("Label").GetComponent<UILabel> ().text = skill.requireComboCount.ToString ();
				slotNum = buttonSlot;
				this.active = false;
				this.effectPrefab = (GameObject)this.gameManager.bundleSkill.Load("HPToSkillCount", typeof(GameObject));
				skillSortOrder = 26;
			
		}

		public override void Activate()
		{
				// buffEffectStat is negative, so negating it gives the share. For example, 400
				// current HP with buffEffectStat -0.25 deals (int)100.0 = 100 damage.
				gameManager.DamageToPlayer ((int)((float)gameManager.GetPlayerCombatStat ().GetCurrentHp (gameManager.integrity) * (float)(-combatSkill.buffEffectStat)));

				GameObject effect = (GameObject)Object.Instantiate(effectPrefab);
				effect.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
				effect.transform.position = gameManager.padDisplayPanel.transform.position + new Vector3(0, 0, -0.1f);
				effect.SendMessage("PlayAnimationClip","HPToSkillCount");
				gameManager.fadePanelForSkill.SetActive(true);
				
				active = true;


				int bonusScore = 0;
				// Grade B gives 30, A gives 50 and S gives 80. Any other grade leaves bonusScore
				// at 0, so the label reads "+0" and AddSkillCount gets 0.
				switch (combatSkill.skillGrade)
				{
						case "B": bonusScore = 30;break;
						case "A": bonusScore = 50;break;
						case "S": bonusScore = 80;break;
				}

				// The label effect is parented under padDisplayPanel, so the scale and translate
				// below apply in that panel's space.
				GameObject labelEffect = NGUITools.AddChild(gameManager.padDisplayPanel, (GameObject)Object.Instantiate((GameObject)Resources.Load("Ingame/Skill/HPToSkillCountEffectLabel")));

				labelEffect.transform.localScale = new Vector3 (30,30,30);

				// Shifted left, down and toward the camera from the panel origin.
				labelEffect.transform.Translate(-0.6f, -0.7f, -2f);
				labelEffect.SendMessage("SetLabelText", "+"+bonusScore.ToString());
			gameManager.skillPointHighlight.SetActive(true);
				gameManager.AddSkillCount (bonusScore);
				gameManager.fadePanelForSkill.SetActive(false);
				active=false;
		}
		
		public override void DeActivate()
		{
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
