using System;
using UnityEngine;
using Zenrilin.Model;

/// <summary>
/// Asks how many gems of a stack to sell. Each gem sells for 50 tune, as GemInventory counts.
/// On Sell the popup closes and the confirm action gets the chosen Count.
/// </summary>
public class SellGemPopup : MonoBehaviour
{
	const int SellPricePerGem = 50;

	public UILabel GemNameLabel;
	public UILabel CountLabel;
	public UILabel MaxCountLabel;
	public UILabel TuneLabel;
	public UISlider CountSlider;
	public UIImageButton SellButton;

	private Gem gem;
	private Action<int> onConfirm;
	private int count;

	/// <summary>
	/// Values below zero or above the stack's amount are ignored.
	/// </summary>
	public int Count
	{
		get { return count; }
		set
		{
			if (gem != null && value >= 0 && value <= gem.amount)
			{
				count = value;
				UpdateCount();
			}
		}
	}

	public void Show(Gem gem, Action<int> onConfirm)
	{
		this.gem = gem;
		this.onConfirm = onConfirm;

		if (GemNameLabel != null)
			GemNameLabel.text = gem.gemName ?? gem.name ?? string.Empty;
		if (MaxCountLabel != null)
			MaxCountLabel.text = string.Format("/{0}", gem.amount);

		Count = 1;
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
		onConfirm = null;
	}

	private void UpdateCount()
	{
		if (CountLabel != null)
			CountLabel.text = count.ToString();
		if (CountSlider != null && gem.amount > 0)
			CountSlider.sliderValue = (float)count / (float)gem.amount;
		if (TuneLabel != null)
			TuneLabel.text = count == 0 ? "0" : string.Format("+{0:N0}", SellPricePerGem * count);
		if (SellButton != null)
			SellButton.isEnabled = count > 0;
	}

	private void OnClickDec()
	{
		Count--;
	}

	private void OnClickInc()
	{
		Count++;
	}

	private void OnSliderChange()
	{
		// The slider maps 0..1 onto 0..amount, e.g. amount 7 at 0.5 gives 4.
		Count = Mathf.RoundToInt(CountSlider.sliderValue * gem.amount);
	}

	private void OnClickSell()
	{
		if (count <= 0)
		{
			return;
		}

		// The action is kept before Hide clears it; Count stays readable after the popup closes.
		Action<int> action = onConfirm;
		Hide();
		if (action != null)
		{
			action(count);
		}
	}

	private void OnClickCancel()
	{
		Hide();
	}

	private void OnBackButtonPressed()
	{
		Hide();
	}
}
