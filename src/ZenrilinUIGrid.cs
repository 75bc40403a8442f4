using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A grid whose cells are centred on the grid's origin: each line of cells is laid out as in
/// UIGrid and then shifted so the line is centred horizontally. Used for rows that change length
/// at run time, such as the letters of a banner or the deck indicator dots.
/// </summary>
public class ZenrilinUIGrid : UIGrid
{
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

		int perLine = maxPerLine > 0 ? maxPerLine : Mathf.Max(children.Count, 1);

		for (int i = 0; i < children.Count; ++i)
		{
			int line = i / perLine;
			int cell = i % perLine;
			// The last line may be shorter; it is centred on its own length.
			int cellsInLine = Mathf.Min(perLine, children.Count - line * perLine);
			float offset = -(cellsInLine - 1) * cellWidth * 0.5f;

			Transform t = children[i];
			float z = t.localPosition.z;
			t.localPosition = (arrangement == Arrangement.Horizontal)
				? new Vector3(offset + cellWidth * cell, -cellHeight * line, z)
				: new Vector3(cellWidth * line, -offset - cellHeight * cell, z);
		}
	}
}
