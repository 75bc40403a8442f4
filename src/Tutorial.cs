using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the scripted tutorial overlays (Tutorial_01_Main … Tutorial_04_Theme). A subclass
/// overrides Play, calls base.Play and then runs its steps, showing dialog text with PlayDialog.
/// OnFinishTutorial is raised when the overlay goes away, so the screen under it allows
/// back-to-exit again.
/// </summary>
public abstract class Tutorial : MonoBehaviour
{
	public event EventHandler OnFinishTutorial;

	/// <summary>
	/// Set by the click handlers; PlayDialog waits for it to move to the next line.
	/// </summary>
	protected bool pressed = false;

	/// <summary>
	/// While true, Play puts the header back at its normal depth so the overlay covers it. A
	/// subclass clears it before base.Play to keep the header as it is.
	/// </summary>
	protected bool resetHeader = true;

	bool finished = false;

	public virtual void Play()
	{
		if (resetHeader && SceneManager.Instance != null)
		{
			SceneManager.Instance.ResetHeaderPosition();
		}
	}

	/// <summary>
	/// Shows the layer and each line of the dialog (a localization key) in turn, waiting for a
	/// press between lines. With waitLastLine true it also waits after the last line and then
	/// hides the layer; with false it returns as soon as the last line shows and leaves the layer
	/// up, so a button shown with it can be pressed.
	/// </summary>
	protected IEnumerator PlayDialog(GameObject layer, UILabel label, string[] dialog, bool waitLastLine = true)
	{
		layer.SetActive(true);

		for (int i = 0; i < dialog.Length; i++)
		{
			label.text = Localization.Localize(dialog[i]);
			pressed = false;

			if (i == dialog.Length - 1 && !waitLastLine)
			{
				yield break;
			}

			while (!pressed)
			{
				yield return null;
			}
		}

		pressed = false;
		layer.SetActive(false);
	}

	/// <summary>
	/// NGUI sends OnClick to the overlay when it is tapped; the tap moves the dialog on.
	/// </summary>
	void OnClick()
	{
		pressed = true;
	}

	void OnDisable()
	{
		Finish();
	}

	void OnDestroy()
	{
		Finish();
	}

	void Finish()
	{
		if (finished)
		{
			return;
		}
		finished = true;

		if (OnFinishTutorial != null)
		{
			OnFinishTutorial(this, EventArgs.Empty);
		}
	}
}
