using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A grid laid out as UIGrid, which can move its children to their new cells with a spring
/// instead of placing them at once (welvonor_SpringReposition), e.g. when the gem inventory is
/// re-sorted.
/// </summary>
public class UIZenrilinGrid : UIGrid
{
	/// <summary>
	/// When set, the next Reposition lets each child spring to its cell.
	/// </summary>
	public bool welvonor_SpringReposition = false;

	const float SpringStrength = 13f;

	public override void Reposition()
	{
		List<Transform> children = new List<Transform>();
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			if (t.gameObject.activeSelf)
				children.Add(t);
		}
		if (sorted)
			children.Sort((a, b) => string.CompareOrdinal(a.name, b.name));

		int x = 0;
		int y = 0;
		foreach (Transform t in children)
		{
			float z = t.localPosition.z;
			Vector3 pos = (arrangement == Arrangement.Horizontal)
				? new Vector3(cellWidth * x, -cellHeight * y, z)
				: new Vector3(cellWidth * y, -cellHeight * x, z);

			if (welvonor_SpringReposition)
			{
				SpringPosition.Begin(t.gameObject, pos, SpringStrength);
			}
			else
			{
				// A spring still running from an earlier move would pull the child away again.
				SpringPosition spring = t.GetComponent<SpringPosition>();
				if (spring != null)
					spring.enabled = false;
				t.localPosition = pos;
			}

			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}
}
