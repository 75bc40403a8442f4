/*
 * Shows level+1 and tints it by tens band: for example, 15 gives band 1. Levels 0–9 and 50 and up
 * keep the current colour. It then shows the label and restarts both tweens from the start, and
 * PlayEnd hides it again.
 */
using UnityEngine;

public class ED_LevelChangeLabel : MonoBehaviour
{
	public UILabel label;
	public TweenScale tweenScale;
	public TweenPosition tweenPosition;

	public void Play(int level)
	{
		label.text = (level+1).ToString();
		switch(level/10)
		{
		case 1: label.color = new Color(167 / 255.0f, 1, 0); break;
		case 2: label.color = new Color(220/ 255.0f, 1, 0); break;
		case 3: label.color = new Color(1, 185 / 255.0f, 0); break;
		case 4: label.color = new Color(1, 0, 0); break;
		}
		gameObject.SetActive(true);
		tweenScale.Reset();
		tweenPosition.Reset();
		tweenScale.Play(true);
		tweenPosition.Play(true);
	}

	void PlayEnd()
	{
		gameObject.SetActive(false);
	}
}
