using UnityEngine;

/// <summary>
/// Moves its UISlider from one value to another over a given time, e.g. the experience bar of
/// the result screen. wraps is the number of times the bar fills up and starts again from empty
/// on the way (1 on a level-up: from the old value to full, then from empty to the new value).
/// With jumpToStart the bar is set to the start value at once.
/// </summary>
public class CommonSliderEffect : MonoBehaviour
{
	private UISlider slider;
	private bool sliding;
	private float fromValue;
	private float toValue;
	private int wraps;
	private float duration;
	private float elapsed;

	void Awake()
	{
		slider = GetComponent<UISlider>();
	}

	public void StartSliding(float from, float to, float duration, int wraps, bool jumpToStart)
	{
		if (slider == null)
		{
			slider = GetComponent<UISlider>();
		}

		this.fromValue = from;
		this.toValue = to;
		this.duration = duration;
		this.wraps = Mathf.Max(0, wraps);
		elapsed = 0f;
		sliding = true;

		if (jumpToStart && slider != null)
		{
			slider.sliderValue = from;
		}
	}

	void Update()
	{
		if (!sliding || slider == null)
		{
			return;
		}

		elapsed += Time.deltaTime;
		float p = (duration <= 0f) ? 1f : Mathf.Clamp01(elapsed / duration);

		// The whole way is (to + wraps) - from in bar lengths; e.g. 0.8 to 0.3 with one wrap is 0.5.
		float position = Mathf.Lerp(fromValue, toValue + wraps, p);
		if (p >= 1f)
		{
			sliding = false;
			slider.sliderValue = toValue;
			return;
		}

		float shown = position - Mathf.Floor(position);
		// A full bar shows as full, not as empty, at the moment it wraps.
		if (shown == 0f && position > 0f)
		{
			shown = 1f;
		}
		slider.sliderValue = shown;
	}
}
