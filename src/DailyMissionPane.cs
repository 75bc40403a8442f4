using System;
using UnityEngine;
using Zenrilin.Model;

/// <summary>
/// One row of the daily mission list. A tap on the row opens its detail part (closing the
/// others through the panel), and the button in the detail takes or cancels the mission. Every
/// change of size asks the panel's table to reposition.
/// </summary>
public class DailyMissionPane : MonoBehaviour
{
	public UILabel nameLabel;
	public UILabel descriptionLabel;
	public UILabel pointLabel;
	public UILabel countLabel;
	public GameObject detail;
	public UIImageButton missionButton;

	[HideInInspector]
	public PlayerDailyMission mission;
	[HideInInspector]
	public DailyMissionPanel.TopInformation topInformation;
	/// <summary>
	/// Whether the mission can be taken (or, while it runs, cancelled).
	/// </summary>
	[HideInInspector]
	public bool isEnable;
	[HideInInspector]
	public bool isOpened;

	public event EventHandler OnReposition;
	public event EventHandler OnClickMissionButton;
	public event EventHandler OnClickPane;

	void Start()
	{
		if (mission != null)
		{
			if (nameLabel != null)
				nameLabel.text = mission.name;
			if (descriptionLabel != null)
				descriptionLabel.text = mission.description;
			if (pointLabel != null)
				pointLabel.text = mission.rewardPoint.ToString();
			if (countLabel != null)
				countLabel.text = string.Format("{0}/{1}", mission.clearCount, mission.performCount);
		}

		if (missionButton != null)
		{
			missionButton.isEnabled = isEnable;
		}

		SetOpened(isOpened);
	}

	public void ClosePane()
	{
		if (isOpened)
		{
			SetOpened(false);
		}
	}

	void SetOpened(bool open)
	{
		isOpened = open;

		if (detail != null)
		{
			detail.SetActive(open);
		}

		if (OnReposition != null)
		{
			OnReposition(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// A tap on the row opens it; only a usable, unfinished mission opens.
	/// </summary>
	void OnClick()
	{
		if (!isEnable || isOpened || mission == null || mission.status == MissionStatus.COMPLETE)
		{
			return;
		}

		SetOpened(true);

		if (OnClickPane != null)
		{
			OnClickPane(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Sent by the take / cancel button in the detail part.
	/// </summary>
	void OnClickButton()
	{
		if (OnClickMissionButton != null)
		{
			OnClickMissionButton(this, EventArgs.Empty);
		}
	}
}
