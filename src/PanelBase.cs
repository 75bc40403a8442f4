using UnityEngine;
using Zenrilin.Model;

/// <summary>
/// Base of every screen. SceneManager finds a panel by name, sets SceneManager on it and then
/// calls Show, Hide(false) when another panel is pushed over it, Hide(true) when it is left with
/// GoBack, and Restore when it becomes the current panel again.
/// </summary>
public class PanelBase : MonoBehaviour
{
	/// <summary>
	/// Set by SceneManager before the first Show; coroutines started in Start wait for it.
	/// </summary>
	[HideInInspector]
	public SceneManager SceneManager;

	/// <summary>
	/// What the common header shows while this panel is current. OnPanelChanged turns HelpVisible
	/// on or off in it, and Show and Restore hand it to the header.
	/// </summary>
	public CommonHeader.HeaderOptions HeaderOptions = new CommonHeader.HeaderOptions();

	/// <summary>
	/// Activates the panel, which also starts the open animations and tweens on it, and puts the
	/// panel's header options on the header.
	/// </summary>
	public virtual void Show(params object[] param)
	{
		gameObject.SetActive(true);
		ApplyHeaderOptions();
	}

	/// <summary>
	/// Shows the panel again without initialising it. The parameter is the result handed back by
	/// the panel that was closed with GoBack.
	/// </summary>
	public virtual void Restore(object param = null)
	{
		gameObject.SetActive(true);
		ApplyHeaderOptions();
	}

	/// <summary>
	/// Deactivates the panel. onGoBack is true when the panel is left with GoBack and false when
	/// another panel is shown over it.
	/// </summary>
	public virtual void Hide(bool onGoBack)
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Called on the current panel and on every panel in the history when the inventory changed.
	/// </summary>
	public virtual void OnSyncInventoryData(ResultModifyContainer data)
	{
	}

	/// <summary>
	/// The back key does what the header's back button does; without a header it goes back.
	/// </summary>
	public virtual void OnBackButtonPressed()
	{
		if (SceneManager == null)
		{
			return;
		}

		if (SceneManager.HeaderPanel != null && SceneManager.HeaderPanel.BackAction != null)
		{
			SceneManager.HeaderPanel.BackAction();
		}
		else
		{
			SceneManager.GoBack();
		}
	}

	void ApplyHeaderOptions()
	{
		if (SceneManager != null && SceneManager.HeaderPanel != null)
		{
			SceneManager.HeaderPanel.Options = HeaderOptions;
		}
	}
}
