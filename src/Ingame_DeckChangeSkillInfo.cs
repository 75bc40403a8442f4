/*
 * Fills one skill row in the deck-change panel. It shows either a combat skill's icon, cost, name
 * and grade-specific description, or the empty-skill state from NoneSkill.
 */
using UnityEngine;
using Zenrilin.Model;

public class Ingame_DeckChangeSkillInfo : MonoBehaviour
{
    public UISprite iconSprite;
    public UILabel costLabel;
    public UILabel skillNameLabel;
    public UILabel skillDetailLabel;
    public GameObject noSkillLabel;

    public void SetSkill(CombatSkill skill)
    {
        skillNameLabel.gameObject.SetActive(true);
        skillNameLabel.text = skill.skillName.ToString();
        iconSprite.spriteName = SpriteName.CombatSkillIcon(skill);
        // Passive skills show P instead of a combo count.
        costLabel.text = skill.SkillType == SkillType.PASSIVE ? "P" : skill.requireComboCount.ToString();
        skillDetailLabel.gameObject.SetActive(true);

        // Grades other than S, A and B leave the description label with whatever text it had
        // before.
        switch (skill.SkillGrade)
        {
            case SkillGrade.S:
                skillDetailLabel.text = skill.skillDescriptionByS;
                break;
            case SkillGrade.A:
                skillDetailLabel.text = skill.skillDescriptionByA;
                break;
            case SkillGrade.B:
                skillDetailLabel.text = skill.skillDescriptionByB;
                break;
        }
        noSkillLabel.SetActive(false);
    }

    /// <summary>
    /// Hides the name and description, shows the no-skill label, clears the cost and switches the
    /// icon to the empty sprite.
    /// </summary>
    public void NoneSkill()
    {
        skillNameLabel.gameObject.SetActive(false);
        skillDetailLabel.gameObject.SetActive(false);
        noSkillLabel.SetActive(true);
        costLabel.text = string.Empty;
        iconSprite.spriteName = "noneSkill";
    }
}
