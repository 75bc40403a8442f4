/*
 * Flies a monster missile in two legs: toward a waypoint from the monster's MonsterMoveManager,
 * then onto the world point under a target pad's screen position. SetTargetScreenPos arms it and
 * Update does nothing until then. Reset hides it once destTime has passed. Pause stops movement,
 * and AddTime shifts the timeline.
 */
using UnityEngine;

public class MonsterMissile : MonoBehaviour {
	
	private Pad targetPad;
	private TutorialPad targetPadTutorial;
	private Camera camera3D;
	public float destTime;
	public float progressTime; 
	
	private bool fired;
	
	private int wayPointIndex;
	private Vector3 wayPointPos;
	
	public bool pause;
	
	private Vector3 sToWPos;
	
	void Update () { 
		
		if(!pause)
		{
			if (fired) {
				if (targetPad !=null)
				{
					// The pad target is recomputed each frame, so a moving pad is still tracked.
					sToWPos = camera3D.ScreenToWorldPoint(
					new Vector3(targetPad.screenPos.x,targetPad.screenPos.y, camera3D.nearClipPlane ));
				}
				else if (targetPadTutorial!=null)
				{
					sToWPos = camera3D.ScreenToWorldPoint(
					new Vector3(targetPadTutorial.screenPos.x,targetPadTutorial.screenPos.y, camera3D.nearClipPlane ));
				}
				
				float lerpInterval = Vector3.Distance (
				base.gameObject.transform.position, wayPointPos);
				
				progressTime += Time.deltaTime;
				if (progressTime < destTime*0.8f)
				{
					// Speed is the distance left divided by the time left before the 80% mark.
					// Example: destTime 1, progressTime 0.5, deltaTime 0.02, distance 3 gives a
					// step of 0.02/0.3*3 = 0.2.
					base.gameObject.transform.Translate( (wayPointPos-base.gameObject.transform.position).normalized
									*Time.deltaTime / (destTime*0.8f - progressTime) * lerpInterval);
				}
				else 
				{
					// The fraction deltaTime/(time left) grows as the deadline nears, so the
					// missile reaches the pad at destTime.
					base.gameObject.transform.position = Vector3.Slerp(
						base.gameObject.transform.position, sToWPos, Time.deltaTime / (destTime - progressTime));	
				}
				
				if(progressTime > destTime ){
					Reset();
				}
			}
		}
	}
	
	/// <summary>
	/// pad must be a Pad or a TutorialPad, because any other type fails the TutorialPad cast.
	/// </summary>
	public void SetTargetScreenPos(int index,System.Object pad,float destTime){
		if(pad is Pad)
			this.targetPad = ((Pad)pad);
		else
			this.targetPadTutorial = ((TutorialPad)pad);
		
		this.wayPointIndex = index;
		// The waypoint position is read once here. index must be valid for missileWayPoint.
		this.wayPointPos = new Vector3(
			GameObject.FindWithTag("monster").GetComponent<MonsterMoveManager>().missileWayPoint[wayPointIndex].gameObject.transform.position.x,
			GameObject.FindWithTag("monster").GetComponent<MonsterMoveManager>().missileWayPoint[wayPointIndex].gameObject.transform.position.y,
			GameObject.FindWithTag("monster").GetComponent<MonsterMoveManager>().missileWayPoint[wayPointIndex].gameObject.transform.position.z);
		this.destTime = destTime;
		progressTime = 0f;
		
		// The camera is looked up only on the first fire and is reused after that.
		if (camera3D == null)
			camera3D = GameObject.FindWithTag("3DCamera").GetComponent<Camera>();
		
		fired = true;
		gameObject.SetActive(true);
	}
	
	public void Reset(){
		targetPad = null;
		targetPadTutorial = null;
		base.gameObject.GetComponent<ParticleSystem>().Clear();
		fired = false;
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Both values move together, so the time left is unchanged but the 80% switch point comes
	/// closer. Example: destTime 1 and progressTime 0.5 plus 0.5 gives 1.5 and 1.0, which leaves
	/// 0.2 s of waypoint flight instead of 0.3 s.
	/// </summary>
	public void AddTime(float val)
	{
		progressTime += val;
		destTime += val;
		
	}
	
	
	public void Pause(){
		pause = true;
	}
	
	public void Resume(){
		pause = false;
	}
}
