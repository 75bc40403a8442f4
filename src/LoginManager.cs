/*
 * Logs the player in and loads their inventory. AutoLogin resends a stored session token with the
 * saved member number, while Login requests a new session. Both stamp the form with a SHA-1
 * checksum over a fixed prefix, the member number, the login type and whatever string UpdateMN
 * last stored. They then save the returned session ID, or clear it on failure. Recognised error
 * codes are kept in apiReturnCode and passed to onFail. LoadInventory builds the monster card
 * atlas and moves on to the tutorial loading scene or the main scene.
 */
using System;
using System.Collections;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;
using Zenrilin.Model;
using Zenrilin.Support;
using Zenrilin.Util;

public class LoginManager : MonoBehaviour
{
	public static readonly string LOGIN_CHECK_SUM_PREFIX = "LOGIN_CHECKSUM_PREFIX_PLACEHOLDER";
	/// <summary>
	/// Shared by every instance; written by UpdateMN and read by CalculateExpression.
	/// </summary>
	static string MN_STRING = string.Empty;

	/// <summary>
	/// Holds the last recognised error code from errorHandler, which is passed to onFail.
	/// </summary>
	private int apiReturnCode = 0;

	public IEnumerator AutoLogin(NaverPlayer naverPlayer, Action<UserStatus> onSuccess = null, Action<int> onFail = null)
	{
		PlayerPrefs.DeleteKey("tempEmail");

		string sid = PlayerPrefs.GetString("sid", default(string));
		string guestid = PlayerPrefs.GetString("guestid", string.Empty).Trim();

		// With no stored token the login fails at once, reporting whatever code is held at that
		// moment, because the code is reset only after this check.
		if (string.IsNullOrEmpty(sid))
		{
			if (onFail != null)
				onFail(apiReturnCode);
			yield break;
		}

		apiReturnCode = 0;
		// The auto login types are used because the stored token travels in the otp field.
		LoginType loginType = naverPlayer != null ? LoginType.NAVER_AUTO : LoginType.TEMP_AUTO;

		SceneManager manager = SceneManager.Instance;
		if (manager == null)
		{
			Debug.LogWarning("No Scene manager");
			yield break;
		}

		var form = new LoginForm
		{
			memberNum = naverPlayer != null ? naverPlayer.memberNo : guestid,
			loginType = loginType.ToString(),
			deviceId = SystemInfo.deviceUniqueIdentifier,
			otp = sid
		};

		LoginResult result = null;
		// Waits for the request; result stays null if it failed, which selects the failure branch.
		yield return StartCoroutine(ApiRequestFactory.AutoLogin(ProcessChecksum(form))
			.Send<LoginResult>(r => result = r, errorHandler));

		if (result != null)
		{
			SessionUtil.SessionID = result.sid;
			PlayerPrefs.SetString("sid", result.sid);
			PlayerPrefs.Save();
			if (onSuccess != null)
				onSuccess(result.status);
		}
		else
		{
			// A rejected token is removed from storage, so later auto logins do not resend it.
			PlayerPrefs.DeleteKey("sid");
			PlayerPrefs.Save();
			if (onFail != null)
				onFail(apiReturnCode);
		}
	}

	public static LoginForm ProcessChecksum(LoginForm form)
	{
		form.checkSum = CalculateExpression(form.memberNum, form.loginType);
		return form;
	}

	public IEnumerator UpdateMN()
	{
		yield return StartCoroutine(ApiRequestFactory.MN()
			.Send<string>(r => MN_STRING = r, OnErrorUpdateMN));
	}

	private bool OnErrorUpdateMN(int code, string msg)
	{
		// Every error returns true and is otherwise ignored.
		return true;
	}
	
	public static string CalculateExpression(string a, string b)
	{
		// Example: member 1234 with type TEMP hashes the UTF-8 text prefix|1234|TEMP with the MN
		// string appended directly, and the 20-byte digest becomes 40 lowercase hex characters.
		SHA1 check = new SHA1CryptoServiceProvider();
		byte[] checkHash = check.ComputeHash(Encoding.UTF8.GetBytes(string.Format("{0}|{1}|{2}{3}",
			LOGIN_CHECK_SUM_PREFIX, a, b, MN_STRING)));
		return BitConverter.ToString(checkHash).Replace("-", string.Empty).ToLower();
	}

