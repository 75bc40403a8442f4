/*
 * Connects the game to the Android activity for store purchases, login, push registration, toasts
 * and shortcuts: it calls Java methods by name and receives results through single-string callback
 * methods. StartPurchase records the product in lastProduct and picks a store flow by
 * Constant.packageName. Each store's completion callback splits the receipt and passes it to
 * HandleonPaymentComplete, which persists it under LastPayment before asking the server to charge.
 * onSuccessPurchaseNew or OnErrorCharge then report through onPaymentComplete, and Start replays
 * any LastPayment left from an earlier run. Login and Logout share the onSuccess, onSuccessArg and
 * onFail fields, so only the most recent request's callbacks are kept.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.Net;
using System.IO;
using UnityEngine;
using LitJson;

using Zenrilin.Util;
using Zenrilin.Model;
using Zenrilin.Support;

public class IAPobject : MonoBehaviour
{
	public AudioClip soundBuyNepSuccess;

	/// <summary>
	/// Shape of the JSON error text passed to NaverIAP_OnError; only message is shown to the user.
	/// </summary>
	private class NaverErrorObject
	{
		public string message;
		public string code;
	}

	/// <summary>
	/// Current Android activity from UnityPlayer, set in Awake only on Android; when it is null
	/// most native calls are skipped and the method returns its fallback value or fails.
	/// </summary>
	private AndroidJavaObject activity;

	public Action<string> onRegisteredGCM;
	public Action<string> onError;

	/// <summary>
	/// Each Login or Logout overwrites these, and RequestGooglePurchase falls back to whichever
	/// onFail was stored last.
	/// </summary>
	private Action onSuccess;
	private Action<string> onSuccessArg;
	private Action onFail;

    public Action<string, string, string> onCompletePurchase;
    public Action onCancelPurchase;

    // LGU Plus
    private string mUkey;
    private string mMdn;
    private string mTxid;
    
	/// <summary>
	/// Product of the purchase in progress; set by StartPurchase and cleared after each reported
	/// outcome, and the completion callbacks ignore results while it is null.
	/// </summary>
	private Product lastProduct;
	public Action<Product, bool> onPaymentComplete;

	public void Initialize()
	{
	}

	void Awake()
	{
		AndroidJNI.AttachCurrentThread();
		// An object whose name does not start with IAPobject is deactivated and never looks up the
		// activity or the package name.
		if (!gameObject.name.StartsWith("IAPobject"))
		{
			Debug.LogError("gameobject name");
			gameObject.SetActive(false);
			return;
		}

		if (Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass myClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			activity = myClass.GetStatic<AndroidJavaObject>("currentActivity");
		}
		gameObject.SetActive(true);

		// The package name drives store selection in StartPurchase. When the activity yields none,
		// for example off Android, the base package is used, which matches no case there, so
		// purchases return false.
		if (string.IsNullOrEmpty(Constant.packageName))
		{
			Constant.packageName = this.GetPackageName();
			if (string.IsNullOrEmpty(Constant.packageName))
			{
				Constant.packageName = "com.examplestudio.touchhunter";
			}
		}
	}

    /// <summary>
    /// Replays a payment that HandleonPaymentComplete stored but that was never confirmed.
    /// Unreadable JSON counts as absent, the error lambda returns true for every code, and the key
    /// is deleted after the request whatever its outcome.
    /// </summary>
    IEnumerator Start() 
	{
		if (PlayerPrefs.HasKey("LastPayment"))
		{
			IAPInfo info = null;
			try 
			{
				info = JsonMapper.ToObject<IAPInfo>(PlayerPrefs.GetString("LastPayment"));
			}
			catch
			{
				info = null;
			}

			if (info != null)
			{
				yield return StartCoroutine(ApiRequestFactory.ChargeNepNew(info).Send<object>(onSuccessPurchaseNew, (code, msg) => true, null));
			}
			PlayerPrefs.DeleteKey("LastPayment");
		}
    }

	public void CheckNaverAppstore()
	{
		if (activity != null)
		{
			Constant.naver_appstore_installed = activity.Call<bool>("isPackageExisted", Constant.NSTORE_PACKAGE);
		}
	}
	
	void Dispose()
	{
		if (activity != null)
		{
			activity.Dispose();
		}
	}
	
	/// <summary>
	/// Installs the shortcut once per device. The device identifier is MD5-hashed and turned into
	/// lowercase hex without dashes ("AB-CD-..." becomes "abcd..."), and that string serves as a
	/// PlayerPrefs flag key saved before the native call.
	/// </summary>
	public void AddShortcut()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			if (activity != null)
			{
				var md5 = new MD5CryptoServiceProvider();
				var deviceUniqueIdentifier =
					BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(SystemInfo.deviceUniqueIdentifier))).Replace(
						"-",
						string.Empty).ToLower();
				
				if (!PlayerPrefs.HasKey(deviceUniqueIdentifier))
				{
					PlayerPrefs.SetInt(deviceUniqueIdentifier, 1);
					PlayerPrefs.Save();
					activity.Call("installShortcut", Localization.Localize("APPLICATION_NAME"));
				}
				
			}
		}
	}

	public void AndroidToast(string msg)
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			if (activity != null)
			{
				activity.Call("ShowToast", msg);
			}
		}
	}

	public void UnregistGCM()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			if (activity != null)
			{
				activity.Call("unregistGCM");
			}
		}
	}

	public void RegistGCM()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
		    if (activity != null)
		    {
		        activity.Call("registGCM");
		    }
		}
	}

	public string GetGCMKey()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			if (activity != null)
			{
				string key = activity.Call<string>("getGoogleRegistKey");
				return key;
			}
		}
		return null;
	}

	void onRegistered(string arg1)
	{
		if (onRegisteredGCM != null)
			onRegisteredGCM(arg1);
	}

	void onUnregistered(string arg1)
	{
	}

	public void onGCMReceived(string arg1)
	{
	}

	public string GetPackageName()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			if (activity != null)
			{
				return activity.Call<string>("GetPackageName");
			}
		}
		return null;
	}

	public bool isPackageExisted(string packageName)
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			if (activity != null)
			{
				return activity.Call<bool>("isPackageExisted", packageName);
			}
		}
		return false;
	}

	/// <summary>
	/// Stores the callbacks and starts the native login; the outcome arrives later through
	/// OnLoginSuccess, OnGetUserAccount or OnLoginFail. Off Android or without an activity, onFail
	/// runs at once.
	/// </summary>
	public void Login(Action<string> arg1, Action arg2)
	{
		onSuccessArg = arg1;
        onFail = arg2;

		if (Application.platform == RuntimePlatform.Android)
        {
			if (activity != null)
			{
		        activity.Call("ifengLogin");
		        return;
			}
        }

		if (onFail != null)
		{
		    onFail();
		}
	}
	
	public void Logout(Action arg1, Action arg2)
	{
		onSuccess = arg1;
		onFail = arg2;
	    if (Application.platform == RuntimePlatform.Android)
	    {
			if (activity != null)
			{
				activity.Call("ifengLogout");
				return;
			}
	    }
		if (onFail != null)
			onFail();
	}

	/// <summary>
	/// Synchronous check: an id of "0" is treated as no login, so "0", null and empty all invoke
	/// arg2 and any other id invokes arg1. Off Android the id stays null and arg2 runs.
	/// </summary>
	public void CheckLogin(Action<string> arg1, Action arg2)
	{
		string id = null;
		
		if (Application.platform == RuntimePlatform.Android)
		{
			id = activity.Call<string>("ifengGetLoginAccount");
		}
		
		if (id == "0")
			id = string.Empty;

		Debug.Log("CheckLogin:" + id);
		if (!string.IsNullOrEmpty(id))
		{
			arg1(id);
		}
		else
		{
			arg2();
		}
	}

	public void OnGetUserAccount(string arg)
	{
		if (string.IsNullOrEmpty(arg))
		{
			if (onFail != null)
				onFail();
			return;
		}
		if (onSuccessArg != null)
			onSuccessArg(arg);
	}

	/// <summary>
	/// An empty account string is routed to OnLoginFail, which reports through onError rather than
	/// through the onFail stored by Login.
	/// </summary>
	public void OnLoginSuccess(string arg)
	{
		Debug.Log("OnLoginSuccess:" + arg);
		if (string.IsNullOrEmpty(arg))
		{
			OnLoginFail(null);
			return;
		}

		if (onSuccessArg != null)
			onSuccessArg(arg);
	}

	public void OnLoginFail(string arg)
	{
		Debug.Log("OnLoginFail:" + arg);
		if (onError != null)
			onError(arg);
	}

	public void OnLogoutSuccess(string none)
	{
		Debug.Log("OnLogoutSuccess:" + none);
		if (onSuccess != null)
			onSuccess();
	}

	public void OnLogoutFail(string arg)
	{
		Debug.Log("OnLogoutFail:" + arg);
		if (onError != null)
			onError(arg);
	}



	public void OnBindSuccess(string arg)
	{
		if (onSuccess != null)
			onSuccess();
	}

	public void OnBindFail(string arg)
	{
		if (onError != null)
			onError(arg);
	}

	/// <summary>
	/// The description combines the member number, or the saved guest id tagged as guest, with the
	/// product number. Without an activity the last stored onFail runs instead.
	/// </summary>
	public void RequestGooglePurchase(string iapid, Product product)
	{
		string description = string.Format(
			"회원번호:{0}{1}, 상품번호:{2}",
			Constant.naverPlayer != null ? Constant.naverPlayer.memberNo : PlayerPrefs.GetString("guestid"),
			Constant.naverPlayer != null ? string.Empty : "(guest)",
			product.productNum
			);
		if (Application.platform == RuntimePlatform.Android)
		{
			if (activity != null)
			{
				activity.Call("RequestGoogleIAP", iapid, description);
				return;
			}
		}
		
		if (onFail != null)
		    onFail();
	}

	/// <summary>
	/// Returns true only when a store flow was started; an empty package name, a null product or an
	/// unknown package give false, and in the unknown-package case lastProduct is already set.
	/// </summary>
	public bool StartPurchase(string applicationID, string productID, Product product)
	{
		if (!string.IsNullOrEmpty(Constant.packageName) && product != null)
		{
			lastProduct = product;
			switch (Constant.packageName)
			{
			case "com.examplestudio.touchhunter.naver":
				StartPurchase_NIAP(productID, product);
				return true;
			case "com.examplestudio.touchhunter.tstore":
				StartPurchase_TStore(applicationID, productID, product);
				return true;
			case "com.examplestudio.touchhunter.google":
				RequestGooglePurchase(productID, product);
				return true;
			default:
				return false;
			}
		}
		return false;
	}

	public void StartPurchase_TStore(string appid, string pid, Product product)
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			if (activity != null)
			{
				var description = string.Format(
				"회원번호:{0}{1}, 상품번호:{2}",
				Constant.naverPlayer != null ? Constant.naverPlayer.memberNo : PlayerPrefs.GetString("guestid"),
				Constant.naverPlayer != null ? string.Empty : "(guest)",
				product.productNum
				);
				
				activity.Call("TStorePaymentRequest", appid, pid, description);
			}
		}
	}

    public void StartPurchase_NIAP(string productID, Product product)
    {
		if (Application.platform == RuntimePlatform.Android)
		{
			if (activity != null)
			{
				if (Constant.naverPlayer != null)
				{
					// The boolean flag is true only when no logged-in player exists, and the last
					// argument is then the guest id instead of the member number.
					activity.Call("InitlaizeNaverIAPObject", productID, product.price, product.productNum, false, Constant.naverPlayer.memberNo);
				}
				else
				{
					activity.Call("InitlaizeNaverIAPObject", productID, product.price, product.productNum, true, PlayerPrefs.GetString("guestid"));
				}
			}
		}
    }

    /// <summary>
    /// Clearing the previous result keeps onPurchaseClose from completing with values from an
    /// earlier purchase.
    /// </summary>
    public bool StartPurchase_LGIAP(string applicationID, string productID)
	{
        // 결과 클리어
        this.mUkey = null;
        this.mMdn = null;
        this.mTxid = null;

		if (Application.platform == RuntimePlatform.Android)
		{
			if (activity != null)
			{
				activity.Call("showIAPDialog_LGUPLUS", applicationID, productID);
				return true;
			}
		}
		return false;
    }

    void onPurchaseCompleteUKEY(string ukey)
    {
        mUkey = ukey;
    }

    void onPurchaseCompleteTXID(string txid)
    {
        mTxid = txid;
    }
	
    void onPurchaseCompleteCTN(string ctn)
    {
        mMdn = ctn;
    }

    // LGU+
    void onPurchaseError(string arg1)
    {
		SceneManager.Instance.LoadingIndicator(false);
        if (this.onCancelPurchase != null)
        {
			this.onCancelPurchase();
        }
    }
	
	// LGU+
    void onPurchaseCancel(string arg1)
    {
		SceneManager.Instance.LoadingIndicator(false);
        if (this.onCancelPurchase != null)
        {
			this.onCancelPurchase();
        }
    }

    // LGU+
    void onPurchaseClose(string arg1)
    {
        // Arguments go out in the order mdn, ukey, txid; if any value is missing or no listener is
        // set, the purchase is reported as cancelled.
        if (!string.IsNullOrEmpty(mMdn)
            && !string.IsNullOrEmpty(mUkey)
            && !string.IsNullOrEmpty(mTxid)
            && this.onCompletePurchase != null)
        {
            this.onCompletePurchase(this.mMdn, this.mUkey, this.mTxid);
        }
        else
        {
            if (this.onCancelPurchase != null)
            {
                this.onCancelPurchase();
            }
        }
    }

	/// <summary>
	/// Shows the parsed message after closing NepPopup. Because lastProduct is cleared first, the
	/// failure reported by HandleonPaymentComplete carries a null product.
	/// </summary>
	void NaverIAP_OnError(string arg)
	{
		SceneManager.Instance.LoadingIndicator(false);
		lastProduct = null;
		SceneManager.Instance.RemovePopup("NepPopup");
		var error = JsonMapper.ToObject<NaverErrorObject>(arg);
		var ui = SceneManager.Instance.Popup("CommonPopup");
		ui.Show(CommonPopup.ButtonType.OK, error.message, null, null);
		HandleonPaymentComplete(null, null, null);
	}

	void NaverIAP_OnPaymentCanceled(string arg)
	{
		SceneManager.Instance.LoadingIndicator(false);
		lastProduct = null;
		HandleonPaymentComplete(null, null, null);
	}

	/// <summary>
	/// Expects "signedData|||signature". Empty parts are dropped, so "abc|||" yields one part and
	/// the result is ignored without reporting anything or clearing lastProduct.
	/// </summary>
	void NaverIAP_OnPaymentCompleted(string arg)
	{
		if (!string.IsNullOrEmpty(arg) && lastProduct != null)
		{
			var ss = arg.Split(new string[] { "|||" }, System.StringSplitOptions.RemoveEmptyEntries);
			if (ss.Length != 2)
				return;
			
			var signedData = ss[0];
			var signature = ss[1];
			HandleonPaymentComplete(lastProduct, signedData, signature);
		}
	}

	void NaverIAP_OnReceivedPaymentSeq(string arg)
	{
	}

	void NaverIAP_OnReceivedProductInfos(string arg)
	{
	}


	void NaverIAP_OnReceivedReceipt(string arg)
	{
	}
	

	/// <summary>
	/// The TSTORE and GOOGLE error paths keep lastProduct, so their failure is reported with the
	/// pending product.
	/// </summary>
	void TSTORE_OnFail(string arg)
	{
		SceneManager.Instance.LoadingIndicator(false);
		HandleonPaymentComplete(null, null, null);
	}

	void TSTORE_OnError(string arg)
	{
		SceneManager.Instance.LoadingIndicator(false);
		HandleonPaymentComplete(null, null, null);
	}

	void TSTORE_OnComplete(string arg)
	{
		if (!string.IsNullOrEmpty(arg) && lastProduct != null)
		{
			var ss = arg.Split(new string[] { "|||" }, System.StringSplitOptions.RemoveEmptyEntries);
			if (ss.Length != 2)
				return;
			
			var signedData = ss[0];
			var signature = ss[1];
			HandleonPaymentComplete(lastProduct, signedData, signature);
		}
	}

	void GOOGLE_OnError(string arg)
	{
		SceneManager.Instance.LoadingIndicator(false);
		HandleonPaymentComplete(null, null, null);
	}

	/// <summary>
	/// Only hides the loading indicator; the outcome comes later through GOOGLE_OnComplete or
	/// GOOGLE_OnError.
	/// </summary>
	void GOOGLE_OnProcess(string none)
	{
		SceneManager.Instance.LoadingIndicator(false);
	}

	/// <summary>
	/// A malformed receipt re-enables clicks and returns without reporting. An empty argument or no
	/// pending product is reported as a failure.
	/// </summary>
	void GOOGLE_OnComplete(string arg)
	{
		if (!string.IsNullOrEmpty(arg) && lastProduct != null)
		{
			var ss = arg.Split(new string[] { "|||" }, System.StringSplitOptions.RemoveEmptyEntries);
			if (ss.Length != 2)
			{
				SceneManager.Instance.EnableClick(true);
				return;
			}
			
			var signedData = ss[0];
			var signature = ss[1];
			HandleonPaymentComplete(lastProduct, signedData, signature);
			SceneManager.Instance.EnableClick(true);
		}
		else
		{
			HandleonPaymentComplete(null, null, null);
		}
	}

	void OnEnable()
	{
	}

	void OnDisable()
	{
	}

	private class ErrorReportData
	{
		public string deviceModel;
		public string deviceName;
		public string deviceType;
		public string deviceID;
		public string operatingSystem;
		public int systemMemorySize;

		public string logString;
		public string stackTrace;
	}

	void HandleUnhandledException(object sender, UnhandledExceptionEventArgs e)
	{
		try
		{
		}
		catch
		{

		}
	}

	/// <summary>
	/// Only exception logs are reported. The report is sent synchronously through GetResponse, and
	/// any failure is swallowed, so HandleLog itself never throws.
	/// </summary>
	void HandleLog(string logString, string stackTrace, LogType type)
	{
		try
		{
			if (type == LogType.Exception)
			{
				var report = new ErrorReportData() {
					deviceModel = SystemInfo.deviceModel,
					deviceName = SystemInfo.deviceName,
					deviceType = SystemInfo.deviceType.ToString(),
					deviceID = SystemInfo.deviceUniqueIdentifier,
					operatingSystem = SystemInfo.operatingSystem,
					systemMemorySize = SystemInfo.systemMemorySize,
					logString = logString,
					stackTrace = stackTrace
				};

				HttpWebRequest req = (HttpWebRequest)WebRequest.Create(new Uri("http://reports.example/report.brm?" + JsonMapper.ToJson(report)));
				req.Method = "GET";
				req.UserAgent = "touchhunter";
				req.GetResponse();
			}
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// With a product, the receipt is written to LastPayment before the charge starts, so a quit
	/// before confirmation leaves it for Start to replay; the loading popup routes the outcome to
	/// onSuccessPurchaseNew or OnErrorCharge. Without one, the record is dropped and failure is
	/// reported for lastProduct.
	/// </summary>
	void HandleonPaymentComplete(Product product, string arg1, string arg2)
	{
		if (product != null)
		{
			var info = new IAPInfo() { signedData = arg1, signature = arg2, productNum = product.productNum };
			var jsonData = JsonMapper.ToJson(info);
			PlayerPrefs.SetString("LastPayment", jsonData);
			SceneManager.Instance.Popup("LoadingPopup").ShowProgress(ApiRequestFactory.ChargeNepNew(info), onSuccessPurchaseNew, OnErrorCharge);
		}
		else
		{
			PlayerPrefs.DeleteKey("LastPayment");

			if (onPaymentComplete != null)
				onPaymentComplete(lastProduct, false);

			lastProduct = null;
		}
	}

	void onSuccessPurchaseNew(object r)
	{
		SceneManager.Instance.LoadingIndicator(false);
		// Only a boolean true counts as success; any other result hides the common popup and
		// reports failure. Both branches delete LastPayment and clear lastProduct after notifying.
		if (r is bool && (bool)r)
		{
			if (soundBuyNepSuccess == null)
			{
				// Loaded from Resources on first use when no clip is assigned.
				soundBuyNepSuccess = Resources.Load<AudioClip>("Sound/Yard/se_labor_tune");
			}


			if (soundBuyNepSuccess != null)
			{
				NGUITools.PlaySound(soundBuyNepSuccess);
			}
			PlayerPrefs.DeleteKey("LastPayment");
			SceneManager.Instance.ShowMessage("CHARGE_NEP_SUCCESS", null, null);
			if (onPaymentComplete != null)
				onPaymentComplete(lastProduct, true);

			lastProduct = null;
		}
		else
		{
			SceneManager.Instance.Popup("CommonPopup").Hide();
			PlayerPrefs.DeleteKey("LastPayment");

			if (onPaymentComplete != null)
				onPaymentComplete(lastProduct, false);

			lastProduct = null;
		}
	}

	/// <summary>
	/// Leaves LastPayment in place, so Start resends the stored receipt on the next launch.
	/// </summary>
	bool OnErrorCharge(int code, string msg)
	{
		if (onPaymentComplete != null)
			onPaymentComplete(lastProduct, false);
		
		lastProduct = null;
		var ui = SceneManager.Instance.Popup("CommonPopup");
		ui.Show(CommonPopup.ButtonType.OK, "IAP_PURCHASE_CANCEL", null, null);
		return true;
	}
}
