using UnityEngine;

public class MissileSparkManager : MonoBehaviour {

	/// <summary>
	/// Seconds until the spark destroys itself, counted from Start.
	/// </summary>
	public float	removeTime = 2f;
	
	// Use this for initialization
	void Start () {
		GameObject.Destroy(gameObject, removeTime);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
