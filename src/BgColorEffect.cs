using UnityEngine;

/// <summary>
/// Flashes the combat background (the widgets on this object and under it) from effectColor back
/// to their own colours while the combo is 50 or more. SetOriginColor takes the widgets' current
/// colours as their own, after the stage has set them (hard mode tints the background).
/// </summary>
public class BgColorEffect : MonoBehaviour
{
	const float EffectTime = 0.5f;

	public Color effectColor = new Color(1f, 0.6f, 0.6f, 1f);

	private UIWidget[] widgets = new UIWidget[0];
	private Color[] originColors = new Color[0];
	private float timeLeft;

	void Awake()
	{
		SetOriginColor();
	}

	void Update()
	{
		if (timeLeft <= 0f)
		{
			return;
		}

		timeLeft = Mathf.Max(0f, timeLeft - Time.deltaTime);
		for (int i = 0; i < widgets.Length; i++)
		{
			if (widgets[i] != null)
			{
				widgets[i].color = Color.Lerp(originColors[i], effectColor, timeLeft / EffectTime);
			}
		}
	}

	public void PlayColorEffect()
	{
		timeLeft = EffectTime;
	}

	public void SetOriginColor()
	{
		timeLeft = 0f;
		widgets = GetComponentsInChildren<UIWidget>(true);
		originColors = new Color[widgets.Length];
		for (int i = 0; i < widgets.Length; i++)
		{
			originColors[i] = widgets[i].color;
		}
	}
}
