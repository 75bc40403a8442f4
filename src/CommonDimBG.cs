using Zenrilin;
using Zenrilin.Model;
using Zenrilin.Util;
using UnityEngine;

/// <summary>
/// Hides the dim background, fading it first when a TweenAlpha is present; without one it is
/// deactivated at once.
/// </summary>
public class CommonDimBG : MonoBehaviour {
	// Use this for initialization
	void Start () {}
	
	// Update is called once per frame
	void Update () {}
	
	public void Hide()
	{
		var tween = this.GetComponent<TweenAlpha>();
		if (tween != null) {
			tween.eventReceiver = this.gameObject;
			tween.callWhenFinished = "OnAnimationFinished";
			tween.enabled = true;
		}
		 else {
			 this.gameObject.SetActive (false);
		 }
	}
	
	public void OnAnimationFinished()
	{
		this.gameObject.SetActive (false);
	}
}
