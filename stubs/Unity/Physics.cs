// Part of the Unity stand-in: no physics simulation. Physics.Raycast picks the nearest collider of an
// active scene object along a ray; a BoxCollider is taken as the world box around its transformed corners.
namespace UnityEngine
{
	public abstract class Collider : Component
	{
		public abstract Bounds bounds { get; }
	}

	// Host-facing: put one on an object with AddComponent<BoxCollider>() and set size (and center) in local units.
	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		public override Bounds bounds { get { return transform.WorldBox(center, size); } }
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
			hitInfo = new RaycastHit();
			foreach (Collider c in Object.FindObjectsOfType(typeof(Collider)))
				if (c.bounds.IntersectRay(ray, out float d) && (hitInfo.collider == null ? d <= distance : d < hitInfo.distance))
					hitInfo = new RaycastHit { point = ray.GetPoint(d), distance = d, collider = c };
			return hitInfo.collider != null;
		}
	}
}
