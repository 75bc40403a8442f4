using UnityEngine;

/// <summary>
/// Flashes the combo bonus gauge when a combo step gives skill points (5, 10, 15, …): the
/// tweens on it and its children play again from the start.
/// </summary>
public class ComboBonusHighlight : MonoBehaviour
{
	public void Highlighting()
	{
		gameObject.SetActive(true);

		foreach (UITweener tween in GetComponentsInChildren<UITweener>(true))
		{
			tween.Reset();
			tween.Play(true);
		}
	}
}
