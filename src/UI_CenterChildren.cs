using UnityEngine;

/// <summary>
/// Keeps its children centred horizontally on this object: after repositionNow is set, the
/// children are shifted so the box around their widgets is centred on the origin. It runs in
/// LateUpdate, after a table or grid among the children has laid itself out in Update.
/// </summary>
public class UI_CenterChildren : MonoBehaviour
{
	public bool repositionNow = false;

	void LateUpdate()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	void Reposition()
	{
		Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(transform);
		float shift = -bounds.center.x;

		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform child = transform.GetChild(i);
			Vector3 pos = child.localPosition;
			pos.x += shift;
			child.localPosition = pos;
		}
	}
}
