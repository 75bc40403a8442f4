/*
 * Shows a loading overlay, starts an asynchronous scene load in a coroutine, and each frame copies
 * the load progress onto the progress bar until the load counts as finished. At that point it
 * fills the bar and sets allowSceneActivation. Fadeout tweens the overlay's alpha from 1 to 0 and
 * destroys the object when the tween finishes.
 */
using UnityEngine;
using System.Collections;
using Zenrilin.Util;

public class SceneTransition : MonoBehaviour 
{
	public UISlider progressbar;
	private AsyncOperation async = null; 
	private bool done = false;

	void Awake() {
	
	}
	
	public void Show()
	{
		progressbar.sliderValue = 1.0f;
		GetComponent<TweenAlpha>().enabled = false;
		gameObject.SetActive(true);
	}
	
	public void Fadeout()
	{
		TweenAlpha a = GetComponent<TweenAlpha>();
		a.from = 1.0f;
		a.to = 0.0f;
		a.onFinished = delegate (UITweener tween) 
		{
			Destroy(gameObject);
		};
		a.Play(true);
	}
	
	public void LoadScene(string scene)
	{
		if (string.IsNullOrEmpty(scene))
		{
			return;
		}
		
		gameObject.SetActive(true);
		StartCoroutine(LoadLevel(scene));
	}
	
	IEnumerator LoadLevel(string scene)
	{
        done = false;
		async = Application.LoadLevelAsync(scene);
    	yield return async;
	}
	
	void OnCompleteLoadLevel()
	{
		async.allowSceneActivation = true;
	}
	
	void Update()
	{
		if (async != null  && !done) 
        {
            // Unity holds progress at 0.9 while activation is pending, so 0.9 counts as complete;
            // setting done stops this branch from running again.
            if (async.progress >= 0.9f || async.isDone)
            {
                done = true;
                progressbar.sliderValue = 1.0f;
                OnCompleteLoadLevel();
            }
            else
            {
            	UnityEngine.Debug.Log(async.progress);
                progressbar.sliderValue = async.progress;
            } 
        }
	}
}
