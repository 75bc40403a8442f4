using UnityEngine;
using Zenrilin.Model;

public class TestScene : PanelBase
{
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	/// <summary>
	/// Shows a daily mission popup built from a hand-made mission with only its name set.
	/// </summary>
	public override void Show (params object[] param)
	{
		base.Show (param);
		
		PlayerDailyMission daily = new PlayerDailyMission();
		daily.name = "123";
		SceneManager.AchievementPopup.ShowDailyMissionPopup(daily);
	}
}
