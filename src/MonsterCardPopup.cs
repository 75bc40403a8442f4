/*
 * Displays one monster card image at full size and lets a collection entry flip between its normal
 * and awakened art. Both public Show overloads fill normalMonster, awakenMonster and displayMode,
 * then activate the popup and call Refresh. Refresh sets the mode objects, picks an image URL and
 * starts LoadMonsterImage. That coroutine reuses a file cached under persistentDataPath/card or
 * downloads it, and onCompleteLoadImage turns the bytes into the card texture. An empty URL, a
 * download error or image data of 10000 bytes or less shows the NO_IMAGE dialog, whose OK goes
 * back a scene.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using Zenrilin;
using Zenrilin.Support;
using Zenrilin.Model;

[AddComponentMenu("Zenrilin/Popup/MonsterCardPopup")]
public class MonsterCardPopup : MonoBehaviour {
    public GameObject CardPanel;
    public GameObject CardImageObject;
	
	public GameObject NormalMode;
	public GameObject AwakenMode;
	
	public GameObject lockObject;
	
	public GameObject[] tabObject;
	
	/// <summary>
	/// COLLECTION allows toggling and drives the mode and lock objects; INVENTORY hides the tabs
	/// and the lock.
	/// </summary>
	enum DisplayMode {
		COLLECTION,
		INVENTORY,
	}
	
	private SimpleMonster normalMonster;
	private SimpleMonster awakenMonster;
	private MonsterCollectionData monster;
	private bool awaken = false;
	private DisplayMode displayMode;
	
	private void OnClickToggleAwaken() {
		// Flips only when the other form exists: with awaken false and awakenMonster null, nothing
		// happens. In INVENTORY mode only one of the two is ever set, so this never flips there.
		if(awaken && normalMonster != null || !awaken && awakenMonster != null) {
			awaken = !awaken;
			Refresh();
		}
	}
	private IEnumerator LoadMonsterImage(string url) {
		if (!string.IsNullOrEmpty(url)) 
        {	
			// Only the last segment of the URL names the cache file, so a URL ending in
			// /x/card01.png maps to persistentDataPath/card/card01.png.
			string filename = Path.Combine(Application.persistentDataPath, "card/" + Path.GetFileName(url));
			// A cached file under 10000 bytes is deleted and downloaded again; a large enough one
			// is used as is, with saveFile false so it is not rewritten.
			if(File.Exists(filename) && new FileInfo(filename).Length >= 10000) {
				var data = File.ReadAllBytes(filename);
				onCompleteLoadImage(data, filename, false);
			} else {
				if(File.Exists(filename)) File.Delete(filename);
				// The download callback leaves saveFile at its default of true, so the fetched
				// image is written to the cache.
				yield return StartCoroutine(ApiRequestFactory.GetBannerImage(url).GetBinary(data => onCompleteLoadImage(data, filename), onErrorLoadImage));
			}
		}
	}

    void onCompleteLoadImage(byte[] data, string filename, bool saveFile = true)
    {
        if (data.Length <= 10000)
        {
			SceneManager.Instance.Popup("LoadingPopup").Hide();
			SceneManager.Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "NO_IMAGE", () => {
				SceneManager.Instance.GoBack();
			});
			return;
        }
		
		if (saveFile) {
			if(File.Exists(filename)) File.Delete(filename);
			if(!Directory.Exists(Path.GetDirectoryName(filename))) Directory.CreateDirectory(Path.GetDirectoryName(filename));
			File.WriteAllBytes(filename, data);
		}
		
		ReleaseCardTexture();
		
		Texture2D texture = new Texture2D(720, 1013, TextureFormat.ARGB32, false);
        texture.LoadImage(data);
        data = null;

        // The quad is scaled to 720 by 1013 whatever size the decoded image has.
        CardImageObject.transform.localScale = new Vector3(720, 1013, 1);
        CardImageObject.renderer.material.mainTexture = texture;
        CardImageObject.renderer.material.shader = Shader.Find("tk2d/BlendVertexColor");
        CardImageObject.SetActive(true);
		SceneManager.Instance.Popup("LoadingPopup").Hide();
	}

    bool onErrorLoadImage(int arg1, string arg2)
    {
		SceneManager.Instance.Popup("LoadingPopup").Hide();
		SceneManager.Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "NO_IMAGE", () => {
				SceneManager.Instance.GoBack();
			});
        return true;
    }	
#region Actions
    void OnClickBack()
    {
        gameObject.SetActive(false);
        ReleaseCardTexture();
    }
	
	void ReleaseCardTexture() {
        if (CardImageObject != null)
        {
            CardImageObject.renderer.material.mainTexture = null;
        }

        System.GC.Collect();
        Resources.UnloadUnusedAssets();
	}
#endregion

#region Events
#endregion

    void OnBackButtonPressed()
    {
        OnClickBack();
    }
	
    void Refresh()
    {	
		AwakenMode.SetActive(awaken && displayMode == DisplayMode.COLLECTION);
		NormalMode.SetActive(!awaken && displayMode == DisplayMode.COLLECTION);
		
		if(displayMode == DisplayMode.INVENTORY) {
			foreach(GameObject obj in tabObject) {
				obj.SetActive(false);
			}
			lockObject.SetActive(false);
		} else {
			// The lock shows in collection mode only on the normal view of a monster that has no
			// awakened form.
			lockObject.SetActive(!awaken && awakenMonster == null);
		}
		
		string url = !awaken ? normalMonster.imgUrl : (awakenMonster != null ? awakenMonster.awakenImgUrl : null);
		
		SceneManager.Instance.Popup("LoadingPopup").Show();
		CardImageObject.SetActive(false);
		if(string.IsNullOrEmpty(url)) {			
			SceneManager.Instance.Popup("LoadingPopup").Hide();
			SceneManager.Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "NO_IMAGE", () => {
				SceneManager.Instance.GoBack();
			});
			return;
		}
		StartCoroutine(LoadMonsterImage(url));
    }
	
	void Show() {
		gameObject.SetActive(true);
		Refresh();
	}
	
    public void Show(MonsterCollectionData monster, bool awaken)
    {
		displayMode = DisplayMode.COLLECTION;
		normalMonster = monster.ToSimpleMonster(false, MonsterType.FIGHTER);
		awakenMonster = monster.awaken ? monster.ToSimpleMonster(true, MonsterType.FIGHTER) : null;
		this.awaken = awaken;
		Show();
    }
	
    public void Show(Monster monster)
    {
		displayMode = DisplayMode.INVENTORY;
		Debug.Log("Monster: " + monster.monsterName + ", " + monster.awaken + ", " + monster.awakenImgUrl);
		normalMonster = !monster.awaken ? monster.ToSimpleMonster() : null;
		awakenMonster = monster.awaken ? monster.ToSimpleMonster() : null;
		this.awaken = monster.awaken;
		Show();
    }
}
