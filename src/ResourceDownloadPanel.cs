using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Ionic.Zlib;
using System.IO;
using Zenrilin.Support;
using Zenrilin.Util;
using Zenrilin.Model;
using Umeng;

public class ResourceDownloadPanel : PanelBase
{
	public UISlider progressbar;
	public UILabel loadingMessageLabel;
	public UILabel loadingPercent;

	public Texture2D splashLogoNaver;
	public Texture2D splashLogo;
	public AudioClip splashNeptuneSound;

	public GameObject logoObject;
	public AudioClip logoSound;

	public GameObject[] backgroundImages;

	private bool isDownloadCompleted = false;
	private bool isDownloading = false;
	private bool switchUser = false;

	private int countResouceUpdate = 0;
	private bool isWaitingPopup = false;

	private static bool wifiConfirmed = false;

	void Awake()
	{
		splashExposeTime = Time.time + 1.5f;

		logoObject.SetActive(false);
		progressbar.gameObject.SetActive(false);
		loadingPercent.gameObject.SetActive(false);
		loadingMessageLabel.text = Localization.Localize("DOWNLOAD_UPDATING");
		loadingMessageLabel.gameObject.SetActive(true);

		if(SceneManager.iapObject != null)
		{
			SceneManager.iapObject.Initialize();
		}
	}

	override public void Show(params object[] param)
	{
		base.Show(param);

		if (param != null && param.Length > 0 && param[0] is string)
		{
			switch (param[0] as string)
			{
				case "game":
					splashStatus = SPLASH_STATUS.NEPTUNE_FADEOUT;
					splashAlpha = 0f;
					break;

				case "switch":
					splashStatus = SPLASH_STATUS.NEPTUNE_FADEOUT;
					splashAlpha = 0f;
					switchUser = true;
					break;
			}
		}
	}

