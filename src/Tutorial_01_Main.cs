/*
 * Picks a tutorial step for the main screen from the player's tutorial status, then plays dialog
 * and shows one button before moving to another scene. Each coroutine pauses by setting waiting,
 * and a click handler or the gift popup's close callback clears it to resume.
 */
using UnityEngine;
using System.Collections;
using Zenrilin.Model;
using Zenrilin.Util;

public class Tutorial_01_Main : Tutorial {

	public GameObject dialogLayer;
	public UILabel dialogLabel;
	public string[] dialog1;
	public string[] dialog2;
	public AudioClip popupSound;

	public GameObject gachaButton;

	public string[] dialog3;

	public GameObject yardButton;

	public string[] dialog4;

	public GameObject dialogLayer2;
	public UILabel dialogLabel2;

	public GameObject combatButton;

	/// <summary>
	/// Shared by all three coroutines; OnClickGacha, OnClickYard, OnClickCombat and the gift popup
	/// close callback each clear it.
	/// </summary>
	bool waiting = false;

	void Awake()
	{
		dialogLayer.SetActive (false);
		gachaButton.SetActive (false);
		yardButton.SetActive (false);
		dialogLayer2.SetActive (false);
		combatButton.SetActive (false);
	}

	public override void Play()
	{
		base.Play();
		this.gameObject.SetActive(true);

		Player player = SessionUtil.FindPlayer ();
		// YARD status leads to the yard step, DECK to the theme step, and any other status runs
		// the gacha introduction.
		if (player.tutorialStatus == TutorialStatus.YARD) {
			StartCoroutine (PlayTutorial03 ());
		} else if (player.tutorialStatus == TutorialStatus.DECK) {
			StartCoroutine (PlayTutorial04 ());
		}
		else {
			StartCoroutine (PlayTutorial01());
		}
	}

	IEnumerator PlayTutorial01()
	{
		yield return StartCoroutine (PlayDialog (dialogLayer, dialogLabel, dialog1));
		waiting = true;

		if (popupSound != null) {
			NGUITools.PlaySound(popupSound);
		}
		
		Player player = SessionUtil.FindPlayer ();
		// The 500 points go on the player object from SessionUtil, and the header panel shows them
		// only when both the SceneManager and its header exist.
		player.gatcharPoint = 500;

		if(SceneManager.Instance != null && SceneManager.Instance.HeaderPanel != null)
		SceneManager.Instance.HeaderPanel.GachaPanel.SetValue(500);

		SceneManager.Instance.Popup<GiftPopup>("GiftPopup").ShowGift("tutorial",
                                      ()=>{
			waiting = false;
		});


		while(waiting)
		{
			yield return null;
		}
		yield return StartCoroutine (PlayDialog (dialogLayer, dialogLabel, dialog2));
		gachaButton.SetActive (true);
		waiting = true;
		while(waiting)
		{
			yield return null;
		}

		SceneManager.Instance.GoToScene ("gacha", "tutorial");
	}

	IEnumerator PlayTutorial03()
	{
		yield return StartCoroutine (PlayDialog (dialogLayer, dialogLabel, dialog3));
		yardButton.SetActive (true);
		waiting = true;
		while(waiting)
		{
			yield return null;
		}
		SceneManager.Instance.GoToScene("yard", "tutorial");
	}

	IEnumerator PlayTutorial04()
	{
		// waiting is set and the button shown before the dialog, so a click while the dialog plays
		// clears waiting early and the loop below ends at once.
		waiting = true;
		combatButton.SetActive (true);
		yield return StartCoroutine (PlayDialog (dialogLayer2, dialogLabel2, dialog4, false));
		while(waiting)
		{
			yield return null;
		}

		SceneManager.Instance.GoToScene("theme", "tutorial");
	}

	void OnClickCombat()
	{
		waiting = false;
		pressed = true;
	}

	void OnClickGacha()
	{
		waiting = false;
	}

	void OnClickYard()
	{
		waiting = false;
	}

}
