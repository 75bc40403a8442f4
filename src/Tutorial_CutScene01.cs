/*
 * Plays tuneSound repeatedly at random gaps that lengthen as ModifyDelay raises delay over about
 * 18 seconds. It stops once delay reaches 0, and CutSceneEnd loads the main level.
 */
using UnityEngine;
using System.Collections;

public class Tutorial_CutScene01 : PanelBase {

	public AudioClip tuneSound;

	float delay = 0.3f;

	public void CutSceneEnd()
	{
		Application.LoadLevel ("main");
	}

	IEnumerator Start()
	{
		int times = 15;
		StartCoroutine (ModifyDelay ());
		while (delay > 0f)
		{
			int count = Random.Range(1, 4);
			NGUITools.PlaySound (tuneSound);
			yield return new WaitForSeconds(Random.Range (Mathf.Max (0.1f, delay -0.4f), delay));
		}
		
	}

	
	IEnumerator ModifyDelay()
	{
		yield return new WaitForSeconds (4f);
		delay = 0.7f;
		yield return new WaitForSeconds (6f);
		delay = 1f;
		yield return new WaitForSeconds (5f);
		delay = 1.4f;
		yield return new WaitForSeconds (3f);
		delay = 0f;
	}

}
