/*
 * Plays the gacha result sequence. Show spawns one capsule per result, fades in and opens them,
 * then lets the player browse them with a detail panel and, when allowed, buy the same product
 * again. Fading is driven by the TweenAlpha on alphaLayer; FadeIn and FadeOut wait on a flag that
 * the tween's finish callback clears. Once browsing is enabled, centering a capsule calls
 * ShowPanel, which shows the panel for that result kind and the capsule's place in the set. Reset
 * turns everything off again.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;

public class ResultScene : MonoBehaviour {
	public GameObject capsulePrefab;
	public GameObject capsuleGrid;

	public BottomBaitInfoPanel baitInfoPanel;
	public BottomMonsterInfoPanel monsterInfoPanel;
	public BottomGemInfoPanel gemInfoPanel;

	public GameObject capsuleCounterLayer;
	public UILabel capsuleCounterLabel;

	public GameObject alphaLayer;
	public AudioClip audioGachaSuccess;
    public GameObject retryButton;

    /// <summary>
    /// Set from Show's argument and by SkipCutScene, and read again inside the unpack loop, so a
    /// skip during the sequence speeds up the remaining capsules.
    /// </summary>
    private bool skipCutscene = false;
	private bool isFading = false;

	private object productObject = null;
    public Action<object> OnBuyAgainProduct;

	/// <summary>
	/// Stays false until Show finishes, so centering callbacks during the animation open no panel.
	/// </summary>
	private bool panelEnabled;

	/// <summary>
	/// Raised only for a fade-out, with the scene's game object as sender.
	/// </summary>
	public event EventHandler OnFadeoutComplete;

	public IEnumerator FadeOut() {
		this.gameObject.SetActive(true);

		isFading = true;

		Fade(false);

		while(isFading) {
			yield return null;
		}
	}

	public IEnumerator FadeIn() {
		isFading = true;

		if(audioGachaSuccess != null) {
			NGUITools.PlaySound(audioGachaSuccess);
		}

		Fade(true);

		while(isFading) {
			yield return null;
		}
	}

	/// <summary>
	/// A fade-out plays the tween forward and a fade-in plays it in reverse; each call replaces the
	/// finish callback.
	/// </summary>
	private void Fade(bool isFadein) {
		TweenAlpha tweenAlpha = alphaLayer.GetComponent<TweenAlpha>();
		if(tweenAlpha != null) {
			tweenAlpha.onFinished = delegate(UITweener tween) {
				if(!isFadein && OnFadeoutComplete != null) {
					OnFadeoutComplete(this.gameObject, EventArgs.Empty);
				}

				isFading = false;
			};
			NGUITools.SetActive(alphaLayer, true);
			tweenAlpha.Play(!isFadein);
		}
	}

	public IEnumerator Show(List<GatcharResult> gachaResultList, bool ff = false, object product = null) {
		retryButton.SetActive(false);
		productObject = product;

		// Destroys children from the last index down, clearing capsules left from an earlier Show.
		for(int loop = capsuleGrid.transform.childCount-1; loop >= 0; loop--) {
			NGUITools.Destroy(capsuleGrid.transform.GetChild(loop).gameObject);
		}

		skipCutscene = ff;

		if(capsulePrefab == null || capsuleGrid == null) {
			yield break;
		}

		this.gameObject.SetActive(true);

		// Dragging stays off until every capsule is open.
		transform.FindChild("DragArea").GetComponent<BoxCollider>().enabled = false;
		UIGrid grid = capsuleGrid.GetComponent<UIGrid>();
		List<GachaCapsule> capsules = new List<GachaCapsule>();

		int count = 0;
		foreach(GatcharResult result in gachaResultList) {
			GameObject co = NGUITools.AddChild(capsuleGrid, capsulePrefab);
			GachaCapsule capsule = co.GetComponent<GachaCapsule>();
			capsule.GatcharResult = result;
			capsule.CapsuleCount = gachaResultList.Count;
			capsule.CapsuleNo = ++count;
			capsules.Add(capsule);

			// Capsules pop one after another, and the grid is repositioned after each one to lay
			// it out.
			yield return StartCoroutine(capsule.Pop(false));
		
			grid.Reposition();
		}

		capsules[0].Center();

		// In skip mode, capsules are unpacked without the cutscene before the fade-in. Otherwise
		// the fade-in comes first, and each capsule is then centered and unpacked in turn.
		if(skipCutscene) {
			foreach(GachaCapsule capsule in capsules) {
				yield return StartCoroutine(capsule.Unpack(false));
			}
			grid.Reposition();

			yield return StartCoroutine(FadeIn());
			
		}else {
			yield return StartCoroutine(FadeIn());
			

			LeftPopup popup = transform.FindChild("LeftPopup").GetComponent<LeftPopup>();
						
			foreach(GachaCapsule capsule in capsules) {
				if(skipCutscene) {
                    yield return StartCoroutine(capsule.Unpack(false));
				}else {
					// The FeelGood popup shows for R4 or R5 monsters and for gems above level 4,
					// and is hidden once that capsule is unpacked.
					if(capsule.GatcharResult.IsMonster &&
					   (capsule.GatcharResult.resultMonster.rarity == MonsterRarity.R4 ||
					    capsule.GatcharResult.resultMonster.rarity == MonsterRarity.R5))
					{
						popup.Pop("FeelGood");
					}
					else if(capsule.GatcharResult.IsGem && capsule.GatcharResult.resultGem.gemLevel >4){
						popup.Pop("FeelGood");
					}
					
					capsule.Center();
					yield return new WaitForSeconds(0.3f);

					yield return StartCoroutine(capsule.Unpack(true));

					popup.Hide("FeelGood");
				}
			}
		}

		capsules[0].Center();

		if(!skipCutscene) {
			// Waits 0.1 s per capsule, for example 1 s for ten capsules.
			yield return new WaitForSeconds(capsules.Count * 0.1f);
		}

		foreach(GachaCapsule capsule in capsules) {
			capsule.Enable();
			capsule.GetComponent<CenterZoom>().enabled = true;
			capsule.GetComponent<CenterZoom>().onCenter = ShowPanel;
		}

		NGUITools.SetActive(capsuleCounterLayer, true);
		capsuleCounterLayer.transform.FindChild("countGacha/SpriteIcon").GetComponent<UISprite>().spriteName = "icon_gachaCapsule";

		transform.FindChild("DragArea").GetComponent<BoxCollider>().enabled = true;
		panelEnabled = true;

		ShowPanel(capsules[0].gameObject);

		Player player = SessionUtil.FindPlayer();
		// The retry button needs a finished tutorial and a product. A Product also needs room in
		// the monster inventory. A GemPurchaseForm needs room in the gem inventory and switches
		// the counter icon to the gem icon.
		if(player != null && player.tutorialStatus == TutorialStatus.COMPLETE
			&& productObject != null){
			if(productObject is Product){
    			Product pd = productObject as Product;
				
				if(!SceneManager.Instance.Inventory.IsMonsterInventoryFull)
	                retryButton.SetActive(true);
				else 
					retryButton.SetActive(false);
                
            }
			else if(productObject is GemPurchaseForm){
                capsuleCounterLayer.transform.FindChild("countGacha/SpriteIcon")
						.GetComponent<UISprite>().spriteName = "icon_gem";
                
				if(!SceneManager.Instance.Inventory.IsGemInventoryFull)
	                retryButton.SetActive(true);
				else 
					retryButton.SetActive(false);
			}
		}
		else{
			retryButton.SetActive(false);
			Debug.Log("3 fail");
		}

        if (SceneManager.Instance != null && !SceneManager.Instance.SmartAdviceOnAny(Zenrilin.Model.SmartAdvice.CheckPoint.RESERVED_4) )
        {

        }
	}

	public void SkipCutScene() {
		skipCutscene = true;
	}

    private void OnClickRetryButton()
    {
    	if(productObject != null && OnBuyAgainProduct != null)
        	OnBuyAgainProduct(productObject);
    }

	public void Reset() {
		TweenAlpha tweenAlpha = alphaLayer.GetComponent<TweenAlpha>();
		if(tweenAlpha != null) {
			tweenAlpha.Reset();
		}

		HidePanel();

		NGUITools.SetActive(alphaLayer, false);
		NGUITools.SetActive(capsuleCounterLayer, false);

		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// Ignored until Show enables panels. The counter shows the capsule number over the total, for
	/// example 3/10.
	/// </summary>
	public void ShowPanel(GameObject obj) {
		if(panelEnabled){
			GachaCapsule gachaCapsule = obj.GetComponent<GachaCapsule>();
			GatcharResult gatcharResult = gachaCapsule.GatcharResult;
	
			if(gatcharResult.IsBait) {
				baitInfoPanel.Show(gatcharResult.resultBait);
				monsterInfoPanel.Hide();
				gemInfoPanel.Hide();
			}else if(gatcharResult.IsMonster) {
				monsterInfoPanel.Show(gatcharResult.resultMonster);
				baitInfoPanel.Hide();
				gemInfoPanel.Hide();
			}else if(gatcharResult.IsGem){
				gemInfoPanel.Show(gatcharResult.resultGem);
				baitInfoPanel.Hide();
				monsterInfoPanel.Hide();
			}else {
				HidePanel();
			}

			capsuleCounterLabel.text = String.Format("{0}/{1}", gachaCapsule.CapsuleNo, gachaCapsule.CapsuleCount);
		}
	}

	public void HidePanel() {
		baitInfoPanel.Hide();
		monsterInfoPanel.Hide();
		gemInfoPanel.Hide();
	}
}
