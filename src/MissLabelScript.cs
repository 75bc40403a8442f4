using UnityEngine;

/// <summary>
/// Label that rises at 0.2 units/s for 0.5 s, then hides and resets its timer so it can be reused.
/// </summary>
public class MissLabelScript : MonoBehaviour {
	
	Vector3 originPos;
	float liveTime = 0.5f;
	float speed = 0.2f;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if(liveTime > 0)
		{
			gameObject.transform.Translate(0, (Time.deltaTime * speed), 0);
			liveTime -= Time.deltaTime;
		}
		else
		{
			liveTime = 0.5f;
			gameObject.SetActive(false);
		}
	}
}
