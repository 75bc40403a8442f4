/*
 * Plays the gem vending-machine animation. The Play coroutine switches the machine to its playing
 * look, loops the machine sound for 1.5 seconds, and then ejects one gem per count at 0.2-second
 * steps, each tweening to a random spot. Gem objects are created on first need and kept in gemAnis
 * for later plays. Reset sets a flag that the loop checks before each gem, then hides and rewinds
 * every gem and tween and restores the idle look. Start must run first, because it looks up the
 * children, sound clips and AudioSource.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenrilin.Support;

public class GemVendingMachine : MonoBehaviour
{
	public TweenScale tweenScale;
	public GameObject vendingMachine;
	public GameObject vmIdle;
	public GameObject vmPlay;
	public GameObject gemAniPrefab;
	public List<GameObject> gemAnis;
	AudioClip machineSound;
	AudioClip gemOutSound;
	AudioSource audioSource;

	bool reset;

	// Use this for initialization
	void Start()
	{
		vendingMachine = transform.FindChild("gemPhone").gameObject;
		tweenScale = GetComponent<TweenScale>();
		vmIdle = transform.FindChild("gemPhone/gachaIdle").gameObject;
		vmPlay = transform.FindChild("gemPhone/gachaPlay").gameObject;
		gemAnis = new List<GameObject>();

		machineSound = Resources.Load<AudioClip>("Sound/Gacha/se_gem_c");
		gemOutSound = Resources.Load<AudioClip>("Sound/Gacha/se_gem_d");
		audioSource = gameObject.GetComponent<AudioSource>();
		audioSource.clip = machineSound;
		audioSource.loop = true;
	}

	public IEnumerator Play(int count)
	{
		reset = false;
		vmIdle.SetActive(false);
		vmPlay.SetActive(true);

		if (Constant.Configuration("sfx"))
		{
			audioSource.Play();
		}
		yield return new WaitForSeconds(1.5f);
		if (Constant.Configuration("sfx"))
		{
			audioSource.Stop();
		}
		tweenScale.Play(true);
		for (int i = 0; i < count; i++)
		{
			if (reset == true)
			{
				yield break;
			}
			// Reuses the pooled gem at index i when it exists; otherwise it creates one under the
			// machine's grandparent, so the pool grows to the largest count played.
			if (gemAnis.Count < i + 1)
			{
				gemAnis.Add(NGUITools.AddChild(vendingMachine.transform.parent.parent.gameObject, gemAniPrefab));
			}
			else
			{
				gemAnis[i].SetActive(true);
			}

			gemAnis[i].transform.localPosition = new Vector3(100, -210, -130);
			gemAnis[i].GetComponent<TweenPosition>().from = new Vector3(100, -210, -130);
			float yVal = Random.Range(-280f, -320f);
			// The z value follows the landing height: y = -300 gives z = -130 + (-3) = -133.
			gemAnis[i].GetComponent<TweenPosition>().to = new Vector3(Random.Range(20f, 180f), yVal, -130 + yVal / 100);
			gemAnis[i].GetComponent<TweenPosition>().Play(true);
			gemAnis[i].GetComponent<TweenRotation>().to = new Vector3(0, 0, Random.Range(-90f, 90f));
			gemAnis[i].GetComponent<TweenRotation>().Play(true);

			// 알갱이 소리
			NGUITools.PlaySound(gemOutSound);

			yield return new WaitForSeconds(0.2f);
		}

		vmIdle.SetActive(true);
		vmPlay.SetActive(false);
		// Callers that yield on Play resume only after this extra 1.2 seconds.
		yield return new WaitForSeconds(1.2f);
	}


	public void SkipCutScene()
	{

	}

	public void Reset()
	{
		// Stops a running Play before its next gem is created; the coroutine's current wait still
		// runs to its end.
		reset = true;
		for (int i = 0; i < gemAnis.Count; i++)
		{
			gemAnis[i].SetActive(false);
			gemAnis[i].GetComponent<TweenPosition>().enabled = false;
			gemAnis[i].GetComponent<TweenPosition>().Reset();
			gemAnis[i].GetComponent<TweenRotation>().enabled = false;
			gemAnis[i].GetComponent<TweenRotation>().Reset();
		}

		tweenScale.enabled = false;
		tweenScale.Reset();
		vmIdle.SetActive(true);
		vmPlay.SetActive(false);

		if (Constant.Configuration("sfx"))
		{
			audioSource.Stop();
		}
	}
}