	public IEnumerator Login(NaverPlayer naverPlayer, Action<UserStatus> onSuccess = null, Action<int> onFail = null)
	{
		apiReturnCode = 0;

		SceneManager manager = SceneManager.Instance;
		if (manager == null)
		{
			Debug.LogWarning("No Scene manager");
			yield break;
		}

		string guestid = PlayerPrefs.GetString("guestid", string.Empty).Trim();
		LoginType loginType = naverPlayer != null ? LoginType.NAVER : LoginType.TEMP;

		var form = new LoginForm
		{
			memberNum = naverPlayer != null ? naverPlayer.memberNo : guestid,
			loginType = loginType.ToString(),
			deviceId = SystemInfo.deviceUniqueIdentifier,
		};

		// The loading indicator covers only the request and is switched off whether the request
		// succeeds or fails.
		manager.LoadingIndicator(true);
		LoginResult result = null;
		yield return StartCoroutine(ApiRequestFactory.Login(ProcessChecksum(form))
			.Send<LoginResult>(r => result = r, errorHandler));

		manager.LoadingIndicator(false);

		if (result != null)
		{
			SessionUtil.SessionID = result.sid;
			// Guest logins store the member number assigned by the server, so later logins and
			// auto logins reuse it.
			if (naverPlayer == null)
			{
				//임시계정로그인 기기고유번호 유지
				PlayerPrefs.SetString("guestid", result.memberNum.ToString());
			}

			PlayerPrefs.SetString("sid", result.sid);
			PlayerPrefs.Save();

			if (onSuccess != null)
				onSuccess(result.status);
		}
		else
		{
			PlayerPrefs.DeleteKey("sid");
			if (onFail != null)
				onFail(apiReturnCode);
		}
	}

	private bool errorHandler(int code, string msg)
	{
		// Any error clears the stored token. Listed codes are recorded for onFail and return true;
		// other codes return false and leave apiReturnCode unchanged.
		PlayerPrefs.DeleteKey("sid");
		PlayerPrefs.Save();

		switch (code)
		{
			case 2001:
			case 2002:
			case 2003:
			case 2004:
			case 2005:
			case 2006:
			case 2007:
			case 2008:
			case 2009:
			case 2010:
			case 2011:
			case 2500:
			case 2501:
			case 2502:
			case 2503:
			case 2504:
			case 1500:
				apiReturnCode = code;
				return true;
		}

		return false;
	}

	public IEnumerator LoadInventory()
	{
		SceneManager manager = SceneManager.Instance;
		if (manager != null)
		{
			manager.LoadingIndicator(true);
			yield return StartCoroutine(manager.LoadInventory());
			if (manager.Inventory != null)
			{
				// Reuses a MonsterCardAtlas already on this object or adds one; the atlas is built
				// only when the inventory loaded.
				MonsterCardAtlas atlas = GetComponent<MonsterCardAtlas>();
				if (atlas == null)
				{
					atlas = gameObject.AddComponent<MonsterCardAtlas>();
				}
				atlas.CreateMonsterAtlas(manager.Inventory.monsters);
			}

			Player player = SessionUtil.FindPlayer();
			// Defaults to main when no player is found. Only the value ingame leads to the loading
			// scene with tutorial settings; any other value goes to main with login as the
			// parameter.
			string nextScene = "main";
			if(player != null)
			{
				nextScene = player.TutorialSceneName;
			}
			if(nextScene == "ingame")
			{
				StageStartParam parameter = new StageStartParam
				{
					configBGM = Constant.Configuration("bgm"),
					configSFX = Constant.Configuration("sfx"),
					configVibrate = Constant.Configuration("vibrate"),
					tutorial = true,
				};

				manager.GoToScene("loading", parameter);
			}
			else
			{
				manager.GoToScene("main", "login");
			}
		}
	}
}
