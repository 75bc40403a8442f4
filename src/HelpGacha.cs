/*
 * Plays the yard buff lottery. PlayBuff starts the lever and sun animation and the server request
 * in parallel. The animation waits for both the main tween and the response, with a five-second
 * limit. A null result shows a fail banner and reverses the tween. Otherwise, when the yard can be
 * found, it centers that yard, plays the extra tweens, and shows its buff layer and a banner.
 * Clicks stay disabled throughout, and onAnimationComplete gets the YardInfo in either case.
 */
using UnityEngine;
using System.Collections;
using Zenrilin.Model;
using Zenrilin.Support;

public class HelpGacha : MonoBehaviour {
    public tk2dSpriteAnimator leverAnimator;
    public GameObject particle;
    public GameObject buffSun;
    public AudioClip losingSound;
    public AudioClip winningSound;
    public AudioClip helpGachaSound;
	
    public delegate void onAnimationCompleteDelegate(YardInfo info);

    private SceneManager sceneManager;
    /// <summary>
    /// True while the main tween is running; its onFinished callback clears it.
    /// </summary>
    private bool waiting;
    
    public event onAnimationCompleteDelegate onAnimationComplete;

    [HideInInspector]
    public YardPanel parentYardPanel;
    /// <summary>
    /// Set by the response callback; it stays null until the response arrives.
    /// </summary>
    private YardInfo yardInfo;
	
    void Awake()
    {
        buffSun.SetActive(false);
        particle.SetActive(false);
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Does nothing without a SceneManager or a parent panel. yardInfo is reset so the animation
    /// waits for this request's answer.
    /// </summary>
    public void PlayBuff(bool isFree)
    {
        sceneManager = SceneManager.Instance;
        if (sceneManager == null || parentYardPanel == null)
            return;

        yardInfo = null;

        StartCoroutine(PlayBuffAnimation());

        StartCoroutine(ApiRequestFactory.YardGacha(isFree).Send<YardInfo>(r =>
        {
            this.yardInfo = r;
        }));
    }

    private IEnumerator PlayBuffAnimation()
	{
		Debug.Log("Yard: BuffStarted");
	
        sceneManager.EnableClick(false, 0f);

        // Resets and disables every sun tween so a previous run leaves no state behind.
        foreach (UITweener tt in buffSun.GetComponents<UITweener>())
        {
            tt.Reset();
            tt.enabled = false;
        }

        buffSun.transform.localScale = new Vector3(1f, 1f, 1f);

        leverAnimator.Play();
        while (leverAnimator.Playing)
        {
            yield return null;
        }

        particle.SetActive(true);

        UITweener tw = null;
        // Picks the group-1 TweenPosition as the main motion; if several match, the last one wins,
        // and finding none throws.
        foreach (UITweener tt in buffSun.GetComponents<TweenPosition>())
        {
            if (tt.tweenGroup == 1)
                tw = tt;
        }

        if (tw == null)
            throw new UnityException("No Tween Animation");

        waiting = true;
        tw.onFinished = delegate(UITweener tween)
        {
            waiting = false;
        };

        buffSun.SetActive(true);
        
        if (helpGachaSound != null)
        {
            NGUITools.PlaySound(helpGachaSound);
        }

        tw.Play(true);

        // On timeout it re-enables clicks and alerts, then returns to the main scene.
        float timeLimit = Time.time + 5f;

        while (waiting || yardInfo == null)
        {
            if (Time.time > timeLimit)
            {
                sceneManager.EnableClick(true, 0f);
                SceneManager.ShowAlert("SERVER_NO_RESPONSE", () =>
                {
                    sceneManager.GoToScene("main");
                });                
                yield break;
            }
            yield return null;
        } 

        // A null gacha result means no buff was won.
        if (yardInfo.yardGatcharResult == null)
        {
            if (losingSound != null)
            {
                NGUITools.PlaySound(losingSound);
            }

            sceneManager.Popup<BannerText>("BannerText").ShowBanner(Localization.Localize("YARD_BUFF_FAIL"));
          
            if (onAnimationComplete != null)
                onAnimationComplete(yardInfo);

            // Plays the main tween backwards and waits for it to finish before hiding the effects.
            waiting = true;
            tw.Play(false);

            while (waiting)
                yield return null;

            particle.SetActive(false);
            buffSun.SetActive(false);
        }
        else
        {
            // When no yard item matches the result's type, the winning effects are skipped and
            // only the particles are hidden.
            var yard = parentYardPanel.GetYardItem(yardInfo.yardGatcharResult.YardType);
            
            if (yard != null)
            {
                ClickToCenter cc = yard.Root.GetComponent<ClickToCenter>();
                cc.OnClick();
                yield return new WaitForSeconds(0.6f);

                // After the yard has had 0.6 seconds to center, only tweens above group 1 restart.
                foreach (UITweener tt in buffSun.GetComponents<UITweener>())
                {
                    if (tt.tweenGroup > 1)
                    {
                        tt.Reset();
                        tt.enabled = true;
                        tt.Play(true);    
                    }
                }

                yield return new WaitForSeconds(0.9f);
                
                tw.Reset();
                buffSun.SetActive(false);
                
                yard.ShowBuffLayer(true);

                if (winningSound != null)
                {
                    NGUITools.PlaySound(winningSound);
                }

                sceneManager.Popup<BannerText>("BannerText").ShowBanner(string.Format("{0}", yardInfo.yardGatcharResult.buffName));
                
                if (onAnimationComplete != null)
                    onAnimationComplete(yardInfo);

                yield return new WaitForSeconds(1f);
                yield return new WaitForSeconds(1f);
            }

            particle.SetActive(false);
        }

        buffSun.SetActive(false);
        particle.SetActive(false);

		Debug.Log("Yard: BuffFinished");
        sceneManager.EnableClick(true, 0f);
    }

}
