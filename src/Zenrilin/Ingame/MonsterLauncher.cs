/*
 * Spawns the next monster as a MissileScript in "NextMonster" mode at the launcher's position, and
 * it then flies onto the current monster. Its rotation and scale depend on the type of
 * ingameManager. A uniqueType of 1 or 2 tints the body and tail sprites, and any other value keeps
 * the prefab colours.
 */
using UnityEngine;
using Zenrilin.Ingame;
using Zenrilin.Model;

namespace Zenrilin.Ingame
{
	public class MonsterLauncher : MonoBehaviour {
		
		public CombatPlayManager ingameManager;
		
		public GameObject target;
		public float x;
		public float y;
		public float z;
		
		GameObject camera3D;
		
		void Start () {
			camera3D = GameObject.FindWithTag("3DCamera");
			
		}
		
		void Update () {
			
		}
		
		public void NewMonsterPop(int uniqueType)
		{
			GameObject missile;

			// Under IngameManager the spawn copies monster2D's rotation. Other managers use the
			// launcher's rotation and shrink x and y to 70%, keeping z, so a scale of 1 becomes
			// 0.7.
			if (ingameManager is IngameManager)
				missile= (GameObject) GameObject.Instantiate(ingameManager.nextMonsterPrefab,base.gameObject.transform.position,ingameManager.monster2D.transform.rotation);
			else{
				missile = (GameObject) GameObject.Instantiate(ingameManager.nextMonsterPrefab,base.gameObject.transform.position,
				                                                       base.gameObject.transform.rotation);
				missile.transform.localScale = new Vector3(missile.transform.localScale.x*0.7f, 
				                                                 missile.transform.localScale.y*0.7f,
				                                                 missile.transform.localScale.z);
			}
			// Called before the spawn's Start, so its target is set when Start loads the break
			// prefabs.
			missile.GetComponent<MissileScript>().SetTarget("NextMonster");
			if (uniqueType == 1)
			{
				//노란색
				missile.transform.FindChild("Monster2DAni").GetComponent<tk2dSprite>().color = new Color(255f/255,226f/255, 60f/255);
				// The channel values are divided by 255 to fit Color's 0–1 range.
				missile.transform.FindChild("TailAnimation").GetComponent<tk2dSprite>().color = new Color(255f/255,217f/255, 0f/255);
			}
			else if (uniqueType == 2)
			{
				//파란색
				missile.transform.FindChild("Monster2DAni").GetComponent<tk2dSprite>().color = new Color(133f/255,1f, 240f/255);
				missile.transform.FindChild("TailAnimation").GetComponent<tk2dSprite>().color = new Color(0f/255,255f/255,224f/255);
			}
			
		}
	}
}
