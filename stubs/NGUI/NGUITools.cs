// Stand-in for NGUI 2.6's NGUITools and NGUIMath helpers used by the game.
using UnityEngine;

public static class NGUITools
{
    /// <summary>There is no audio output here, so no sound plays and no AudioSource is returned.</summary>
    public static AudioSource PlaySound(AudioClip clip)
    {
        return PlaySound(clip, 1f);
    }

    public static AudioSource PlaySound(AudioClip clip, float volume)
    {
        return null;
    }

    /// <summary>Random integer from min to max, both included.</summary>
    public static int RandomRange(int min, int max)
    {
        if (min == max)
            return min;
        return Random.Range(min, max + 1);
    }

    /// <summary>A new empty object under parent, at its origin with unit scale and the parent's layer.</summary>
    public static GameObject AddChild(GameObject parent)
    {
        GameObject go = new GameObject();
        Attach(parent, go);
        return go;
    }

    /// <summary>A copy of prefab under parent, at its origin with unit scale and the parent's layer.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab) as GameObject;
        Attach(parent, go);
        return go;
    }

    static void Attach(GameObject parent, GameObject go)
    {
        if (go == null || parent == null)
            return;
        Transform t = go.transform;
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        go.layer = parent.layer;
    }

    public static void SetActive(GameObject go, bool state)
    {
        if (go != null)
            go.SetActive(state);
    }

    public static bool GetActive(GameObject go)
    {
        return go != null && go.activeInHierarchy;
    }

    public static T FindInParents<T>(GameObject go) where T : Component
    {
        if (go == null)
            return null;
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            T comp = t.GetComponent<T>();
            if (comp != null)
                return comp;
        }
        return null;
    }

    public static T[] FindActive<T>() where T : Component
    {
        return Object.FindObjectsOfType<T>();
    }

    /// <summary>A destroyed object leaves its parent at once, so the parent's child list no longer holds it.</summary>
    public static void Destroy(Object obj)
    {
        if (obj == null)
            return;
        GameObject go = obj as GameObject;
        if (go != null)
            go.transform.parent = null;
        Object.Destroy(obj);
    }

    public static void DestroyImmediate(Object obj)
    {
        if (obj != null)
            Object.DestroyImmediate(obj);
    }
}

public static class NGUIMath
{
    /// <summary>
    /// The box, in root's local space, around every widget under root (root included). Each
    /// widget counts as the unit square around its own origin, so its size is its scale.
    /// </summary>
    public static Bounds CalculateRelativeWidgetBounds(Transform root)
    {
        UIWidget[] widgets = root.GetComponentsInChildren<UIWidget>(false);
        if (widgets.Length == 0)
            return new Bounds(Vector3.zero, Vector3.zero);

        bool first = true;
        Bounds bounds = new Bounds(Vector3.zero, Vector3.zero);
        foreach (UIWidget w in widgets)
        {
            Transform t = w.transform;
            for (int i = 0; i < 4; ++i)
            {
                Vector3 corner = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, 0f);
                Vector3 p = root.InverseTransformPoint(t.TransformPoint(corner));
                if (first)
                {
                    bounds = new Bounds(p, Vector3.zero);
                    first = false;
                }
                else
                {
                    bounds.Encapsulate(p);
                }
            }
        }
        return bounds;
    }
}
