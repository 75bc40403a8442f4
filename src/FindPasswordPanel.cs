/*
 * Collects an email and asks the server to reset that account's password. On success it shows a
 * confirmation whose OK goes back to the previous screen. The button is disabled while each
 * request runs and re-enabled on every outcome handled here.
 */
using Zenrilin.Support;

public class FindPasswordPanel : PanelBase
{
    public UIInput inputEmail;
    public UIImageButton inputButton;    

    void OnClickOK()
    {
        string email = inputEmail.text.Trim();
        // Disabled before validation so a repeated tap cannot send a second request.
        inputButton.isEnabled = false;
        if (string.IsNullOrEmpty(email) == true)
        {
            this.SceneManager.Popup<CommonPopup>().Show(CommonPopup.ButtonType.OK, "FIND_PASSWORD_1", null, null);
            inputButton.isEnabled = true;
            return;
        }

        this.SceneManager.Popup<LoadingPopup>().ShowProgress(ApiRequestFactory.ResetPassword(email), 
            onCompleteReset, onErrorReset);
    }

    void onCompleteReset()
    {
        this.SceneManager.Popup<CommonPopup>().Show(CommonPopup.ButtonType.OK, "COMPLETE_FIND_PASSWORD", () => { this.SceneManager.GoBack(); }, null);
        inputButton.isEnabled = true;
    }

    bool onErrorReset(int code, string msg)
    {
        inputButton.isEnabled = true;

        // Code 750 shows the server's message and clears the field; returning true marks it as
        // handled here, while other codes return false.
        switch (code)
        {
            case 750: // ApiStatusCode.REQUIRE_AUTH_KEY
                this.SceneManager.Popup<CommonPopup>().Show(CommonPopup.ButtonType.OK, msg, null, null);
                inputEmail.text = string.Empty;
                return true;
        }

        return false;
    }
}
