using UnityEngine;

/// <summary>
/// Gives the widget it sits on one colour while its owner is enabled and another while it is not,
/// e.g. the parts of a daily mission reward card that has been received.
/// </summary>
public class StateColor : MonoBehaviour
{
	public Color enableColor = Color.white;
	public Color disableColor = Color.gray;

	public void Enable(bool enable)
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null)
		{
			widget.color = enable ? enableColor : disableColor;
		}
	}
}
