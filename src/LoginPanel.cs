/*
 * Email and password login screen. OnClickLogin checks the fields and the email format, then sends
 * the login through the loading popup. onLogin stores the session id and routes by account status,
 * and onLoginError routes by error code. The login button is disabled while the request runs and
 * re-enabled on the outcomes that keep the player here.
 */
using UnityEngine;

using Zenrilin.Support;
using Zenrilin.Model;
using Zenrilin.Util;

using System.Runtime.InteropServices;
using System.Text;

using System.Text.RegularExpressions;

public class LoginPanel : PanelBase {

    public UILabel labelWarning;

    public UIInput inputEmail;
    public UIInput inputPassword;
    public UIImageButton loginButton;

    void Awake()
    {

    }

    void OnEnable()
    {
        labelWarning.gameObject.SetActive(false);
        // The email field is prefilled from the tempEmail preference, or left empty when none is
        // stored; the password always starts empty.
        inputEmail.text = PlayerPrefs.GetString("tempEmail", string.Empty);
        inputPassword.text = string.Empty;
        inputPassword.SendMessage("OnSelect", false);
        inputEmail.type = UIInput.KeyboardType.EmailAddress;
    }

    public override void Show(params object[] param)
    {
        base.Show(param);

        this.SceneManager.HeaderPanel.BackAction = () =>
        {
            this.SceneManager.ShowPanel("Panel2_SelectMethod");
        };
    }

    void OnClickFindPassword()
    {
        this.SceneManager.ShowPanel("Panel5_FindPassword");
    }

    void OnClickRegister()
    {
        this.SceneManager.ShowPanel("Panel6_Terms&Conditions", "Panel4_Register");
    }

    void OnClickLogin()
    {
        if (string.IsNullOrEmpty(inputEmail.text) == true)
        {
            this.SceneManager.Popup<CommonPopup>().Show(CommonPopup.ButtonType.OK, "INPUT_EMAIL", null, null);
            return;
        }
        if (string.IsNullOrEmpty(inputPassword.text) == true)
        {
            this.SceneManager.Popup<CommonPopup>().Show(CommonPopup.ButtonType.OK, "INPUT_PASSWORD", null, null);
            return;
        }

        // Lowercasing first means the pattern below only needs lowercase letters.
        string email = inputEmail.text.ToLower().Trim();
        string password = inputPassword.text.Trim();

        bool isMatch = Regex.IsMatch(email, @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z");
        if (!isMatch)
        {
            this.SceneManager.Popup<CommonPopup>().Show(CommonPopup.ButtonType.OK, "INVALID_EMAIL", null, null);
            return;
        }

        LoginForm login = new LoginForm()
        {
            deviceId = SystemInfo.deviceUniqueIdentifier,
            id = email,
            password = password,
        };
        loginButton.isEnabled = false;        
        this.SceneManager.Popup("LoadingPopup").ShowProgress<LoginResult>(ApiRequestFactory.Login(login), this.onLogin, this.onLoginError);
    }

    /// <summary>
    /// The session id is kept as LoginManager keeps it before the player is sent on.
    /// </summary>
    private void onLogin(LoginResult result)
    {
        SessionUtil.SessionID = result.sid;
        // The session id is also saved under sid and written to disk at once.
        PlayerPrefs.SetString("sid", result.sid);
        PlayerPrefs.Save();
        this.onLoginSuccess(result.status);
    }

    private bool onLoginError(int code, string msg)
    {
        // Returning true marks every login error as handled here.
        this.onLoginFail(code);
        return true;
    }

    private void onLoginSuccess(UserStatus status)
    {
        switch (status)
        {
            // An account without a player goes to character creation.
            case UserStatus.NOT_CREATE_PLAYER:
                loginButton.isEnabled = true;
                this.SceneManager.ShowPanel("Panel7_InputCharacter");
                break;

            case UserStatus.NORMAL:
                // A normal account goes straight on to the notice panel with the button still
                // disabled.
                this.SceneManager.ShowPanel("Panel9_PopupNotice"); // 바로 접속
                break;

            case UserStatus.BLOCK:
                loginButton.isEnabled = true;
                this.SceneManager.Popup<CommonPopup>().Show(CommonPopup.ButtonType.OK, "LOGIN_BLOCKED", null, null);
                break;
        }
    }

    private void onLoginFail(int returnCode)
    {
        switch (returnCode)
        {
            case 2004: // ApiStatusCode.USER_BLOCKED:
                this.SceneManager.Popup<CommonPopup>().Show(CommonPopup.ButtonType.OK, "BLOCKED_USER", null, null);
                break;

            case 2005: // ApiStatusCode.USER_DELETED:
                this.SceneManager.Popup<CommonPopup>().Show(CommonPopup.ButtonType.OK, "DELETED_USER", null, null);
                break;

            case 770:  // ApiStatusCode.ALREADY_AGREEMENT:
                this.SceneManager.ShowPanel("Panel6_Terms&Conditions", "reterm");
                break;

            // Codes 2002, 2003 and any unlisted code return to the login method selection.
            case 2002:
            case 2003:
            default:
                this.SceneManager.ShowPanel("Panel2_SelectMethod");
                break;
        }
        // Runs for every error code.
        loginButton.isEnabled = true;
    }
}
