/*
 * Fills a skill detail popup for either a combat or a worker skill: name, common description, and
 * three grade rows (S, A, B) with the skill's own grade highlighted, plus combo count and cooldown
 * per grade for active combat skills. Show resets the icons first, then fills the fields, then
 * makes the popup visible, and hiding runs the onHidePopup callback. A combat skill with no gem
 * slot moves its icon, so Awake saves the original position for InitIcons to restore.
 */
using UnityEngine;
using Zenrilin.Model;

[AddComponentMenu("Zenrilin/Popup/SkillInfoPopup")]
public class SkillInfoPopup : MonoBehaviour {
	public GameObject window;

	public UILabel SkillName;

	public GameObject SkillDescS;
	public UILabel SkillDescSLabel;
	public UILabel skillPointS;
	public UILabel skillCooldownS;
	public GameObject SkillDescA;
	public UILabel SkillDescALabel;
	public UILabel skillPointA;
	public UILabel skillCooldownA;
	public GameObject SkillDescB;
	public UILabel SkillDescBLabel;
	public UILabel skillPointB;
	public UILabel skillCooldownB;
	public UILabel skillCommonDesc;
	public UILabel activePassive;
	
	public UISprite combatSkillIcon;
	public UISprite workerSkillIcon;
	
	public Color ActiveGradeColor;
	public Color InactiveGradeColor;
	
	public System.Action onHidePopup;

	/// <summary>
	/// Only hiding calls onHidePopup; showing never does.
	/// </summary>
	private bool Visible {
		get {
			return gameObject.activeSelf;
		}
		set {
			gameObject.SetActive(value);
			if (value == false && onHidePopup != null) {
				onHidePopup();
			}
		}
	}
	
	public GemObject gemObject;

	void Awake () {
		originCombatIconPos = combatSkillIcon.transform.localPosition;
	}
	
