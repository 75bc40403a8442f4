/*
 * Maps bundle keys to download descriptors and loads asset bundles that were downloaded earlier
 * into the persistent data folder. Each descriptor combines its file-name format, its version and
 * the running platform into a local path and a download URL. A bundle counts as cached only when
 * the file on disk has exactly its expected byte size. The two helper loaders call getAssetBundle,
 * take one GameObject by name, read a component from it and unload the bundle's file data while
 * keeping the loaded asset. A missing download shows an error popup that sends the player to the
 * login scene.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Zenrilin 게임의 에셋번들 관리자.
/// 
/// 리소스들을 dlc/xxx.pack 형태의 에셋번들로 만들고, 이 에셋번들로부터 리소스를 읽어옴.
/// 
/// 서버에서 받은 에셋번들은 persistentData 폴더에 저장되며, 여기서 읽어옴.
/// </summary>
public static class AssetBundleManager {
    // 에셋번들 목록.
    public static Dictionary<string, ZenrilinAssetBundle> zenrilinAssetBundles = new Dictionary<string, ZenrilinAssetBundle>
    {
        { "popup", new ZenrilinAssetBundle { bundleName = "popup", urlFormat = "{1}.zenrilin.popup.{0}.pack", version = 10001, loadingMessage = "DOWNLOAD_BG2"
                                            , androidFileSize = 50557684, iosFileSize = 36270836 } },
        { "largeCard1", new ZenrilinAssetBundle { bundleName = "largeCard1", version = 10000, urlFormat = "{1}.zenrilin.monster.large.1.{0}.pack", loadingMessage = "DOWNLOAD_LARGE_CARD1"
                                            , androidFileSize = 37615036, iosFileSize = 37615036 } },
        { "largeCard2", new ZenrilinAssetBundle { bundleName = "largeCard2", version = 10000, urlFormat = "{1}.zenrilin.monster.large.2.{0}.pack", loadingMessage = "DOWNLOAD_LARGE_CARD2"
                                            , androidFileSize = 20899196, iosFileSize = 20899196 } },
        { "largeCard3", new ZenrilinAssetBundle { bundleName = "largeCard3", version = 10000, urlFormat = "{1}.zenrilin.monster.large.3.{0}.pack", loadingMessage = "DOWNLOAD_LARGE_CARD3"
                                            , androidFileSize = 37615036, iosFileSize = 37615036 } },
        { "largeCard4", new ZenrilinAssetBundle { bundleName = "largeCard4", version = 10000, urlFormat = "{1}.zenrilin.monster.large.4.{0}.pack", loadingMessage = "DOWNLOAD_LARGE_CARD4"
                                            , androidFileSize = 20899196, iosFileSize = 20899196 } },
        { "smallCard", new ZenrilinAssetBundle { bundleName = "smallCard", urlFormat = "{1}.zenrilin.monster.2.{0}.pack", version = 10000, loadingMessage = "DOWNLOAD_SMALL_CARD"
                                            , androidFileSize = 20825748, iosFileSize = 20825748 } },
        { "playerSkill", new ZenrilinAssetBundle { bundleName = "playerSkill", urlFormat = "{1}.zenrilin.playerskill.{0}.pack", version = 10000, loadingMessage = "DOWNLOAD_PLAYER_SKILL"
                                            , androidFileSize = 55405776, iosFileSize = 20802768 } },
        { "ingameMonster", new ZenrilinAssetBundle { bundleName = "ingameMonster", urlFormat = "{1}.zenrilin.ingamemonster.{0}.pack", version = 10000, loadingMessage = "DOWNLOAD_BG4" 
                                            , androidFileSize = 3799308, iosFileSize = 1658548 } },
        { "background", new ZenrilinAssetBundle { bundleName = "background", urlFormat = "{1}.zenrilin.background.{0}.pack", version = 10000, loadingMessage = "DOWNLOAD_BG1"
                                            , androidFileSize = 16443476, iosFileSize = 16443476 } },
        { "background1", new ZenrilinAssetBundle { bundleName = "background1", urlFormat = "{1}.zenrilin.background1.{0}.pack", version = 10000, loadingMessage = "DOWNLOAD_BG1" 
                                            , androidFileSize = 5252436, iosFileSize = 2630996 } },
        { "background2", new ZenrilinAssetBundle { bundleName = "background2", urlFormat = "{1}.zenrilin.background2.{0}.pack", version = 10000, loadingMessage = "DOWNLOAD_BG1"
                                            , androidFileSize = 14208544, iosFileSize = 10538528 } }, 
        { "background3", new ZenrilinAssetBundle { bundleName = "background3", urlFormat = "{1}.zenrilin.background3.{0}.pack", version = 10000, loadingMessage = "DOWNLOAD_BG4" 
                                            , androidFileSize = 32446860, iosFileSize = 8657540 } },
        { "tutorial", new ZenrilinAssetBundle { bundleName = "tutorial", urlFormat = "{1}.zenrilin.tutorial.{0}.pack", version = 10000, loadingMessage = "DOWNLOAD_BG3" 
                                            , androidFileSize = 28503036, iosFileSize = 20114644 } },
        { "cutscene", new ZenrilinAssetBundle { bundleName = "cutscene", urlFormat = "{1}.zenrilin.cutscene.{0}.pack", version = 10000, loadingMessage = "DOWNLOAD_BG4" 
                                            , androidFileSize = 20142228, iosFileSize = 15947924 } },
        { "largeCard5", new ZenrilinAssetBundle { bundleName = "largeCard5", version = 10000, urlFormat = "{1}.zenrilin.monster.large2.{0}.pack", loadingMessage = "DOWNLOAD_LARGE_CARD5" 
                                            , androidFileSize = 8362228, iosFileSize = 8362228 } },
        { "smallCard2", new ZenrilinAssetBundle { bundleName = "smallCard2", urlFormat = "{1}.zenrilin.monster.small.2.{0}.pack", version = 10000, loadingMessage = "DOWNLOAD_SMALL_CARD" 
                                            , androidFileSize = 1491364, iosFileSize = 1491364 } }
    };

    /// <summary>
    /// True only when every registered bundle passes its size check. It returns false at the first
    /// bundle whose file is absent or has another size, so one partial download makes the whole set
    /// count as not cached. The version is part of each file name, so raising a version in the
    /// table above hides the old file from this check until the new one is downloaded.
    /// </summary>
    public static bool IsResourcesCached {
        get {
            foreach (var pair in zenrilinAssetBundles)
                if (!pair.Value.IsBundleCached) return false;

            return true;
        }
    }

    /// <summary>
    /// 에셋번들 로딩. 서버에서 받아놓은 에셋번들이 있으면 그걸 로딩하고, 없으면 에러 팝업을 띄우고 null을 반환.
    /// </summary>
    public static AssetBundle getAssetBundle(string bundleName, bool reload = true) {
        ZenrilinAssetBundle zenrilinAssetBundle;
        // Lookup is by the table key, not by urlFormat. An unknown key throws instead of returning
        // null, so callers must pass one of the keys above.
        if (zenrilinAssetBundles.TryGetValue(bundleName, out zenrilinAssetBundle)) {
            // Cached here means only that the file size matches exactly, as checked by
            // IsBundleCached.
            if (zenrilinAssetBundle.IsBundleCached) {

                // A previously loaded instance is released with Unload(false). This frees the
                // bundle but leaves assets already taken from it alive. Unity will not open the
                // same bundle file twice while it is loaded, so the release must come first.
                if (zenrilinAssetBundle.assetBundle != null)
                    zenrilinAssetBundle.assetBundle.Unload(false);
                    // The bundle is opened again from the local file on every call, whether or not
                    // one was already loaded, and the result is stored on the descriptor.
                    zenrilinAssetBundle.assetBundle = AssetBundle.CreateFromFile(zenrilinAssetBundle.Path);

                return zenrilinAssetBundle.assetBundle;
            } else {
                // The popup appears only when a scene manager exists. Either way the caller gets
                // null and must handle it.
                if(SceneManager.Instance != null) {
                    SceneManager.Instance.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "NO_DLC_ERROR", delegate {
                        Application.LoadLevel("login"); // 다시 로그인 시도하는게 맞지만, 버그임을 알림과 동시에 바로 죽이기 위해 로그인씬으로 바로 넘김.
                    }
                    , null);
                }

                return null;
            }
        } else {
            throw new UnityException("request wrong bundle");
        }
    }

    /// <summary>
    /// Returns component T of the named GameObject, or null when the bundle is not downloaded, the
    /// prefab is missing or it has no T. The component belongs to the loaded prefab asset, not to a
    /// scene instance, so callers that need a live object must instantiate it.
    /// </summary>
    public static T getComponentFromAssetBundle<T>(string bundleName, string prefabName) where T : Component {
        AssetBundle bundle = getAssetBundle(bundleName);
        if(bundle == null) return null;

        GameObject gameObject = bundle.Load(prefabName, typeof(GameObject)) as GameObject;
        if (gameObject == null) {
            // The bundle is released on a miss too, so it is not left loaded.
            bundle.Unload(false);
            return null;
        }

        T component = gameObject.GetComponent<T>();
        // Unload(false) frees the bundle's file data but keeps objects already loaded from it, so
        // the returned component stays usable.
        bundle.Unload(false);

        return component;
    }

    /// <summary>
    /// Follows the same flow as getComponentFromAssetBundle, fixed to UIAtlas. It returns null on a
    /// missing download, a missing object or an object without UIAtlas.
    /// </summary>
    public static UIAtlas getAssetBundleAtlas(string bundleName, string atlasName) {
        AssetBundle bundle = getAssetBundle(bundleName);
        if (bundle == null) return null;

        GameObject atlasObj = bundle.Load(atlasName, typeof(GameObject)) as GameObject;
        if (atlasObj == null) {
            bundle.Unload(false);
            return null;
        }

        UIAtlas atlas = atlasObj.GetComponent<UIAtlas>();
        bundle.Unload(false);

        return atlas;
    }

    public static string imageServerUrlIOS = "http://downloads.example/ios_sc/";
    public static string imageServerUrlAndroid = "http://cdn.example/resources/china/";
    /// <summary>
    /// Server root that ZenrilinAssetBundle.Url uses when a bundle has no baseUrl. Only iOS devices
    /// get the iOS root. Android and every other platform, including the editor, get the Android
    /// root.
    /// </summary>
    public static string imageServerUrl {
        get {
            switch (Application.platform) {
            case RuntimePlatform.Android:
                return imageServerUrlAndroid;
            case RuntimePlatform.IPhonePlayer:
                return imageServerUrlIOS;
            default:
                return imageServerUrlAndroid;
            }
        }
    }
    
    private static System.Action pr;
}

/// <summary>
/// 에셋번들 정보. crc, url 등을 저장함.
/// </summary>
public class ZenrilinAssetBundle {
    public string bundleName;   // 에셋번들 이름.
    public string urlFormat;    // 에셋번들 url. {0}은 플랫폼(android/ios), {1}은 버전.
    /// <summary>
    /// Optional per-bundle server root. When it is null or empty, Url falls back to
    /// AssetBundleManager.imageServerUrl.
    /// </summary>
    public string baseUrl;  
    public int version;         // 에셋번들의 version.
    public string loadingMessage;   // 이 에셋번들을 다운받을 때 띄우는 메시지.
    /// <summary>
    /// Set by AssetBundleManager.getAssetBundle and cleared by Unload.
    /// </summary>
    public AssetBundle assetBundle; // 로딩된 에셋번들.
    public uint crcAndriod;     // 이 번들의 crc checksum.
    public uint crcIos;         // 이 번들의 crc checksum.
    
    /// <summary>
    /// Must equal the byte length of the downloaded file exactly, because IsBundleCached tests
    /// sizes for equality.
    /// </summary>
    public uint androidFileSize;       // 다운 받을 파일의 사이즈 (Bytes단위)
    public uint iosFileSize;           // 다운 받을 파일의 사이즈 (Bytes단위)
    
    /// <summary>
    /// Path and PathPattern write the dlc/ prefix themselves, so changing this value does not
    /// change where bundles are read from.
    /// </summary>
    public string BasePath {
        get { return "dlc/"; }
    }
    
    /// <summary>
    /// 서버에서 받은 에셋번들의 저장 위치. persistentPath.
    /// </summary>
    public string Path {
        // Example: the popup entry on Android formats to 10001.zenrilin.popup.android.pack inside
        // the dlc folder of persistentDataPath. Platforms other than Android and iOS reuse the
        // Android file name.
        get {
            switch (Application.platform) {
            case RuntimePlatform.Android:
                return System.IO.Path.Combine(Application.persistentDataPath, string.Format("dlc/{0}", string.Format(urlFormat, "android", version.ToString())));
            case RuntimePlatform.IPhonePlayer:
                return System.IO.Path.Combine(Application.persistentDataPath, string.Format("dlc/{0}", string.Format(urlFormat, "ios", version.ToString())));
            default:
                return System.IO.Path.Combine(Application.persistentDataPath, string.Format("dlc/{0}", string.Format(urlFormat, "android", version.ToString())));
            }
        }
    }

    /// <summary>
    /// 서버에서 받은 에셋번들의 저장 위치. persistentPath. 버전정보만 *처리 한 것.
    /// </summary>
    public string PathPattern {
        // Same as Path with the version replaced by *, e.g. *.zenrilin.popup.android.pack, so one
        // pattern matches this bundle's file at any version.
        get {
            switch (Application.platform) {
            case RuntimePlatform.Android:
                return System.IO.Path.Combine(Application.persistentDataPath, string.Format("dlc/{0}", string.Format(urlFormat, "android", "*")));
            case RuntimePlatform.IPhonePlayer:
                return System.IO.Path.Combine(Application.persistentDataPath, string.Format("dlc/{0}", string.Format(urlFormat, "ios", "*")));
            default:
                return System.IO.Path.Combine(Application.persistentDataPath, string.Format("dlc/{0}", string.Format(urlFormat, "android", "*")));
            }
        }
    }

    /// <summary>
    /// 현재 os에 적용되는 파일 사이즈
    /// </summary>
    public long fileSize {
        // The uint sizes widen to long without loss. Every platform except iOS takes the Android
        // size.
        get {
            switch (Application.platform) {
            case RuntimePlatform.Android:
                return androidFileSize;
            case RuntimePlatform.IPhonePlayer:
                return iosFileSize;
            default:
                return androidFileSize;
            }
        }
    }

    /// <summary>
    /// 현재 os에 적용되는 CRC 체크섬
    /// </summary>
    public uint crc {
        // Picks crcAndriod on Android and on any platform that is not iOS, and crcIos on iOS.
        get {
            switch (Application.platform) {
            case RuntimePlatform.Android:
                return crcAndriod;
            case RuntimePlatform.IPhonePlayer:
                return crcIos;
            default:
                return crcAndriod;
            }
        }
    }

    /// <summary>
    /// Joins the server root with the same formatted file name that Path uses, so the remote and
    /// local files share one name. The root is concatenated, not path-combined, so it must end with
    /// a slash.
    /// </summary>
    public string Url {
        get {
            string url = !string.IsNullOrEmpty(baseUrl) ? baseUrl : AssetBundleManager.imageServerUrl;
            switch (Application.platform) {
            case RuntimePlatform.Android:
                return url + string.Format(urlFormat, "android", this.version.ToString());
            case RuntimePlatform.IPhonePlayer:
                return url + string.Format(urlFormat, "ios", this.version.ToString());
            default:
                return url + string.Format(urlFormat, "android", this.version.ToString());
            }
        }
    }
    
    /// <summary>
    /// 서버에서 받은 에셋번들이 존재하는 지 확인.
    /// </summary>
    public bool IsBundleCached {
        get {
            // A missing file leaves the size at 0, which fails the check for any bundle with a
            // nonzero expected size. Only the length is compared here. The crc value is not
            // consulted, so the content is not verified.
            string path = Path;

            long fileSize = 0;
            if (File.Exists(path))
            {
                FileInfo fileInfo = new FileInfo(path);
                fileSize = fileInfo.Length;
            }

            return fileSize == this.fileSize;
        }
    }
    
    /// <summary>
    /// With allObjects true, Unity also destroys assets loaded from the bundle. Clearing the field
    /// keeps getAssetBundle from unloading the same bundle a second time.
    /// </summary>
    public void Unload(bool allObjects) {
        if (assetBundle != null) {
            assetBundle.Unload(allObjects);
            assetBundle = null;
        }
    }
}
