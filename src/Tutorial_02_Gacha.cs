/*
 * Runs the gacha-screen tutorial as one coroutine. It plays dialog, shows a gacha button, signals
 * two banner steps to listeners through events, and runs a quiz. It then saves YARD tutorial
 * status on the server, fades out and returns to the main scene. Each pause uses the waiting flag,
 * which button handlers or an outside call to Proceed clear.
 */
using UnityEngine;
using System.Collections;
using System;
using Zenrilin.Support;
using Zenrilin.Model;

public class Tutorial_02_Gacha : Tutorial {

	public GameObject dialogLayer;
	public UILabel dialogLabel;
	public string[] dialog1;

	public GameObject gachaButton;


	public GameObject bannerButton;

	public event EventHandler OnClickTutorialBanner1;
	public event EventHandler OnClickTutorialBanner2;
	public string[] dialog2;
	public GameObject quizBackground;

	public GameObject quizLayer;
	public GameObject[] quizzes;

	public GameObject objectO;
	public GameObject objectX;

	public string[] dialog3;
	public string[] dialog4;

	public GameObject fadeOut;

	bool waiting;

	void Awake()
	{
		dialogLayer.SetActive (false);
		gachaButton.SetActive (false);
		bannerButton.SetActive (false);
		quizBackground.SetActive (false);
		quizLayer.SetActive (false);
		fadeOut.SetActive (false);
		foreach (GameObject go in quizzes)
			go.SetActive (false);


		objectO.SetActive (false);
		objectX.SetActive (false);
	}

	public override void Play()
	{
		base.Play();
		this.gameObject.SetActive(true);

		StartCoroutine (PlayTutorial02 ());
	}

	IEnumerator PlayTutorial02()
	{
		yield return StartCoroutine (PlayDialog (dialogLayer, dialogLabel, dialog1));
		gachaButton.SetActive (true);
		waiting = true;
		while(waiting)
		{
			yield return null;
		}
		
		gachaButton.SetActive (false);
		// Both banner events must have a subscriber by this point, since they are raised without a
		// null check.
		OnClickTutorialBanner1 (this, EventArgs.Empty);
		bannerButton.SetActive (true);

		waiting = true;
		while(waiting)
		{
			yield return null;
		}
		bannerButton.SetActive (false);
		OnClickTutorialBanner2 (this, EventArgs.Empty);
		// No button here ends this wait; it stays until Proceed or OnClickPhone1 clears waiting.
		waiting = true;

		while(waiting)
		{
			yield return null;
		}
		yield return StartCoroutine (PlayDialog (dialogLayer, dialogLabel, dialog2));
		quizBackground.SetActive (true);
		yield return StartCoroutine (PlayDialog (dialogLayer, dialogLabel, dialog3));
		yield return StartCoroutine (PlayQuiz ());
		yield return StartCoroutine (PlayDialog (dialogLayer, dialogLabel, dialog4));
		yield return StartCoroutine (ApiRequestFactory.TutorialStatus (TutorialStatus.YARD).Send<object>());
		fadeOut.SetActive (true);
		yield return new WaitForSeconds (0.5f);
		SceneManager.Instance.GoToScene("main");
	}

	IEnumerator PlayQuiz()
	{
		quizLayer.SetActive (true);

		// Quizzes are shown one at a time with the O and X tweens replayed, and each stays until
		// OnClickO clears waiting; pressing X only moves it forward and back.
		foreach (GameObject go in quizzes) {
			go.SetActive(true);
			foreach(UITweener tw in objectO.GetComponentsInChildren<UITweener>(true)) {
				tw.Reset ();
				tw.Play (true);
			}
			objectO.SetActive(true);
			
			
			foreach(UITweener tw in objectX.GetComponentsInChildren<UITweener>(true)) {
				// Tweens in group 1 on the X are not reset or replayed with each quiz.
				if(tw.tweenGroup==1)
					continue;
				tw.Reset ();
				tw.Play (true);
			}
			objectX.SetActive(true);


			float hurryupTime = Time.time + 10f;
			int hurryupCount = 0;
			waiting = true;
			while (waiting) {

				if(Time.time >= hurryupTime)
				{
					// After every 10 seconds without an answer, a hint key alternates between
					// QUIZ_HURRYUP1 and QUIZ_HURRYUP2, so counts 0, 1, 2 give 1, 2, 1. The 10
					// seconds restart only after the hint dialog finishes.
					yield return StartCoroutine (PlayDialog (dialogLayer, dialogLabel, new string[] { string.Format("QUIZ_HURRYUP{0}", 1 + hurryupCount++%2) }));
					hurryupTime = Time.time + 10f;
				}

				yield return null;
			}
			
			go.SetActive (false);
		}

		quizLayer.SetActive (false);
	}

	void OnClickO()
	{
		waiting = false;
		pressed = true;
	}

	void OnPressX(GameObject sender)
	{
        TweenPosition component = objectX.GetComponent<TweenPosition>();
        component.enabled = true;
        component.Play(true);
	}

	void OnReleaseX()
	{
        TweenPosition component = objectX.GetComponent<TweenPosition>();
        component.enabled = true;
        component.Play(false);
	}

	void OnClickBanner()
	{
		waiting = false;
	}
	
	public void Proceed()
	{
		waiting = false;
	}
	
	void OnClickPhone1() {waiting = false;}

}
