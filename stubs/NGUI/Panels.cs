// Stand-in for NGUI 2.6's UIPanel, UIRoot, UIAnchor, UICamera and UIScrollBar.
// UIPanel keeps its clip area (center x, y and size z, w in the panel's local space).
// UICamera holds the game's local addition enableNotiy: while false, UI input is meant to be
// blocked; whoever delivers clicks (the host) reads it.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    Vector4 mClipRange = Vector4.zero;

    public Vector4 clipRange
    {
        get { return mClipRange; }
        set { mClipRange = value; }
    }

    public Transform cachedTransform
    {
        get { return transform; }
    }
}

public class UIRoot : MonoBehaviour
{
}

public class UIAnchor : MonoBehaviour
{
    public Camera uiCamera;
}

public class UICamera : MonoBehaviour
{
    public static bool enableNotiy = true;
}

public class UIScrollBar : MonoBehaviour
{
}
