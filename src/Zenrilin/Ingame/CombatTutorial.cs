/*
 * Runs a scripted combat tutorial as a linear sequence of 21 sub-steps counted by playStep,
 * grouped into seven Step methods that each handle a range of numbers and turn on their own root
 * object from steps. Each sub-step runs a one-time setup guarded by initiatedPlaySteps, then
 * checks on each later call whether its goal is met: pads cleared, cut-scene time elapsed or skill
 * used. All advancing goes through Next, which moves only when nextStep is armed and reports group
 * boundaries to ingameManager. Init must run first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenrilin.Model;

namespace Zenrilin.Ingame
{
	public class CombatTutorial : MonoBehaviour {

		// parents /////////////////////////////
		public IngameManager ingameManager;
		/// <summary>
		/// One flag per sub-step, at index playStep - 1, set once that sub-step's setup has run;
		/// Init fills 21 entries for steps 1 to 21.
		/// </summary>
		private List<bool> initiatedPlaySteps;
		public Phase tutorialPhase;
		public int TutorialEnemyMaxHp = 3000000;
		public int TutorialEnemyHp = 811392;
		public int TutorialPlayerMaxHp = 30000;
		public int TutorialPlayerHp = 15000;

		public List<GameObject> steps;
		public List<UILabel> talkLabel;
		public GameObject textBoxBottom;
		public GameObject textBoxMid;
		private bool nextStep;
		public GameObject character;
		public GameObject characterTalkBox;
		public UILabel noTouchTalkLabel;
		public GameObject king;
		public UISprite finger1_1;
		public GameObject kingTalkBox;

		/// <summary>
		/// Raised by AddPadClearCount and compared with each pad step's target: 1 in steps 4 to 6
		/// and 6 in steps 11 and 17. It is reset to 0 on success or on a retry.
		/// </summary>
		private int clearPadCount;

		public List<TutorialPad> step2Pads;
		public List<TutorialPad> step4Pads;
		public List<TutorialPad> step5Pads;
		public List<GameObject> step2Fingers;
		public List<GameObject> step3Highlights;
		public List<GameObject> step5_6Fingers;

		public UISprite fadingSprite;

		public bool skillUsed;
		/// <summary>
		/// Filled outside this class while pads are live and reset to 0 at each pad step's setup;
		/// it is added to the tracked HP and shown again.
		/// </summary>
		public int stepTotalDamage;

		public AudioClip nextSound;

		/// <summary>
		/// Builds the per-step flags that every Step method indexes into, so it must run before
		/// them. Unity's integer Random.Range excludes its upper bound, so the enemy maximum falls
		/// between 2800000 and 3199999 and the starting enemy HP between 780000 and 819999, which
		/// puts the bar at roughly a quarter.
		/// </summary>
		public void Init()
		{
			clearPadCount = 0;
			TutorialEnemyMaxHp = Random.Range(2800000,3200000);
			TutorialEnemyHp = Random.Range(780000,820000);
			TutorialPlayerMaxHp = Random.Range(28000,32000);
			TutorialPlayerHp = Random.Range (14000,16000);

			initiatedPlaySteps = new List<bool>();

			for(int i = 0; i <= 20; i++)
			{
				initiatedPlaySteps.Add(false);
			}

			for(int i = 0; i < step2Pads.Count; i++)
			{
				step2Pads[i].Init();
			}

			for(int i = 0; i < step4Pads.Count; i++)
			{
				step4Pads[i].Init();
			}

			for(int i = 0; i < step5Pads.Count; i++)
			{
				step5Pads[i].Init();
			}

			ShowPlayerHp();
			ShowEnemyHp();

			nextStep = true;
		}

		public int playStep = 1;
		/// <summary>
		/// Handles three dialogue-only steps; each shows its speaker and text and arms nextStep, so
		/// moving on depends on a later Next call.
		/// </summary>
		public void Step1()
		{
			steps[0].SetActive(true);

			switch(playStep)
			{
			case 1:
			if(!initiatedPlaySteps[playStep - 1])
			{
				initiatedPlaySteps[playStep - 1] = true;

				DeactiveObjects();

				ingameManager.monsterMoveManager.popMonster = true;

				character.SetActive(true);
				characterTalkBox.SetActive(true);
				talkLabel[0].gameObject.SetActive(true);

				nextStep = true;
			}
			break;

		case 2:
			if(!initiatedPlaySteps[playStep - 1])
			{
				initiatedPlaySteps[playStep - 1] = true;

				DeactiveObjects();

				king.SetActive(true);
				kingTalkBox.SetActive(true);
				talkLabel[1].gameObject.SetActive(true);

				nextStep = true;
			}
			break;

		case 3:
			if(!initiatedPlaySteps[playStep - 1])
			{
				initiatedPlaySteps[playStep - 1] = true;

				DeactiveObjects();

				textBoxBottom.SetActive(true);
				talkLabel[2].gameObject.SetActive(true);

				nextStep = true;
			}
			break;
		}
	}

	/// <summary>
	/// Teaches three single offence pads one at a time. Setup spawns one pad with its finger hint
	/// and disables this object's collider, then each later call checks whether the pad is gone.
	/// </summary>
	public void Step2()
	{
		steps[1].SetActive(true);
		// Nothing sets this to false before the else branches read it, so inside them
		// clearPadCount alone decides between success and retry.
		bool clear = true;

		switch(playStep)
		{
		case 4:
			if(!initiatedPlaySteps[playStep - 1])
			{
				initiatedPlaySteps[playStep - 1] = true;

				DeactiveObjects();

				textBoxBottom.SetActive(true);
				talkLabel[3].gameObject.SetActive(true);

				ingameManager.bottomPanel.SetActive(true);
				ingameManager.topPanel.SetActive(true);

				foreach(MonsterCard card in ingameManager.playerMonster)
				{
					card.gameObject.SetActive(false);
				}

				foreach(GameObject finger in step2Fingers)
				{
					finger.SetActive(false);
				}

				gameObject.GetComponent<BoxCollider>().enabled = false;

				step2Pads[0].Generation(Phase.OFFENCE, 0, false);

				step2Fingers[0].SetActive(true);

				stepTotalDamage = 0;
			}

			if(step2Pads[0].IsLive())
			{
				clear = false;
			}
			else
			{
				// The pad is gone: one cleared pad passes the step, otherwise the same pad is
				// spawned again with the arguments used at setup.
				if(clear && clearPadCount == 1)
				{
					step2Fingers[0].SetActive(false);

					clearPadCount = 0;
					nextStep = true;

					Next();

					gameObject.GetComponent<BoxCollider>().enabled = true;
				}
				else
				{
					// Step 4 applies stepTotalDamage only on a retry, while steps 5 and 6 apply it
					// only on success.
					TutorialEnemyHp = TutorialEnemyHp + stepTotalDamage;
					ShowEnemyHp();
					stepTotalDamage = 0;

					StartCoroutine("Step2PadsRegenerate", 0);
				}
			}
			break;

		case 5:
			if(!initiatedPlaySteps[playStep - 1])
			{
				initiatedPlaySteps[playStep - 1] = true;

				DeactiveObjects();

				textBoxBottom.SetActive(true);
				talkLabel[4].gameObject.SetActive(true);

				// Pad 1 is the only one spawned with an explicit direction, and its regeneration
				// uses the same overload.
				step2Pads[1].Generation(Phase.OFFENCE, 1, Direction.DOWN, false);

				step2Fingers[1].SetActive(true);

				gameObject.GetComponent<BoxCollider>().enabled = false;

				stepTotalDamage = 0;
			}

			if(step2Pads[1].IsLive())
			{
				clear = false;
			}
			else
			{
				if(clear && clearPadCount == 1)
				{
					step2Fingers[1].SetActive(false);
					
					clearPadCount = 0;
					nextStep = true;		
					
					Next();

					gameObject.GetComponent<BoxCollider>().enabled = true;

					TutorialEnemyHp = TutorialEnemyHp + stepTotalDamage;
					ShowEnemyHp();
					stepTotalDamage = 0;
				}
				else
				{
					StartCoroutine("Step2PadsRegenerate", 1);
				}
			}

			break;

		case 6:
			if(!initiatedPlaySteps[playStep - 1])
			{
				initiatedPlaySteps[playStep - 1] = true;
				
				DeactiveObjects();
				
				textBoxBottom.SetActive(true);
				talkLabel[5].gameObject.SetActive(true);
				
				step2Pads[2].Generation(Phase.OFFENCE, 2, false);
				
				step2Fingers[2].SetActive(true);

				gameObject.GetComponent<BoxCollider>().enabled = false;

				stepTotalDamage = 0;
			}

			if(step2Pads[2].IsLive())
			{
				clear = false;
			}
			else
			{
				if(clear && clearPadCount == 1)
				{
					step2Fingers[2].SetActive(false);
					
					clearPadCount = 0;
					nextStep = true;		
					
					Next();
					
					gameObject.GetComponent<BoxCollider>().enabled = true;

					TutorialEnemyHp = TutorialEnemyHp + stepTotalDamage;
					ShowEnemyHp();
					stepTotalDamage = 0;
				}
				else
				{
					StartCoroutine("Step2PadsRegenerate", 2);
				}
			}
			break;

		case 7:
			if(!initiatedPlaySteps[playStep - 1])
			{
				initiatedPlaySteps[playStep - 1] = true;
				
				DeactiveObjects();

				// Step 7 has no content of its own: it arms nextStep and calls Next at once,
				// moving straight to step 8.
				nextStep = true;
				Next();
			}
			break;
		}
	}

	/// <summary>
	/// Explains the screen in three dialogue steps, switching highlight objects on; step 10 hides
	/// all of them before the next group.
	/// </summary>
	public void Step3()
	{
		steps[2].SetActive(true);
		switch(playStep)
		{

		case 8:
			if(!initiatedPlaySteps[playStep - 1])
			{
				initiatedPlaySteps[playStep - 1] = true;
				
				DeactiveObjects();

				textBoxMid.SetActive(true);
				talkLabel[7].gameObject.SetActive(true);

				step3Highlights[0].SetActive(true);
				step3Highlights[1].SetActive(true);

				nextStep = true;
			}
			break;

		case 9:
			if(!initiatedPlaySteps[playStep - 1])
			{
				initiatedPlaySteps[playStep - 1] = true;
				
				DeactiveObjects();

				textBoxMid.SetActive(true);
				talkLabel[8].gameObject.SetActive(true);

				step3Highlights[2].SetActive(true);

				nextStep = true;
			}
			break;

		case 10:
			if(!initiatedPlaySteps[playStep - 1])
			{
				initiatedPlaySteps[playStep - 1] = true;
				
				DeactiveObjects();

				textBoxMid.SetActive(true);
				talkLabel[9].gameObject.SetActive(true);

				foreach(GameObject highLight in step3Highlights)
				{
					highLight.SetActive(false);
				}

				nextStep = true;
			}
			break;

		}
	}

	public void Step4()
	{
		steps[3].SetActive(true);
		switch(playStep)
		{

		case 11:
			if(!initiatedPlaySteps[playStep - 1])
			{
				initiatedPlaySteps[playStep - 1] = true;
				
				DeactiveObjects();

				textBoxMid.SetActive(true);
				talkLabel[10].gameObject.SetActive(true);

				gameObject.GetComponent<BoxCollider>().enabled = false;

				stepTotalDamage = 0;
				// StartCoroutine runs Step4PadsGenerate up to its first yield, so the first pad
				// already exists when the check below runs.
				StartCoroutine("Step4PadsGenerate");
			}

			bool clear = true;

			for(int i = 0; i < step4Pads.Count; i++)
			{
				if(step4Pads[i].IsLive())
				{
					clear = false;
					break;
				}
			}

			// With every pad gone, exactly six clears pass the step, and fewer clears restore HP,
			// show the no-touch text and spawn the whole set again. A count above six matches
			// neither branch, so nothing happens.
			if(clear && clearPadCount == 6)
			{
				clearPadCount = 0;
				nextStep = true;		
				
				Next();
				
				gameObject.GetComponent<BoxCollider>().enabled = true;		
			}
			else if(clear && clearPadCount < 6)
			{
				clearPadCount = 0;

				DeactiveObjects();

				TutorialEnemyHp = TutorialEnemyHp + stepTotalDamage;
				ShowEnemyHp();
				stepTotalDamage = 0;
				
				textBoxMid.SetActive(true);
				noTouchTalkLabel.gameObject.SetActive(true);

				StartCoroutine("Step4PadsGenerate");
			}

			break;

		case 12:
			if(!initiatedPlaySteps[playStep - 1])
			{
				initiatedPlaySteps[playStep - 1] = true;
				
				DeactiveObjects();

				ingameManager.defenceCutScenePanel.SetActive(true);

				AudioSource.PlayClipAtPoint(ingameManager.defenceCutSound, gameObject.transform.position);

				ingameManager.fadePanel3D.SetActive(true);

				gameObject.GetComponent<BoxCollider>().enabled = false;

				// The phase becomes DEFENCE here and goes back to OFFENCE at step 18.
				tutorialPhase = Phase.DEFENCE;

				ingameManager.monster2D.GetComponent<tk2dSpriteAnimator>().Play("attackMove");
				ingameManager.monsterMoveManager.Rage(true);
			}

			// Counts down by frame time on each call, so the one-second cut scene assumes one call
			// per frame. Only the field initializer sets this value, and Init leaves it alone.
			if(defenceCutSceneTime>0.0f)
			{
				defenceCutSceneTime -= Time.deltaTime;
			}
			else
			{
				ingameManager.defenceCutScenePanel.SetActive(false);
				nextStep = true;
				Next();
				gameObject.GetComponent<BoxCollider>().enabled = true;
			}
			break;

		case 13:
			if(!initiatedPlaySteps[playStep - 1])
			{
				initiatedPlaySteps[playStep - 1] = true;
				
				DeactiveObjects();	

				character.SetActive(true);
				characterTalkBox.SetActive(true);
				talkLabel[11].gameObject.SetActive(true);

				nextStep = true;
			}
			break;

		}
	}

		private float defenceCutSceneTime = 1.0f;

	/// <summary>
	/// Teaches defence: step 14 spawns a first pad with a finger hint, steps 15 and 16 are
	/// dialogue, and step 17 resumes that pad and spawns the rest.
	/// </summary>
	public void Step5()
	{
		steps[4].SetActive(true);
		switch(playStep)
		{
		case 14:
			if(!initiatedPlaySteps[playStep - 1])
			{
				initiatedPlaySteps[playStep - 1] = true;
				
				DeactiveObjects();

				textBoxMid.SetActive(true);
				talkLabel[12].gameObject.SetActive(true);

				// The final true argument differs from every other Generation call here; step 17
				// later calls Resume on this pad.
				step5Pads[0].Generation(Phase.DEFENCE, 0, true);
				step5_6Fingers[0].SetActive(true);

				nextStep = true;
			}
			break;

		case 15:
			if(!initiatedPlaySteps[playStep - 1])
			{
				initiatedPlaySteps[playStep - 1] = true;
				
				DeactiveObjects();

				textBoxMid.SetActive(true);
				talkLabel[13].gameObject.SetActive(true);

				nextStep = true;
			}
			break;

		case 16:
			if(!initiatedPlaySteps[playStep - 1])
			{
				initiatedPlaySteps[playStep - 1] = true;
				
				DeactiveObjects();

				character.SetActive(true);
				characterTalkBox.SetActive(true);
				talkLabel[14].gameObject.SetActive(true);

				nextStep = true;
			}
			break;

		case 17:
			if(!initiatedPlaySteps[playStep - 1])
			{
				initiatedPlaySteps[playStep - 1] = true;
				
				DeactiveObjects();

				textBoxMid.SetActive(true);
				talkLabel[15].gameObject.SetActive(true);

				step5_6Fingers[0].SetActive(false);
				step5Pads[0].Resume();

				stepTotalDamage = 0;
				// Step5PadsGenerate skips pads that are still live, so the resumed pad 0 is kept
				// rather than spawned again.
				StartCoroutine("Step5PadsGenerate");

				gameObject.GetComponent<BoxCollider>().enabled = false;
			}

			bool clear = true;
			
			for(int i = 0; i < step5Pads.Count; i++)
			{
				if(step5Pads[i].IsLive())
				{
					clear = false;
					break;
				}
			}
			
			if(clear && clearPadCount == 6)
			{
				clearPadCount = 0;
				nextStep = true;		
				
				Next();
				
				gameObject.GetComponent<BoxCollider>().enabled = true;		
			}
			else if(clear && clearPadCount < 6)
			{
				clearPadCount = 0;
				
				DeactiveObjects();

				// On a retry the damage total goes to the player HP, not to the enemy HP as in
				// step 11.
				TutorialPlayerHp = TutorialPlayerHp + stepTotalDamage;
				ShowPlayerHp();
				stepTotalDamage = 0;
				
				textBoxMid.SetActive(true);
				noTouchTalkLabel.gameObject.SetActive(true);
				
				StartCoroutine("Step5PadsGenerate");
			}
			break;

		}
	}

	/// <summary>
	/// Returns to offence and teaches the skill button: step 19 waits for skillUsed, and step 20
	/// hands off to TutorialSkillUsed, which advances after a delay.
	/// </summary>
	public void Step6()
	{
		steps[5].SetActive(true);
		switch(playStep)
		{
		case 18:

			if(!initiatedPlaySteps[playStep - 1])
			{
				initiatedPlaySteps[playStep - 1] = true;
				
				DeactiveObjects();

				character.SetActive(true);
				characterTalkBox.SetActive(true);
				talkLabel[16].gameObject.SetActive(true);

				tutorialPhase = Phase.OFFENCE;

				ingameManager.monster2D.GetComponent<tk2dSpriteAnimator>().Play("move");

				gameObject.GetComponent<BoxCollider>().enabled = true;

				nextStep = true;
			}
			break;

		case 19:
			if(!initiatedPlaySteps[playStep - 1])
			{
				initiatedPlaySteps[playStep - 1] = true;
				
				DeactiveObjects();

				textBoxMid.SetActive(true);
				talkLabel[17].gameObject.SetActive(true);

				step5_6Fingers[1].SetActive(true);
				step3Highlights[1].SetActive(true);

				ingameManager.skillButtons[0].GetComponent<SkillButtonScript>().TutorialButtonOn();

				gameObject.GetComponent<BoxCollider>().enabled = false;
			}

			if(skillUsed)
			{
				nextStep = true;
				Next();
			}
			break;

		case 20:
			if(!initiatedPlaySteps[playStep - 1])
			{
				initiatedPlaySteps[playStep - 1] = true;
				
				DeactiveObjects();

				// No nextStep is armed here; the coroutine arms it after 1.4 seconds and calls
				// Next, which reaches step 21.
				StartCoroutine("TutorialSkillUsed");
			}
			break;

		}
	}

	/// <summary>
	/// Fades fadingSprite in at half an alpha unit per second, so starting from an alpha of 0 it
	/// passes 0.95 after about 1.9 seconds. It then reports step 8 and starts ingameManager's
	/// TutorialEnd coroutine.
	/// </summary>
	public void Step7()
	{
		steps[6].SetActive(true);
		switch(playStep)
		{
		case 21:
			if(!initiatedPlaySteps[playStep - 1])
			{
				initiatedPlaySteps[playStep - 1] = true;
				
				DeactiveObjects();
			}
			break;
		}


		fadingSprite.alpha += Time.deltaTime/2;

		if(fadingSprite.alpha >= 0.95f)
		{
			ingameManager.SetTutorialStep(8);
			StartCoroutine(ingameManager.TutorialEnd());
		}
	}

	/// <summary>
	/// Hides only the dialogue elements, meaning labels, speakers and text boxes; pads, fingers and
	/// highlights are switched by the steps themselves.
	/// </summary>
	public void DeactiveObjects()
	{
		foreach(UILabel label in talkLabel)
		{
			label.gameObject.SetActive(false);
		}

		character.SetActive(false);
		characterTalkBox.SetActive(false);

		king.SetActive(false);
		kingTalkBox.SetActive(false);

		noTouchTalkLabel.gameObject.SetActive(false);

		textBoxMid.SetActive(false);
		textBoxBottom.SetActive(false);
	}

	/// <summary>
	/// Advances playStep by one only when nextStep is armed and playStep is below 21, then disarms
	/// nextStep, so each arming allows a single advance. Reaching the first step of a group hides
	/// the previous group's root and reports the group number: step 4 reports 2, 8 reports 3, 11
	/// reports 4, 14 reports 5, 18 reports 6 and 21 reports 7.
	/// </summary>
	public void Next()
	{
		if(playStep < 21)
		{
			if(nextStep)
			{
				AudioSource.PlayClipAtPoint(nextSound, ingameManager.transform.position);
				playStep++;
				switch(playStep)
				{
				case 4:
					steps[0].SetActive(false);
					ingameManager.SetTutorialStep(2);
					break;
				case 8:
					steps[1].SetActive(false);
					ingameManager.SetTutorialStep(3);
					break;
				case 11:
					steps[2].SetActive(false);
					ingameManager.SetTutorialStep(4);
					break;
				case 14:
					steps[3].SetActive(false);
					ingameManager.SetTutorialStep(5);
					break;
				case 18:
					steps[4].SetActive(false);
					ingameManager.SetTutorialStep(6);
					break;
				case 21:
					steps[5].SetActive(false);
					ingameManager.SetTutorialStep(7);
					break;
				default:
					break;
				}
			}

			nextStep = false;
		}
	}

	/// <summary>
	/// Spawns every step 11 pad in list order, 0.2 seconds apart; with six pads, the last one
	/// appears a second after the first.
	/// </summary>
	IEnumerator Step4PadsGenerate()
	{
		for(int i = 0; i < step4Pads.Count; i++)
		{
			step4Pads[i].Generation(Phase.OFFENCE, 0, false);
			yield return new WaitForSeconds(0.2f);
		}
	}

	/// <summary>
	/// Waits only after a pad was actually spawned, so live pads that are skipped add no delay.
	/// </summary>
	IEnumerator Step5PadsGenerate()
	{
		for(int i = 0; i < step5Pads.Count; i++)
		{
			if(!step5Pads[i].IsLive())
			{
				step5Pads[i].Generation(Phase.DEFENCE, 0, false);
				yield return new WaitForSeconds(0.2f);
			}
		}
	}

	IEnumerator TutorialSkillUsed()
	{
		step5_6Fingers[1].SetActive(false);
		step3Highlights[1].SetActive(false);

		yield return new WaitForSeconds(1.4f);
		nextStep = true;		
		Next();
	}

	/// <summary>
	/// Contains no yield, so it runs as an ordinary method: the pad is regenerated as soon as
	/// StartCoroutine invokes it by name.
	/// </summary>
	IEnumerator Step2PadsRegenerate(int num)
	{
		switch(num)
		{
		case 0:
			step2Pads[0].Generation(Phase.OFFENCE, 0, false);
			break;
		case 1:
			step2Pads[1].Generation(Phase.OFFENCE, 1, Direction.DOWN, false);
			break;
		case 2:
			step2Pads[2].Generation(Phase.OFFENCE, 2, false);
			break;
		}

		return null;
	}

	/// <summary>
	/// Sets the bar to HP divided by max HP and the label to "HP / max"; with the defaults of
	/// 811392 and 3000000, the bar sits at about 0.27.
	/// </summary>
	void ShowEnemyHp()
	{
		ingameManager.enemyHpBar.sliderValue = (float)TutorialEnemyHp/(float)TutorialEnemyMaxHp;
		ingameManager.enemyHpLabel.text = TutorialEnemyHp.ToString() + " / " + TutorialEnemyMaxHp.ToString();

		ingameManager.enemyHpLabel.gameObject.SetActive(true);
	}

	void ShowPlayerHp()
	{
		ingameManager.playerHpBar.sliderValue = (float)TutorialPlayerHp/(float)TutorialPlayerMaxHp;
		ingameManager.playerHpLabel.text = TutorialPlayerHp.ToString() + " / " + TutorialPlayerMaxHp.ToString();
		
		ingameManager.playerHpLabel.gameObject.SetActive(true);
	}


	/// <summary>
	/// Called from outside; each call counts one cleared pad toward the current step's target.
	/// </summary>
	public void AddPadClearCount()
	{
		clearPadCount++;
	}

	}
}
