// Stand-in for Unity 4.x's Collider, BoxCollider and Physics. There is no simulation;
// Physics.Raycast tests the ray against the enabled BoxColliders of active objects.
namespace UnityEngine
{
	public class Collider : Component
	{
		public Collider() { enabled = true; }

		public bool enabled { get; set; }
		public bool isTrigger { get; set; }

		internal virtual bool Hit(Ray ray) { return false; }
	}

	public sealed class BoxCollider : Collider
	{
		public BoxCollider() { size = Vector3.one; }

		public Vector3 center { get; set; }
		public Vector3 size { get; set; }

		// Slab test in the box's local space.
		internal override bool Hit(Ray ray)
		{
			Transform t = transform;
			Vector3 o = t.InverseTransformPoint(ray.origin) - center;
			Vector3 d = t.InverseTransformPoint(ray.origin + ray.direction) - t.InverseTransformPoint(ray.origin);
			Vector3 half = size * 0.5f;
			float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
			for (int axis = 0; axis < 3; axis++)
			{
				if (Mathf.Abs(d[axis]) < 1E-12f)
				{
					if (o[axis] < -half[axis] || o[axis] > half[axis]) return false;
					continue;
				}
				float t1 = (-half[axis] - o[axis]) / d[axis], t2 = (half[axis] - o[axis]) / d[axis];
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				if (t1 > tMin) tMin = t1;
				if (t2 < tMax) tMax = t2;
				if (tMin > tMax) return false;
			}
			return tMax >= 0f;
		}
	}

	public class Physics
	{
		// Layer 2 ("Ignore Raycast") is skipped, as with Unity's default layer mask.
		public static bool Raycast(Ray ray)
		{
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
			{
				Collider c = (Collider)o;
				if (c.enabled && c.gameObject.layer != 2 && c.Hit(ray)) return true;
			}
			return false;
		}
	}
}
