/*
 * Support inquiry form opened with the configuration result from the settings panel. Show fills
 * the type and product lists from that result, with each option stored as a localization key, and
 * shows a summary of the player and device. Register checks that the required fields and the terms
 * checkbox are filled, strips the key prefix from the choices, and sends the request through the
 * loading popup. A thank-you popup then clears the form and goes back.
 */
using UnityEngine;
using Zenrilin.Support;
using Zenrilin.Model;
using Zenrilin.Util;

public class InquiryPanel : PanelBase {

	public UIPopupList inqType;
	public UIPopupList inqProduct;
	public UIPopupList inqGooglePlay;
	public UIInput inqTitle;
	public UIInput inqBody;
	public UIInput inqEmail;
	public UICheckbox inqCheckbox;
	public UILabel inqInfo;
	public UIImageButton submitButton;

	ConfigurationResult configurationResult;

	private void Awake()
	{
		if(inqCheckbox != null)
		{
			inqCheckbox.isChecked = false;
		}
	}

	/// <summary>
	/// Without a configuration result the panel goes back and is not shown; the lists are filled
	/// before base.Show.
	/// </summary>
	public override void Show (params object[] param)
	{
		configurationResult = param != null && param.Length > 0 ? param[0] as ConfigurationResult : null;
		if(configurationResult == null)
		{
			SceneManager.GoBack();
			return;
		}
		Initialize();
		base.Show (param);
	}

	void Initialize()
	{
		InitializePopupList(inqType, configurationResult.questionTypes);
		InitializePopupList(inqProduct, configurationResult.iapProductTypes);
		setSystemInformation();

	}

	/// <summary>
	/// Options become localization keys with an INQ_T_ prefix, e.g. X becomes INQ_T_X;
	/// onClickRegister strips the prefix again before sending.
	/// </summary>
	void InitializePopupList(UIPopupList popupList, string[] options)
	{
		popupList.isLocalized = true;
		popupList.items.Clear();
		foreach(string option in options)
		{
			popupList.items.Add("INQ_T_" + option);
		}
	}

	/// <summary>
	/// Device model and OS name are cut to 18 characters for display only; the request sends the
	/// full values. The text is empty when no player is found.
	/// </summary>
	void setSystemInformation()
	{
		Player player = SessionUtil.FindPlayer();
		string sysinfo = string.Empty;
		if(player != null)
		{
			string deviceModel = SystemInfo.deviceModel;
			if(deviceModel.Length > 18)
			{
				deviceModel = deviceModel.Substring(0, 18);
			}

			string operatingSystem = SystemInfo.operatingSystem;
			if(operatingSystem.Length > 18)
			{
				operatingSystem = operatingSystem.Substring(0, 18);
			}

			sysinfo = string.Format("{0}\n{1}\n{2}\n{3}", player.nickname
			                        , deviceModel
			                        , operatingSystem
			                        , configurationResult.appVersion);
		}
		if(inqInfo != null)
		{
			inqInfo.text = sysinfo;
		}
	}

	/// <summary>
	/// Trimmed title, body and email must all be non-empty, and the terms checkbox checked, before
	/// anything is sent.
	/// </summary>
	void onClickRegister()
	{
		string title = inqTitle.text.Trim();
		string body = inqBody.text.Trim();
		string email = inqEmail.text.Trim();
		bool isChecked = inqCheckbox.isChecked;
		if(string.IsNullOrEmpty(title)
		   || string.IsNullOrEmpty(body)
		   || string.IsNullOrEmpty(email))
		{
			SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "INQ_NEED_INPUT");
			return;
		}

		if(!isChecked)
		{
			SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "INQ_NEED_TERM");
			return;
		}

		CustomerRequestData requestData = new CustomerRequestData()
		{
			type = inqType.selection.Replace("INQ_T_", string.Empty)
			,title = title
			,content = body
			,replyMail = email
			,osVersion = SystemInfo.operatingSystem
			,device = SystemInfo.deviceModel
			,iapProductType = inqProduct.selection.Replace("INQ_T_", string.Empty)
			,deviceId = SystemInfo.deviceUniqueIdentifier
		};
	
		SceneManager.Popup("LoadingPopup").ShowProgress(ApiRequestFactory.SendCustomerRequest(requestData), onCompleteSendRequest);
	}

	void OnClickTerm()
	{
		SceneManager.ShowPanel("Terms&Conditions", "just");
	}

	void onCompleteSendRequest()
	{
		// The form is cleared and the panel left only after the user dismisses the thank-you
		// popup.
		SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "INQ_THANKYOU", ()=>{
			inqTitle.text = string.Empty;
			inqBody.text = string.Empty;
			inqEmail.text = string.Empty;
			inqCheckbox.isChecked = false;
			SceneManager.GoBack();
		});
	}
}
