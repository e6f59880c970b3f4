// Stand-in for the Unity engine: NavMeshAgent (UnityEngine in Unity 5.4); it moves straight to its destination.
using UnityEngine.AI;

namespace UnityEngine
{
	public class NavMeshAgent : Behaviour
	{
		Vector3 target;
		bool pathSet;

		public float speed { get; set; } = 3.5f;
		public float stoppingDistance { get; set; }
		public float baseOffset { get; set; }
		public int areaMask { get; set; } = NavMesh.AllAreas;
		public int avoidancePriority { get; set; } = 50;
		public bool updateRotation { get; set; } = true;
		public bool isStopped { get; set; }

		public Vector3 desiredVelocity { get; private set; }
		public bool isOnOffMeshLink { get { return false; } }
		public OffMeshLinkData currentOffMeshLinkData { get { return new OffMeshLinkData(); } }

		public Vector3 destination { get { return pathSet ? target : transform.position; } }

		/// <summary>
		/// Always true and takes effect at once; Unity returns false when the request fails.
		/// </summary>
		public bool SetDestination(Vector3 target) {
			this.target = target;
			pathSet = true;
			return true;
		}

		public void Stop() {
			isStopped = true;
			desiredVelocity = Vector3.zero;
		}

		public void Resume() { isStopped = false; }

		public void ResetPath() {
			pathSet = false;
			desiredVelocity = Vector3.zero;
		}

		public void CompleteOffMeshLink() { }

		// a disabled agent leaves the NavMesh and loses its path
		void OnDisable() { ResetPath(); }

		/// <summary>
		/// Moves at full speed from the first frame; Unity's agent also applies acceleration.
		/// </summary>
		void Update() {
			Vector3 position = transform.position;
			if (!pathSet || isStopped) {
				desiredVelocity = Vector3.zero;
				return;
			}
			Vector3 toTarget = target - position;
			float distance = toTarget.magnitude;
			if (distance <= stoppingDistance || distance < 1E-05f) {
				desiredVelocity = Vector3.zero;
				return;
			}
			Vector3 direction = toTarget / distance;
			float deltaTime = Time.deltaTime;
			float step = Mathf.Min(speed * deltaTime, distance - stoppingDistance);
			desiredVelocity = direction * speed;
			transform.position = position + direction * step;
			var flat = new Vector3(direction.x, 0f, direction.z);
			if (updateRotation && flat.sqrMagnitude > 1E-06f)
				transform.rotation = Quaternion.LookRotation(flat);
		}
	}
}
