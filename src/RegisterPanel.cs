/*
 * Runs the sign-up form, with one email field and two password fields. OnEnable clears the form
 * and hooks up the submit handlers. Submitting the email checks its format and then asks the
 * server, through CheckEmail, whether the id is free. The server callback writes emailStatus, and
 * Update watches it against prevEmailStatus to refresh the email warning. OnClickRegister needs an
 * OK email, a matching pattern and an OK password before it starts Join, which saves the session
 * and picks the next panel or scene from the returned user status.
 */
using UnityEngine;
using System.Collections;
using Zenrilin.Support;
using Zenrilin.Util;
using System.Text.RegularExpressions;
using Zenrilin.Model;

public class RegisterPanel : PanelBase
{
	/// <summary>
	/// For the email, DUP means the server reported the id as taken; for the passwords, DUP means
	/// the two fields differ. NONE means not checked yet.
	/// </summary>
	private enum Status
	{
		NONE,
		OK,
		DUP
	}

	public UILabel labelWarningEmail;
	public UILabel labelWarningPassword;

	public UIInput inputEmail;
	public UIInput inputPassword1;
	public UIInput inputPassword2;

	/// <summary>
	/// The prev copies let Update spot a change made by the asynchronous request callback.
	/// </summary>
	private Status prevEmailStatus = Status.NONE;
	private Status emailStatus = Status.NONE;
	
	private Status prevPassStatus = Status.NONE;
	private Status passwordStatus = Status.NONE;

	/// <summary>
	/// Only Show sets this, to true, when its first parameter is "switch". While it is true, Join
	/// sends no request, so ret stays null and the JOIN_ERROR2 popup appears.
	/// </summary>
	private bool switchUser = false;

	void Awake()
	{
	}

	override public void Show(params object[] param)
	{
		base.Show(param);

		SceneManager.HeaderPanel.BackAction = delegate(){
			SceneManager.ShowPanel("Panel3_NeptuneLogin");
		};

        if (param != null && param.Length > 0 && param[0] is string && ((string)param[0] == "switch"))
        {
			switchUser = true;
        }
	}

	void OnEnable()
	{
		// Setting each current and prev pair equal means Update shows no warning until a new check
		// finishes.
		prevEmailStatus = emailStatus = Status.NONE;
		prevPassStatus = passwordStatus = Status.NONE;

		labelWarningEmail.gameObject.SetActive(false);
		labelWarningPassword.gameObject.SetActive(false);

		inputEmail.text = string.Empty;
		inputPassword1.text = null;
		inputPassword2.text = null;
		inputPassword1.defaultText = Localization.Localize("LOGIN_REG_PASS1");
		inputPassword2.defaultText = Localization.Localize("LOGIN_REG_PASS2");

		inputPassword1.SendMessage ("OnSelect", false);
		inputPassword2.SendMessage ("OnSelect", false);

		inputEmail.onSubmit = OnSubmitEmail;
		inputPassword1.onSubmit = OnSubmitPassword;
		inputPassword2.onSubmit = OnSubmitPassword;

		inputEmail.type = UIInput.KeyboardType.EmailAddress;
	}

	private void OnSubmitEmail(string val)
	{
		val = val.ToLower().Trim();

		bool emailMatch = Regex.IsMatch (val, @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z");

		if (!emailMatch)
		{
			SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "INVALID_EMAIL", null, null);
		}
		else
		{
			// The result comes back later, so emailStatus keeps its old value until the callback
			// runs.
			StartCoroutine(CheckEmail(val));
		}
	}

	private void OnSubmitPassword(string val)
	{
		// When both fields are empty, the status drops to NONE, which blocks registration without
		// showing a warning.
		if (string.IsNullOrEmpty(inputPassword1.text) && string.IsNullOrEmpty(inputPassword2.text))
		{
			labelWarningPassword.gameObject.SetActive(false);
			passwordStatus = Status.NONE;
			return;
		}

		// The status is DUP whenever the texts differ, including when only one field is filled.
		if (inputPassword1.text != inputPassword2.text)
		{
			passwordStatus = Status.DUP;
		}
		else
		{
			passwordStatus = Status.OK;
		}

		if (string.IsNullOrEmpty(inputPassword1.text) && string.IsNullOrEmpty(inputPassword2.text))
		{
			labelWarningPassword.gameObject.SetActive(false);
		}
		else if (string.IsNullOrEmpty(inputPassword1.text) || string.IsNullOrEmpty(inputPassword2.text))
		{
			labelWarningPassword.text = Localization.Localize("LOGIN_REG_PASSWORD_RPT");
			labelWarningPassword.gameObject.SetActive(true);
		}
		else if (inputPassword1.text.Trim() != inputPassword2.text.Trim())
		{
			labelWarningPassword.text = Localization.Localize("LOGIN_REG_PASSWORD_WARN");
			labelWarningPassword.gameObject.SetActive(true);
		}
		else
		{
			labelWarningPassword.gameObject.SetActive(false);
		}
	}

