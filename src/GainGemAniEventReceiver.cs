/*
 * Drives the gem-capture effect: on enable it hides the championship band and, when a game manager
 * is assigned, restarts the capture animation. Its other methods play the gem break sound when the
 * sfx setting is on, tell the game manager the pop animation ended, or stop the animator after a
 * 0.1-second wait.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenrilin.Support;

public class GainGemAniEventReceiver : MonoBehaviour
{
    public IngameManager gameManager;

    public Animator animator;
    public GemObject gem;

    public GameObject championshipBand;

    private void OnEnable()
    {
        if (gameManager != null)
        {
            // The animator is re-enabled first because the coroutines below disable it, and a
            // disabled Animator would not advance the played state.
            animator.enabled = true;
            animator.Play("IngameCaptureMonsterGem");
        }

        if (championshipBand != null)
        {
            championshipBand.SetActive(false);
        }
    }

    IEnumerator GemBreakSoundPlay()
    {
        if (Constant.Configuration("sfx"))
        {
            AudioSource.PlayClipAtPoint((AudioClip)Resources.Load("Sound/Gacha/se_gem_A"), gameObject.transform.position);
        }

        yield return new WaitForSeconds(0.1f);
        animator.enabled = false;
    }

    void GemBreakSoundPlayAndPass()
    {
        if (Constant.Configuration("sfx"))
        {
            AudioSource.PlayClipAtPoint((AudioClip)Resources.Load("Sound/Gacha/se_gem_A"), gameObject.transform.position);
        }
    }

    public void GemPopAnimationEnd()
    {
        gameManager.GemAniPassed();
    }

    IEnumerator AnimationEnd()
    {
        yield return new WaitForSeconds(0.1f);
        animator.enabled = false;
    }
    
    void CheckChampionshipBand()
    {

    }
}
