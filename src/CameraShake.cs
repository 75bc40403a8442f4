using UnityEngine;

/// <summary>
/// Shakes the combat camera around its resting position: briefly on a hit (Shaking), harder on a
/// critical hit (Critical). The shake holds still while the combat is paused.
/// </summary>
public class CameraShake : MonoBehaviour
{
	const float ShakeTime = 0.2f;
	const float ShakeAmount = 0.02f;
	const float CriticalTime = 0.4f;
	const float CriticalAmount = 0.05f;

	/// <summary>
	/// The resting position the shake moves around and returns to.
	/// </summary>
	public Vector3 originPosition;

	private float duration;
	private float timeLeft;
	private float amount;
	private bool paused;

	void Awake()
	{
		originPosition = transform.localPosition;
	}

	void Update()
	{
		if (paused || timeLeft <= 0f)
		{
			return;
		}

		timeLeft -= Time.deltaTime;
		if (timeLeft <= 0f)
		{
			transform.localPosition = originPosition;
			return;
		}

		// The shake dies down linearly over its time.
		float strength = amount * (timeLeft / duration);
		transform.localPosition = originPosition + new Vector3(Random.Range(-strength, strength), Random.Range(-strength, strength), 0f);
	}

	public void Shaking()
	{
		Shake(ShakeTime, ShakeAmount);
	}

	public void Critical()
	{
		Shake(CriticalTime, CriticalAmount);
	}

	public void Pause()
	{
		paused = true;
	}

	public void Resume()
	{
		paused = false;
	}

	/// <summary>
	/// Stops any shake and puts the camera at pos, which becomes its resting position.
	/// </summary>
	public void SetOriginPosition(Vector3 pos)
	{
		originPosition = pos;
		timeLeft = 0f;
		transform.localPosition = pos;
	}

	void Shake(float time, float strength)
	{
		// A weaker shake does not cut a stronger one short.
		if (timeLeft > 0f && amount > strength)
		{
			return;
		}
		duration = time;
		timeLeft = time;
		amount = strength;
	}
}
