/*
 * Shows one score sheet covering ten levels from a start index. ED_ResultPanel calls
 * SetCountingScore or SetCountingScoreZero once to fill the static labels and record that index,
 * then calls Counting to animate the scores. On the last paper, Counting unlocks the panel's
 * arrows and dragging, and in essence dungeons it spawns essence effects. CountSoundOff hands
 * control back to the panel, which chains to the next paper.
 */
using UnityEngine;
using System.Collections;

public class ED_ResultPaper : MonoBehaviour {
	
	public CombatPlayManager gameManager;
	public ED_ResultPanel resultPanel;
	
	public UILabel currentLevelLabel;
	public UILabel paperSumScoreLabel;
	public UILabel baseScoreLabel;
	public UILabel comboBonusLabel;
	public UILabel clearBonusLabel;
	public UILabel clearTimeLabel;
	public UILabel padClearTimeAverageLabel;
	public UILabel maxComboCountLabel;
	
	public UILabel clearPadCountLabel;
	public UILabel allPadCountLabel;
	public UILabel clearPadPercentLabel;

	public UILabel failCountLabel;

	PaperConfig paperConfig;
	
	void Update () {	
	}
	
	/// <summary>
	/// Fills the static labels for the ten levels starting at startIndex, so 10 gives "Lv 11~20",
	/// and records this as a counting paper.
	/// </summary>
	public void SetCountingScore(int startIndex){
		paperConfig = new PaperConfig();
		
		currentLevelLabel.text = "Lv " + (startIndex + 1).ToString() + "~" + (startIndex + 10).ToString();		
		clearTimeLabel.text = gameManager.combatResult.GetRealCombatTime(startIndex).ToString("N2") + "s";
		padClearTimeAverageLabel.text = gameManager.combatResult.GetPadClearTimeAverage(startIndex).ToString("N2") + "s";
		maxComboCountLabel.text = gameManager.combatResult.GetMaxComboCount(startIndex) + "Combo";
		clearPadCountLabel.text = gameManager.combatResult.GetClearPadCount(startIndex) + "";
		allPadCountLabel.text = "/" +gameManager.combatResult.GetAllPadCount(startIndex);
		
		// The percentage is truncated, so 7 of 9 pads gives 77. A negative result shows 0%.
		int padPercent = (int)((float)gameManager.combatResult.GetClearPadCount(startIndex) / (float)gameManager.combatResult.GetAllPadCount(startIndex) * 100);
		if(padPercent < 0){
			padPercent = 0;
		}
		clearPadPercentLabel.text = "(" + padPercent + "%)";
		failCountLabel.text = gameManager.combatResult.GetFailCount(startIndex) + "";
		
		paperConfig.isZeroPaper = false;
		paperConfig.index = startIndex;
	}
	
	/// <summary>
	/// Fills the same labels but marks the paper as zero, so Counting shows zeros instead of
	/// animating.
	/// </summary>
	public void SetCountingScoreZero(int startIndex){
		paperConfig = new PaperConfig();
		
		currentLevelLabel.text = "Lv " + (startIndex + 1).ToString() + "~" + (startIndex + 10).ToString();		
		clearTimeLabel.text = gameManager.combatResult.GetRealCombatTime(startIndex).ToString("N2") + "s";
		padClearTimeAverageLabel.text = gameManager.combatResult.GetPadClearTimeAverage(startIndex).ToString("N2") + "s";
		maxComboCountLabel.text = gameManager.combatResult.GetMaxComboCount(startIndex) + "Combo";
		clearPadCountLabel.text = gameManager.combatResult.GetClearPadCount(startIndex) + "";
		allPadCountLabel.text = "/" +gameManager.combatResult.GetAllPadCount(startIndex);
		int padPercent = (int)((float)gameManager.combatResult.GetClearPadCount(startIndex) / (float)gameManager.combatResult.GetAllPadCount(startIndex) * 100);
		if(padPercent < 0){
			padPercent = 0;
		}
		
		clearPadPercentLabel.text = "(" + padPercent + "%)";
		failCountLabel.text = gameManager.combatResult.GetFailCount(startIndex) + "";
		
		paperConfig.isZeroPaper = true;
		paperConfig.index = startIndex;
	}
	
