/*
 * Spawns skill projectiles near the 3D camera and tracks them until removed. Start waits frame by
 * frame until the IngameManager reached through Target's MonsterMoveManager has a skill bundle,
 * then loads the missile and ice ball prefabs from it and creates the bullets list that Fire and
 * RemoveMissiles depend on. Update keeps the spawn point at a fixed x, y, z offset from the
 * camera.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;
 
using LitJson;

using Zenrilin.Model;
using Zenrilin.Ingame;
   
namespace Zenrilin.Ingame
{
	public class MissileManager : MonoBehaviour {

		public GameObject Target;
		
		public GameObject FireBallPrefab;
		public GameObject missilePrefab;
		public GameObject iceBallPrefab;
		
		GameObject camera3D;

		public float x;
		public float y;
		public float z;

		public List<GameObject> bullets;
		
		IEnumerator Start () {
			camera3D = GameObject.FindWithTag("3DCamera");
			while(Target.GetComponent<MonsterMoveManager>().ingameManager.bundleSkill == null)
			{
				yield return null;
			}
			missilePrefab = (GameObject)Target.GetComponent<MonsterMoveManager>().ingameManager.bundleSkill.Load("EssenceMissile", typeof(GameObject));
			iceBallPrefab = (GameObject)Target.GetComponent<MonsterMoveManager>().ingameManager.bundleSkill.Load("IceBall", typeof(GameObject));
			bullets = new List<GameObject>();
		}
		
	
		// Update is called once per frame
		void Update () {
			gameObject.transform.position = camera3D.transform.position + new Vector3(x, y, z);
		}

		/// <summary>
		/// Instantiates a projectile for one of three names and passes it the skill; any other name
		/// spawns nothing. Missiles and ice balls are scaled down to 0.01.
		/// </summary>
		public void Fire(string bulletName, ISkill skill)
		{
			if(bulletName == "Missile")
			{
				bullets.Add((GameObject)Instantiate(missilePrefab, gameObject.transform.position, new Quaternion(0, 0, 0, 0)));
				bullets[bullets.Count-1].transform.localScale = new Vector3(0.01f, 0.01f, 1);
				bullets[bullets.Count-1].transform.localRotation = new Quaternion(0, 0, 0, 0);
				bullets[bullets.Count-1].GetComponent<MissileScript>().SetTarget("EssenceMissile", skill);
			}
			
			if(bulletName == "FireBall")
			{
				bullets.Add((GameObject)Instantiate(FireBallPrefab, gameObject.transform.position, new Quaternion(0, 0, 0, 0)));
				bullets[bullets.Count-1].transform.localRotation = new Quaternion(0, 0, 0, 0);
				bullets[bullets.Count-1].GetComponent<MissileScript>().SetTarget("FireBall", skill);
			}
			
			
			
			if(bulletName == "IceBall")
			{
				bullets.Add((GameObject)Instantiate(iceBallPrefab, gameObject.transform.position, new Quaternion(0, 0, 0, 0)));
				bullets[bullets.Count-1].transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
				bullets[bullets.Count-1].transform.localRotation = new Quaternion(0, 0, 0, 0);
				bullets[bullets.Count-1].GetComponent<MissileScript>().SetTarget("IceBall", skill);
			}
		}
		
		/// <summary>
		/// Destroys every tracked projectile, then empties the list.
		/// </summary>
		public void RemoveMissiles()
		{
			for(var i = 0; i < bullets.Count; i++)
			{
				Destroy(bullets[i]);
			}
			bullets.Clear();
			
		}
	}
}
