using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A grid laid out as UIGrid in an order its owner chooses: SortAction gets the active children
/// and sorts the list before the cells are filled.
/// </summary>
public class SortedGrid : UIGrid
{
	[NonSerialized]
	public Action<List<Transform>> SortAction;

	public override void Reposition()
	{
		List<Transform> children = new List<Transform>();
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			if (t.gameObject.activeSelf)
				children.Add(t);
		}

		if (SortAction != null)
			SortAction(children);
		else if (sorted)
			children.Sort((a, b) => string.CompareOrdinal(a.name, b.name));

		int x = 0;
		int y = 0;
		foreach (Transform t in children)
		{
			float z = t.localPosition.z;
			t.localPosition = (arrangement == Arrangement.Horizontal)
				? new Vector3(cellWidth * x, -cellHeight * y, z)
				: new Vector3(cellWidth * y, -cellHeight * x, z);

			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}
}
