/*
 * Shows one gacha capsule and the reward inside it. Setting GatcharResult picks the object to
 * reveal (a bait card, a newly spawned large monster card, a nep amount, a gem or a bag) and the
 * unpack sound; a gem result swaps the capsule graphic for an idle gem animation. Pop either waits
 * for OnFinishDrop to release it or unpacks at once without animation. Unpack plays burst or
 * gem-break effects, reveals the reward, credits any money to the player and refreshes the header.
 */
using UnityEngine;
using System.Collections;

public class GachaCapsule : MonoBehaviour {

	public GameObject calsuleLayer;

	public GameObject gemIdleAni;

	public GameObject BaitLayer;
	public GameObject NepLayer;

	public UILabel NepLabel;

	public GameObject BagLayer;

	public GameObject GemLayer;

	public BaitCard baitCard;
	public GameObject cardLargePrefab;
	public GameObject cardParent;
    private MonsterCard monsterCard;

	private CenterZoom zoom;
	private GameObject capsule;


	public tk2dSpriteAnimator[] impactAnimators;
	public tk2dSpriteAnimator[] bowupAnimators;

	private GameObject mainObject;

	private Zenrilin.Model.GatcharResult result;

	public Zenrilin.Model.GatcharResult GatcharResult
	{
		get { return result; }
		set {
			result = value;
			if(result.IsBait)
			{
				mainObject = BaitLayer;

				// The result's bait amount is copied onto the bait before the card is given it.
				result.resultBait.amount = result.resultBaitAmount;
				baitCard.Bait = result.resultBait;
				unpackAudioclip = unpackAudioclipBad;
			}
			else if(result.IsMonster)
            {
                // A monster result creates a card under cardParent that stays hidden until Unpack
                // activates mainObject.
                monsterCard = NGUITools.AddChild(cardParent, cardLargePrefab).GetComponent<MonsterCard>();
				monsterCard.gameObject.transform.localScale = new Vector3(0.7f, 0.7f, 1.0f);
				monsterCard.gameObject.transform.localPosition = new Vector3(0, 175, -10);
				NGUITools.SetActive(monsterCard.gameObject, false);

				mainObject = monsterCard.gameObject;
				monsterCard.Monster = result.resultMonster;

				// Rarity 4 and up gets the good unpack sound.
				if((int)result.resultMonster.rarity >= 4)
					unpackAudioclip = unpackAudioclipGood;
				else
					unpackAudioclip = unpackAudioclipBad;
            }
			else if(result.moneyType == Zenrilin.Model.MoneyType.TAK)
			{
				mainObject = NepLayer;

				NepLabel.text = string.Format("{0}", result.resultMoneyAmount);
				unpackAudioclip = unpackAudioclipBad;

				Zenrilin.Model.Player player = Zenrilin.Util.SessionUtil.FindPlayer();
				// TakTakMoney is called here with the negated amount; Unpack calls it with the
				// positive amount for any result whose money amount is above zero.
				player.TakTakMoney(result.moneyType.Value, -result.resultMoneyAmount);
			}
			else if(result.IsGem)
			{
				// Gems use their own zoom scales and replace the capsule graphic with the gem idle
				// animation; Unpack checks whether gemIdleAni is active to choose the gem-break
				// path.
				zoom.NormalScale = new Vector3(0.8f, 0.8f, 1.0f);
				zoom.ZoomedScale = new Vector3(1f, 1f, 1f);

				NGUITools.SetActive(calsuleLayer, false);
				NGUITools.SetActive(gemIdleAni, true);
				gemIdleAni.GetComponentInChildren<tk2dSpriteAnimator>().Play("Gem_idle");

				mainObject = GemLayer;
				GemLayer.GetComponent<GemObject>().SetGem(result.resultGem, true);

				// Gem level above 4 gets the good sound.
				if(result.resultGem.gemLevel > 4)
					unpackAudioclip = unpackAudioclipGood;
				else
					unpackAudioclip = unpackAudioclipBad;
			}
			else
			{
				mainObject = BagLayer;
				unpackAudioclip = unpackAudioclipGood;
			}
		}
	}

	// Use this for initialization
	void Start () {
	}

	void Awake()
	{
		// Cached in Awake so the GatcharResult setter can use zoom even when it runs before Start.
		zoom = GetComponent<CenterZoom>();
		capsule = transform.FindChild("Capsule").gameObject;
	}

	public void Set()
	{
	}

	public int CapsuleCount;
	public int CapsuleNo;

	private bool isAnimating = false;

