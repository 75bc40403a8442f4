/*
 * Flies a player missile from a pad's screen position to the monster in 0.5 s, then applies damage
 * through the monster's ingameManager. Each Fire method places the missile at the 3D camera's near
 * plane and activates it. Reset clears particles and hides it, and Pause holds it in place.
 */
using UnityEngine;

public class PlayerMissile : MonoBehaviour {
	private float progressTime;
	private float destTime = 0.5f;
	private bool fired;
	private bool pause;
	private bool isCritical;
	private bool isTutorial;
	private GameObject target;
	
	void Start () {
		// The target is found once. Start runs before the first Update, so it is set before any
		// flight step.
		target = GameObject.FindWithTag("monster");
	}
	
	void Update () {
		
		if(!pause)
		{
		if (fired) {
			progressTime += Time.deltaTime;
			if (progressTime<destTime)
			{
				// Closing deltaTime/(time left) of the gap each frame lands the missile at
				// destTime. Example: 0.1 s left and a 0.02 s frame close 20% of the gap.
				base.gameObject.transform.position = Vector3.Slerp(base.gameObject.transform.position, target.transform.position, Time.deltaTime / (destTime - progressTime));
			}
			else {
				// Damage is applied once, on the first frame past destTime. The tutorial deals
				// 7000..8999, because the integer Random.Range excludes its upper bound.
				if(isTutorial)
					target.GetComponent<MonsterMoveManager>().ingameManager.TutorialDamageToEnemy(Random.Range(7000,9000));
				else
					target.GetComponent<MonsterMoveManager>().ingameManager.DamageToEnemy(isCritical);	
				
				Reset();
				}
			}
		}
	}
	
	public void FireFromPadPosition(Vector3 sPos, bool isCrit){
		progressTime = 0f;
		// The screen point is turned into world space at near-plane depth, so the missile starts
		// just in front of the camera.
		base.gameObject.transform.position = GameObject.FindWithTag("3DCamera").GetComponent<Camera>().ScreenToWorldPoint(
			new Vector3(sPos.x,sPos.y, GameObject.FindWithTag("3DCamera").GetComponent<Camera>().nearClipPlane ));
		fired = true;
		isCritical = isCrit;
		gameObject.SetActive(true);
	}
	
	public void FireFromPadPositionTutorial(Vector3 sPos)
	{
		progressTime = 0f;
		base.gameObject.transform.position = GameObject.FindWithTag("3DCamera").GetComponent<Camera>().ScreenToWorldPoint(
			new Vector3(sPos.x,sPos.y, GameObject.FindWithTag("3DCamera").GetComponent<Camera>().nearClipPlane ));
		fired = true;
		isCritical = false;
		isTutorial = true;
		gameObject.SetActive(true);
	}
	
	public void Reset(){
		base.gameObject.GetComponent<ParticleSystem>().Clear();
		fired = false;
		isCritical = false;
		gameObject.SetActive(false);
	}
	
	public void Pause(){
		pause = true;
	}
	
	public void Resume(){
		pause = false;
	}
}
