/*
 * Clears the pad board in two stages. PlayPreEffect spawns a BlackHole effect, shows the fade
 * panel, pauses monster movement, and saves then zeroes the background speed. Activate deletes
 * every live pad and restores that state. DeActivate restores it only while the pre-effect stage
 * is still active.
 */
using UnityEngine;

namespace Zenrilin.Ingame
{
	public class PadDelete : ISkill
	{
		/// <summary>
		/// Written by PlayPreEffect. Before that has run, restoring it sets the background speed to
		/// 0.
		/// </summary>
		private float originBgSpeed;
		
		public PadDelete() : base()
		{
			
		}
		
		public override void Init(CombatPlayManager gameManager, Zenrilin.Model.CombatSkill skill, int buttonSlot)
		{
			this.gameManager = gameManager;
			this.combatSkill = skill;
			this.standbyTime = 0.5f;
			this.iconSpriteName = "skill_icon_05";
			this.preEffect = true;
			gameManager.pauseSkillIcon[buttonSlot].transform.FindChild("Foreground").GetComponent<UISprite>().spriteName = iconSpriteName;
			gameManager.pauseSkillIcon[buttonSlot].transform.FindChild("Label").GetComponent<UILabel>().text = skill.requireComboCount.ToString();
			slotNum = buttonSlot;
			skillSound = (AudioClip)Resources.Load("Sound/CombatSE/SkillSE/se_skill_5");
			
			active = false;
			
			effectPrefab = (GameObject)gameManager.bundleSkill.Load("BlackHole", typeof(GameObject));
			skillSortOrder = 5;
		}
		
		public override void Activate()
		{
			for (int i = 0; i < 24; i++)
			{
				if (gameManager.padsList[i].IsLive())
				{
					gameManager.padsList[i].DeletePadSingle(true);
				}
			}
			
			gameManager.fadePanelForSkill.SetActive(false);
			gameManager.monsterMoveManager.pause = false;
			gameManager.bgSpeed = originBgSpeed;
			// Clearing active here makes a later DeActivate do nothing.
			active = false;
		}
			
			
		public override void DeActivate()
		{
			// The guard keeps DeActivate from restoring state that Activate has already restored.
			if (active)
			{
				gameManager.fadePanelForSkill.SetActive(false);
				gameManager.monsterMoveManager.pause = false;
				gameManager.bgSpeed = originBgSpeed;
				active = false;
			}
		}
		
		
		public override void DurationActivate()
		{
		}
		
		
		public override void PlayPreEffect()
		{
			GameObject skillEffect = (GameObject)MonoBehaviour.Instantiate(effectPrefab);
			skillEffect.transform.position = gameManager.padDisplayPanel.transform.position + new Vector3(0f, 0f, -0.1f);
			gameManager.fadePanelForSkill.SetActive(true);
			gameManager.monsterMoveManager.pause = true;
			// The speed is saved before being zeroed, so Activate or DeActivate can put it back.
			originBgSpeed = gameManager.bgSpeed;
			gameManager.bgSpeed = 0f;
			gameManager.skillNameEffectLabel.text = combatSkill.skillName;
			gameManager.skillNameEffect.SetActive(true);
			if (gameManager.configSFX)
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
