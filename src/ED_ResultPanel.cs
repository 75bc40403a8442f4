/*
 * Drives the result screen at the end of a run. ShowResult fills one score paper per started block
 * of ten levels, clones cards so each reached level has one, and starts counting on the first
 * paper. Each paper calls back SumScoreShowEnd when its counters finish, and that moves to and
 * counts the next paper, so countingSequence advances one paper at a time. currentFocusPaperIndex
 * is set by the arrows or by ED_ResultDragIndexCheck while dragging, and it shows that paper's
 * cards and toggles the arrows.
 */
using UnityEngine;
using System.Collections.Generic;

public class ED_ResultPanel : MonoBehaviour {
	
	public EssenceDungeonManager gameManager;
	
	int level;
	
	public UIDraggablePanel paperDragPanel;
	public List<ED_ResultPaper> papers;	
	public CommonLabelCountEffect essencebowlCountEffect;
	
	public GameObject essenceBowl;
	
	int focusPaperIndex = 0;
	int countingSequence = 0;
	
	public List<tk2dSpriteAnimator> cardEssenceAnimator;
	public int animatorIndex = 0;
	
	public bool autoShowEnd = false;
	public int autoShowCount = 0;

	public GameObject LeftArrowButton;
	public GameObject RightArrowButton;
	
	public List<MonsterCard> cards;
	public UIGrid cardGrid;
	
	public UILabel lastLvLabel;
	
	public GameObject essenceTail;
	
	AudioClip cardSound;
	
	/// <summary>
	/// Setting a new value hides every card and its CurrentCombatFocus marker, shows up to ten
	/// cards for that paper and updates the arrows. Assigning the current value does nothing.
	/// </summary>
	public int currentFocusPaperIndex
	{
		get
		{
			return focusPaperIndex;
		}
		set
		{
			if(focusPaperIndex != value)
			{
				focusPaperIndex = value;
				foreach(MonsterCard card in cards)
				{
					card.gameObject.SetActive(false);
					card.gameObject.transform.FindChild("CurrentCombatFocus").gameObject.SetActive(false);
				}
				
				int count = 0;
				// Walks the cards from the paper's first index and activates one only while count
				// is below ten. For example, index 1 with 23 enemies shows cards 10 to 19. The
				// marker goes on the last enemy's card only on the last paper of a lost run.
				for(int i = focusPaperIndex * 10; i < gameManager.combatResult.enemies.Count; i ++){
					if(gameManager.combatResult.enemies.Count == i){
						cards[count].gameObject.SetActive(false);
						break;
					}else if( count < 10){
						cards[i].gameObject.SetActive(true);
						if(paperDragPanel.gameObject.GetComponent<ED_ResultDragIndexCheck>().paperCount - 1 <= focusPaperIndex &&
							gameManager.combatResult.enemies.Count - 1 == i &&
						   !gameManager.IsWinning()){
							cards[i].gameObject.transform.FindChild("CurrentCombatFocus").gameObject.SetActive(true);
						}
					}
					
					count ++;
				}

				// The left arrow shows on every paper but the first, and the right arrow only
				// while later papers exist.
				switch(focusPaperIndex)
				{
					case 0:
						if(paperDragPanel.gameObject.GetComponent<ED_ResultDragIndexCheck>().paperCount-1 > focusPaperIndex){
							LeftArrowButton.SetActive(false);
							RightArrowButton.SetActive(true);
						}else{
							LeftArrowButton.SetActive(false);
							RightArrowButton.SetActive(false);
						}
						break;
						
					case 1:
						if(paperDragPanel.gameObject.GetComponent<ED_ResultDragIndexCheck>().paperCount-1 > focusPaperIndex){
							LeftArrowButton.SetActive(true);
							RightArrowButton.SetActive(true);
						}else{
							LeftArrowButton.SetActive(true);
							RightArrowButton.SetActive(false);
						}
						break;
					
					case 2:
						if(paperDragPanel.gameObject.GetComponent<ED_ResultDragIndexCheck>().paperCount-1 > focusPaperIndex){
							LeftArrowButton.SetActive(true);
							RightArrowButton.SetActive(true);
						}else{
							LeftArrowButton.SetActive(true);
							RightArrowButton.SetActive(false);
						}
						break;
						
					case 3:
						if(paperDragPanel.gameObject.GetComponent<ED_ResultDragIndexCheck>().paperCount-1 > focusPaperIndex){
							LeftArrowButton.SetActive(true);
							RightArrowButton.SetActive(true);
						}else{
							LeftArrowButton.SetActive(true);
							RightArrowButton.SetActive(false);
						}
						break;
						
					case 4:
						LeftArrowButton.SetActive(true);
						RightArrowButton.SetActive(false);
						break;
				}
			}
		}
	}
	
