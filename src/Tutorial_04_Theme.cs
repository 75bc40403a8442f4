using UnityEngine;
using System.Collections;
using Zenrilin.Model;
using Zenrilin.Util;
using Zenrilin.Support;

/// <summary>
/// Shows the deck button with a dialog, waits for OnClickCombat, then opens the deck scene in
/// tutorial mode.
/// </summary>
public class Tutorial_04_Theme : Tutorial {

	public GameObject dialogLayer;
	public UILabel dialogLabel;

	public string[] dialog1;

	public GameObject deckButton;

	bool waiting = false;


	void Awake()
	{
		dialogLayer.SetActive (false);
		deckButton.SetActive (false);
	}

	public override void Play()
	{
		base.Play();
		this.gameObject.SetActive(true);
		StartCoroutine (PlayTutorial04());
	}

	IEnumerator PlayTutorial04()
	{
		// Set before the dialog, so a click made while it plays still ends the wait below.
		waiting = true;
		deckButton.SetActive (true);
		yield return StartCoroutine (PlayDialog (dialogLayer, dialogLabel, dialog1, false));
		while(waiting)
		{
			yield return null;
		}
		SceneManager.Instance.GoToScene("deck", "tutorial");
	}
	
	void OnClickCombat()
	{
		pressed = true;
		waiting = false;
	}

}
