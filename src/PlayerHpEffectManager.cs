using System.Collections;
using UnityEngine;

/// <summary>
/// Shows the HP the player gets back as a label ("+120") that rises from the HP bar and fades
/// out. CombatPlayManager and the healing skills send CreateLabelEffect as a message.
/// </summary>
public class PlayerHpEffectManager : MonoBehaviour
{
	const float RiseTime = 1f;
	const float RiseHeight = 40f;

	/// <summary>
	/// A UILabel made once per effect under this object.
	/// </summary>
	public GameObject labelPrefab;

	public void CreateLabelEffect(string text)
	{
		if (labelPrefab == null)
		{
			return;
		}

		GameObject go = NGUITools.AddChild(gameObject, labelPrefab);
		UILabel label = go.GetComponent<UILabel>();
		if (label != null)
		{
			label.text = text;
		}
		go.SetActive(true);
		StartCoroutine(Rise(go, label));
	}

	IEnumerator Rise(GameObject go, UILabel label)
	{
		Vector3 start = go.transform.localPosition;
		float time = 0f;

		while (time < RiseTime && go != null)
		{
			time += Time.deltaTime;
			float p = Mathf.Clamp01(time / RiseTime);
			go.transform.localPosition = start + new Vector3(0f, RiseHeight * p, 0f);
			if (label != null)
			{
				label.alpha = 1f - p;
			}
			yield return null;
		}

		if (go != null)
		{
			NGUITools.Destroy(go);
		}
	}
}
