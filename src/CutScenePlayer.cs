/*
 * Plays a list of scene objects as a coroutine, activating each one, starting the tweens on its
 * direct children and playing a sound for the first four scenes. Each scene waits until
 * OnFinishScene is called and then waits its Delay before the next one. Done sets a skip flag that
 * ends the coroutine, resets every scene's child tweens and deactivates everything.
 */
using UnityEngine;
using System;
using System.Collections;

public class CutScenePlayer : MonoBehaviour {
    [Serializable]
    public class SceneInformation {
        public GameObject SceneObject;
        public float Delay;
    }

    public SceneInformation[] sceneList;

    public AudioClip soundRing;
    public AudioClip soundAnswer1;
    public AudioClip soundAnswer2;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	    
	}

    /// <summary>
    /// Cleared by OnFinishScene; the coroutine yields each frame while it stays true.
    /// </summary>
    private bool isPlaying;
    private int sceneCount;
    private bool isSkipped = false;

    public IEnumerator Play() {
        isSkipped = false;
        gameObject.SetActive(true);

        // The index is a field, so it is shared state between calls; the last scene is not
        // deactivated when the loop ends.
        for(sceneCount = 0 ; sceneCount<sceneList.Length ; ++sceneCount)
        {
            isPlaying = true;

            sceneList[sceneCount].SceneObject.SetActive(true);
            for(int i=0;i<sceneList[sceneCount].SceneObject.transform.childCount;++i)
            {
                foreach(UITweener tw in sceneList[sceneCount].SceneObject.transform.GetChild(i).GetComponents<UITweener>())
                    tw.Play(true);
            }


            // Scenes 0 and 1 share the ring sound, 2 and 3 play the two answer clips, and later
            // scenes play none; a skip silences them.
            if(false == isSkipped)
            {
                switch(sceneCount)
                {
	                case 0:
	                    NGUITools.PlaySound(soundRing);
	                    break;
	                case 1:
	                    NGUITools.PlaySound(soundRing);
	                    break;
	                case 2:
	                    NGUITools.PlaySound(soundAnswer1);
	                    break;
	                case 3:
	                    NGUITools.PlaySound(soundAnswer2);
	                    break;
                    default:
                        break;
                }
            }

            while(isPlaying && false == isSkipped)
            {
                yield return null;
            }

            // A skip ends the coroutine here without waiting the scene's Delay.
            if(isSkipped)
            {
                sceneList[sceneCount].SceneObject.SetActive(false);
                yield break;
            }
            else
            {
                yield return new WaitForSeconds(sceneList[sceneCount].Delay);
            }
            
            if(sceneCount < sceneList.Length-1)
                sceneList[sceneCount].SceneObject.SetActive(false);
        }
    }

    public void OnFinishScene() {
        isPlaying = false;
    }

    public void Done() {
        isSkipped = true;
        foreach(SceneInformation sceneInfo in sceneList) {
            sceneInfo.SceneObject.SetActive(false);
            for(int i=0;i<sceneInfo.SceneObject.transform.childCount;++i)
            {
                foreach(UITweener tw in sceneInfo.SceneObject.transform.GetChild(i).GetComponents<UITweener>()) {
                    // Each tweened child gets unit scale and a reset tween, so a later Play starts
                    // again from the first frame.
                    tw.gameObject.transform.localScale = new Vector3(1, 1, 1);
                    tw.enabled = true;
                    tw.Reset();
                }
            }
        }
        gameObject.SetActive(false); 
    }

    public void Reset() {
    }
	
}
