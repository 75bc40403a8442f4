using UnityEngine;

/// <summary>
/// The combo bonus label beside the combo gauge on the combat screen. CombatPlayManager holds it;
/// nothing is called on it.
/// </summary>
public class ComboBonusLabelScript : MonoBehaviour
{
}
