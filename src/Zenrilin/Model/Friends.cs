namespace Zenrilin.Model
{
	/// <summary>
	/// One friend relation and its pending state.
	/// </summary>
	public class Friends
	{
		public int playerNum; //수신 or 발신 player num
		public int requestNum; //자신의 player num
		public int pend; //pending status(수락 대기중, 수락)
		public long leftTime;
		public string nickname; 
		public long createDtm;
		public long updateDtm;
		public bool recommend; //공개, 비공개user
		public int reviveCount;
		public FriendStatus status;
	}
}