	// Use this for initialization
	IEnumerator Start()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			Umeng.Analytics.StartWithAppKeyAndChannelId("YOUR_UMENG_APPKEY_IOS", "PP");
		}
		else
		{
			Umeng.Analytics.StartWithAppKeyAndChannelId("YOUR_UMENG_APPKEY_ANDROID", "Android");
		}

		splashLogoPos.x = 0f;
		splashLogoPos.y = 0f;
		splashLogoPos.width = (float)Screen.width;
		splashLogoPos.height = (float)Screen.height;

		float ratio = (float)Screen.height / (float)Screen.width;

		if (ratio >= 0.75f)
		{
			splashLogoPos.y = splashLogoPos.height * 0.08f;
			splashLogoPos.height = splashLogoPos.height * 0.88f;
		}

		if(SceneManager.iapObject != null)
		{
			SceneManager.iapObject.AddShortcut();
		}

		isDownloadCompleted = true;

		while(isSplashDrawing)
		{
			yield return null;
		}

		if(!AssetBundleManager.IsResourcesCached)
		{
			if(!wifiConfirmed)
			{
				wifiConfirmed = true;

				bool waiting = true;
				SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, "CONFIRM_DOWNLOAD", 
				delegate(){

					waiting = false;

				}, delegate(){

#if UNITY_EDITOR 

                    waiting = false;
#else
					Application.Quit();
#endif
				});

				while(waiting)
				{
					yield return null;
				}
			}

			float start = Time.time;
			yield return StartCoroutine(downloadAssetBundle());
			float totalTime = Time.time - start;
			Debug.LogWarning(totalTime);
		}

		loadingMessageLabel.text = null;
		loadingMessageLabel.gameObject.SetActive(false);
		
		SceneManager.OSActivityIndicator(true);
		if(SceneManager != null && SceneManager.LoginManager != null)
		{
			yield return StartCoroutine(SceneManager.LoginManager.UpdateMN());
		}
	
		if(SceneManager.iapObject != null)
		{
			SceneManager.iapObject.onError = delegate(string obj) {
				SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, Localization.Localize("NAVER_ERROR") + "\n" + obj, delegate()
				{
					Application.Quit();
				}, null);
			};


			SceneManager.iapObject.CheckLogin(onNaverLoginSuccess, onNaverLoginFail);
		}
		else
		{
			SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "NAVER_NO_OBJECT", delegate()
			{
				Application.Quit();
			}, null);
		}
	}
	
	// Update is called once per frame
	void Update()
	{
	}

	void onNaverLoginSuccess(string accountName)
	{
		if(string.IsNullOrEmpty(accountName))
		{
			onNaverLoginFail();
			return;
		}

		onSuccessProfile(accountName);
	}

	void onSuccessProfile(string arg)
	{
		NaverPlayer naverPlayer = null;
		try
		{
			naverPlayer = new NaverPlayer
			{
				memberNo = arg,
			};
			Constant.naverPlayer = naverPlayer;
		}
		catch(System.Exception)
		{
			Debug.LogWarning("onSuccessProfile errror");
			SceneManager.ShowPanel("Panel6_Terms&Conditions");
			return;
		}

        if (switchUser && Constant.naverPlayer != null)
        {
            var switchForm = new Zenrilin.Model.SwitchForm
            {
                naverMemberNum = Constant.naverPlayer.memberNo,
                deviceId = SystemInfo.deviceUniqueIdentifier,
            };

            StartCoroutine(ApiRequestFactory.Switch(switchForm).Send<LoginResult>(onLoginSuccessSwitch, onApiError));
        }
        else
        {
			Debug.LogWarning("*AutoLogin");
			StartCoroutine(SceneManager.LoginManager.AutoLogin(naverPlayer, onLoginSuccess, onLoginFailNaver));
		}
	}

	void onLoginFailNaver(int returnCode)
	{
		switch (returnCode)
		{
			case ApiReturnCode.NAVER_ID_NONE:
				SceneManager.ShowPanel("Panel6_Terms&Conditions");
				return;

			default:
				break;
		}

		if(Constant.naverPlayer != null)
		{
			StartCoroutine(SceneManager.LoginManager.Login(Constant.naverPlayer, onLoginSuccess, onLoginFail));
		}
		else
		{
			SceneManager.ShowPanel("Panel6_Terms&Conditions");
		}
	}

	void onNaverLoginFail()
	{
		Debug.LogWarning("*Guest AutoLogin");
		StartCoroutine(SceneManager.LoginManager.AutoLogin(null, onLoginSuccess, onLoginFail));
	}

	void onLoginSuccess(UserStatus status)
	{
		switch (status)
		{
			case UserStatus.NEED_TERM_AGREEMENT:
				SceneManager.ShowPanel("Panel6_Terms&Conditions");
				break;

			case UserStatus.NOT_CREATE_PLAYER:
				SceneManager.ShowPanel("Panel7_InputCharacter");
				break;
			
			case UserStatus.NORMAL:

				if(switchUser)
				{
					if(Constant.naverPlayer == null)
					{
						SceneManager.iapObject.Login(onSuccessProfile, delegate(){
							SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "SWITCH_CANCELD", delegate(){
                                SceneManager.ShowPanel("Panel9_PopupNotice");
							}, null);
						});
					}
				}
				else
				{
                    SceneManager.ShowPanel("Panel9_PopupNotice");
				}
				break;
			
			case UserStatus.BLOCK:
				SceneManager.ShowPanel("Panel6_Terms&Conditions");
				break;

			default:
				break;
		}
	}

	void onLoginSuccessSwitch(LoginResult result)
	{
		SessionUtil.SessionID = result.sid;
		PlayerPrefs.SetString("sid", result.sid);
	    PlayerPrefs.Save();

        SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "SWITCH_COMPLETE", delegate()
        {
			switchUser = false;
			onLoginSuccess(result.status);
        }, null);
	}

	bool onApiError(int code, string msg)
	{
		switch (code)
		{
			case ApiReturnCode.CANNOT_SWITCH_NAVER_USER:
                SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "CANNOT_SWITCH_NAVER_USER", delegate()
                {
                    SceneManager.ResetScene(false);
                }, null);
				return true;

			case ApiReturnCode.ALREADY_CREATE_NAVER_USER:
                SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "ALREADY_CREATE_NAVER_USER", delegate()
                {
                    if (Constant.naverPlayer != null)
                    {
                        SceneManager.iapObject.Logout(onCompleteLogout, onCompleteLogout);
                    }
                    else
                    {
                        onCompleteLogout();
                    }
                }, null);
				return true;

			default:
				return false;
        }
    }

    void onLoginFail(int returnCode)
    {
		switch (returnCode)
		{
			case ApiReturnCode.CANNOT_SWITCH_NAVER_USER:
                SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "CANNOT_SWITCH_NAVER_USER", delegate()
                {
                    SceneManager.ResetScene(false);
                }, null);
				if (Constant.naverPlayer != null)
				{
					SceneManager.iapObject.Logout(onCompleteLogout, onCompleteLogout);
				}
				break;

			case ApiReturnCode.ALREADY_CREATE_NAVER_USER:
                SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "ALREADY_CREATE_NAVER_USER", delegate()
                {
					SceneManager.ResetScene(false);
                }, null);
                if (Constant.naverPlayer != null)
                {
                    SceneManager.iapObject.Logout(onCompleteLogout, onCompleteLogout);
                }
				else
				{
					onCompleteLogout();
				}
				break;

			case ApiReturnCode.INVALID_LOGIN_CHECK_SUM:
				SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "INVALID_LOGIN_CHECK_SUM", delegate()
				{
					SceneManager.ResetScene(false);
				}, null);
				break;

			case ApiReturnCode.ID_NOT_MATCH_REAL_NAME:
			case ApiReturnCode.NAVER_ID_NONE:
			default:
				SceneManager.ShowPanel("Panel6_Terms&Conditions");
				break;
        }
    }

    void onCompleteLogout()
    {
        Constant.naverPlayer = null;
        SceneManager.ShowPanel("Panel6_Terms&Conditions");
    }

	IEnumerator downloadAssetBundle()
	{
		Debug.LogWarning("*downloadAssetBundle()");

		foreach (KeyValuePair<string, ZenrilinAssetBundle> kv in AssetBundleManager.zenrilinAssetBundles)
		{
			isWaitingPopup = false;
			countResouceUpdate++;

			ZenrilinAssetBundle zenrilinBundle = kv.Value;    
			int retrying = 0;
			bool error = false;

			FileDownloader.OnDownloadComplete -= onFileDownloadComplete;
			FileDownloader.OnDownloadComplete += onFileDownloadComplete;
					
			FileDownloader.OnDownloadError -= onFileDownloadError;
			FileDownloader.OnDownloadError += onFileDownloadError;

			FileDownloader.OnDownloadProgressChanged -= onFileDownloadProgress;
			FileDownloader.OnDownloadProgressChanged += onFileDownloadProgress;

			while(!zenrilinBundle.IsBundleCached)
			{
				if(++retrying > 3)
				{
					bool pause = true;
					SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, Localization.Localize("RESOURCE_DOWNLOAD_ERROR2"), delegate()
					{
						SceneManager.GoToScene("login", "game");
					}, null);

					while(pause)
					{
						yield return null;
					}

					break;
				}

				CleanBundlefile(zenrilinBundle);

				loadingMessageLabel.text = Localization.Localize(zenrilinBundle.loadingMessage);
				loadingMessageLabel.gameObject.SetActive(true);

				progressbar.sliderValue = 0;
				progressbar.gameObject.SetActive(true);

				loadingPercent.text = string.Format("({0}%) {1}/{2}", 0, countResouceUpdate, AssetBundleManager.zenrilinAssetBundles.Count);
				loadingPercent.gameObject.SetActive(true);

				isWaitingPopup = true;

				float s = Time.time;
				FileDownloader.DownloadFile(zenrilinBundle.Url + ".zip", zenrilinBundle.BasePath, FileDownloader.DownloadType.UNZIP, true);
				while(isWaitingPopup)
				{
					yield return null;
				}
				float e = Time.time - s;
				Debug.Log(e.ToString());

				SwapNextBackgroundImage();

				yield return new WaitForEndOfFrame();
			}
		}

		loadingMessageLabel.gameObject.SetActive(false);
		progressbar.gameObject.SetActive(false);
		loadingPercent.gameObject.SetActive(false);
		
		removeFileDownloadHandlers();

		ResetBackgroundImage();
	}

	void OnDestroy()
	{
		removeFileDownloadHandlers();
	}

	private void removeFileDownloadHandlers()
	{
		FileDownloader.OnDownloadComplete -= onFileDownloadComplete;
		FileDownloader.OnDownloadError -= onFileDownloadError;
		FileDownloader.OnDownloadProgressChanged -= onFileDownloadProgress;
	}

	private void onFileDownloadComplete(string url)
	{
		isWaitingPopup = false;
	}

	private void onFileDownloadError(FileDownloader.RequestState state)
	{
		isWaitingPopup = false;
	}

	private void onFileDownloadProgress(string filename, float progress)
	{
		progressbar.sliderValue = progress;    
		if(loadingPercent != null)
		{
			loadingPercent.text = string.Format("({0}%) {1}/{2}", Mathf.CeilToInt(progress * 100f), countResouceUpdate, AssetBundleManager.zenrilinAssetBundles.Count);
		}
	}

	private void onDownloadCompletedEvent(bool unzipping)
	{
		if(unzipping)
		{
			progressbar.sliderValue = 1f;
			loadingPercent.text = string.Format("({0}%) {1}/{2}", 100, countResouceUpdate, AssetBundleManager.zenrilinAssetBundles.Count);
			loadingMessageLabel.text = Localization.Localize("DOWNLOAD_CHECKING");
		}
		else
		{
    	    isWaitingPopup = false;
		}
	}

	private void onDownloadProgressChangedEvent(float progress)
	{
		progressbar.sliderValue = progress;
		loadingPercent.text = string.Format("({0}%) {1}/{2}", Mathf.CeilToInt(progress * 100f), countResouceUpdate, AssetBundleManager.zenrilinAssetBundles.Count);
	}

	private void onDownloadErrorEvent(string error)
	{
		Debug.LogWarning(error);
        isWaitingPopup = true;
		SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, Localization.Localize("RESOURCE_DOWNLOAD_ERROR2"), delegate
		{
			SceneManager.GoToScene("login", "game");	
		}, null);
	}

	private enum SPLASH_STATUS
	{
		NAVER,
		NEPTUNE,
		NEPTUNE_FADEOUT
	}

	private bool isSplashDrawing = true;
	private float splashFadeSpeed = 0.5f;
	private float splashAlpha = 1f;
	private SPLASH_STATUS splashStatus;
	private Rect splashLogoPos = new Rect();
	private float splashExposeTime;

	private bool tmp = false;
	private bool splashNeptuneSoundPlayerd = false;

	void OnGUI()
	{
		if(isSplashDrawing)
		{
			GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, Mathf.Clamp01(splashAlpha));

			switch (splashStatus)
			{
				case SPLASH_STATUS.NAVER:
					GUI.DrawTexture(splashLogoPos, splashLogoNaver, ScaleMode.ScaleAndCrop);
					break;

				case SPLASH_STATUS.NEPTUNE:
					GUI.DrawTexture(splashLogoPos, splashLogo, ScaleMode.ScaleAndCrop);
					if (!splashNeptuneSoundPlayerd)
					{
						splashNeptuneSoundPlayerd = true;
					}

					break;

				case SPLASH_STATUS.NEPTUNE_FADEOUT:

					splashAlpha += -splashFadeSpeed * Time.deltaTime;

					if(splashAlpha <= 0f)
					{
						isSplashDrawing = false;
						logoObject.SetActive(true);
					}
					else
					{
						GUI.DrawTexture(splashLogoPos, splashLogo, ScaleMode.ScaleAndCrop);
					}
					break;

				default:
					break;
			}

			if(Time.time >= splashExposeTime)
			{
				switch (splashStatus)
				{
					case SPLASH_STATUS.NAVER:
						splashExposeTime = Time.time + 3f;
						splashStatus = SPLASH_STATUS.NEPTUNE;
						break;

					case SPLASH_STATUS.NEPTUNE:
						splashStatus = SPLASH_STATUS.NEPTUNE_FADEOUT;
						break;

					default:
						break;
				}
			}
		}
	}

	//IsBundleCached 체크에 실패 할 때마다 불러주어야 합니다.
	private void CleanBundlefile(ZenrilinAssetBundle bundle, bool zipfileOnly = false)
	{
		string dlcPath = System.IO.Path.Combine(Application.persistentDataPath, "dlc");
		if (!Directory.Exists(dlcPath))
		{
			Directory.CreateDirectory(dlcPath);
		}

		string filterPattern = bundle.PathPattern;
		if (!zipfileOnly)
		{
			DeleteFiles(filterPattern);
		}

		// .zip 파일 삭제
		filterPattern += ".zip";
		DeleteFiles(filterPattern);
	}

	private void DeleteFiles(string pattern)
	{
		string[] files = Directory.GetFiles(Path.GetDirectoryName(pattern), Path.GetFileName(pattern));

		foreach (string s in files)
		{        
			if (File.Exists(s))
			{
				File.Delete(s);
			}
		}
	}

	private int backgroundImageIndex = 0;

	private void SwapNextBackgroundImage()
	{
		backgroundImageIndex = (backgroundImageIndex + 1) % backgroundImages.Length;

		if(backgroundImageIndex > 0)
		{
			backgroundImages[backgroundImageIndex].SetActive(true);
			backgroundImages[backgroundImageIndex].GetComponent<TweenAlpha>().Play(true);
		}
		else
		{
			backgroundImages[backgroundImageIndex].SetActive(true);
			backgroundImages[backgroundImages.Length - 1].GetComponent<TweenAlpha>().Play(false);
		}
	}

	private void ResetBackgroundImage()
	{
		backgroundImages[1].SetActive(false);
		backgroundImages[2].SetActive(false);
		backgroundImages[0].SetActive(true);
		backgroundImageIndex = -1;
	}

	private void OnCompleteSwapImage()
	{
		if(backgroundImageIndex < 0)
		{
			return;
		}

		int prevIndex = backgroundImageIndex - 1;
		if(prevIndex < 0)
		{
			prevIndex = backgroundImages.Length - 1;
		}

		backgroundImages[prevIndex].SetActive(false);
	}
}
