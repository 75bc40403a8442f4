/*
 * Tab content whose isSelected flag also shows or hides its object.
 */
using UnityEngine;

public class InviteFriend : MonoBehaviour {
	private bool selected;

	public bool isSelected {
		get {
			return selected;
		}
		set {
			selected = value;
			gameObject.SetActive(selected);
		}
	}
}
