/*
 * Displays one advice overlay. The smartAdvice setter fills the text and buttons, and ShowAdvice
 * activates the object and reports the display to the server. Update animates the dim background
 * over one second, driven by backgroundAnimation (1 fills in, -1 fills out, 0 is idle) and the
 * dTime deadline. CloseAdvice starts the fill-out, plays the alpha tween backwards, and on finish
 * notifies onCloseGameObject and destroys the object.
 */
using UnityEngine;
using Zenrilin.Util;
using Zenrilin.Support;
using Zenrilin.Model.SmartAdvice;

public class SmartAdviceGameObject : MonoBehaviour {

	public UILabel description;
	public UISprite dimBackground;
	public TweenAlpha tweenAlpha;
	public UIImageButton closeButton;
	public UIImageButton actionButton;
	public UILabel actionButtonLabel;
	public SceneManager sceneManager;

	private int backgroundAnimation;
	private float dTime;
	private SmartAdvice advice;

	public System.Action<SmartAdvice> onCloseGameObject;


	void Awake() {
		Vector3 pos = transform.localPosition;
		pos.z = -500;
		transform.localPosition = pos;
	}

	void OnEnable() {
		dimBackground.fillAmount = 0;
		backgroundAnimation = 1;
		dTime = Time.time + 1f;
	}

	void Update() {
		if(backgroundAnimation == 1) {
			// SmoothStep clamps t to 0–1, and t is the time left. With 1 s left the fill is 0, and
			// at the deadline it reaches 1 and the animation stops.
			dimBackground.fillAmount = Mathf.SmoothStep(1f, 0f, dTime - Time.time);
			if(dimBackground.fillAmount >= 1f) {
				backgroundAnimation = 0;
			}
		}
		else if(backgroundAnimation == -1) {
			// Here the ends are reversed, so the fill falls from 1 to 0 over the second after
			// CloseAdvice.
			dimBackground.fillAmount = Mathf.SmoothStep(0f, 1f, dTime - Time.time);
			if(dimBackground.fillAmount <= 0f) {
				backgroundAnimation = 0;
			}
		}
	}

	public SmartAdvice smartAdvice {
		get { return advice; }
		set {
			advice = value;

			description.text = Localization.Localize(advice.descriptionLocalizeKey);
			actionButtonLabel.text = Localization.Localize(advice.actionButtonLabelKey);
			// The action button is hidden when the type is NONE.
			actionButton.gameObject.SetActive(advice.buttonType != ButtonType.NONE);
			closeButton.gameObject.SetActive(advice.closeButton);
		}
	}


	public void ShowAdvice() {
		gameObject.SetActive(true);
		if(advice != null) {
			StartCoroutine(ApiRequestFactory.DisplayAdvice(advice.id).Send());
		}
	}

	public void CloseAdvice(bool resetParameter = true) {
		backgroundAnimation = -1;
		dTime = Time.time + 1f;

		if(resetParameter) {
			// A normal close clears the parameter. SEND_PARAMETER passes false, so
			// onCloseGameObject still receives it.
			advice.parameterObject = null;
		}

		tweenAlpha.onFinished = (tween) => {
			if(onCloseGameObject != null) {
				onCloseGameObject(advice);
			}
			Destroy(gameObject);
			Debug.Log("Closing Smart Advice");
		};
		tweenAlpha.Play(false);
	}

	void OnClickBackground() {
		CloseAdvice();
	}

	void OnClickClose() {
		CloseAdvice();
	}

	void OnClickAction() {
		if(advice == null)	return ;

		switch(advice.buttonType) {
			case ButtonType.MOVE_TO_SCENE:
				if(!string.IsNullOrEmpty(advice.actionScene)) {
					// actionScene is a space-separated path. For "A B C", A and B go into history
					// with the same parameter, and then the scene changes to C.
					string[] ss = advice.actionScene.Split(new char[]{' '}, System.StringSplitOptions.RemoveEmptyEntries);

					if(ss.Length > 1) {
						for(int i = 0;i < ss.Length - 1;i++) {
							//히스토리에 추가
							sceneManager.InsertHistory(ss[i], advice.parameterObject);
						}
					}

					sceneManager.GoToScene(ss[ss.Length - 1], advice.parameterObject);
				}
				break;
			case ButtonType.SEND_PARAMETER:
				CloseAdvice(false);
				break;
		}
	}
}
