using UnityEngine;

/// <summary>
/// Scales this item between NormalScale and ZoomedScale by how close it is to the centre of the
/// parent draggable panel. It raises onCenter and outCenter as it enters or leaves the centre.
/// </summary>
public class CenterZoom : MonoBehaviour {
    
    public delegate void OnCenter(GameObject obj);
    public delegate void OutCenter();
    
    public Vector3 NormalScale;
    public Vector3 ZoomedScale;
    public float threshold;
    
    private Vector3 center;
    private UIDraggablePanel panel;

    public OnCenter onCenter;
    public OutCenter outCenter;
    private bool inCenter = false;
    
    // Use this for initialization
    void Start () {
        panel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
        if (panel == null)
        {
            Debug.LogWarning(GetType() + " requires " + typeof(UIDraggablePanel) + " on a parent object in order to work", this);
                enabled = false;
            return;
        }
        if (panel.panel == null)
            return;

        // clipRange holds the clip centre, so adding it to the panel position gives the visible
        // centre in world space.
        Vector2 offset = panel.panel.clipRange;

        // Save the panel's transform
        Transform pt = panel.panel.cachedTransform;


        // Calculate the position we want to be centered on
        center = pt.localPosition;
        center.x += offset.x;
        center.y += offset.y;
        center = pt.parent.TransformPoint(center);
        inCenter = false;
    }
    
    // Update is called once per frame
    void Update () {
        // The centre is shifted against the current momentum, so the zoom anticipates where the
        // list is heading.
        Vector3 newPos = center - panel.currentMomentum * (panel.momentumAmount * 0.1f);
        // Figure out the distance between the panel's transform and the center
        float diff = (transform.position - newPos).sqrMagnitude;
        
        // Increase or decrease our distance from the center based on if we're within the threshold or not
        var low = 0.25f;
        // diff is a squared distance clamped to threshold. With threshold 4, range is 3.75: diff 0
        // gives ratio about 1.07, diff 4 or more gives ratio 0.
        diff = Mathf.Min(diff, threshold) - low;
        float range = threshold - low;
        
        // Ratio to scale by
        float ratio = (range - diff) / range;
        
        // Apply final scaling
        Vector3 value = NormalScale + ((ZoomedScale - NormalScale) * ratio);
        transform.localScale = value;
        
        // The gap between 0.8 and 0.2 keeps the callbacks from firing every frame near a single
        // cutoff.
        if( ratio >= 0.8f && !inCenter )
        {
            inCenter = true;
            if( onCenter != null )
                onCenter(this.gameObject);
        }
        else if( ratio < 0.2f && inCenter )
        {
            inCenter = false;
            if( outCenter != null )
                outCenter();
        }
    }
}
