// Part of the Unity stand-in: no physics simulation. Physics.Raycast picks the nearest enabled collider of an
// active scene object along a ray; a BoxCollider is taken as the world box around its transformed corners.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	// Host-facing: put one on an object with AddComponent<BoxCollider>() and set size (and center) in local units.
	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		public override Bounds bounds
		{
			get
			{
				var b = new Bounds(transform.TransformPoint(center), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(center + Vector3.Scale(size, new Vector3((i & 1) - 0.5f, (i >> 1 & 1) - 0.5f, (i >> 2 & 1) - 0.5f))));
				return b;
			}
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit { distance = float.PositiveInfinity };
			foreach (Collider c in Object.FindObjectsOfType(typeof(Collider)))
				if (c.enabled && c.bounds.IntersectRay(ray, out float d) && d <= distance && d < hitInfo.distance)
					hitInfo = new RaycastHit { point = ray.GetPoint(d), distance = d, collider = c };
			if (hitInfo.collider != null) return true;
			hitInfo.distance = 0;
			return false;
		}
	}
}