	/// <summary>
	/// Needs SetCountingScore or SetCountingScoreZero first, since those create paperConfig.
	/// Negative score totals animate to 0.
	/// </summary>
	public void Counting(){
		if(!paperConfig.isZeroPaper){			
			baseScoreLabel.GetComponent<CommonLabelCountEffect>().StartLabelCounting(true, gameManager.combatResult.GetTimeBonusScore(paperConfig.index) > 0 ? gameManager.combatResult.GetTimeBonusScore(paperConfig.index) : 0 , 0, 1.0f);
			// Scaling the combo rate and dividing by ten keeps one decimal of the percentage, so
			// 0.1234 becomes 12.3.
			comboBonusLabel.GetComponent<CommonLabelCountEffectRandom>().StartLabelCounting(2, "+", (int)(gameManager.combatResult.GetComboBonusScoreRate(paperConfig.index) * 1000) / 10.0f , "%", 1, 1.0f);
			clearBonusLabel.GetComponent<CommonLabelCountEffectRandom>().StartLabelCounting(2, "+", gameManager.combatResult.GetClearBonusScoreRate(paperConfig.index) , "%", 1, 1.0f);
			paperSumScoreLabel.GetComponent<CommonLabelCountEffect>().StartLabelCounting(true, gameManager.combatResult.GetScoreSum(paperConfig.index) > 0 ? gameManager.combatResult.GetScoreSum(paperConfig.index) : 0, 0, 2.5f);
		}else
		{
			baseScoreLabel.text = "0";
			comboBonusLabel.text = "0%";
			clearBonusLabel.text = "0%";
			paperSumScoreLabel.text = "0";
		}
		
		// True only for the last paper, such as index 20 when paperCount is 3. It unlocks the
		// arrows and dragging.
		if(resultPanel.paperDragPanel.gameObject.GetComponent<ED_ResultDragIndexCheck>().paperCount == paperConfig.index / 10 + 1)
		{
			resultPanel.LeftArrowButton.gameObject.GetComponent<BoxCollider>().enabled = true;
			resultPanel.RightArrowButton.gameObject.GetComponent<BoxCollider>().enabled = true;
			resultPanel.paperDragPanel.enabled = true;
			resultPanel.essenceTail.SetActive(true);
			if(gameManager.ingamePanel.stageParam.dungeonType == StageStartParam.DungeonType.ESSENCE)
			{		
				// The coroutine is started by name, so renaming EssenceObjectUp breaks it. A zero
				// paper passes index - 1, so index 20 gives two bursts rather than three.
				StartCoroutine("EssenceObjectUp", paperConfig.isZeroPaper ? paperConfig.index -1 : paperConfig.index);
				if(gameManager.configSFX)
				{
					gameManager.essenceBowlSound.Play();
				}
			}
		}
	}
	
	/// <summary>
	/// Forwards to the panel, which totals the scores and starts the next paper.
	/// </summary>
	void CountSoundOff(){
		resultPanel.SumScoreShowEnd();
	}
	
	/// <summary>
	/// Spawns repeat/10 + 1 essence effects, each after a 0.3 second wait.
	/// </summary>
	IEnumerator EssenceObjectUp(int repeat){
		for(int i = 0; i < repeat/10 + 1; i ++){
			yield return new WaitForSeconds(0.3f);
			
			GameObject go = NGUITools.AddChild(resultPanel.gameManager.center, resultPanel.gameManager.essenceEffect) as GameObject;
			go.GetComponent<ED_GainEssenceEffect>().SetTarget(false);
		}
	}
	
	/// <summary>
	/// Carries the setter's choice and start index through to Counting.
	/// </summary>
	private class PaperConfig{
		public bool isZeroPaper;
		public int index;
		
		public PaperConfig(){}

	}
}
