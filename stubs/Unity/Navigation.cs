// Part of the Unity stand-in: there is no nav mesh. NavMeshAgent walks its object straight toward the destination
// over x and z at its speed, facing where it walks, until it arrives or is stopped; every path is straight and complete.
namespace UnityEngine
{
	public enum ObstacleAvoidanceType { LowQualityObstacleAvoidance, HighQualityObstacleAvoidance }
	public enum NavMeshPathStatus { PathComplete, PathInvalid }

	public sealed class NavMeshPath
	{
		public Vector3[] corners = new Vector3[0];
		public NavMeshPathStatus status = NavMeshPathStatus.PathInvalid;
	}

	public sealed class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f;
		public ObstacleAvoidanceType obstacleAvoidanceType = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
		public bool autoTraverseOffMeshLink = true;
		Vector3 target;
		bool moving;

		// Setting a destination (re)starts the walk, also after Stop, as in Unity 4.
		public Vector3 destination { get { return target; } set { SetDestination(value); } }
		public bool SetDestination(Vector3 target) { this.target = target; moving = true; return true; }
		public void Stop() { moving = false; }

		public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
		{
			path.corners = new[] { transform.position, targetPosition };
			path.status = NavMeshPathStatus.PathComplete;
			return true;
		}

		internal override void EngineUpdate()
		{
			if (!moving) return;
			Vector3 pos = transform.position, d = new Vector3(target.x - pos.x, 0, target.z - pos.z);
			float dist = d.magnitude, step = speed * Time.deltaTime;
			if (dist <= step) { transform.position = new Vector3(target.x, pos.y, target.z); moving = false; return; }
			transform.position = pos + d * (step / dist);
			transform.rotation = Quaternion.LookRotation(d);
		}
	}
}
