/*
 * Steps the player through the yard screen. After each dialog it shows one button, waits for
 * OnClickButton or Proceed, hides it, then raises OnClickTutorial with a key or sends a message to
 * the sibling MonsterInventoryPanel. Finishing saves DECK status on the server and returns to the
 * main scene in tutorial mode.
 */
using UnityEngine;
using System.Collections;
using Zenrilin.Model;
using Zenrilin.Util;
using Zenrilin.Support;

public class Tutorial_03_Yard : Tutorial {

	public GameObject dialogLayer;
	public UILabel dialogLabel;

	public GameObject button1;
	public GameObject button2;
	public GameObject button3;
	public GameObject button4;
	public GameObject button5;

	public string[] dialog1;
	public string[] dialog2;

	public string[] dialog3;

	public GameObject highlight1;
	public GameObject highlight2;

	bool waiting = false;

    public delegate void onClickTutorial(GameObject sender, string param);
    public event onClickTutorial OnClickTutorial;

	void Awake()
	{
		dialogLayer.SetActive (false);
		button1.SetActive (false);
		button2.SetActive (false);
		button3.SetActive (false);
		button4.SetActive (false);
		button5.SetActive (false);
		highlight1.SetActive (false);
		highlight2.SetActive (false);
	}


	public override void Play()
	{
		// Cleared before base.Play() so the setting is in place when the base class runs; the
		// other tutorial steps leave it as is.
		resetHeader = false;
		base.Play();
		this.gameObject.SetActive(true);
		StartCoroutine (PlayTutorial03 ());
	}
	IEnumerator PlayTutorial03()
	{
		yield return StartCoroutine (PlayDialog (dialogLayer, dialogLabel, dialog1));
		button1.SetActive (true);
		waiting = true;
		while(waiting)
		{
			yield return null;
		}
		button1.SetActive (false);

        // OnClickTutorial is raised without a null check, so a subscriber must exist before the
        // first button is clicked.
        OnClickTutorial(this.gameObject, "card");
		button2.SetActive (true);

		waiting = true;
		while(waiting)
		{
			yield return null;
		}
		button2.SetActive (false);

        // Needs a sibling named MonsterInventoryPanel under the same parent; if it is absent,
        // FindChild gives null and SendMessage throws.
        gameObject.transform.parent.FindChild("MonsterInventoryPanel").SendMessage("OnClickFirstcard");
		button3.SetActive (true);
		waiting = true;
		while(waiting)
		{
			yield return null;
		}
		button3.SetActive (false);
        gameObject.transform.parent.FindChild("MonsterInventoryPanel").SendMessage("OnApply");
		highlight1.SetActive (true);

        // highlight1 stays visible through this pause and the second dialog and is hidden only
        // afterwards.
        yield return new WaitForSeconds(1f);
		yield return StartCoroutine (PlayDialog (dialogLayer, dialogLabel, dialog2));
		highlight1.SetActive (false);
		button4.SetActive (true);
		waiting = true;
		while(waiting)
		{
			yield return null;
		}
		button4.SetActive (false);
        OnClickTutorial(this.gameObject, "essence");
		button5.SetActive (true);
		waiting = true;
		while(waiting)
		{
			yield return null;
		}
		button5.SetActive (false);

        OnClickTutorial(this.gameObject, "gather");
		highlight2.SetActive (true);
		yield return StartCoroutine (PlayDialog (dialogLayer, dialogLabel, dialog3));

		// complete
		highlight2.SetActive (false);
		yield return StartCoroutine (ApiRequestFactory.TutorialStatus (TutorialStatus.DECK).Send<object> ());
        SceneManager.Instance.GoToScene("main", "tutorial");
	}

	void Proceed()
	{
		waiting = false;
	}

	void OnClickButton()
	{
		waiting = false;
	}

}
