using UnityEngine;

/// <summary>
/// Rotation tween that interpolates the Euler angles themselves, so a turn of 360 degrees or
/// more is played in full instead of taking the shortest way between the two rotations.
/// </summary>
public class TweenRotation360 : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor)
	{
		transform.localRotation = Quaternion.Euler(Vector3.Lerp(from, to, factor));
	}
}
