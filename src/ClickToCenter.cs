using UnityEngine;

public class ClickToCenter : MonoBehaviour {
	
	public SpringPanel.OnFinished onFinished;

	public float springStrength = 8.0f;
	
	private UIDraggablePanel mDrag;
	private GameObject mCenteredObject;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void OnClick()
	{
		OnClick(0);
	}

	/// <summary>
	/// deltaX shifts the target horizontally, so the item can settle off-centre.
	/// </summary>
	public void OnClick(float deltaX)
	{
		if (mDrag == null)
		{
			// Auto-locate the panel responsible for this object
			mDrag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);


			if (mDrag == null)
			{
				Debug.LogWarning(GetType() + " requires " + typeof(UIDraggablePanel) + " on a parent object in order to work", this);
				enabled = false;
				return;
			}
		}
		
		// Figure out the difference between the chosen child and the panel's local position
		if (mDrag.panel == null)
			return;
		Vector2 offset = mDrag.panel.clipRange;
		Transform pt = mDrag.panel.cachedTransform;
		
		// Calculate the position we want to be centered on
		Vector3 center = pt.localPosition;
		center.x += offset.x + deltaX;
		center.y += offset.y;
		center = pt.parent.TransformPoint(center);
		
		// Momentum is cleared so leftover drag motion does not fight the spring.
		mDrag.currentMomentum = Vector3.zero;
		mCenteredObject = gameObject;
		
		Vector3 delta = pt.InverseTransformPoint(transform.position);
		Vector3 destination = pt.InverseTransformPoint(center);
		Vector3 vector3 = delta - destination;
		
		// Axes the panel cannot scroll are left untouched.
		if (mDrag.scale.x == 0f)
			vector3.x = 0f;
		
		if (mDrag.scale.y == 0f)
			vector3.y = 0f;
		
		if (mDrag.scale.z == 0f)
			vector3.z = 0f;
		
		// Moving the panel by the opposite of the item's offset brings the item to the target
		// point.
		Vector3 to = pt.localPosition - vector3;

		// Spring the panel to this calculated position
		SpringPanel.Begin(mDrag.gameObject, to, springStrength).onFinished = onFinished;
	}
}
