/*
 * Shows a Monster's name, stats and deck cost in labels, then puts its combat or worker skill,
 * chosen by monster type, into a shared skill panel. The monster is kept so the press and release
 * handlers on the skill area can open and close a SkillInfoPopup for that skill.
 */
using UnityEngine;
using Zenrilin.Model;

public class BottomMonsterInfoPanel : MonoBehaviour {

	public UILabel monsterName;
	public UILabel labelAP;
	public UILabel labelHP;
	public UILabel CritFactor;
	public UILabel CritRate;
	public UILabel Dilligency;
	public UILabel Cost;

	public BookMonsterInfoPanel.SkillPanel skillPanel;
    /// <summary>
    /// Last monster passed to Show and read by OnPressSkill, which does nothing until Show has run
    /// once.
    /// </summary>
    private Monster monsterGot;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void Show(Monster monster)
	{
        monsterGot = monster;
        monsterName.text = monster.monsterName;
		labelAP.text = string.Format("{0}", monster.monsterStat.attackPower);
		labelHP.text = string.Format("{0}", monster.monsterStat.hp);
		CritFactor.text = string.Format("{0}", monster.monsterStat.criticalAttackFactor);
		CritRate.text = string.Format("{0}", monster.monsterStat.criticalAttackRate);
		Dilligency.text = string.Format("{0}", monster.monsterStat.diligency);
		Cost.text = string.Format("{0}", monster.deckCost);

		
		
		// The panel is activated before the skill branch, so the early returns on a missing skill
		// still leave it visible.
		NGUITools.SetActive(gameObject, true);

        // Only COMBAT and WORKER types have a skill slot; any other type gets the empty skill
        // view.
        if(monster.monsterType == MonsterType.COMBAT)
        {
            if(monster.combatSkill == null)
            {
                skillPanel.ShowEmpty();
                return ;
            }
            else
            {
                skillPanel.Show(monster.combatSkill, true);
            }
        }
        else if (monster.monsterType == MonsterType.WORKER)
        {
            if (monster.workerSkill == null)
            {
                skillPanel.ShowEmpty();
                return;
            }
            else
            {
                skillPanel.Show(monster.workerSkill, true);
            }
        }
        else
        {
            skillPanel.ShowEmpty();
        }
	}
	
	public void Hide()
	{
		NGUITools.SetActive(gameObject, false);
	}

    private void OnPressSkill()
    {
        if (monsterGot == null)
            return;

        // combatSkill is checked first, so a monster holding both skills shows its combat skill
        // here whatever its type.
        if (monsterGot.combatSkill != null)
        {
            SkillInfoPopup popup = SceneManager.Instance.Popup<SkillInfoPopup>(typeof(SkillInfoPopup).Name);
            popup.Reposition(new Vector3(130f, -50f, 0));
            popup.Show(monsterGot.combatSkill);
        }
        else if (monsterGot.workerSkill != null)
        {
            SkillInfoPopup popup = SceneManager.Instance.Popup<SkillInfoPopup>(typeof(SkillInfoPopup).Name);
            popup.Reposition(new Vector3(130f, -50f, 0));
            popup.Show(monsterGot.workerSkill);
        }
    }

    /// <summary>
    /// Fetches the popup by the same type name as OnPressSkill and hides it.
    /// </summary>
    private void OnReleaseSkill()
    {
        SkillInfoPopup popup = SceneManager.Instance.Popup<SkillInfoPopup>(typeof(SkillInfoPopup).Name);
        popup.Hide();
    }
}
