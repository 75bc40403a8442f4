/*
 * Counts and lists for friends, pending, requested and deleted entries, plus recommender levels
 * and a recommend count.
 */
using System.Collections.Generic;

namespace Zenrilin.Model
{
	public class FriendsList
	{
		public int friendsCount;
		public int pendingCount;
		public int requestCount;
		public int deleteCount;
		public List<Friends> friendsList;
		public List<Friends> pendingList;
		public List<Friends> requestList;
		public List<Friends> deleteList;
		public List<int> recommenderLevelList;
		public int recommendCount;
		public long friendDeleteDtm;//프렌드 삭제를 할 수 있는 시간
		
	}
}