	public UILabel sumScoreLabel;

	void Start(){
		cardSound = (AudioClip)Resources.Load("Sound/Card/se_card_select");
	}
	
	/// <summary>
	/// level is the zero-based index of the last level reached. The label shows level + 1, and
	/// papers, cards and paperCount are all sized from it.
	/// </summary>
	public void ShowResult(int level){
		this.level = level;
		lastLvLabel.text = (level + 1).ToString();
		
		if(gameManager.ingamePanel.stageParam.dungeonType == StageStartParam.DungeonType.ESSENCE)
		{
			// A win credits the essence of enemies[level] and a loss that of the previous level.
			// Level 0 sets no value.
			if(level > 0)
			{
				if(gameManager.IsWinning()){
					essencebowlCountEffect.SetValue(gameManager.combatResult.enemies[level].gainEssence);
				}else{
					essencebowlCountEffect.SetValue(gameManager.combatResult.enemies[level-1].gainEssence);
				}
			}
		}
		else
		{
			essenceBowl.SetActive(false);
		}
		// Keeps paper i when level >= i*10 and destroys the rest. A kept paper that starts exactly
		// at level, such as paper 1 at level 10, is a zero paper with nothing to count.
		for(int i = 0; i < 5; i ++)
		{
			if(level + 1 > i*10)
			{
				if(level != 0 && level == i * 10)
				{
					papers[i].SetCountingScoreZero(i * 10);
				}
				else
				{
					papers[i].SetCountingScore(i * 10);
				}
			}
			else
			{
				Destroy(papers[i].gameObject);
			}
		}
		
		// Copies cards 0 to 9 once per full block of ten levels, so level 25 adds twenty cards.
		// Those ten cards must already exist.
		if(level/10 > 0){
			for(int i = 0; i < level/10; i ++){
				for(int j = 0; j < 10; j ++){
					cards.Add(NGUITools.AddChild(cardGrid.gameObject, cards[j].gameObject).GetComponent<MonsterCard>());
				}
			}
		}

		foreach(MonsterCard card in cards)
		{
			card.gameObject.SetActive(false);
		}
		
		// Cards 0 to level get their enemy and a tint that CardSoundPlay later replaces with
		// white.
		for(int i = 0; i <= level; i ++){
			cards[i].Enemy = gameManager.combatResult.enemies[i];
			cards[i].FrameVisible = false;
			cards[i].StatLabel.text = gameManager.combatResult.enemies[i].monsterName;
			cards[i].StatLabel.enabled = true;
			cards[i].CardTexture.color = new Color(0.8156863f,0.5529412f,1);
		}
		
		int count = 0;
		for(int i = 0; i < 10; i ++){

			if(gameManager.combatResult.enemies.Count == i){
				cards[count].gameObject.SetActive(false);
				break;
			}else {
				cards[count].gameObject.SetActive(true);
				if(paperDragPanel.gameObject.GetComponent<ED_ResultDragIndexCheck>().paperCount - 1 <= focusPaperIndex &&
					gameManager.combatResult.enemies.Count - 1 == i){
					cards[count].gameObject.transform.FindChild("CurrentCombatFocus").gameObject.SetActive(true);
				}
			}
			
			count ++;
		}
		
		// One paper per started block of ten, so level 25 gives 3, matching the papers kept above.
		paperDragPanel.gameObject.GetComponent<ED_ResultDragIndexCheck>().paperCount = level/10 + 1;		

		if(paperDragPanel.gameObject.GetComponent<ED_ResultDragIndexCheck>().paperCount-1 > focusPaperIndex){
			LeftArrowButton.SetActive(false);
			RightArrowButton.SetActive(true);
		}else{
			LeftArrowButton.SetActive(false);
			RightArrowButton.SetActive(false);
		}
		
		// Only the first paper counts now. SumScoreShowEnd starts each one after it.
		papers[countingSequence].Counting();
		countingSequence ++;
	}

