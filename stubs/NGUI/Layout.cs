// Stand-in for NGUI 2.6's UIGrid and UITable: they lay their active children out when
// Reposition() is called, on Start, and on the next Update after repositionNow is set.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Arrangement
    {
        Horizontal,
        Vertical,
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    public int maxPerLine = 0;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool repositionNow = false;
    public bool sorted = false;

    void Start()
    {
        Reposition();
    }

    void Update()
    {
        if (repositionNow)
        {
            repositionNow = false;
            Reposition();
        }
    }

    /// <summary>
    /// Children go into cells of cellWidth x cellHeight from the grid's origin, rightwards and
    /// downwards; a line holds maxPerLine cells (0: no limit). Vertical arrangement fills columns
    /// instead of rows. With sorted, children are ordered by name. z is kept.
    /// </summary>
    public virtual void Reposition()
    {
        List<Transform> children = UILayout.ActiveChildren(transform, sorted);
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

public class UITable : MonoBehaviour
{
    public int columns = 0;
    public Vector2 padding = Vector2.zero;
    public bool repositionNow = false;
    public bool sorted = false;

    void Start()
    {
        Reposition();
    }

    void Update()
    {
        if (repositionNow)
        {
            repositionNow = false;
            Reposition();
        }
    }

    /// <summary>
    /// Children are placed by the size of their widgets, left to right and then downwards, one
    /// after the other with padding around each; a row holds columns children (0: no limit).
    /// With sorted, children are ordered by name. z is kept.
    /// </summary>
    public void Reposition()
    {
        List<Transform> children = UILayout.ActiveChildren(transform, sorted);
        float x = 0f;
        float y = 0f;
        float rowHeight = 0f;
        int column = 0;
        foreach (Transform t in children)
        {
            Bounds b = NGUIMath.CalculateRelativeWidgetBounds(t);
            Vector3 min = Vector3.Scale(b.min, t.localScale);
            Vector3 max = Vector3.Scale(b.max, t.localScale);
            t.localPosition = new Vector3(x + padding.x - min.x, y - padding.y - max.y, t.localPosition.z);

            x += (max.x - min.x) + padding.x * 2f;
            rowHeight = Mathf.Max(rowHeight, (max.y - min.y) + padding.y * 2f);
            if (++column >= columns && columns > 0)
            {
                column = 0;
                x = 0f;
                y -= rowHeight;
                rowHeight = 0f;
            }
        }
    }
}

static class UILayout
{
    public static List<Transform> ActiveChildren(Transform parent, bool sortByName)
    {
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < parent.childCount; ++i)
        {
            Transform t = parent.GetChild(i);
            if (t.gameObject.activeSelf)
                list.Add(t);
        }
        if (sortByName)
            list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        return list;
    }
}
