/*
 * Runs a friend's flight and fall animation. The fall tweens stay off until FlightTweenEnd starts
 * them and stops the particles. FlightFallDownEnd hides the object and resets the tweens,
 * transforms and particles for the next use.
 */
using UnityEngine;

public class RaidFriendFlightMove : MonoBehaviour 
{
	public UILabel       nameLabel;
	public TweenPosition fallPosTween;
	public TweenScale    fallScaleTween;
	public TweenRotation fallRotationTween;
    public ParticleSystem particle;

	/// <summary>
	/// Each activation starts with the fall tweens reset and paused.
	/// </summary>
	void OnEnable()
	{
		fallPosTween        .Reset();
		fallPosTween        .enabled = false;
		fallScaleTween      .Reset();
		fallScaleTween      .enabled = false;
		fallRotationTween   .Reset();
		fallRotationTween   .enabled = false;
	}

	/// <summary>
	/// Formats the label as, for example, "Lv12 [name]".
	/// </summary>
	public void SetName(int lv , string name)
	{
        nameLabel.text = "Lv" + lv + " [" + name + "]";
	}

	void FlightTweenEnd()
	{
		fallPosTween        .enabled = true;
		fallScaleTween      .enabled = true;
		fallRotationTween   .enabled = true;

        particle.Stop();
	}

	/// <summary>
	/// Deactivates the object first, then restores the positions and scale so the next OnEnable
	/// starts from the origin.
	/// </summary>
	void FlightFallDownEnd()
	{
		gameObject.SetActive(false);

		fallPosTween        .Reset();
		fallScaleTween      .Reset();
		fallRotationTween   .Reset();

		fallPosTween.gameObject.transform.position   = new Vector3(0 , 0 , 0);
		fallScaleTween.gameObject.transform.localScale = new Vector3(1 , 1 , 1);

		particle.Play();
	}
}