	public void LeftPaperArrowClick()
	{
		if(currentFocusPaperIndex > 0)
		{
			currentFocusPaperIndex = currentFocusPaperIndex - 1;
			papers[currentFocusPaperIndex].gameObject.GetComponent<ClickToCenter>().OnClick();
		}
	}
	
	public void RightPaperArrowClick()
	{
		if(currentFocusPaperIndex < paperDragPanel.gameObject.GetComponent<ED_ResultDragIndexCheck>().paperCount - 1){
			currentFocusPaperIndex = currentFocusPaperIndex + 1;
			papers[currentFocusPaperIndex].gameObject.GetComponent<ClickToCenter>().OnClick();
		}
	}
	
	/// <summary>
	/// Runs once per revealed card, with sender being that card's UITweener. When autoShowCount
	/// reaches the last paper and animatorIndex reaches level % 10 (for example, the sixth card of
	/// paper 2 at level 25), all cards turn white and later calls only play the sound.
	/// </summary>
	void CardSoundPlay(UnityEngine.Object sender)
	{
		if(gameManager.configSFX)
		{
			AudioSource.PlayClipAtPoint(cardSound, gameManager.transform.position);
		}
		if(!autoShowEnd)
		{
			cardEssenceAnimator[animatorIndex].Play("EssenceMissileBreak");

			((UITweener)sender).gameObject.GetComponent<MonsterCard>().CardTexture.color = new Color(1,1,1);
		
			if(autoShowCount == paperDragPanel.gameObject.GetComponent<ED_ResultDragIndexCheck>().paperCount - 1 && animatorIndex == level % 10){
				foreach(MonsterCard card in cards){
					card.CardTexture.color = new Color(1,1,1);
				}
				autoShowEnd = true;
			}	
			animatorIndex ++;
		}
	}
	
	/// <summary>
	/// Called when a paper's counters finish. The total covers only papers already started, with
	/// negative sums counting as zero. If papers remain, it moves right, counts the next one and
	/// resets animatorIndex so that paper's card effects start from the first animator.
	/// </summary>
	public void SumScoreShowEnd()
	{
		int sumScore = 0;
		for(int i = 0; i < countingSequence; i ++)
		{
			sumScore += gameManager.combatResult.GetScoreSum(i*10) > 0 ? gameManager.combatResult.GetScoreSum(i*10) : 0;
		}
		sumScoreLabel.GetComponent<CommonLabelCountEffect>().StartLabelCounting(false, sumScore, 0, 1.0f);
		if(gameManager.configSFX)
		{
			gameManager.expCountSound.Play();
		}
		
		if(paperDragPanel.gameObject.GetComponent<ED_ResultDragIndexCheck>().paperCount > countingSequence)
		{
			RightPaperArrowClick();
			papers[countingSequence].Counting();
			countingSequence ++;
			animatorIndex = 0;
			
			if(!autoShowEnd && autoShowCount < paperDragPanel.gameObject.GetComponent<ED_ResultDragIndexCheck>().paperCount-1){
				autoShowCount ++;
			}
		}
	}
	
	void TotalScoreShowEnd()
	{
		if(gameManager.configSFX)
		{
			gameManager.expCountSound.Stop();
		}
	}
	
	void BowlSoundOff()
	{
		if(gameManager.configSFX)
		{
			gameManager.essenceBowlSound.Stop();
		}	
	}
}
