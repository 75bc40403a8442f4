/*
 * Drives the settings panel: each toggle button holds a settings key, and its look is rebuilt from
 * the stored value for that key. Show blocks clicks, fetches the server configuration through the
 * loading popup, and onLoadConfiguration copies the server push flags into the yard keys, redraws
 * every toggle and unblocks clicks. Push toggles flip their stored value, recompute the combined
 * "all" toggle and send all six push flags to the server. Logout, account withdrawal, coupons and
 * support inquiries each run as a chain of popup and request callbacks that ends in a scene change
 * or a message.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Zenrilin.Support;
using Zenrilin.Util;
using Zenrilin.Model;
using System.Xml.XPath;
using System.Collections;
using System.Text.RegularExpressions;
public class ConfigPanel : PanelBase
{
	/// <summary>
	/// Inspector-built entry pairing a settings key with its visuals; any visual may be left
	/// unassigned, and isChecked records the state last applied by SetButton.
	/// </summary>
	[Serializable]
	public class ConfigToggleButton
    {
		public string key;
		public UILabel label;
		public UISprite background;
		public GameObject checkedMarker;

		[HideInInspector]
		public bool isChecked;
    }

	public Color colorTintEnabled;
	public Color colorTintDisabled;
	public Color colorTintLabelEnabled;
	public Color colorTintLabelDisabled;

	public UILabel email;
	public UIImageButton guestButton;
	public UISprite characterSprite;
    public ConfigToggleButton[] toggleButtons;
	public UILabel appVersionLabel;

	public UILabel userIDLabel;

	ConfigurationResult configurationResult;

	private void Awake()
	{
		if (characterSprite != null)
		{
		}
	}

	/// <summary>
	/// Records the state and applies the enabled or disabled tint and marker, skipping each part
	/// that is null, so a button with only a label still updates.
	/// </summary>
	void SetButton(ConfigToggleButton button, bool enabled)
	{
		button.isChecked = enabled;
		if (enabled)
		{
			if (button.label != null)
			{
				button.label.color = colorTintLabelEnabled;
			}
	
			if (button.background != null)
			{
		button.background.color = colorTintEnabled;
			}
			if (button.checkedMarker != null)
			{
		button.checkedMarker.SetActive(true);
			}
		}
		else
		{
			if (button.label != null)
			{
		button.label.color = colorTintLabelDisabled;
			}

			if (button.background != null)
			{
		button.background.color = colorTintDisabled;
			}
			if (button.checkedMarker != null)
			{
		button.checkedMarker.SetActive(false);
			}
		}
	}
	/// <summary>
	/// Redraws every toggle from the stored setting for its key; the stored values are not changed.
	/// </summary>
	void InitializeButton()
	{
        foreach (ConfigToggleButton button in toggleButtons)
		{
            bool enabled = Zenrilin.Support.Constant.Configuration(button.key);
            SetButton(button, enabled);
        }
	}

	/// <summary>
	/// Clicks stay disabled from here until onLoadConfiguration re-enables them. If that callback
	/// never runs, the panel stays blocked. The guest button is shown only when no platform player
	/// is signed in.
	/// </summary>
	public override void Show (params object[] param)
	{
		SceneManager.EnableClick(false);

		base.Show(param);

        Zenrilin.Model.Player player = Zenrilin.Util.SessionUtil.FindPlayer();

		if (Zenrilin.Support.Constant.naverPlayer != null)
		{
			guestButton.gameObject.SetActive(false);
		}
		else
		{
			guestButton.gameObject.SetActive(true);
		}

		SceneManager.Popup("LoadingPopup").ShowProgress(ApiRequestFactory.GetConfiguration(), onLoadConfiguration);
	}

	/// <summary>
	/// Keeps the result so the inquiry panel can be opened with it later, then fills the version
	/// and user labels.
	/// </summary>
	void onLoadConfiguration(ConfigurationResult result)
	{
		this.configurationResult = result;

		appVersionLabel.text = string.Format("Version {0}", result.appVersion);

		if (Zenrilin.Support.Constant.naverPlayer == null)
		{
			userIDLabel.text = Localization.Localize("LOGIN_BUTTON_GUEST");
		}
		else
		{
			userIDLabel.text = Zenrilin.Support.Constant.naverPlayer.memberNo;
		}

		// The server flags must be written before InitializeButton, or the yard toggles would show
		// stale local values; raid and event keep their local values.
		Zenrilin.Support.Constant.Configuration("yard1", result.tuneYardPush);
		Zenrilin.Support.Constant.Configuration("yard2", result.essenceYardPush);
		Zenrilin.Support.Constant.Configuration("yard3", result.gatcharPointYardPush);
		Zenrilin.Support.Constant.Configuration("yard4", result.baitYardPush);
		InitializeButton();
		CheckTuneAll();

		SceneManager.EnableClick(true);
	}

	void OnClickLogout(GameObject sender)
	{
		if (SceneManager != null)
		{
			CommonPopup popup = SceneManager.Popup("CommonPopup");
			if(popup != null){
				popup.Show(CommonPopup.ButtonType.OK_CANCEL, "CONFIG_CONFIRM_LOGOUT", ()=>{
					SceneManager.Popup("LoadingPopup").Show();
					StartCoroutine(Logout());
				});
			}else{
				StartCoroutine(Logout());
			}
		}
	}

	/// <summary>
	/// On Android the push key is unregistered first and the coroutine waits for it, then the
	/// platform login check decides whether a platform logout comes before the server logout.
	/// </summary>
	IEnumerator Logout()
	{
		if(Application.platform == RuntimePlatform.Android){
			yield return StartCoroutine(Zenrilin.Support.ApiRequestFactory.UnregistGCMKey().Send());
		}
		SceneManager.iapObject.CheckLogin(onCheckNaverLogin, onFailCheckNaverLogin);
	}

	/// <summary>
	/// A non-empty account name means a platform session exists, so it is logged out first; an
	/// empty name goes straight to the server logout.
	/// </summary>
	void onCheckNaverLogin(string accountName)
	{
		if(!string.IsNullOrEmpty(accountName)){
			SceneManager.iapObject.Logout(onCompleteLogout, onErrorLogout);
		}else{
			onFailCheckNaverLogin();
		}
	}
	void onFailCheckNaverLogin()
	{
		StartCoroutine(doLogout());
	}

	/// <summary>
	/// Only a true result clears the stored player, the sid preference and the saved session before
	/// loading the login scene.
	/// </summary>
	IEnumerator doLogout(){
		yield return StartCoroutine(ApiRequestFactory.Logout().Send<bool>((result)=>{
			if(result){
				Zenrilin.Support.Constant.naverPlayer = null;
				PlayerPrefs.DeleteKey("sid");
				PlayerPrefs.Save();
				SessionUtil.SavePlayer(null);
				SceneManager.GoToScene("login");
			}
		}, (code, msg)=>{
			SceneManager.Popup("LoadingPopup").Hide();
			SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "LOGOUT_ERROR");
			return true;
		}));
	}

	void onCompleteLogout()
	{
		SceneManager.Popup("LoadingPopup").Hide();
		StartCoroutine(doLogout());
	}
	/// <summary>
	/// In the macOS editor a failed platform logout still proceeds to the server logout; on other
	/// platforms it stops with an error message.
	/// </summary>
	void onErrorLogout()
	{
		if(Application.platform == RuntimePlatform.OSXEditor){
			StartCoroutine(doLogout());			
		}else{
			SceneManager.Popup("LoadingPopup").Hide();
			SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "LOGOUT_ERROR");
		}
	}

	void OnClickBGM()
	{
		ToggleConfig("bgm");
		MusicManager.SetBGM(Constant.Configuration("bgm"));
	}

	void OnClickVibrate()
	{
		ToggleConfig("vibrate");
	}

	void OnClickSFX()
	{
		ToggleConfig("sfx");
	}

	/// <summary>
	/// Guests cannot withdraw. Members pass two confirmations before the platform logout, and only
	/// its success leads to the withdraw request.
	/// </summary>
	void OnClickOhNo()
	{
		if(Constant.naverPlayer == null){
			SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, "GUEST_COULDNT_QUIT");
			return;
		}
		SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, "CONFIRM_QUIT", onConfirmAgain);
	}
	void onConfirmAgain()
	{
		SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, "CONFIRM_QUIT2", onConfirmQuit);
	}
	void onConfirmQuit()
	{
		SceneManager.iapObject.Logout(onSuccessUnregist, onFailUnregist);
	}
	/// <summary>
	/// The key unregistration runs as its own coroutine and is not awaited, so it runs at the same
	/// time as the withdraw request.
	/// </summary>
	void onSuccessUnregist()
	{
		StartCoroutine(UnregistKey());
		SceneManager.Popup("LoadingPopup").ShowProgress(ApiRequestFactory.Withdraw(), onCompleteWithdraw, onApiError);
	}

	IEnumerator UnregistKey()
	{
		yield return StartCoroutine(Zenrilin.Support.ApiRequestFactory.UnregistGCMKey().Send());
	}

	void onCompleteWithdraw()
	{
		PlayerPrefs.DeleteKey("sid");
		PlayerPrefs.Save();
		Application.LoadLevel("login");
	}
	void onFailUnregist()
	{
		SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "ON_ERROR_QUIT");		
	}
    
	void OnClickPo()
	{
		SceneManager.ShowPanel("Terms&Conditions", "just");
	}

	/// <summary>
	/// Sends all six push flags read back from storage, not just the one changed, so the server
	/// gets a full snapshot; the request is started and not awaited.
	/// </summary>
	void SavePushStatus()
	{
        PushSettingUpdateData updateData = new PushSettingUpdateData()
        {
			tuneYardPush = Zenrilin.Support.Constant.Configuration("yard1"),
			essenceYardPush = Zenrilin.Support.Constant.Configuration("yard2"),
			gatcharPointYardPush = Zenrilin.Support.Constant.Configuration("yard3"),
			baitYardPush = Zenrilin.Support.Constant.Configuration("yard4"),
			raidPush = Zenrilin.Support.Constant.Configuration("raid"),
			eventPush = Zenrilin.Support.Constant.Configuration("event")
        };

		StartCoroutine(RequestSavePushStatus(updateData));
	}

    IEnumerator RequestSavePushStatus(PushSettingUpdateData data)
    {
        yield return StartCoroutine(ApiRequestFactory.SetPushStatus(data).Send<object>());
    }

	/// <summary>
	/// Each tune handler flips one push key, recomputes the combined toggle and saves; the order
	/// matters because saving reads the stored values.
	/// </summary>
	void onClickTune1()
	{
		ToggleConfig("yard1");
		CheckTuneAll();
		SavePushStatus();
	}

	void onClickTune2()
	{
		ToggleConfig("yard2");
		CheckTuneAll();
		SavePushStatus();
	}

	void onClickTune3()
	{
		ToggleConfig("yard3");
		CheckTuneAll();
		SavePushStatus();
	}

	void onClickTune4()
	{
		ToggleConfig("yard4");
		CheckTuneAll();
		SavePushStatus();
	}

	void onClickTune5()
	{
		ToggleConfig("raid");
		CheckTuneAll();
		SavePushStatus();
	}

	void onClickTune6()
	{
		ToggleConfig("event");
		CheckTuneAll();
		SavePushStatus();
	}

	/// <summary>
	/// Flips the combined key and writes the new value to every yard, raid and event toggle; e.g.
	/// turning it off stores false for each matching key, then saves once.
	/// </summary>
	void onClickTuneAll()
	{
		string key = "YARD_ALL";
		bool isChecked = ToggleConfig(key);

        foreach (ConfigToggleButton button in toggleButtons)
		{
            // The pattern takes YARD plus exactly one digit, so YARD3 matches but YARD12 and
            // YARD_ALL do not.
            if (Regex.IsMatch(button.key, @"^YARD([0-9])$") || button.key == "RAID" || button.key == "EVENT")
			{
                SetButton(button, Zenrilin.Support.Constant.Configuration(button.key, isChecked));
			}
		}
		SavePushStatus();
	}

	/// <summary>
	/// The combined toggle is on when at least one single-digit YARD key is on; e.g. YARD1 off and
	/// YARD2 on gives on. Raid and event are not counted. Nothing is drawn if no button has the
	/// YARD_ALL key.
	/// </summary>
	void CheckTuneAll()
	{
		bool isEnabled = false;

        foreach (ConfigToggleButton button in toggleButtons)
		{
            if (Regex.IsMatch(button.key, @"^YARD([0-9])$"))
			{
                if (Zenrilin.Support.Constant.Configuration(button.key))
				{
                    isEnabled = true;
					break;
				}
			}
		}

        ConfigToggleButton tuneAllButton = null;
        foreach (ConfigToggleButton button in toggleButtons)
		{
			if (button.key == "YARD_ALL")
			{
				tuneAllButton = button;
				break;
			}
		}

		if (tuneAllButton != null)
		{
            SetButton(tuneAllButton, Zenrilin.Support.Constant.Configuration(tuneAllButton.key, isEnabled));
		}
    }

	/// <summary>
	/// Matches the button key without regard to case, flips the stored value, and redraws the
	/// button from the value returned by the two-argument Configuration call. With no matching
	/// button, it returns false and changes nothing.
	/// </summary>
	bool ToggleConfig(string key)
	{
        foreach (ConfigToggleButton button in toggleButtons)
		{
			if (button.key.ToLower() == key.ToLower())
			{
				bool isChecked = !Constant.Configuration(key);
                SetButton(button, Zenrilin.Support.Constant.Configuration(key, isChecked));
				return isChecked;
			}
		}
		return false;
	}

	void OnClickGuide()
	{
	}

	void onClickCustomer()
	{
		SceneManager.ShowPanel("Inquiry", configurationResult);
	}

	/// <summary>
	/// Guest accounts, marked by a guestid preference, need a non-empty tempEmail preference before
	/// the password panel opens.
	/// </summary>
	void OnClickChangePassword()
	{
		if(PlayerPrefs.HasKey("guestid"))
		{
			if(!PlayerPrefs.HasKey("tempEmail") || string.IsNullOrEmpty(PlayerPrefs.GetString("tempEmail")))
			{
				SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "CHANGE_PASSWORD_MSG_4");
			}
			else
			{
				SceneManager.ShowPanel("ChangePasswordPanel");
			}
		}
		else
		{
			SceneManager.ShowPanel("ChangePasswordPanel");
		}
	}

	CommonPopup couponPopup;
	/// <summary>
	/// The popup is looked up once and cached; the first UIInput under it, inactive ones included,
	/// is cleared before each showing.
	/// </summary>
	void onClickCoupon()
	{
		UIInput inputField = null;
		if(couponPopup == null)
		{
			couponPopup = SceneManager.Popup("CouponPopup");
		}
		if(couponPopup != null)
		{
			foreach(UIInput input in couponPopup.GetComponentsInChildren<UIInput>(true))
			{
				if(inputField == null)
				{
					inputField = input;
					break;
				}
			}
			
			if(inputField != null)
			{
				inputField.text = null;
				// The confirm callback reads the text when the user confirms, not when the popup
				// opens; cancel clears it.
				couponPopup.Show(()=>{
					onInputCoupon(inputField.text);
				}, ()=>{
					inputField.text = null;
				});
			}
		}
	}
	/// <summary>
	/// The code is upper-cased and trimmed before sending, e.g. " ab12 " is sent as AB12.
	/// </summary>
	void onInputCoupon(string coupon)
	{
		if(string.IsNullOrEmpty(coupon))
		{
			SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "WRONG_COUPON");
		}
		else
		{			
			SceneManager.Popup("LoadingPopup").ShowProgress<string>(ApiRequestFactory.UseCoupon(coupon.ToUpper().Trim()), onCompleteCoupon, onApiError);
		}
	}

	void onCompleteCoupon(string ret)
	{
		SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, ret);
	}
	/// <summary>
	/// Maps the coupon error codes 3001 to 3005 to their messages and returns true; any other code
	/// returns false, leaving it to the caller's default handling.
	/// </summary>
	bool onApiError(int code, string msg)
	{
        switch (code)
        {
            case 3001:
                SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "NOT_FOUND_COUPON");
                return true;
            case 3002:
                SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "COUPON_EXPIRED");
                return true;
            case 3003:
                SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "ALREADY_REWARDED_COUPON");
                return true;
            case 3004:
                SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "ALREADY_REWARDED_SAME_GROUP_COUPON");
                return true;
            case 3005:
                SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "INVALID_COUPON");
                return true;
		}
		return false;
	}

	/// <summary>
	/// Only a guest can switch accounts, and only after confirming; the login scene gets the switch
	/// argument.
	/// </summary>
	void onClickSwitch()
	{
		if(Constant.naverPlayer == null){
			SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, "CONFIRM_SWITCH", ()=>{
				SceneManager.GoToScene("login", "switch");
			});
		}
	}
}
