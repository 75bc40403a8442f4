using UnityEngine;

/// <summary>
/// A highlight (an HP bar outline or the screen-edge warning) that blinks on its widget: once for
/// a hit (Warning) or a recovery (Warning(1)), in its own colours for invincibility and poison,
/// or repeatedly for a number of seconds (WarningLoop, the running-out-of-time warning). Between
/// blinks it is invisible.
/// </summary>
public class WarningScript : MonoBehaviour
{
	/// <summary>
	/// The kind passed to Warning(int) for a recovery.
	/// </summary>
	const int RecoverWarning = 1;
	const float BlinkTime = 0.4f;

	public Color recoverColor = new Color(0.3f, 1f, 0.3f, 1f);
	public Color invincibilityColor = new Color(1f, 0.9f, 0.3f, 1f);
	public Color poisonColor = new Color(0.6f, 0.2f, 0.9f, 1f);

	private UIWidget widget;
	private Color defaultColor;
	private Color warnColor;
	private float blinkLeft;
	private float loopLeft;

	void Awake()
	{
		widget = GetComponent<UIWidget>();
		defaultColor = widget != null ? widget.color : Color.red;
		warnColor = defaultColor;
		SetAlpha(0f);
	}

	void Update()
	{
		if (loopLeft > 0f)
		{
			loopLeft -= Time.deltaTime;
			if (loopLeft <= 0f)
			{
				StopWarning();
				return;
			}
			// Blinks on and off once per BlinkTime while the loop lasts.
			SetAlpha(Mathf.PingPong(Time.time * 2f / BlinkTime, 1f));
		}
		else if (blinkLeft > 0f)
		{
			blinkLeft -= Time.deltaTime;
			SetAlpha(Mathf.Clamp01(blinkLeft / BlinkTime));
		}
	}

	/// <summary>
	/// One blink in the warning colour, or in the recovery colour for kind 1.
	/// </summary>
	public void Warning(int kind = 0)
	{
		Blink(kind == RecoverWarning ? recoverColor : warnColor);
	}

	public void WarningInvincibility()
	{
		Blink(invincibilityColor);
	}

	public void WarningPoison()
	{
		Blink(poisonColor);
	}

	/// <summary>
	/// Blinks again and again for sec seconds.
	/// </summary>
	public void WarningLoop(float sec)
	{
		SetColor(warnColor);
		loopLeft = sec;
	}

	public void StopWarning()
	{
		loopLeft = 0f;
		blinkLeft = 0f;
		SetAlpha(0f);
	}

	/// <summary>
	/// Back to the widget's own colour for the warning blinks.
	/// </summary>
	public void SetWarnSpriteColor()
	{
		warnColor = defaultColor;
	}

	/// <summary>
	/// Another colour for the warning blinks, e.g. white while the player is invincible.
	/// </summary>
	public void SetWarnSpriteColor(float r, float g, float b, float a)
	{
		warnColor = new Color(r, g, b, a);
	}

	void Blink(Color color)
	{
		// A running loop keeps going; a single blink would cut it short.
		if (loopLeft > 0f)
		{
			return;
		}
		SetColor(color);
		blinkLeft = BlinkTime;
		SetAlpha(1f);
	}

	void SetColor(Color color)
	{
		if (widget != null)
		{
			widget.color = new Color(color.r, color.g, color.b, widget.color.a);
		}
	}

	void SetAlpha(float alpha)
	{
		if (widget != null)
		{
			widget.alpha = alpha;
		}
	}
}
