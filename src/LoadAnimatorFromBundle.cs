/*
 * Plays a sprite animation loaded from an asset bundle on this object in Awake. It does nothing
 * unless the bundle, animation and clip names are all set. It adds the sprite and animator
 * components when they are missing, assigns the loaded animation library with the named clip as
 * its default, then starts playback.
 */
using UnityEngine;

public class LoadAnimatorFromBundle : MonoBehaviour
{
    public string bundleName;
    public string animatorName;
    public string clipName;

    void Awake()
    {
        if(string.IsNullOrEmpty(bundleName) || string.IsNullOrEmpty(animatorName) || string.IsNullOrEmpty(clipName))
        {
            return;
        }

        tk2dSprite sprite = GetComponent<tk2dSprite>();
        tk2dSpriteAnimator animator = GetComponent<tk2dSpriteAnimator>();

        if(sprite == null)
        {
            sprite = gameObject.AddComponent<tk2dSprite>();
        }

        if(sprite == null)
        {
            return;
        }

        if(animator == null)
        {
            animator = gameObject.AddComponent<tk2dSpriteAnimator>();
        }

        if(animator == null)
        {
            return;
        }

        tk2dSpriteAnimation spriteAnimator = AssetBundleManager.getComponentFromAssetBundle<tk2dSpriteAnimation>(bundleName, animatorName);
        if(spriteAnimator != null)
        {
            // Falls back to clip 0 when no clip matches clipName; with clips named idle and walk
            // and clipName walk, the loop stops at index 1.
            int defaultClipId = 0;
            for (int i = 0; i < spriteAnimator.clips.Length; i++)
            {
                if (spriteAnimator.clips[i].name == clipName)
                {
                    Debug.Log("default clip id " + i);
                    defaultClipId = i;
                    break;
                }
            }
            animator.Library = spriteAnimator;
            animator.DefaultClipId = defaultClipId;
            animator.Play();
        }
        else
        {
            Debug.Log("No such prefab");
        }
    }
}
