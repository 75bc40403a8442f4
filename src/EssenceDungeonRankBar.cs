using System;
using UnityEngine;
using Zenrilin.Model;

/// <summary>
/// One row of the essence dungeon ranking: rank, name, level, clear time, score and the revive
/// star. Setting RankInfo fills the row.
/// </summary>
public class EssenceDungeonRankBar : MonoBehaviour
{
	public class EssenceDungeonRankInfo
	{
		public string nickname;
		public int rank;
		public double timeInSecond;
		public int score;
		public short level;
		public int reviveCount;
		public RankType myRankType;
		/// <summary>
		/// 0 on the player's own bar; the record opens the friend info for other players only.
		/// </summary>
		public int playerNo;
	}

	public UILabel rankLabel;
	public UILabel nameLabel;
	public UILabel levelLabel;
	public UILabel timeLabel;
	public UILabel scoreLabel;
	public UISprite starSprite;

	EssenceDungeonRankInfo rankInfo;

	public EssenceDungeonRankInfo RankInfo
	{
		get { return rankInfo; }
		set
		{
			rankInfo = value;
			if (rankInfo == null)
			{
				return;
			}

			if (rankLabel != null)
				rankLabel.text = rankInfo.rank > 0 ? rankInfo.rank.ToString() + Localization.Localize("RANK") : "-";
			if (nameLabel != null)
				nameLabel.text = rankInfo.nickname;
			if (levelLabel != null)
				levelLabel.text = rankInfo.level.ToString();
			if (timeLabel != null)
			{
				// e.g. 83.5 seconds reads 01:23.50
				TimeSpan time = TimeSpan.FromSeconds(rankInfo.timeInSecond);
				timeLabel.text = string.Format("{0:00}:{1:00}.{2:00}", (int)time.TotalMinutes, time.Seconds, time.Milliseconds / 10);
			}
			if (scoreLabel != null)
				scoreLabel.text = rankInfo.score.ToString("N0");
			if (starSprite != null)
			{
				// Star sprites exist for revive counts 1 to 5, as on the championship bar.
				bool star = rankInfo.reviveCount > 0 && rankInfo.reviveCount < 6;
				if (star)
					starSprite.spriteName = "icon_card_s_star_" + rankInfo.reviveCount;
				starSprite.gameObject.SetActive(star);
			}
		}
	}
}
