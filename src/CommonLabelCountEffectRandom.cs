using UnityEngine;

/// <summary>
/// Rolls random numbers on its UILabel for a given time and then settles on the value, like a
/// slot machine, e.g. the bonus rates of the result screens ("+12.5%"). The shown number changes
/// every frameInterval frames; prefix and suffix go around it and decimals sets its places.
/// </summary>
public class CommonLabelCountEffectRandom : MonoBehaviour
{
	private UILabel label;
	private bool counting;
	private int frameInterval;
	private string prefix;
	private float value;
	private string suffix;
	private int decimals;
	private float duration;
	private float elapsed;
	private int frames;

	void Awake()
	{
		label = GetComponent<UILabel>();
	}

	public void StartLabelCounting(int frameInterval, string prefix, float value, string suffix, int decimals, float duration)
	{
		this.frameInterval = Mathf.Max(1, frameInterval);
		this.prefix = prefix ?? string.Empty;
		this.value = value;
		this.suffix = suffix ?? string.Empty;
		this.decimals = Mathf.Max(0, decimals);
		this.duration = duration;
		elapsed = 0f;
		frames = 0;
		counting = true;
		Show(0f);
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
			Show(value);
			return;
		}

		if (++frames % frameInterval == 0)
		{
			// Random numbers between zero and the final value.
			Show(Random.Range(Mathf.Min(0f, value), Mathf.Max(0f, value)));
		}
	}

	void Show(float shown)
	{
		if (label == null)
		{
			label = GetComponent<UILabel>();
		}
		if (label != null)
		{
			label.text = prefix + shown.ToString("F" + decimals) + suffix;
		}
	}
}
