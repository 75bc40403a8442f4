/*
 * A recommended player's number, nickname, update time, revive count and search type.
 */
namespace Zenrilin.Model
{
	public class FriendRecommends {
		public int playerNum;
		public string nickname;
		public long updateDtm;
		public bool recommend;
		public int reviveCount;
		public FriendSearchType searchType;
	}
}
