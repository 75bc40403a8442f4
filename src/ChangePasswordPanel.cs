using Zenrilin.Support;
using Zenrilin.Model;

/// <summary>
/// The screen "ChangePasswordPanel" that ConfigPanel opens for a game account: the current and the
/// new password, sent to the server; the header's back goes back to the settings.
/// </summary>
public class ChangePasswordPanel : PanelBase
{
    public UIInput inputPassword;
    public UIInput inputNewPassword;

    void OnClickOK()
    {
        if (string.IsNullOrEmpty(inputPassword.text) || string.IsNullOrEmpty(inputNewPassword.text))
        {
            this.SceneManager.Popup<CommonPopup>().Show(CommonPopup.ButtonType.OK, "INPUT_PASSWORD", null, null);
            return;
        }

        ChangePasswordData data = new ChangePasswordData()
        {
            passwd = inputPassword.text.Trim(),
            newPasswd = inputNewPassword.text.Trim(),
        };
        this.SceneManager.Popup("LoadingPopup").ShowProgress(ApiRequestFactory.ChangePassword(data), onCompleteChange, onErrorChange);
    }

    void onCompleteChange()
    {
        this.SceneManager.Popup<CommonPopup>().Show(CommonPopup.ButtonType.OK, "CHANGE_PASSWORD_MSG_1", () => { this.SceneManager.GoBack(); }, null);
    }

    bool onErrorChange(int code, string msg)
    {
        this.SceneManager.Popup<CommonPopup>().Show(CommonPopup.ButtonType.OK, msg, null, null);
        return true;
    }
}
