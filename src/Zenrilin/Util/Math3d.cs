using UnityEngine;

/// <summary>
/// Projections in 3D space.
/// </summary>
public static class Math3d
{
	/// <summary>
	/// The point of the segment from linePoint1 to linePoint2 that is closest to point.
	/// </summary>
	public static Vector3 ProjectPointOnLineSegment(Vector3 linePoint1, Vector3 linePoint2, Vector3 point)
	{
		Vector3 line = linePoint2 - linePoint1;
		float lengthSquared = line.sqrMagnitude;
		if (lengthSquared == 0f)
		{
			return linePoint1;
		}
		float t = Mathf.Clamp01(Vector3.Dot(point - linePoint1, line) / lengthSquared);
		return linePoint1 + line * t;
	}

	/// <summary>
	/// The foot of point on the plane through planePoint with the normal planeNormal.
	/// </summary>
	public static Vector3 ProjectPointOnPlane(Vector3 planeNormal, Vector3 planePoint, Vector3 point)
	{
		Vector3 normal = planeNormal.normalized;
		float distance = Vector3.Dot(normal, point - planePoint);
		return point - normal * distance;
	}
}
