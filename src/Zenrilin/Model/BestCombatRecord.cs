namespace Zenrilin.Model
{
	/// <summary>
	/// 신기록 정보. 서버에서 모델 가져올 때 사용.
	/// </summary>
	public class BestCombatRecord
	{
		/// <summary>
		/// Held as a short, so values above 32767 cannot be stored.
		/// </summary>
		public short stageNum;
		public int playerNum;
		public string nickname;
		public int bestScore;
	}
}
