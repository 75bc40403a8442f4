using UnityEngine;
using Zenrilin.Ingame;

/// <summary>
/// One of the three skill buttons of the combat screen. It shows its skill's icon and cool-down;
/// a tap sends functionName to target (as UIButtonMessage does) when the skill is ready: not
/// cooling down, not paused, not passive and with enough skill points. Using a skill starts its
/// own cool-down and a shared or short global one on the other buttons.
/// </summary>
public class SkillButtonScript : MonoBehaviour
{
	/// <summary>
	/// The short wait the other buttons get after any skill is used.
	/// </summary>
	const float GlobalCoolTime = 1f;

	public UISprite icon;
	/// <summary>
	/// Covers the icon by the share of cool-down left (fillAmount).
	/// </summary>
	public UISprite coolMask;
	public UILabel coolLabel;
	/// <summary>
	/// Marks a passive skill that has been used up (e.g. Revive).
	/// </summary>
	public GameObject usedMark;

	public GameObject target;
	public string functionName;
	/// <summary>
	/// While set (the combat is paused), the cool-down does not run and taps are ignored.
	/// </summary>
	public bool pause;

	private ISkill skill;
	private float coolTime;
	private float coolTimeLeft;
	private bool disabled;

	public void Init(ISkill skill)
	{
		this.skill = skill;
		icon.spriteName = skill.GetIconSpriteName();
		disabled = false;
		ResetCoolTime();
		UsedMarkOff();
	}

	public void StartCool()
	{
		StartCool(skill.GetCoolTime());
	}

	public void StartCool(float sec)
	{
		coolTime = sec;
		coolTimeLeft = sec;
		UpdateView();
	}

	/// <summary>
	/// A longer cool-down already running is kept.
	/// </summary>
	public void StartGlobalCool()
	{
		if (coolTimeLeft < GlobalCoolTime)
		{
			StartCool(GlobalCoolTime);
		}
	}

	public void DecreaseCoolTime(float deltaTime)
	{
		disabled = false;
		if (!pause && coolTimeLeft > 0f)
		{
			coolTimeLeft = Mathf.Max(0f, coolTimeLeft - deltaTime);
		}
		UpdateView();
	}

	public void ResetCoolTime()
	{
		coolTimeLeft = 0f;
		UpdateView();
	}

	/// <summary>
	/// Outside the combat phase the button shows as covered and takes no taps.
	/// </summary>
	public void DisableButton()
	{
		disabled = true;
		UpdateView();
	}

	public void UsedMarkOn()
	{
		if (usedMark != null)
			usedMark.SetActive(true);
	}

	public void UsedMarkOff()
	{
		if (usedMark != null)
			usedMark.SetActive(false);
	}

	/// <summary>
	/// The combat tutorial makes the first button usable at once.
	/// </summary>
	public void TutorialButtonOn()
	{
		disabled = false;
		coolTimeLeft = 0f;
		if (collider != null)
			collider.enabled = true;
		UpdateView();
	}

	bool IsReady()
	{
		if (disabled || pause || coolTimeLeft > 0f || skill == null || skill.IsPassiveSkill())
		{
			return false;
		}
		return skill.gameManager == null || skill.gameManager.GetSkillPoint() >= skill.GetRequireComboCount();
	}

	void UpdateView()
	{
		if (coolMask != null)
			coolMask.fillAmount = disabled ? 1f : (coolTime > 0f ? coolTimeLeft / coolTime : 0f);
		if (coolLabel != null)
			coolLabel.text = (!disabled && coolTimeLeft > 0f) ? Mathf.CeilToInt(coolTimeLeft).ToString() : string.Empty;
	}

	void OnClick()
	{
		if (!IsReady() || target == null || string.IsNullOrEmpty(functionName))
		{
			return;
		}
		target.SendMessage(functionName, SendMessageOptions.DontRequireReceiver);
	}
}
