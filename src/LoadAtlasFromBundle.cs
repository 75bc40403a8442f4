/*
 * Assigns an atlas from an asset bundle to this object's UISprite in Awake, also in edit mode,
 * when the sprite and both names are present.
 */
using UnityEngine;

[ExecuteInEditMode]

public class LoadAtlasFromBundle : MonoBehaviour
{
	public string bundleName;
	public string atlasName;

	void Awake()
	{ 
		UISprite sprite = GetComponent<UISprite>();
		
		if(sprite != null && !string.IsNullOrEmpty(bundleName) 
		   && !string.IsNullOrEmpty(atlasName))
		{

			sprite.atlas = AssetBundleManager.getAssetBundleAtlas(bundleName, atlasName);
         
		}
	}
}
