/*
 * Manages named child popups: every child starts hidden, Pop toggles one by name and replays all
 * its tweens forward when it shows it, and Hide turns it off.
 */
using UnityEngine;

public class LeftPopup : MonoBehaviour
{

	// Use this for initialization
	void Start()
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).gameObject.SetActive(false);
		}
	}

	// Update is called once per frame
	void Update()
	{
	}

	public void Pop(string name)
	{
		// The named child must exist, since FindChild's result is used directly.
		GameObject obj = transform.FindChild(name).gameObject;
		if (NGUITools.GetActive(obj))
		{
			obj.SetActive(false);
		}
		else
		{
			obj.SetActive(true);
			foreach (UITweener t in obj.GetComponentsInChildren<UITweener>())
			{
				t.Play(true);
			}
		}
	}

	public void Hide(string name)
	{
		GameObject obj = transform.FindChild(name).gameObject;
		obj.SetActive(false);
	}
}
