/*
 * Shows the service terms and personal-data terms fetched through GetTerms, and sends the
 * agreement once both checkboxes are ticked. A "just" argument makes the panel read-only: the
 * checkboxes are hidden and Agree simply goes back. Otherwise the header's back action returns to
 * Panel2_SelectMethod.
 */
using UnityEngine;

using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;

public class TermsConditionsPanel : PanelBase {
	// Member
	public GameObject paper;
	public UILabel terms;
	public UILabel personalCondition;

	public UICheckbox checkbox1;
	public UICheckbox checkbox2;

	private string parameter;
	private Player backupPlayer = null;

	void OnEnable() {
		// Each enable returns the paper's tweens to their start and unchecks both boxes.
		foreach (UITweener tweener in paper.GetComponents<UITweener>()) {
			tweener.Reset();
		}
		this.checkbox1.isChecked = false;
		this.checkbox2.isChecked = false;
	}
	
	public override void Show(params object[] param) {
		// parameter is overwritten only by a single string argument; otherwise the value from the
		// previous Show is kept.
		if (param.Length == 1 && param[0] is string) {
			this.parameter = param[0] as string;
		}

		base.Show(param);

		if (parameter != "just") {
			this.SceneManager.HeaderPanel.BackAction = () => {
				this.SceneManager.ShowPanel("Panel2_SelectMethod");
			};
		} else {
			this.checkbox1.gameObject.SetActive(false);
			this.checkbox2.gameObject.SetActive(false);
		}
		
		// The current player is captured before the terms request. If FindPlayer returns null once
		// the terms arrive, this copy is written back to Constant.CurrentPlayer.
		backupPlayer = SessionUtil.FindPlayer();

		this.SceneManager.Popup("LoadingPopup").ShowProgress<TermAndCondition>(
            ApiRequestFactory.GetTerms(),
            this.onLoadTerm,
			this.onApiError);
	}

	private void onLoadTerm(TermAndCondition term) {
		Player p = SessionUtil.FindPlayer();
		if (p == null) {
			Constant.CurrentPlayer = backupPlayer;
		}

		this.terms.text = term.useTermContent;
		this.personalCondition.text = term.personTermContent;
	}

	void OnClickAgree() {
		if (this.parameter == "just") {
			this.SceneManager.GoBack();
			return;
		}
		
		// 미체크시에는 요청안함.
		if (!checkbox1.isChecked || !checkbox2.isChecked) {
			SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "PLEASE_AGREE");
			return;
		}

		this.SceneManager.Popup("LoadingPopup").ShowProgress<object>(
            ApiRequestFactory.AgreeTerm(),
            this.onAgreeComplete,
			this.onApiError);
	}

	/// <summary>
	/// 약관 동의 api 성공.
	/// </summary>
	/// <param name="o"></param>
	private void onAgreeComplete(object o) {
		// Only a boxed true counts as success. False, null or any other type shows the no-response
		// popup and resets the scene.
		if (o is bool && (bool) o) {
			// 동의 성공시, 계정 선택 페이지로 이동 (or to the register panel when shown for it).
			this.SceneManager.ShowPanel(this.parameter == "Panel4_Register" ? this.parameter : "Panel2_SelectMethod");
		} else {
			SceneManager.Popup("CommonPopup").Show(CommonPopup.ButtonType.OK, "SERVER_NO_RESPONSE", () => {
				SceneManager.ResetScene(false);
			});
		}
	}

	/// <summary>
	/// api error.
	/// handle을 결정합니다.
	/// </summary>
	/// <param name="code"></param>
	/// <param name="msg"></param>
	/// <returns></returns>
	private bool onApiError(int code, string msg) {
		return false;
	}
}
