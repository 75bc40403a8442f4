/*
 * Plays a looping help animation that reveals a row of attack pads about one per second, then a
 * row of defence pads, and keeps alternating between the two rows while the object is enabled.
 * OnEnable resets the cycle, Update advances it, and TimeOut can overlay a miss indicator that is
 * hidden again at the next row switch.
 */
using UnityEngine;
using System.Collections.Generic;

public class CombatHelpPanel : MonoBehaviour {

	public List<GameObject> centerAttackPads;
	public List<GameObject> centerDefencePads;
	public GameObject centerTimeOutMiss;


	private float curruntPlayTime;
	private float eachPadPlayTime = 1.0f;
	private int playingIndex = 0;
	private bool isAttackPlaying = true;
	
	void Start () 
	{
	
	}

	/// <summary>
	/// Restarts the sequence each time the panel is enabled: every pad and the miss indicator are
	/// hidden, then only attack pad 0 is shown and animated.
	/// </summary>
	void OnEnable()
	{
		curruntPlayTime = 0.0f;
		playingIndex = 0;
		isAttackPlaying = true;

		foreach (GameObject pad in centerAttackPads)
		{
			pad.SetActive(false);				
		}

		foreach (GameObject pad in centerDefencePads)
		{
			pad.SetActive(false);			
		}
		centerTimeOutMiss.SetActive(false);

		centerAttackPads[playingIndex].SetActive(true);
		centerAttackPads[playingIndex].GetComponentInChildren<tk2dSpriteAnimator>().Play();
	}

	// Update is called once per frame
	void Update () 
	{
		if(curruntPlayTime < eachPadPlayTime)
		{
			curruntPlayTime += Time.deltaTime;
		}
		else
		{
			// The index runs from 0 to 4, so each row takes five steps, and pads shown earlier in
			// a row stay visible until the row switches.
			if(playingIndex < 4)
			{
				++playingIndex;				
			}
			else
			{
				playingIndex = 0;
				
				if(isAttackPlaying)
				{
					foreach (GameObject pad in centerAttackPads)
					{
						pad.SetActive(false);				
					}
					centerDefencePads[playingIndex].SetActive(true);
					isAttackPlaying = false;
				}
				else
				{
					foreach (GameObject pad in centerDefencePads)
					{
						pad.SetActive(false);			
					}
					centerAttackPads[playingIndex].SetActive(true);
					isAttackPlaying = true;
				}

				centerTimeOutMiss.SetActive(false);
			}
			curruntPlayTime = 0.0f;

			if(isAttackPlaying)
			{
				// Only pads before the last entry of the list get their animator played; the last
				// pad is just shown.
				if(playingIndex < (centerAttackPads.Count - 1))
				{
					centerAttackPads[playingIndex].SetActive(true);
					centerAttackPads[playingIndex].GetComponentInChildren<tk2dSpriteAnimator>().Play();
				}
				else if(playingIndex == (centerAttackPads.Count - 1))
				{
					centerAttackPads[playingIndex].SetActive(true);
				}
			}
			else
			{
				if(playingIndex < (centerDefencePads.Count -1))
				{
					centerDefencePads[playingIndex].SetActive(true);
					centerDefencePads[playingIndex].GetComponentInChildren<tk2dSpriteAnimator>().Play();
				}
				else if(playingIndex == (centerDefencePads.Count -1))
				{
					centerDefencePads[playingIndex].SetActive(true);
				}

			}

		}
	}

	/// <summary>
	/// Hides pad 1 of both rows, a fixed index, and shows the miss indicator.
	/// </summary>
	public void TimeOut()
	{
		centerAttackPads[1].SetActive(false);
		centerDefencePads[1].SetActive(false);
		centerTimeOutMiss.SetActive(true);
	}


}
