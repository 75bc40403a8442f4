using System;
using UnityEngine;

/// <summary>
/// One gacha machine (phone) on the gacha screen. It drops into place with PinDown, goes back up
/// with PinUp while another machine is open, grows when selected, and is swept off after a draw.
/// Reset puts it back in place for the next draw.
/// </summary>
public class ObjectPhone : MonoBehaviour
{
	/// <summary>
	/// Moves the machine body between the raised position (from) and its place (to).
	/// </summary>
	public TweenPosition pinTween;
	/// <summary>
	/// Grows the machine when it is selected.
	/// </summary>
	public TweenScale selectTween;
	/// <summary>
	/// The price plate; only the monster machines show one.
	/// </summary>
	public GameObject feeSign;

	/// <summary>
	/// Called when a PinDown (true) or PinUp (false) has finished.
	/// </summary>
	[HideInInspector]
	public Action<bool> onCompletePinDown;

	bool selected;
	Vector3 originalPosition;

	public bool Selected
	{
		get { return selected; }
	}

	void Awake()
	{
		originalPosition = transform.localPosition;
	}

	public void SetGachaFee()
	{
		if (feeSign != null)
		{
			feeSign.SetActive(true);
		}
	}

	public void PinDown()
	{
		PlayPin(true);
	}

	public void PinUp()
	{
		PlayPin(false);
	}

	void PlayPin(bool down)
	{
		EnableTouch(down);

		if (pinTween == null)
		{
			if (onCompletePinDown != null)
			{
				onCompletePinDown(down);
			}
			return;
		}

		pinTween.gameObject.SetActive(true);
		pinTween.onFinished = t =>
		{
			if (onCompletePinDown != null)
			{
				onCompletePinDown(down);
			}
		};
		pinTween.Play(down);
	}

	public void SelectPhone()
	{
		selected = true;
		EnableTouch(true);

		if (selectTween != null)
		{
			selectTween.Play(true);
		}
	}

	public void DeselectPhone()
	{
		selected = false;

		if (selectTween != null)
		{
			selectTween.Play(false);
		}
	}

	/// <summary>
	/// Taps are ignored while a draw runs.
	/// </summary>
	public void Disable()
	{
		EnableTouch(false);
	}

	/// <summary>
	/// The selected machine leaves the screen once its draw has played.
	/// </summary>
	public void Sweep()
	{
		selected = false;

		if (pinTween != null)
		{
			pinTween.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The gem machine moves to the middle of the screen to play its drop.
	/// </summary>
	public void MoveCenter()
	{
		SpringPosition.Begin(gameObject, new Vector3(0f, originalPosition.y, originalPosition.z), 8f);
	}

	/// <summary>
	/// Back in place, unselected and touchable.
	/// </summary>
	public void Reset()
	{
		selected = false;
		transform.localPosition = originalPosition;

		if (selectTween != null)
		{
			selectTween.enabled = false;
			selectTween.transform.localScale = selectTween.from;
		}

		if (pinTween != null)
		{
			pinTween.enabled = false;
			pinTween.gameObject.SetActive(true);
			pinTween.transform.localPosition = pinTween.to;
		}

		EnableTouch(true);
	}

	void EnableTouch(bool enable)
	{
		if (collider != null)
		{
			collider.enabled = enable;
		}
	}
}
