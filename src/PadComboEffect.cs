using UnityEngine;

/// <summary>
/// The combo count that pops up where a pad broke once the combo reaches 30. PadEffectManager
/// keeps a few of them and places one before Show; each shows the count, fades and hides again.
/// </summary>
public class PadComboEffect : MonoBehaviour
{
	const float ShowTime = 0.6f;

	private UILabel label;
	private float timeLeft;

	void Awake()
	{
		UILabel[] labels = GetComponentsInChildren<UILabel>(true);
		label = labels.Length > 0 ? labels[0] : null;
	}

	public void Show(CombatPlayManager gameManager)
	{
		if (label != null)
		{
			label.text = gameManager.GetComboCount().ToString();
			label.alpha = 1f;
		}

		TweenScale tween = GetComponent<TweenScale>();
		if (tween != null)
		{
			tween.Reset();
			tween.Play(true);
		}

		timeLeft = ShowTime;
		gameObject.SetActive(true);
	}

	void Update()
	{
		timeLeft -= Time.deltaTime;
		if (label != null)
		{
			label.alpha = Mathf.Clamp01(timeLeft / ShowTime);
		}
		if (timeLeft <= 0f)
		{
			gameObject.SetActive(false);
		}
	}
}
