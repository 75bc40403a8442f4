using UnityEngine;

/// <summary>
/// Menu entry for the popup component; it has no behaviour of its own.
/// </summary>
[AddComponentMenu("Zenrilin/Popup/ChargeTunePopup")]
public class ChargeTunePopup : MonoBehaviour{

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	}

}
