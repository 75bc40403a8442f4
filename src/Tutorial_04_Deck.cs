/*
 * Guides the deck screen; each step shows its button before its dialog, waits, then raises
 * OnClickTutorial or messages MonsterInventoryPanel. The long-press step starts a one-second timer
 * in OnPressButton, and OnReleaseButton cancels it. LateUpdate ends the wait once that time passes
 * while the button is still held. It then posts COMPLETE status, and the server callback fades out
 * and loads the main scene.
 */
using UnityEngine;
using System.Collections;
using Zenrilin.Model;
using Zenrilin.Util;
using Zenrilin.Support;

public class Tutorial_04_Deck : Tutorial {

	public GameObject dialogLayer;
	public UILabel dialogLabel;

	public string[] dialog1;
	public string[] dialog2;
	public string[] dialog3;
	public string[] dialog4;

	public GameObject button1;
	public GameObject button2;
	public GameObject button3;
	public GameObject button4;

	public GameObject dialogLayer2;
	public UILabel dialogLabel2;
	public string[] dialog5;

	public GameObject button5;
	public string[] dialog6;

	public GameObject button6;

	public string[] dialog7;
	public GameObject fadeOut;

	public AudioClip popupSound;

	bool waiting = false;
	bool buttonPressed = false;
	/// <summary>
	/// Time at which a held press counts as a long press; it is 0 while nothing is held.
	/// </summary>
	float pressTime = 0f;

    public delegate void onClickTutorial(GameObject sender, string param);
    public event onClickTutorial OnClickTutorial;

	void Awake()
	{
		// Only the first two buttons and fadeOut are hidden here; the other buttons keep their
		// scene state until shown.
		dialogLayer.SetActive (false);
		button1.SetActive (false);
		button2.SetActive (false);
		fadeOut.SetActive (false);
	}

	public override void Play()
	{
		base.Play();
		this.gameObject.SetActive(true);
		StartCoroutine (PlayTutorial04());
	}

	IEnumerator PlayTutorial04()
	{
		// waiting is set before the dialog, so a click during it is not lost and the loop below
		// then ends at once.
		waiting = true;
		button1.SetActive (true);
		yield return StartCoroutine (PlayDialog (dialogLayer, dialogLabel, dialog1, false));
		while(waiting)
		{
			yield return null;
		}
		button1.SetActive (false);
        OnClickTutorial(this.gameObject, "card");
		waiting = true;
		button2.SetActive (true);
		yield return StartCoroutine (PlayDialog (dialogLayer, dialogLabel, dialog2, false));
		while(waiting)
		{
			yield return null;
		}

		
        gameObject.transform.parent.FindChild("MonsterInventoryPanel").SendMessage("OnClickFirstcard");
		button2.SetActive (false);
		waiting = true;
		button3.SetActive (true);
		yield return StartCoroutine (PlayDialog (dialogLayer, dialogLabel, dialog3, false));
		while(waiting)
		{
			yield return null;
		}
		button3.SetActive (false);
        gameObject.transform.parent.FindChild("MonsterInventoryPanel").SendMessage("OnApply");
		
		waiting = true;
		button4.SetActive (true);
		yield return StartCoroutine (PlayDialog (dialogLayer, dialogLabel, dialog4, true));
		while(waiting)
		{
			yield return null;
		}
		button4.SetActive (false);
        OnClickTutorial(this.gameObject, "save");

		waiting = true;
		button5.SetActive (true);
		yield return StartCoroutine (PlayDialog (dialogLayer, dialogLabel, dialog6, false));
		while(waiting)
		{
			yield return null;
		}
		button5.SetActive (false);
        OnClickTutorial(this.gameObject, "longpress");

		yield return StartCoroutine (PlayDialog (dialogLayer, dialogLabel, dialog7, true));

		// dialog5 plays on the second layer after dialog7, so the arrays do not run in numeric
		// order.
		yield return StartCoroutine (PlayDialog (dialogLayer2, dialogLabel2, dialog5, true));
		yield return StartCoroutine (ApiRequestFactory.TutorialStatus (TutorialStatus.COMPLETE).Send<object>(onInitTutorialUpdateResult));
	}


	void OnPressButton()
	{
		Debug.Log ("pressed");
		buttonPressed = true;
		pressTime = Time.time + 1f;
		
	}
	void OnReleaseButton()
	{
		Debug.Log ("released");
		buttonPressed = false;
		pressTime = 0f;
	}

	void LateUpdate()
	{
		// Example: a press at t=10 sets pressTime to 11, and if still held at t=11.02 this frame
		// clears waiting; a release at 10.8 resets pressTime and nothing fires.
		if (buttonPressed && Time.time > pressTime)
		{
			Debug.Log ("checked");
			buttonPressed = false;
			pressed = true;
			waiting = false;
		}
	}



	private void onInitTutorialUpdateResult(object result) {
	
		StartCoroutine (CloseTutorial ());
		
	}

	IEnumerator CloseTutorial()
	{
		fadeOut.SetActive (true);
		yield return new WaitForSeconds (0.5f);
		SceneManager.Instance.GoToScene("main");
	}

	void OnClickButton()
	{
		pressed = true;
		waiting = false;
	}

}
