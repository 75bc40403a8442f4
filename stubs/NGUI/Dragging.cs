// Stand-in for NGUI 2.6's UIDraggablePanel, UIDragPanelContents, UIDragCamera and
// UIDraggableCamera. UIDraggablePanel moves its transform and shifts its panel's clip area the
// other way, so the contents scroll under a clip area that stays put. onDragFinishedWithSpeed is
// the game's local addition: called on release with the last drag step.
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
    public delegate void OnDragFinishedWithSpeed(Vector3 speed);

    /// <summary>Which axes a drag moves (1) or ignores (0).</summary>
    public Vector3 scale = new Vector3(1f, 1f, 0f);
    public float momentumAmount = 35f;
    /// <summary>Where ResetPosition puts the view over the contents: (0,0) top-left, (1,1) bottom-right.</summary>
    public Vector2 relativePositionOnReset = Vector2.zero;
    public OnDragFinishedWithSpeed onDragFinishedWithSpeed;

    Vector3 mMomentum = Vector3.zero;

    public UIPanel panel
    {
        get { return GetComponent<UIPanel>(); }
    }

    public Vector3 currentMomentum
    {
        get { return mMomentum; }
        set { mMomentum = value; }
    }

    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        UIPanel p = panel;
        if (p != null)
        {
            Vector4 clip = p.clipRange;
            clip.x -= relative.x;
            clip.y -= relative.y;
            p.clipRange = clip;
        }
    }

    /// <summary>Moves by a world-space offset.</summary>
    public void MoveAbsolute(Vector3 absolute)
    {
        Vector3 a = transform.InverseTransformPoint(absolute);
        Vector3 b = transform.InverseTransformPoint(Vector3.zero);
        MoveRelative(a - b);
    }

    public void DisableSpring()
    {
        SpringPanel sp = GetComponent<SpringPanel>();
        if (sp != null)
            sp.enabled = false;
    }

    /// <summary>
    /// Stops any motion and scrolls so the clip area sits at relativePositionOnReset over the
    /// contents' bounds, on the axes the panel can move along.
    /// </summary>
    public void ResetPosition()
    {
        DisableSpring();
        mMomentum = Vector3.zero;

        UIPanel p = panel;
        if (p == null)
            return;
        Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform);
        Vector4 clip = p.clipRange;
        float left = Mathf.Lerp(b.min.x, b.max.x - clip.z, relativePositionOnReset.x);
        float top = Mathf.Lerp(b.max.y, b.min.y + clip.w, relativePositionOnReset.y);
        float dx = (scale.x != 0f) ? (left + clip.z * 0.5f) - clip.x : 0f;
        float dy = (scale.y != 0f) ? (top - clip.w * 0.5f) - clip.y : 0f;
        MoveRelative(new Vector3(-dx, -dy, 0f));
    }

    /// <summary>Start (true) or end (false) of a drag, forwarded by UIDragPanelContents.</summary>
    public void Press(bool pressed)
    {
        if (pressed)
        {
            DisableSpring();
            mMomentum = Vector3.zero;
        }
        else if (onDragFinishedWithSpeed != null)
        {
            onDragFinishedWithSpeed(mMomentum);
        }
    }

    /// <summary>One drag step, in the panel's parent space, masked by scale.</summary>
    public void Drag(Vector2 delta)
    {
        Vector3 offset = Vector3.Scale(new Vector3(delta.x, delta.y, 0f), scale);
        mMomentum = offset;
        MoveRelative(offset);
    }
}

public class UIDragPanelContents : MonoBehaviour
{
    public UIDraggablePanel draggablePanel;

    void OnPress(bool pressed)
    {
        if (enabled && draggablePanel != null)
            draggablePanel.Press(pressed);
    }

    void OnDrag(Vector2 delta)
    {
        if (enabled && draggablePanel != null)
            draggablePanel.Drag(delta);
    }
}

public class UIDraggableCamera : MonoBehaviour
{
}

public class UIDragCamera : MonoBehaviour
{
    public UIDraggableCamera draggableCamera;
}
