/*
 * Shows a one-shot essence-missile break animation that turns toward the 3D camera each frame and
 * hides itself when the clip completes.
 */
using UnityEngine;

public class MissileBreakAnimator : MonoBehaviour {

	// Update is called once per frame
	void Update () {
		gameObject.transform.LookAt(GameObject.FindWithTag("3DCamera").transform.position);
	}
	
	public void Play()
	{
		gameObject.SetActive(true);
		gameObject.GetComponent<tk2dSpriteAnimator>().PlayFromFrame("EssenceMissileBreak", 0);
		// Delegates for the same method on the same object compare equal, so the handler is
		// assigned only when it is not already AnimationEnd.
		if(gameObject.GetComponent<tk2dSpriteAnimator>().AnimationCompleted != new System.Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip>(AnimationEnd))
			gameObject.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = AnimationEnd;
	}
	
	public void AnimationEnd(tk2dSpriteAnimator anim, tk2dSpriteAnimationClip clip)
	{
		gameObject.GetComponent<tk2dSpriteAnimator>().AnimationCompleted = null;
		gameObject.SetActive(false);
	}
	
	public void Pause()
	{
		gameObject.GetComponent<tk2dSpriteAnimator>().Pause();
	}
	public void Resume()
	{
		gameObject.GetComponent<tk2dSpriteAnimator>().Resume();
	}
}
