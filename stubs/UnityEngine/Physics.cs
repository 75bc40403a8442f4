// Stand-in for Unity 4.x's Collider, BoxCollider, Rigidbody, RaycastHit and Physics. There is no
// simulation; Physics.Raycast tests the ray against the enabled BoxColliders of active objects.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public Collider() { enabled = true; }

		public bool enabled { get; set; }
		public bool isTrigger { get; set; }
		public virtual Bounds bounds { get { return new Bounds((object)transform == null ? Vector3.zero : transform.position, Vector3.zero); } }

		internal virtual bool Intersect(Ray ray, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			return false;
		}
	}

	public sealed class BoxCollider : Collider
	{
		public BoxCollider() { size = Vector3.one; }

		public Vector3 center { get; set; }
		public Vector3 size { get; set; }

		public override Bounds bounds
		{
			get
			{
				Bounds b = new Bounds(transform.TransformPoint(center), Vector3.zero);
				Vector3 half = size * 0.5f;
				for (int i = 0; i < 8; i++)
				{
					Vector3 corner = center + new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z);
					b.Encapsulate(transform.TransformPoint(corner));
				}
				return b;
			}
		}

		// Slab test in the box's local space; the ray parameter stays a world distance because the
		// direction is mapped linearly.
		internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			Transform t = transform;
			Vector3 o = t.InverseTransformPoint(ray.origin) - center;
			Vector3 d = t.InverseTransformPoint(ray.origin + ray.direction) - t.InverseTransformPoint(ray.origin);
			Vector3 half = size * 0.5f;
			float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
			int axisHit = 0;
			for (int axis = 0; axis < 3; axis++)
			{
				if (Mathf.Abs(d[axis]) < 1E-12f)
				{
					if (o[axis] < -half[axis] || o[axis] > half[axis]) return false;
					continue;
				}
				float t1 = (-half[axis] - o[axis]) / d[axis], t2 = (half[axis] - o[axis]) / d[axis];
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				if (t1 > tMin) { tMin = t1; axisHit = axis; }
				if (t2 < tMax) tMax = t2;
				if (tMin > tMax) return false;
			}
			if (tMax < 0f) return false;
			distance = Mathf.Max(tMin, 0f);
			Vector3 n = Vector3.zero;
			n[axisHit] = d[axisHit] > 0f ? -1f : 1f;
			normal = t.TransformDirection(n).normalized;
			return true;
		}
	}

	public sealed class Rigidbody : Component
	{
		public Rigidbody() { useGravity = true; }

		public bool isKinematic { get; set; }
		public bool useGravity { get; set; }
		public Vector3 velocity { get; set; }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform { get { return (object)collider == null ? null : collider.transform; } }
		public Rigidbody rigidbody { get { return (object)collider == null ? null : collider.GetComponent<Rigidbody>(); } }
	}

	public class Physics
	{
		public const int DefaultRaycastLayers = -5;

		public static bool Raycast(Ray ray) { RaycastHit hit; return Raycast(ray, out hit, float.PositiveInfinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, float distance) { RaycastHit hit; return Raycast(ray, out hit, distance, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, float distance, int layerMask) { RaycastHit hit; return Raycast(ray, out hit, distance, layerMask); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Raycast(ray, out hitInfo, distance, DefaultRaycastLayers); }

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			RaycastHit[] hits = RaycastAll(ray, distance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}

		public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray, float.PositiveInfinity, DefaultRaycastLayers); }
		public static RaycastHit[] RaycastAll(Ray ray, float distance) { return RaycastAll(ray, distance, DefaultRaycastLayers); }

		// Nearest hit first.
		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
			{
				Collider c = (Collider)o;
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				float d;
				Vector3 n;
				if (!c.Intersect(ray, out d, out n) || d > distance) continue;
				RaycastHit hit = new RaycastHit();
				hit.collider = c;
				hit.distance = d;
				hit.point = ray.GetPoint(d);
				hit.normal = n;
				hits.Add(hit);
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}
	}
}
