/*
 * Plays the cutscene for a theme before loading its stage: Show loads the theme's prefab from the
 * cutscene asset bundle, adds it under the panel, and waits as long as its longest one-shot tween.
 * A sound plays 2.3 seconds before the stage loads. With no theme it goes to the theme scene, and
 * with no bundle or prefab it goes straight to the stage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenrilin.Model;
using Zenrilin.Support;


public class CutSceneManager : PanelBase
{	
	Theme theme;
	public AudioClip sceneChangeSound;

	bool isPlaying = true;

	private void Awake () {
	}

	public override void Show(params object[] param)
	{
		theme = param.Length > 0 ? param[0] as Theme : null;

		base.Show(param);
		
		if(theme == null)
		{
			SceneManager.GoToScene("theme");
			return;
		}
		AssetBundle bundle = AssetBundleManager.getAssetBundle("cutscene", true);
		string sceneName = string.Format("CutSceneTheme{0}", theme.themeNum);
		if( bundle != null){
			GameObject go = bundle.Load(sceneName, typeof(GameObject)) as GameObject;
			// If the bundle has no prefab for this theme, the stage loads directly.
			if(go != null){	
				GameObject child = NGUITools.AddChild(gameObject, go);
				child.SetActive(true);
				StartCoroutine(Delay(calculateTweenTime(child)));
			}else{
				SceneManager.GoToScene("stage", theme);
			}
		}else{
			SceneManager.GoToScene("stage", theme);
		}
	}

	/// <summary>
	/// Splits the wait so the sound plays 2.3 seconds before the stage loads; e.g. tweens ending at
	/// 5.0 s wait 2.7 s, play the sound, then wait 2.3 s.
	/// </summary>
	private IEnumerator Delay(float delay)
	{
		delay -= 2.3f;
		yield return new WaitForSeconds (delay);
		NGUITools.PlaySound(sceneChangeSound);
		yield return new WaitForSeconds (2.3f);
		SceneManager.GoToScene("stage", theme);
	}

	/// <summary>
	/// The flag lets only the first skip change scene.
	/// </summary>
	private void SkipCutscene()
	{
		if(isPlaying){
			isPlaying = false;
			SceneManager.GoToScene("stage", theme);
		}
	}

	/// <summary>
	/// Returns the largest delay plus duration among Once tweens, inactive children included, or 0
	/// when there are none.
	/// </summary>
	private float calculateTweenTime(GameObject go){
		float totalTime = 0f;
		UITweener[] tweenList = go.GetComponentsInChildren<UITweener>(true);
		foreach(UITweener tween in tweenList){
			if(tween.style == UITweener.Style.Once){
				float tempTime = tween.delay+tween.duration;
				if(tempTime > totalTime){
					totalTime = tempTime;
				}
			}
		}
		return totalTime;
	}
}
