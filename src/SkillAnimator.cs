using UnityEngine;

/// <summary>
/// Plays a skill effect on the tk2d sprite animator of its object. A one-shot clip removes the
/// effect when it ends; an effect with a start part (SetAnimationClipPtr) goes on to its looping
/// part (SetAnimationClipLoop) and stays until DestroyAnimator. The skills send these as messages
/// right after instantiating the effect.
/// </summary>
public class SkillAnimator : MonoBehaviour
{
	private tk2dSpriteAnimator animator;
	private string loopClip;
	private bool playingLoop;
	/// <summary>
	/// What the effect belongs to, e.g. "MONSTER" for effects placed on the enemy.
	/// </summary>
	private string animatorType;

	void Awake()
	{
		animator = GetComponent<tk2dSpriteAnimator>();
	}

	public void PlayAnimationClip(string clipName)
	{
		playingLoop = false;
		Play(clipName);
	}

	/// <summary>
	/// Plays the start part; the loop set with SetAnimationClipLoop follows it.
	/// </summary>
	public void SetAnimationClipPtr(string clipName)
	{
		playingLoop = false;
		Play(clipName);
	}

	public void SetAnimationClipLoop(string clipName)
	{
		loopClip = clipName;
	}

	public void SetAnimatorType(string type)
	{
		animatorType = type;
	}

	public void DestroyAnimator()
	{
		Destroy(gameObject);
	}

	void Play(string clipName)
	{
		if (animator == null)
		{
			return;
		}
		animator.AnimationCompleted = OnAnimationCompleted;
		animator.Play(clipName);
	}

	void OnAnimationCompleted(tk2dSpriteAnimator a, tk2dSpriteAnimationClip clip)
	{
		if (!string.IsNullOrEmpty(loopClip) && !playingLoop)
		{
			playingLoop = true;
			animator.Play(loopClip);
			return;
		}

		Destroy(gameObject);
	}
}
