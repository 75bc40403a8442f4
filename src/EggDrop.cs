/*
 * Runs an egg-drop scene. Show spawns a given number of eggs that tween from one start point to
 * staggered random spots in a drop zone, and its coroutine stays alive until a fade over an
 * overlay layer finishes. When an egg lands, its child sprite animations play, and the first
 * animation of each egg counts down the eggs still falling; the last one starts the fade-out,
 * whose finish destroys the objects tagged "egg" and ends the coroutine. Hide instead fades in and
 * then deactivates the object.
 */
using UnityEngine;
using System;
using System.Collections;
using tk2dRuntime.TileMap;

public class EggDrop : MonoBehaviour {

    public GameObject eggPrefab;
    public Vector2 startPosition;
    public Vector2 delayRange;
    public BoxCollider dropZone;

    public AudioClip crashAudioClip;
    public AudioClip soundFall;

    public GameObject alphaLayer;

    private bool isScenePlaying = true;

    /// <summary>
    /// countEggDropped counts down from countEggs as each egg's first landing animation completes;
    /// reaching zero triggers the fade-out.
    /// </summary>
    private int countEggs;
    private int countEggDropped;

    /// <summary>
    /// Set by Hide so the fade's finish callback also deactivates the object; Show and Reset do not
    /// clear it.
    /// </summary>
    private bool flagDeactive = false;

    public IEnumerator Show(int ie)
    {
        isScenePlaying = true;

        countEggs = ie;
        countEggDropped = countEggs;

        // Each egg is placed one unit lower on z than the one before it (0, -1, -2 and so on), so
        // every egg gets its own depth.
        float zOrder = 0.0f;
        Vector3 startPosition3 = new Vector3(startPosition.x, startPosition.y, zOrder);
        float delay = 0.0f;
        

        gameObject.SetActive(true);

        for(int i=0;i<countEggs;++i)
        {
            Vector3 destination = GetRandomPosition(i, countEggs);

            GameObject egg = NGUITools.AddChild(gameObject, eggPrefab);
            egg.transform.localScale = new Vector3(0.5f, 0.5f, 1.0f);
            egg.transform.localRotation = Quaternion.FromToRotation(Vector3.down, destination - startPosition3);
            egg.transform.localPosition = startPosition3 + new Vector3(0, 0, zOrder);

            TweenPosition tw = egg.GetComponent<TweenPosition>();
            tw.from = startPosition3 + new Vector3(0, 0, zOrder);
            tw.to = destination + new Vector3(0, 0, zOrder);
            tw.delay = delay;
            tw.duration = UnityEngine.Random.Range(0.6f, 0.8f);
            // On landing the crash sound plays if one is set, then the egg's break animations
            // start; the fall sound is wired to onCompleteDelay.
            tw.onFinished = (UITweener tween) => { 
                if(crashAudioClip != null)
                    NGUITools.PlaySound(crashAudioClip);
                OnFinishDrop(tween); };
            tw.onCompleteDelay = (UITweener tween) => { NGUITools.PlaySound(soundFall); };
            tw.Play(true);

            TweenScale ts = egg.GetComponent<TweenScale>();
            ts.delay = delay;
            ts.Play(true);

            // Start delays add up: with delayRange (0.1, 0.3), the third egg waits the sum of two
            // random draws, e.g. 0.2 + 0.25 = 0.45 s.
            delay += UnityEngine.Random.Range(delayRange.x, delayRange.y);
            zOrder -= 1;
        }
        // Keeps the coroutine open until a fade's onFinished clears isScenePlaying.
        while(isScenePlaying)
            yield return null;
    }

    private void DestroyEggs()
    {
        GameObject[] eggs = GameObject.FindGameObjectsWithTag("egg");
        foreach(GameObject e in eggs)
        {
            if(e != null)
            {
                NGUITools.Destroy(e);
            }
        }

    }

    public void FadeOut()
    {
        Fade(false);
    }

    public void FadeIn()
    {
        Fade(true);
    }

    /// <summary>
    /// The finish callback is replaced on each call, so the fade that ran last decides whether the
    /// object is deactivated; a fade-in plays the alpha tween in reverse.
    /// </summary>
    private void Fade(bool isFadein)
    {
        TweenAlpha ta = alphaLayer.GetComponent<TweenAlpha>();
        if(ta != null)
        {
            ta.onFinished = (UITweener tween) => {
                DestroyEggs();
                isScenePlaying = false;
                if(flagDeactive)
                {
                    NGUITools.SetActive(gameObject, false);
                }
            };
            NGUITools.SetActive(alphaLayer, true);
            ta.Reset();
            ta.Play(!isFadein);
        }
    }

    public void Hide()
    {
        flagDeactive = true;
        FadeIn();
    }

    public void Reset()
    {
        TweenAlpha ta = alphaLayer.GetComponent<TweenAlpha>();
        if(ta != null)
        {
            ta.Reset();
        }
        DestroyEggs();
        NGUITools.SetActive(alphaLayer, false);

        NGUITools.SetActive(gameObject, false);
    }
    
    private void OnEggDropComplete()
    {
        FadeOut();
    }

    /// <summary>
    /// Straightens the landed egg, then activates and plays every sprite animator beneath it,
    /// inactive ones included, and each one hides itself when done.
    /// </summary>
    void OnFinishDrop(UITweener tw) {
        GameObject obj = tw.gameObject;
        
        obj.transform.localRotation = Quaternion.LookRotation(Vector3.forward);
        tk2dSpriteAnimator[] animObject = obj.GetComponentsInChildren<tk2dSpriteAnimator>(true);
        bool first = true;
        foreach(tk2dSpriteAnimator ao in animObject)
        {
            NGUITools.SetActive(ao.gameObject, true);
            // Only the first animator of each egg decrements the count, so each egg is counted
            // once.
            if(first)
            {
                first = false;
                ao.AnimationCompleted = delegate(tk2dSpriteAnimator arg1, tk2dSpriteAnimationClip arg2) {
                    NGUITools.SetActive(arg1.gameObject, false); 
                    if(--countEggDropped <= 0)
                    {
                        OnEggDropComplete();
                    }
                };
            }
            else
            {
                ao.AnimationCompleted = delegate(tk2dSpriteAnimator arg1, tk2dSpriteAnimationClip arg2) {
                    NGUITools.SetActive(arg1.gameObject, false); 
                };
            }
            ao.Play();
        }
    }

    /// <summary>
    /// x is random across the zone's width and y steps down from the top edge by index/total of the
    /// height, e.g. centre y 0, height 100, 4 eggs: index 0 lands at 50, index 1 at 25, index 3 at
    /// -25; a single egg lands at the centre.
    /// </summary>
    private Vector3 GetRandomPosition(int index, int total)
    {
        float rand = UnityEngine.Random.Range(0.0f, 1.0f);
        
        if(total == 1)
        {
            return new Vector3(dropZone.center.x, dropZone.center.y, 0);
        }
        return new Vector3(
                dropZone.center.x - (dropZone.size.x / 2.0f) + (dropZone.size.x * rand),
                dropZone.center.y + (dropZone.size.y / 2.0f) - (dropZone.size.y * index / total),
                0);
    }

    /// <summary>
    /// Skipping fades out at once, without waiting for the remaining eggs to land.
    /// </summary>
    public void SkipCutScene()
    {
        FadeOut();
    }
    
    
}
