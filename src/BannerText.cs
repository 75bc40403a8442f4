/*
 * Spells a message letter by letter and then destroys itself. ShowBanner clones the child named
 * "Letter" once per non-space character into the grid, with each label hidden and each tween
 * disabled. It then destroys the template and starts PlayAnimation. PlayAnimation reveals the
 * letters in turn. In the fail style it plays voice clips, fades "Child" objects and drops each
 * letter. Finally it invokes onFinishAnimation.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class BannerText : CommonPopup
{
	public ZenrilinUIGrid grid;
	public GameObject bgLayer;
	public Color failLabelColor;

	private string message;
	private GameObject letterPrefab;
	private bool fail;
	public float delay = 0.2f;

	public AudioClip failVoiceEffect1;
	public AudioClip failVoiceEffect2;
	public Action onFinishAnimation;

	void Awake() {
		this.grid.cellWidth = 50;
	}

	public void ShowBanner(string text, bool fail = false)
	{
		this.message = text;
		this.fail = fail;
		// The fail style hides the background layer.
		this.bgLayer.SetActive(!this.fail);

		if (this.letterPrefab == null) {
			Transform t = transform.FindChild("Letter");
			if (t == null)
				throw new UnityException ("Child object named 'Letter' must be exists.");
			this.letterPrefab = t.gameObject;
			this.letterPrefab.SetActive(false);
		}
		foreach (char c in this.message) {
			if(c == ' ')
				continue;
			var go = NGUITools.AddChild(this.grid.gameObject, this.letterPrefab);
			var label = go.GetComponentsInChildren<UILabel>(true)[0];
			var tw = go.GetComponentsInChildren<TweenScale>(true)[0];
			if (label == null || tw == null)
				throw new UnityException ("no child components.");
			label.gameObject.SetActive(false);
			label.text = c.ToString();
			tw.enabled = false;
			go.SetActive(true);
		}
		// The template is destroyed once the clones exist, so only the clones remain under the
		// grid.
		UnityEngine.Object.Destroy(this.letterPrefab);
		this.grid.Reposition();
		gameObject.SetActive(true);
		StartCoroutine(this.PlayAnimation());
	}

	private IEnumerator PlayAnimation()
	{
		if (fail && this.failVoiceEffect1 != null) {
			NGUITools.PlaySound(this.failVoiceEffect1);
		}
		for (int i = 0; i < this.grid.transform.childCount; i++) {
			GameObject go = this.grid.transform.GetChild(i).gameObject;
			UILabel label = go.GetComponentsInChildren<UILabel>(true)[0];
			UITweener tw = go.GetComponentsInChildren<TweenScale>(true)[0];
			if (label == null || tw == null)
				throw new UnityException ("no child components.");
			label.gameObject.SetActive(true);
			tw.Play(true);
			// A letter whose text is only whitespace, such as a tab, gets no pause before the next
			// one.
			if (!string.IsNullOrEmpty(label.text.Trim())) {
				// The configurable delay applies only in the "essenceDungeonIngame" scene;
				// elsewhere the pause is fixed at 0.15 seconds.
				yield return new WaitForSeconds(Application.loadedLevelName=="essenceDungeonIngame" ? this.delay : 0.15f);
			}
		}
		if (fail) {
			if (this.failVoiceEffect2 != null) {
				NGUITools.PlaySound(this.failVoiceEffect2);
			}
			for (int i = 0; i < this.transform.childCount; i++) {
				GameObject go = this.transform.GetChild(i).gameObject;
				if (go.name == "Child") {
					var twA = go.GetComponent<TweenAlpha>();
					twA.Play(true);
				}
			}
			for (int i = 0; i < this.grid.transform.childCount; i++) {
				GameObject go = this.grid.transform.GetChild(i).gameObject;
				TweenPosition tw = go.GetComponentsInChildren<TweenPosition>(true)[0];
				if (tw == null)
					throw new UnityException ("no child components.");
				// Each letter drops straight down: x and z stay where the grid placed it, and only
				// the tween's preset y target is used.
				tw.from = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y, go.transform.localPosition.z);
				tw.to = new Vector3(go.transform.localPosition.x, tw.to.y, go.transform.localPosition.z);
			
				tw.Play(true);
				yield return new WaitForSeconds(0.1f);
			}
			yield return new WaitForSeconds(1.0f);
		} else {
			// Banners that did not fail stay on screen for two seconds before the callback runs.
			yield return new WaitForSeconds(2.0f);
		}

		if (this.onFinishAnimation != null) {
			this.onFinishAnimation();
		}

		UnityEngine.Object.Destroy(this.gameObject);
		yield return null;
	}
}
