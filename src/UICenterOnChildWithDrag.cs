using UnityEngine;

/// <summary>
/// Attaching this script to a container will make it so the UIDraggablePanel will keep its contents centered on the specified object.
/// </summary>

[AddComponentMenu("Zenrilin/UI/Center On Child With Drag")]
public class UICenterOnChildWithDrag : MonoBehaviour
{
	/// <summary>
	/// Spring strength, if the spring is used.
	/// </summary>

	public float springStrength = 8f;

	public SpringPanel.OnFinished onFinished;

	// Draggable panel that's being observed
	UIDraggablePanel mDrag;
	GameObject mCenteredObject = null;

	/// <summary>
	/// Object on which the panel is currently centered on.
	/// </summary>

	public GameObject centeredObject {get {return mCenteredObject;} }

	/// <summary>
	/// Center the contents of the scroll view on the center-most child.
	/// </summary>

	void OnEnable() { Recenter(Vector3.zero); }

	/// <summary>
	/// Only drags ending while enabled recentre the list.
	/// </summary>
	void OnDragFinished(Vector3 speed) { if (enabled) Recenter(speed); }

	/// <summary>
	/// Recenter the draggable list on the center-most child.
	/// </summary>

	public void Recenter(Vector3 speed) 
	{
		// The parent panel is looked up once. If none is found, the component disables itself, so
		// it never searches again.
		if (mDrag == null)
		{
			mDrag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);

			if (mDrag == null)
			{
				Debug.LogWarning(GetType() + " requires " + typeof(UIDraggablePanel) + " on a parent object in order to work", this);
				enabled = false;
				return;
			}
			else 
                mDrag.onDragFinishedWithSpeed = new UIDraggablePanel.OnDragFinishedWithSpeed(OnDragFinished);
		}
        if (mDrag.panel == null) 
            return;

		// Calculate the panel's center in world coordinates
		Vector4 clip = mDrag.panel.clipRange;
		Transform dt = mDrag.panel.cachedTransform;
		Vector3 center = dt.localPosition;
		center.x += clip.x;
		center.y += clip.y;
		center = dt.parent.TransformPoint(center);

		// Offset this value by the momentum
		Vector3 pickingCenter = center - (mDrag.currentMomentum * (mDrag.momentumAmount * 0.1f));
		mDrag.currentMomentum = Vector3.zero;

		// Determine which child is closest to the pickingCenter
		float min = float.MaxValue;
		Transform closest = null;
		Transform trans = transform;

		// fixed pagesize
		UIGrid grid = GetComponent<UIGrid>();
		if(grid != null) {
			float speedVal = (grid.arrangement == UIGrid.Arrangement.Vertical) 
				? speed.y
				: speed.x;
			// One extra cell per started 6 units of speed, against the drag direction, e.g. speed
			// 13 gives ceil(2.17) = 3 cells back. Zero speed gives no shift.
			float pageUpDownAdjust = Mathf.Ceil( Mathf.Abs(speedVal / 6.0f) ) * (speedVal >= 0 ? -1 : 1);
		
			if(grid.arrangement == UIGrid.Arrangement.Vertical) {
				pickingCenter.y += pageUpDownAdjust * (dt.parent.TransformPoint(0, grid.cellHeight, 0) - dt.parent.TransformPoint(Vector3.zero)).y;
			}else {
				// The horizontal case uses the world-space X extent of cellWidth.
				pickingCenter.x += pageUpDownAdjust * (dt.parent.TransformPoint(grid.cellWidth, 0, 0) - dt.parent.TransformPoint(Vector3.zero)).x;
			}
		}// fixed pagesize - end

		for (int i = 0, imax = trans.childCount; i < imax; ++i)
		{	
			Transform await = trans.GetChild(i);
			float sqrDist = Vector3.SqrMagnitude(await.position - pickingCenter);
			
			if (sqrDist < min)
			{
				min = sqrDist;
				closest = await;
			}
		}

        if (closest != null) 
        {
            mCenteredObject = closest.gameObject;

            // Figure out the difference between the chosen child and the panel's center in local coordinates
            Vector3 cp = dt.InverseTransformPoint(closest.position);
            Vector3 cc = dt.InverseTransformPoint(center);
            Vector3 r = cp - cc;

            // Reset the scale values
            if (mDrag.scale.x == 0f) 
                r.x = 0f;
            if (mDrag.scale.y == 0f) 
                r.y = 0f;
            if (mDrag.scale.z == 0f) 
                r.z = 0f;

            // Spring into place
            SpringPanel.Begin(mDrag.gameObject, dt.localPosition - r, springStrength).onFinished = onFinished;
        }
        else 
            mCenteredObject = null;
	}
}
