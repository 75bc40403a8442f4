using UnityEngine;

/// <summary>
/// On the in-game label prefabs ("Ingame/Prefab/DamageLabel", "Ingame/Skill/HPToSkillCountEffectLabel"):
/// takes the text that the combat code sends by name (SetLabelText) onto its UILabel.
/// </summary>
public class DamageLabel : MonoBehaviour
{
	public void SetLabelText(string text)
	{
		GetComponent<UILabel>().text = text;
	}
}
