/*
 * Lets the player sign in either through iapObject's account login or as a guest, then opens the
 * next panel according to the returned user status. The account path stores the member number in
 * Constant.naverPlayer before calling LoginManager.Login, so that a rejoin after a deleted-user
 * error can rebuild its login form from it; the guest path clears that field. Guest login disables
 * both buttons while pending and re-enables them on cancel, success or failure.
 */
using UnityEngine;

using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;

public class SelectLoginMethodPanel : PanelBase {
	public UILabel testMessage;
	private bool switchUser = false;
	public LoginLogo loginLogo;
	
	public UIImageButton guestButton;
	public UIImageButton neptuneButton;

	void Awake() {
		if (testMessage != null) {
			testMessage.gameObject.SetActive(false);
		}
	}
	
	void Start() {
		loginLogo.MoveUp();
	}
	
	public override void Show(params object[] param) {
		// A first argument of "switch" sets switchUser. Any other argument is ignored here, and
		// all arguments are still passed on to base.Show.
		if (param != null && param.Length > 0) {
			if (param[0] is string) {
				switch ((param[0] as string)) {
				case "switch":
					switchUser = true;
					break;
				}
			}
		}
		
		base.Show(param);
	}

	void OnClickNeptune() {
		doNaverLogin();
	}

	void doNaverLogin() {
		// The error handler is installed before Login is called. Its popup appends the error
		// message to the localized text, and OK resets the scene.
		this.SceneManager.iapObject.onError = (string msg) => {
			SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, Localization.Localize("NAVER_ERROR") + "\n" + msg, () => {
				// 아웃 게임.
				SceneManager.ResetScene(false);
			}, null);
		};
		SceneManager.iapObject.Login(this.onSuccessProfile, this.onNaverLoginFail2);
	}

	void onSuccessProfile(string arg) {
		Debug.Log("-" + arg);

		NaverPlayer naverPlayer = null;
		naverPlayer = new NaverPlayer() {
			memberNo = arg
		};

		Constant.naverPlayer = naverPlayer;
		StartCoroutine(SceneManager.LoginManager.Login(naverPlayer, this.onLoginSuccess, this.onLoginFail));
	}

	/// <summary>
	/// 로그인 성공 후 상태에 따른 페이지 이동.
	/// </summary>
	/// <param name="status"></param>
	private void onLoginSuccess(Zenrilin.Model.UserStatus status) {
		// NORMAL opens the notice panel here, while the guest path loads the inventory instead.
		// Statuses not listed do nothing.
		switch (status) {
			case Zenrilin.Model.UserStatus.NEED_TERM_AGREEMENT:
				// 이용약관
				this.SceneManager.ShowPanel("Panel6_Terms&Conditions");
				break;
			case Zenrilin.Model.UserStatus.NOT_CREATE_PLAYER:
				// 닉네임 만들기
				this.SceneManager.ShowPanel("Panel7_InputCharacter");
				break;
			case Zenrilin.Model.UserStatus.NORMAL:
				this.SceneManager.ShowPanel("Panel9_PopupNotice");
				break;

			case Zenrilin.Model.UserStatus.BLOCK:
				SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "LOGIN_BLOCKED");
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// 로그인 실패 후 에러별 처리.
	/// </summary>
	/// <param name="returnCode"></param>
	private void onLoginFail(int returnCode) {
		// Code 1500 reopens the terms panel. Code 2005 asks whether to rejoin, and OK runs
		// onClickRejoin. Other codes are ignored.
		switch (returnCode) {
			case 1500:
				// 이용약관동의 X
				this.SceneManager.ShowPanel("Panel6_Terms&Conditions");
				break;
			case 2005:
				this.SceneManager.Popup("CommonPopup")
				.Show(CommonPopup.ButtonType.OK_CANCEL, "DELETED_USER", this.onClickRejoin);
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// [가입해지자] 재가입 신청 버튼 클릭.
	/// </summary>
	void onClickRejoin() {

		if (Zenrilin.Support.Constant.naverPlayer != null) {
			// The form starts with an empty checksum and is passed through
			// LoginManager.ProcessChecksum before the cancel-withdraw request is built.
			LoginForm loginForm = new Zenrilin.Model.LoginForm() {
				memberNum = Zenrilin.Support.Constant.naverPlayer.memberNo,
				loginType = "NAVER",
				deviceId = SystemInfo.deviceUniqueIdentifier,
				checkSum = string.Empty
			};

			this.SceneManager.Popup("LoadingPopup").ShowProgress<Zenrilin.Model.LoginResult>(
						ApiRequestFactory.CancelWithdraw(LoginManager.ProcessChecksum(loginForm)),
						this.onSuccessCancelWithdraw,
						this.onApiError);
		}

	}

	private bool onApiError(int code, string msg) {
		return false;
	}

	/// <summary>
	/// 계정 재가입 성공.
	/// 로그인 후 상태에 따른 페이지 이동 처리.
	/// </summary>
	/// <param name="result"></param>
	private void onSuccessCancelWithdraw(LoginResult result) {
		// The new session ID is set for this run and saved to PlayerPrefs under "sid". The status
		// is then routed exactly as after a normal login. A null result does nothing.
		if (result != null) {
			SessionUtil.SessionID = result.sid;
			PlayerPrefs.SetString("sid", result.sid);
			PlayerPrefs.Save();
			this.onLoginSuccess(result.status);
		}
		
	}

	void onNaverLoginFail() {
			this.SceneManager.iapObject.Login(this.onSuccessProfile, this.onNaverLoginFail2);		
	}

	void onNaverLoginFail2() {

	}

	void OnClickGuest() {
		// Buttons are disabled before the confirm popup opens, so a second tap cannot open another
		// one; cancel re-enables them.
		this.EnableButtons(false);
		SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, "GUEST_CONFIRM", this.onConfirmGuest, () => {
			EnableButtons();
		});
	}

	void onConfirmGuest() {
		// Passes null where the account path passes a player.
		StartCoroutine(SceneManager.LoginManager.Login(null, this.onGuestLoginSuccess, this.onGuestLoginFail));
	}

	/// <summary>
	/// 게스트 로그인 성공 후 상태에 따른 페이지 이동 처리.
	/// </summary>
	/// <param name="status"></param>
	private void onGuestLoginSuccess(Zenrilin.Model.UserStatus status) {
		// Clearing the stored account keeps a later rejoin from using an earlier account's member
		// number.
		Constant.naverPlayer = null;
		switch (status) {
			case UserStatus.NEED_TERM_AGREEMENT:
				// 이용약관
				this.SceneManager.ShowPanel("Panel6_Terms&Conditions");
				break;
			case UserStatus.NOT_CREATE_PLAYER:
				// 닉네임 만들기
				this.SceneManager.ShowPanel("Panel7_InputCharacter");
				break;

			case UserStatus.BLOCK:
				SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "LOGIN_BLOCKED");
				break;
			case UserStatus.NORMAL:
				StartCoroutine(this.SceneManager.LoginManager.LoadInventory());
				break;
		}
		
		this.EnableButtons();
	}

	/// <summary>
	/// 게스트 로그인 실패 후 에러별 처리.
	/// </summary>
	/// <param name="returnCode"></param>
	private void onGuestLoginFail(int returnCode) {
		// Every failure shows something and then re-enables the buttons. Code 2007 opens the terms
		// panel, while 2001 and any other code show a popup.
		switch (returnCode) {
			case 2007: // 삭제된 계정
				this.SceneManager.ShowPanel("Panel6_Terms&Conditions");
				break;
			case  2001: // 체크섬 틀림.
				this.SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, "INVALID_LOGIN_CHECK_SUM");
				break;
			default:
				this.SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK_CANCEL, "LOGIN_ERROR");
				break;
		}
		this.EnableButtons();
	}

	private void EnableButtons(bool enabled = true) {
		if (guestButton != null) {
			guestButton.isEnabled = enabled;
		}
		if (neptuneButton != null) {
			neptuneButton.isEnabled = enabled;
		}
	}
}
