/*
 * Follows the object tagged "monster", first pinned to it and later trailing it on a
 * SpringPosition whose pull and vertical offset are re-rolled at intervals. Start plays
 * "stunStart" on the BabyAnimator child, and BabyChangeAnimationEnd then switches it to "stun".
 * Pinning lasts until TweenEnd sets doSpring.
 */
using System;
using UnityEngine;
using Zenrilin.Ingame;
using Zenrilin.Model;

public class MonsterBaby : MonoBehaviour {
	
	public GameObject target;
	public SpringPosition	springPosition;
	public float xVal;
	public float yVal;
	private float yValRand;
	public float zVal;
	
	public int standardStrength;
	public int strengthVariation;
	public float changeStrengthTime;
	private float remainChangeStrengthTime;
	public bool doSpring;
	
	void Start () {
		springPosition.worldSpace = true;
		remainChangeStrengthTime = 0;
		yValRand = yVal;
		target = GameObject.FindWithTag("monster");
		
		base.gameObject.transform.FindChild("BabyAnimator").GetComponent<tk2dSpriteAnimator>().Play("stunStart");
		base.gameObject.transform.FindChild("BabyAnimator").GetComponent<tk2dSpriteAnimator>().AnimationCompleted = BabyChangeAnimationEnd;
	}
	
	void Update () {
		
		if(doSpring)
		{
			// The spring aims at the monster minus the offset; yValRand is the re-rolled y part,
			// not yVal itself.
			springPosition.target = target.transform.position - new Vector3(xVal,yValRand,zVal);
			if(!springPosition.enabled )
				springPosition.enabled = true;
			
			// The timer counts up to changeStrengthTime, then re-rolls and restarts at zero. With
			// standardStrength 10 and strengthVariation 3, strength lands in 7..13.
			if(changeStrengthTime>remainChangeStrengthTime)
			{
				remainChangeStrengthTime+=Time.deltaTime;
			}
			else {
				springPosition.strength = UnityEngine.Random.Range((float)(standardStrength - strengthVariation),(float)(standardStrength+strengthVariation));
				yValRand = UnityEngine.Random.Range(yVal - 0.05f, yVal+0.05f);
				remainChangeStrengthTime = 0;
			}
		}
		else
		{
			// Before spring mode the object is snapped onto the monster each frame.
			base.gameObject.transform.position = target.transform.position;
		}
	}
	
	public void TweenEnd(){
		springPosition.enabled = true;
		doSpring = true;
	}
	
	public void BabyChangeAnimationEnd(tk2dSpriteAnimator anim , tk2dSpriteAnimationClip clip)
	{
		// The callback is cleared first so the end of the "stun" clip does not call this method
		// again.
		anim.AnimationCompleted = null;
		anim.Play("stun");
	}
}