	private void OnClickRegister(GameObject sender)
	{
		if(emailStatus == Status.DUP)
		{
			SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "INPUT_EMAIL_DUP", null, null);
			return;
		}
		else if(emailStatus != Status.OK)
		{	
			SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "INPUT_EMAIL", null, null);
			return;
		}

		// The current text is matched again because the field may have been edited since the
		// server check.
		bool emailMatch = Regex.IsMatch(inputEmail.text.ToLower().Trim(), @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z");
		if (!emailMatch)
		{
			SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "INPUT_EMAIL", null, null);
			return;
		}

		if(passwordStatus != Status.OK)
		{
			SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "INPUT_PASSWORD", null, null);
			return;
		}

		// The id is trimmed but not lowercased, unlike the value sent to CheckEmail.
		Zenrilin.Model.JoinForm form = new Zenrilin.Model.JoinForm()
		{
			deviceId = SystemInfo.deviceUniqueIdentifier,
			id = inputEmail.text.Trim(),
			password = inputPassword1.text.Trim(),
		};

		// Join hides this popup on every branch except NORMAL, which leaves the scene.
		SceneManager.Popup ("LoadingPopup").Show (null, null);
		StartCoroutine(Join(form));
	}

	IEnumerator Join(JoinForm form)
	{
		// ret stays null if the request gives no result or if switchUser is set.
		LoginResult ret = null;

        if (!switchUser)
		{
        	yield return StartCoroutine(ApiRequestFactory.Join(form).Send<LoginResult>(delegate(LoginResult r) {
        	    ret = r;
        	}));
        }
		if (ret != null)
		{
			// The session id goes both to memory and to PlayerPrefs under "sid", and the email is
			// kept as "tempEmail".
			SessionUtil.SessionID = ret.sid;
            PlayerPrefs.SetString("sid", ret.sid);
			PlayerPrefs.SetString ("tempEmail", form.id);
            PlayerPrefs.Save();
				// 캐릭터가 없음.
			if(ret.status == UserStatus.NONE)
			{
		    	SceneManager.Popup("LoadingPopup").Hide();
				SceneManager.ShowPanel("Panel7_InputCharacter");
			}
			else if(ret.status == UserStatus.NORMAL)
			{
				SceneManager.GoToScene("login", "game");
			}
			else
			{
    			SceneManager.Popup("LoadingPopup").Hide();
                SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "JOIN_ERROR1", null, null);
			}
		}
        else
        {
    		SceneManager.Popup("LoadingPopup").Hide();
            SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "JOIN_ERROR2", null, null);
        }
	}

	IEnumerator CheckEmail(string val)
	{
		yield return StartCoroutine(ApiRequestFactory.CheckId(val).Send<bool>(delegate(bool r) {
			
			// A true reply is treated as available (OK); anything else becomes DUP.
			emailStatus = r ? Status.OK : Status.DUP;
		}));
	}

	void Update()
	{

		// The label is only touched on a status change, not on every frame.
		if(emailStatus != prevEmailStatus)
		{
			Debug.Log(emailStatus);
			prevEmailStatus = emailStatus;
			switch(emailStatus)
			{
			case Status.NONE:
				labelWarningEmail.gameObject.SetActive(false);
				break;

			case Status.DUP:
				labelWarningEmail.color = new Color(0xBA/ 255f, 0x08 / 255f, 0x08 / 255f);
				labelWarningEmail.text = Localization.Localize("LOGIN_REG_EMAIL_DUP");
				labelWarningEmail.gameObject.SetActive(true);
				break;

			case Status.OK:
				labelWarningEmail.color = new Color(0x3F/ 255f, 4.6392155f, 9.596079f);
				labelWarningEmail.text = Localization.Localize("LOGIN_REG_EMAIL_OK");
				labelWarningEmail.gameObject.SetActive(true);
				break;
			}
		}
	}
}
