/*
 * One feed entry naming the player, monster, stage or achievement involved, its type, the scenes
 * that check and show it, and a comment.
 */
namespace Zenrilin.Model
{
	public class Feeds {
		public int feedListNum;
		public int feedDetailNum;
		public int playerNum;
		public int monsterNum;
		public int themeNum;
		public int stageNum;
		public int achievementNum;
		public int achievementLevel;
		public string feedType; //WIN, COMPLETE, GET
		public string checkScene;
		public string showScene;
		public bool friends;
		public string comment;
		public object created;
		public SceneType sceneType;//Scene
	}
}
