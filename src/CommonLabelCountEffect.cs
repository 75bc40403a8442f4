using UnityEngine;

/// <summary>
/// Counts the number on its UILabel up (or down) to a target over a given time, e.g. the
/// experience and score totals of the result screens. With notify set, it sends CountSoundOff
/// up the hierarchy when the count ends, so the owner can stop the counting sound or go on.
/// </summary>
public class CommonLabelCountEffect : MonoBehaviour
{
	private UILabel label;
	private bool counting;
	private bool notify;
	private int fromValue;
	private int toValue;
	private float duration;
	private float elapsed;

	void Awake()
	{
		label = GetComponent<UILabel>();
	}

	public void StartLabelCounting(bool notify, int target, int from, float duration)
	{
		this.notify = notify;
		this.fromValue = from;
		this.toValue = target;
		this.duration = duration;
		elapsed = 0f;
		counting = true;
		Show(from);
	}

	/// <summary>
	/// Shows the value at once and stops a count in progress.
	/// </summary>
	public void SetValue(int value)
	{
		counting = false;
		Show(value);
	}

	void Update()
	{
		if (!counting)
		{
			return;
		}

		elapsed += Time.deltaTime;
		if (duration <= 0f || elapsed >= duration)
		{
			counting = false;
			Show(toValue);
			if (notify)
			{
				SendMessageUpwards("CountSoundOff", SendMessageOptions.DontRequireReceiver);
			}
			return;
		}

		Show(Mathf.RoundToInt(Mathf.Lerp(fromValue, toValue, elapsed / duration)));
	}

	void Show(int value)
	{
		if (label == null)
		{
			label = GetComponent<UILabel>();
		}
		if (label != null)
		{
			label.text = value.ToString("N0");
		}
	}
}
