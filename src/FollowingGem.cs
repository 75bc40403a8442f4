/// <summary>
/// Springs this gem toward a point 0.25 units below the "monster"-tagged object, using the shared
/// follow logic each frame.
/// </summary>
public class FollowingGem : FollowingObject
{
    private void Start()
    {
        base.Init("monster");
        base.gameObject.transform.localScale = new UnityEngine.Vector3(12f, 14f, 1f);

        xVal = 0f;
        yVal = 0.25f;

        springPosition.enabled = true;
        doSpring = true;
    }

    private void Update()
    {
        base.ObjectUpdate();
    }
}
