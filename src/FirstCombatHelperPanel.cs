using UnityEngine;

/// <summary>
/// The help overlay of the first combat. Each step is a child object that is switched on in
/// turn; CombatPlayManager turns on the third step when the combat help panel closes.
/// </summary>
public class FirstCombatHelperPanel : MonoBehaviour
{
	public GameObject[] Steps;
}