	/// <summary>
	/// With animate, enables the capsule's Animation tweens and waits for OnFinishDrop to clear
	/// isAnimating, plus 0.4 s; without it, zeroes the animation position and runs Unpack(false) to
	/// reveal the reward straight away.
	/// </summary>
	public IEnumerator Pop(bool animate)
	{
		
		foreach(UITweener tw in capsule.transform.FindChild("Animation").GetComponents<UITweener>())
		{
			tw.enabled = animate;
		}
		
		if(animate)
		{
			capsule.SetActive(true);
			isAnimating = true;
			while(isAnimating)
			{
				yield return null;
			}

			yield return new WaitForSeconds(0.4f);
		}
		else
		{
			capsule.transform.FindChild("Animation").localPosition = new Vector3(0, 0, 0);
			yield return Unpack(false);
			capsule.SetActive(true);
		}
	}

	private AudioClip unpackAudioclip;
	public AudioClip unpackAudioclipGood;
	public AudioClip unpackAudioclipBad;

	public IEnumerator Unpack(bool animate)
	{
		// An inactive gemIdleAni means a non-gem result, so the bow-up animators burst and each
		// hides itself when done.
		if(false == gemIdleAni.activeSelf)
		{
			if(animate)
			{
	            foreach (tk2dSpriteAnimator ani in bowupAnimators)
	            {
	                if (ani == null)
	                    continue;
	                NGUITools.SetActive(ani.gameObject, true);
	                ani.AnimationCompleted = delegate(tk2dSpriteAnimator arg1, tk2dSpriteAnimationClip arg2)
	                {
	                    NGUITools.SetActive(arg1.gameObject, false);
	                };
	                ani.Play();
	                // The sound plays once for each non-null animator in the loop.
	                if (unpackAudioclip != null)
	                    NGUITools.PlaySound(unpackAudioclip, 1.0f);
	            }
			}
		}
		else
		{   
			if(animate)
			{
				gemIdleAni.transform.localScale = new Vector3(1.5f,1.5f,1.0f);

				gemIdleAni.GetComponentInChildren<tk2dSpriteAnimator>().Play("Gem_break");
				gemIdleAni.GetComponentInChildren<tk2dSpriteAnimator>().AnimationCompleted = delegate(tk2dSpriteAnimator arg1, tk2dSpriteAnimationClip arg2)
				{
                    NGUITools.SetActive(arg1.gameObject, false);
                };

				// Only the second impact animator is reused for the gem break, rescaled and moved
				// above the gem.
				NGUITools.SetActive(impactAnimators[1].gameObject, true);
				impactAnimators[1].transform.localScale = new Vector3(30, 60, 1);
				impactAnimators[1].transform.localPosition = new Vector3(0, 130, -12);
				impactAnimators[1].Play();
				impactAnimators[1].AnimationCompleted = delegate(tk2dSpriteAnimator arg1, tk2dSpriteAnimationClip arg2)
				{
                    NGUITools.SetActive(arg1.gameObject, false);
                };

                if (unpackAudioclip != null)
                    NGUITools.PlaySound(unpackAudioclip, 1.0f);
			}

            
		}

		NGUITools.SetActive(calsuleLayer, false);
		// Without animation the gem idle object is hidden at once; with animation it hides itself
		// when Gem_break ends.
		if(!animate) NGUITools.SetActive(gemIdleAni, false);
		NGUITools.SetActive(mainObject, true);

		if(animate)
		{
			yield return new WaitForSeconds(0.6f);
		}

		// Money is credited after the reveal delay; only TAK updates the nep display before the
		// header animates the last change.
		if (result.moneyType != null && result.resultMoneyAmount > 0)
		{
            Zenrilin.Model.Player player = Zenrilin.Util.SessionUtil.FindPlayer();
			player.TakTakMoney(result.moneyType.Value, result.resultMoneyAmount);
			switch(result.moneyType.Value)
			{
			case Zenrilin.Model.MoneyType.TAK:
				SceneManager.Instance.HeaderPanel.NepPanel.SetValue(player.nep);
				break;
			}
			SceneManager.Instance.HeaderPanel.AnimateLastChange(1.0f);

		}
	}


    /// <summary>
    /// Runs when the capsule drop ends: plays each impact animator, which hides itself when done,
    /// and clears isAnimating to release Pop's wait.
    /// </summary>
    public void OnFinishDrop()
    {
        int countAnimation=0;
        foreach (tk2dSpriteAnimator ani in impactAnimators)
        {
            NGUITools.SetActive(ani.gameObject, true);
            countAnimation++;
            ani.AnimationCompleted = delegate(tk2dSpriteAnimator arg1, tk2dSpriteAnimationClip arg2)
            {
                NGUITools.SetActive(arg1.gameObject, false);
                countAnimation--;
            };
            ani.Play();
            isAnimating = false;
        }
    }
	
	/// <summary>
	/// Springs the parent draggable panel so this capsule is centred.
	/// </summary>
	public void Center()
	{
		GetComponent<ClickToCenter>().OnClick();
	}

	public void Enable()
	{
		GetComponent<BoxCollider>().enabled = true;
	}
}
