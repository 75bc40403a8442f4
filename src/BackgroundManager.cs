/*
 * Keeps only the background whose tier matches the player's tier and destroys the rest. Tier 0 is
 * used when there is no player or the tutorial is unfinished. If no entry matches, no background
 * remains.
 */
using System;
using UnityEngine;
using Zenrilin.Util;

public class BackgroundManager : MonoBehaviour {
	[Serializable]
	public class Background {
		public int tier;
		public GameObject bg;
	}

	public Background[] backgrounds;
	private int playerTier;

	private void Awake()
	{
		var player = SessionUtil.FindPlayer();
		playerTier = player == null ? 0 : player.tier;
		if (player != null && player.tutorialStatus != Zenrilin.Model.TutorialStatus.COMPLETE) {
			playerTier = 0;
		}
		foreach (var bg in backgrounds) {
			NGUITools.SetActive (bg.bg, bg.tier == playerTier);
			if(bg.tier != playerTier)
				NGUITools.Destroy(bg.bg);
		}
	}

	private void OnClickUpgrade()
	{
		if(SceneManager.Instance != null) {
			SceneManager.Instance.GoToScene("myinfo", null);
		}
	}
}