	void InitIcons () {
		if (combatSkillIcon != null) {
			combatSkillIcon.transform.localPosition = originCombatIconPos;
			combatSkillIcon.gameObject.SetActive(true);
		}
		if (workerSkillIcon != null) {
			workerSkillIcon.gameObject.SetActive(true);
		}
		if (gemObject != null) {
			gemObject.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Colors every label under the row, inactive ones included, as active or inactive, then sets
	/// the row's description; with ignoreGrade every row gets the inactive color.
	/// </summary>
	void SetSkillDesc (Transform transform, UILabel label, bool active, string desc) {
		foreach (UILabel l in transform.GetComponentsInChildren<UILabel>(true)) {
			l.color = active ? ActiveGradeColor : InactiveGradeColor;
		}
		
		label.text = desc;
	}
	
	void SetSkill (CombatSkill skill) {
		SkillName.text = skill.skillName;
		
		skillCommonDesc.text = skill.skillCommonDescription;
		
		activePassive.text = skill.SkillType == SkillType.ACTIVE ? "Active" : "Passive";
		
		// Only the row matching the skill's own grade can show the gem form. A gem of kind 10
		// shows requireComboCount followed by gemBonus inside an NGUI color tag, and a gem of kind
		// 9 does the same for coolTime with gemBonus at one decimal. Every other row shows that
		// grade's description value.
		if (skill.SkillType == SkillType.ACTIVE) {
			skillPointB.text = skill.SkillGrade == SkillGrade.B && skill.gem != null && skill.gem.gemKind == 10 ? skill.requireComboCount.ToString() + "[a4e12c](" + skill.gemBonus.ToString() + ")" : skill.requireComboCountDescriptionByB.ToString();
			skillPointA.text = skill.SkillGrade == SkillGrade.A && skill.gem != null && skill.gem.gemKind == 10 ? skill.requireComboCount.ToString() + "[a4e12c](" + skill.gemBonus.ToString() + ")" : skill.requireComboCountDescriptionByA.ToString();
			skillPointS.text = skill.SkillGrade == SkillGrade.S && skill.gem != null && skill.gem.gemKind == 10 ? skill.requireComboCount.ToString() + "[a4e12c](" + skill.gemBonus.ToString() + ")" : skill.requireComboCountDescriptionByS.ToString();
			
			skillCooldownB.text = skill.SkillGrade == SkillGrade.B && skill.gem != null && skill.gem.gemKind == 9 ? skill.coolTime.ToString() + "[a4e12c](" + skill.gemBonus.ToString("N1") + ")" : skill.coolTimeDescriptionByB.ToString();
			skillCooldownA.text = skill.SkillGrade == SkillGrade.A && skill.gem != null && skill.gem.gemKind == 9 ? skill.coolTime.ToString() + "[a4e12c](" + skill.gemBonus.ToString("N1") + ")" : skill.coolTimeDescriptionByA.ToString();
			skillCooldownS.text = skill.SkillGrade == SkillGrade.S && skill.gem != null && skill.gem.gemKind == 9 ? skill.coolTime.ToString() + "[a4e12c](" + skill.gemBonus.ToString("N1") + ")" : skill.coolTimeDescriptionByS.ToString();
		}
		else {
			skillPointB.text = "-";
			skillPointA.text = "-";
			skillPointS.text = "-";
			
			skillCooldownB.text = "-";
			skillCooldownA.text = "-";
			skillCooldownS.text = "-";
		}
		combatSkillIcon.spriteName = SpriteName.CombatSkillIcon(skill);
		combatSkillIcon.gameObject.SetActive(true);
		if (workerSkillIcon != null) {
			workerSkillIcon.gameObject.SetActive(false);
		}
		
		SetSkillDesc(SkillDescS.transform, SkillDescSLabel, skill.SkillGrade == SkillGrade.S && !skill.ignoreGrade, skill.skillDescriptionByS);
		SetSkillDesc(SkillDescA.transform, SkillDescALabel, skill.SkillGrade == SkillGrade.A && !skill.ignoreGrade, skill.skillDescriptionByA);
		SetSkillDesc(SkillDescB.transform, SkillDescBLabel, skill.SkillGrade == SkillGrade.B && !skill.ignoreGrade, skill.skillDescriptionByB);
		
		// A fitted gem is drawn; with no slot at all the gem widget is hidden and the icon moves
		// to y -66.45; an empty slot is drawn as a slot.
		if (skill.gem != null) {
			gemObject.SetGem(skill.gem, true);
		}
		else if (skill.gemSlotType == GemSlotType.NONE) {
			gemObject.gameObject.SetActive(false);
			combatSkillIcon.transform.localPosition = new Vector3(combatSkillIcon.transform.localPosition.x, -66.45f, combatSkillIcon.transform.localPosition.z);
		}
		else {
			gemObject.SetSlot (skill.gemSlotType, false);
		}
	}
	
	/// <summary>
	/// Worker skills show no active/passive text, no combo or cooldown values and no gem, and use
	/// the worker icon in place of the combat one.
	/// </summary>
	void SetSkill (WorkerSkill skill) {
		SkillName.text = skill.skillName;

		skillCommonDesc.text = skill.skillCommonDescription;
		
		activePassive.text = string.Empty;
		
		skillPointB.text = "-";
		skillPointA.text = "-";
		skillPointS.text = "-";
		
		skillCooldownB.text = "-";
		skillCooldownA.text = "-";
		skillCooldownS.text = "-";

		workerSkillIcon.spriteName = SpriteName.WorkerSkillIcon(skill);
		workerSkillIcon.gameObject.SetActive(true);
		
		combatSkillIcon.gameObject.SetActive(false);
		
		SetSkillDesc(SkillDescS.transform, SkillDescSLabel, skill.skillGrade == SkillGrade.S && !skill.ignoreGrade, skill.skillDescriptionByS);
		SetSkillDesc(SkillDescA.transform, SkillDescALabel, skill.skillGrade == SkillGrade.A && !skill.ignoreGrade, skill.skillDescriptionByA);
		SetSkillDesc(SkillDescB.transform, SkillDescBLabel, skill.skillGrade == SkillGrade.B && !skill.ignoreGrade, skill.skillDescriptionByB);

		gemObject.gameObject.SetActive(false);
	}

	public void Show (CombatSkill skill) {
		InitIcons();
		SetSkill(skill);
		
		Visible = true;
	}
	
	public void Show (WorkerSkill skill) {
		InitIcons();
		SetSkill(skill);
		
		Visible = true;
	}

	public void Hide () {
		Visible = false;
	}
	
	/// <summary>
	/// Set in Awake from the combat icon's starting position.
	/// </summary>
	Vector3 originCombatIconPos;
	/// <summary>
	/// Moves the whole window, not the icon, to the given local position.
	/// </summary>
	public void Reposition (Vector3 t) {
		window.transform.localPosition = t;
	}
}
