/*
 * A feed row that shows a comment, fades in, and fades out on a timer: after 5 seconds on the main
 * scene and after 2 seconds on other scenes. When the fade-out finishes it raises
 * OnFadeOutComplete, and it forwards clicks and drags to its events. Initialize must run after
 * Awake has cached the tween and collider.
 */
using UnityEngine;

public class SocialFeedItem : MonoBehaviour {

	public UILabel feedLabel;

	public event System.Action<SocialFeedItem> OnFadeOutComplete;
	public event System.Action OnDragStart;
	public event System.Action OnDragStop;
	public event System.Action<Zenrilin.Model.Feeds> OnClickFeedItem;

	TweenPosition tweenPosition;
	Zenrilin.Model.Feeds feed;
	bool visible = false;
	BoxCollider boxCollider;

	float itemHeight = 72;
	float fadeOutTime = 5;
	void Awake() {
		tweenPosition = GetComponent<TweenPosition>();
		boxCollider = GetComponent<BoxCollider>();
	}

	public void Initialize(Zenrilin.Model.Feeds f, UIDraggablePanel dragPanel) {
		feed = f;
		if (f.sceneType != Zenrilin.Model.SceneType.MAIN) {
			fadeOutTime = 2f;
		}
		feedLabel.text = feed.comment;

		UIDragPanelContents contents = GetComponent<UIDragPanelContents>();
		if (contents != null)
			contents.draggablePanel = dragPanel;

		gameObject.SetActive (true);
		FadeIn (false, 0.5f);
		Invoke ("FadeOut", fadeOutTime);
	}

	void StartAnimation() {
	}

	void OnClickItem() {
		if (OnClickFeedItem != null)
			OnClickFeedItem(feed);
	}

	void onDragStart() {
		if (OnDragStart != null)
			OnDragStart();
	}

	void onDragEnd() {
		if (OnDragStop != null)
			OnDragStop();
	}

	/// <summary>
	/// Restarts the countdown at a fixed 4 seconds, whatever delay Initialize chose.
	/// </summary>
	public void SetFadeOutTimer() {
		CancelInvoke("FadeOut");
		Invoke ("FadeOut", 4f);
	}

	public void FadeIn(bool instant = true, float duration = 0.3f) {
		// A pending FadeOut is cancelled so that an earlier timer cannot hide a row that is being
		// shown again.
		CancelInvoke("FadeOut");
		var alphas = GetComponentsInChildren<TweenAlpha>(true);
		for (int i = 0; i < alphas.Length; i++)
		{
			TweenAlpha a = alphas[i];
			// An instant fade starts at the target alpha, which is 0.6 for tweenGroup 1 and 1 for
			// other groups, so nothing visibly animates. Otherwise the fade starts from 0.
			a.from = instant ? a.tweenGroup == 1 ? 0.6f : 1 : 0;
			a.to = a.tweenGroup == 1 ? 0.6f : 1;
			a.duration = duration;
			a.Reset();
			a.Play(true);
		}
		
		if (boxCollider != null)
			boxCollider.enabled = true;
	}

	void FadeOut() {
		var alphas = GetComponentsInChildren<TweenAlpha>(true);
		var first = false;
		for (int i = 0; i < alphas.Length; i++)
		{
			TweenAlpha a = alphas[i];
			// Handlers from earlier fades are cleared, and only the first tween gets a new one, so
			// OnFadeOutComplete fires once per fade-out.
			a.onFinished = null;
			if (!first) {
				first = true;
				a.onFinished = tween => {
					if (OnFadeOutComplete != null)
						OnFadeOutComplete(this);
				};
			}

			a.from = a.tweenGroup == 1 ? 0.6f : 1;
			a.to = 0;
			a.duration = 0.5f;
			a.Reset();
			a.Play(true);
		}

		// With the collider off, a faded row no longer receives clicks or drags.
		if (boxCollider != null)
			boxCollider.enabled = false;
	}

	public void MoveDown() {
		Vector3 from = transform.localPosition;

		tweenPosition.from = from;

		// Moves one row height down, for example from y 0 to y -72 over 0.2 seconds.
		from.y -= itemHeight;
		tweenPosition.to = from;

		tweenPosition.duration = 0.2f;
		tweenPosition.Reset();
		tweenPosition.Play(true);
	}
}
