using UnityEngine;
using System.Collections;
using Zenrilin.Model;

/// <summary>
/// Shows a coin burst at a start point and then flies it to a target. It destroys itself when the
/// flight ends. Update drives the 0.6-second flight while isThrowing is set, and the coroutine
/// waits for that flag to clear.
/// </summary>
public class CoinAnimation : MonoBehaviour
{
	private GameObject coins;
	private const float ThrowingDuration = 0.6f;

	private void Awake() {
		base.gameObject.SetActive(true);
		this.coins = transform.FindChild("Coins").gameObject;
		this.coins.SetActive(false);
	}

	private float startTime;
	private Vector3 from;
	private Vector3 to;
	private bool isThrowing;
	public void PlayAnimation(MoneyType money, float sx, float sy, float dx, float dy)
	{
		this.from = new Vector3(sx, sy, this.coins.transform.localPosition.z);
		this.to = new Vector3(dx, dy, this.coins.transform.localPosition.z);
		this.SetCoinSprite(money);
		StartCoroutine(PlayAnimation());
	}

	private IEnumerator PlayAnimation()
	{
		this.coins.transform.localPosition = this.from;
		yield return StartCoroutine(this.PlayDropAnimation());
		startTime = Time.time;
		isThrowing = true;
		while (isThrowing) yield return null;
		Destroy(gameObject);
	}

	void Update()
	{
		if (isThrowing) {
			// Clamp01 makes the value reach exactly 1.0, so the equality check ends the flight. At
			// 0.3 seconds the value is 0.5. Slerp moves the coins along an arc around the origin,
			// not a straight line.
			float time = Mathf.Clamp01((Time.time - startTime) / ThrowingDuration);
			var pos = Vector3.Slerp(from, to, time);
			coins.transform.localPosition = pos;
			if (time == 1.0f) {
				isThrowing = false;
			}
		}
	}

	private void SetCoinSprite(MoneyType money)
	{
		this.coins.SetActive(false);
		string spriteName=null;
		switch (money) {
			case MoneyType.TUNE:
				spriteName = "icon_tune";
				break;
			case MoneyType.NEP:
			case MoneyType.ESSENCE:
				spriteName = "icon_essence";
				break;
			case MoneyType.GATCHAR_POINT:
				spriteName = "icon_gacha";
				break;
			default:
				// 今は、Tune, Nep, Essense, Gatcharpointのみ想定
				break;
		}
		// Unlisted money types keep the prefab's sprites.
		if (string.IsNullOrEmpty (spriteName))
			return;
		foreach (var c in this.coins.GetComponentsInChildren<UISprite>(true)) {
			c.spriteName = spriteName;
			c.MakePixelPerfect();
		}
	}

	private IEnumerator PlayDropAnimation()
	{
		this.coins.SetActive(true);
		yield return new WaitForSeconds(1.0f);
	}
}
