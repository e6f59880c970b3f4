/*
 * Moves an object along the nav mesh through a separately spawned NavMeshAgent; the agent's
 * transform leads and the visible position trails it in each LateUpdate. MoveTo and Stop drive the
 * agent and the state. When SetType enables jumping, Update turns an off-mesh link into a timed
 * arc through Jumping and Landing, then completes the link. LateUpdate also turns the object
 * toward the agent's desired velocity, reports reaching the destination or getting stuck, and
 * restores a temporary avoidance priority when its timer runs out.
 */
using System;
using UnityEngine;

public class NavMeshMovement : Movement
{
	private static float STOPPING_DISTANCE = 0.01f;
	private static float MOVEMENT_SMOOTH = 10.0f;
	/// <summary>
	/// This is compared against a squared length, so the stuck threshold is a distance of about
	/// 0.32 units over STUCK_DELAY moving frames.
	/// </summary>
	private static float STUCK_DISTANCE = 0.1f;
	private static int STUCK_DELAY = 30;

	public bool dynamicAvoidancePriotity = true;
	public int stayingAvoidancePriority = 10;
	public int movingAvoidancePriority = 10;
	public bool generateAvoidancePriotity = true;
	public int avoidancePriorityRange = 50;
	public float stoppingDistance = 0.1f;

	public event Action<NavMeshMovement> onStuck;
	public event Action<NavMeshMovement> onDestinationReached;

	public GameObject navMeshAgentPrefab;

	public bool stopOnStuck;

	private Target master;
	private Vector3 smoothVelocity;

	public float rotationSpeed = 5.0f;
	public float jumpingSpeed;
	public AnimationCurve jumpingAnimationCurve;
	public Vector3 jumpingVector = Vector3.up;

	private Vector3 previousPosition;
	private Vector3 deltaPosition;
	private int stuckTicker;

	private bool jumping;
	private Vector3 startJumpPoint;
	private Vector3 endJumpPoint;
	private float jumpTime;
	private float jumpTimer;
	private float jumpHeight;
	/// <summary>
	/// State to resume after landing. While a jump is under way, MoveTo and Stop write this instead
	/// of changing state.
	/// </summary>
	private State nextState;

	private float priorityTimer;
	private Transform navMeshAgentTransform;

	public NavMeshAgent navMeshAgent { get; private set; }

	public override float jumpProgress
	{
		get { return state == State.Jumping ? jumpTimer/jumpTime : 0; }
	}

	public override Vector3 jumpOffset
	{
		get { return jumpingVector*jumpingAnimationCurve.Evaluate(jumpProgress); }
	}

	public int areaMask { get; private set; }

	private void Awake()
	{
		var agentObject = (GameObject) Instantiate(navMeshAgentPrefab, position, Quaternion.identity);
		agentObject.name = navMeshAgentPrefab.name;

		navMeshAgentTransform = agentObject.transform;

		navMeshAgent = agentObject.GetComponent<NavMeshAgent>();
		// LateUpdate turns the object; the agent does not.
		navMeshAgent.updateRotation = false;

		if (generateAvoidancePriotity)
		{
			var manager = MovementManager.Find();
			if (manager != null)
			{
				movingAvoidancePriority = manager.GetAvoidancePriority(this);
			}
		}
	}

	private void Update()
	{
		if (jumping)
		{
			switch (state)
			{
				// starting jump process
				case State.Moving:
					{
						// Jumps begin only when the agent, while Moving, reaches an off-mesh link.
						// The end point is raised by baseOffset to match the agent's height.
						if (navMeshAgent.isOnOffMeshLink)
						{
							startJumpPoint = navMeshAgentTransform.position;
							endJumpPoint = navMeshAgent.currentOffMeshLinkData.endPos +
										   Vector3.up*navMeshAgent.baseOffset;
							jumpHeight = endJumpPoint.y - startJumpPoint.y;
							// Duration is the horizontal distance from the visible position to the
							// end, divided by jumpingSpeed; e.g. 6 units at speed 3 gives 2 s.
							jumpTime = Vector3.Distance(position,
								new Vector3(endJumpPoint.x, position.y, endJumpPoint.z))/jumpingSpeed;
							jumpTimer = 0;
							nextState = State.Moving;

							SetState(State.Jumping);
							// This is the base Jump, which raises onJump.
							Jump(startJumpPoint, endJumpPoint);
						}
					}
					break;

				case State.Jumping:
					{
						var deltaTime = Time.deltaTime;
						jumpTimer += deltaTime;

						if (jumpTimer >= jumpTime)
						{
							jumpTimer = jumpTime = 0;
							// The visible position goes straight to the end point, skipping the
							// trailing smoothing.
							position = endJumpPoint;

							SetState(State.Landing);
						}
						else
						{
							var jumpPosition = Vector3.Lerp(startJumpPoint, endJumpPoint, jumpProgress);

							// rotation
							var localVelocity = jumpPosition - position;
							localVelocity.y = 0;
							if (localVelocity != Vector3.zero)
								rotation = Quaternion.LookRotation(
									Vector3.Slerp(forward, localVelocity, rotationSpeed*deltaTime),
									Vector3.up);

							// position
							var offset = Mathf.Abs(jumpHeight)*
										 jumpingAnimationCurve.Evaluate(jumpHeight > 0 ? jumpProgress : 1.0f - jumpProgress);
							// Descending jumps read the curve backwards, and the lift is scaled by
							// the absolute height difference.
							navMeshAgentTransform.position = jumpPosition + jumpingVector*offset;
						}
					}
					break;

				case State.Landing:
					{
						// Completing the link lets the agent continue its path. A Stop requested
						// mid-jump takes effect only here.
						navMeshAgent.CompleteOffMeshLink();

						if (nextState == State.Staying)
						{
							destination = position;
							navMeshAgent.Stop();
							if (dynamicAvoidancePriotity) navMeshAgent.avoidancePriority = stayingAvoidancePriority;
						}

						SetState(nextState);
					}
					break;
			}
		}
	}

	private void LateUpdate()
	{
		var deltaTime = Time.deltaTime;

		// position
		if (Utils.IsDistanceHigh(position, navMeshAgentTransform.position, STOPPING_DISTANCE))
		{
			// The visible position eases toward the agent at rate MOVEMENT_SMOOTH and holds still
			// within STOPPING_DISTANCE.
			position = Vector3.Lerp(position, navMeshAgentTransform.position, deltaTime*MOVEMENT_SMOOTH);
		}

		// rotation
		if (state == State.Moving)
		{
			// Within stoppingDistance, onDestinationReached fires on every LateUpdate while the
			// state stays Moving. During that time, turning, stuck checks and the priority timer
			// pause.
			if (Utils.IsRangeLow(position, destination, stoppingDistance))
			{
				if (onDestinationReached != null)
				{
					onDestinationReached(this);
				}
			}
			else
			{
				// Facing turns toward the agent's desired velocity, smoothed over one frame and
				// then slerped by rotationSpeed*deltaTime.
				var localVelocity = Vector3.SmoothDamp(forward, navMeshAgent.desiredVelocity, ref smoothVelocity, deltaTime);
				if (localVelocity != Vector3.zero)
					rotation = Quaternion.LookRotation(
						Vector3.Slerp(forward, localVelocity, rotationSpeed*deltaTime),
						Vector3.up);

				if (stopOnStuck)
				{
					// stuck processing
					if (position != previousPosition)
					{
						// Displacement adds up over STUCK_DELAY frames in which the object moved
						// at all. A still frame resets the count, so a stopped object is never
						// reported as stuck.
						deltaPosition += position - previousPosition;
						stuckTicker++;

						if (stuckTicker >= STUCK_DELAY)
						{
							if (deltaPosition.sqrMagnitude < STUCK_DISTANCE)
							{
								OnStuck();
							}

							deltaPosition = Vector3.zero;
							stuckTicker = 0;
						}
					}
					else
					{
						deltaPosition = Vector3.zero;
						stuckTicker = 0;
					}
				}

				// A priority set by SetAvoidancePriotity lasts its time only while moving toward a
				// destination, then reverts to movingAvoidancePriority.
				if (priorityTimer > 0)
				{
					priorityTimer -= deltaTime;
					if (priorityTimer <= 0)
						navMeshAgent.avoidancePriority = movingAvoidancePriority;
				}
			}
		}

		isMoving = previousPosition != position;
		previousPosition = position;
	}

	private void OnStuck()
	{
		if (onStuck != null)
			onStuck(this);
	}

	public void SetAvoidancePriotity(int value, float time = 90.0f)
	{
		priorityTimer = time;
		navMeshAgent.avoidancePriority = value;
	}

	public void MoveTo(Vector3 point)
	{
		// Points within stoppingDistance are ignored, and state and destination stay as they were.
		if (Utils.IsDistanceHigh(position, point, stoppingDistance))
		{
            if (dynamicAvoidancePriotity)
			    navMeshAgent.avoidancePriority = movingAvoidancePriority;

			navMeshAgent.SetDestination(point);
			navMeshAgent.Resume();

			// Destination is read back from the agent rather than taken from point.
			destination = navMeshAgent.destination;

			// During a jump, only the state to resume after landing changes; the agent already has
			// its new path.
			if (state != State.Jumping)
			{
				SetState(State.Moving);
			}
			else
			{
				nextState = State.Moving;
			}
		}
	}

	public override void Init()
	{
		navMeshAgent.transform.position = position;
		navMeshAgent.enabled = true;
	}

	public override void Release()
	{
		Stop(true);
		navMeshAgent.enabled = false;
	}

	public override Target GetMaster()
	{
		if (master == null)
			master = GetComponent<Target>();

		return master;
	}

	public void Stop(bool forced = false)
	{
		// A forced stop applies even mid-jump; Release uses it before disabling the agent.
		if (forced || state != State.Jumping)
		{
			priorityTimer = 0;
			SetState(State.Staying);
			destination = position;
			navMeshAgent.Stop();

			if (dynamicAvoidancePriotity)
				navMeshAgent.avoidancePriority = stayingAvoidancePriority;
		}
		else
		{
			nextState = State.Staying;
		}
	}

	public void SetSpeed(float value)
	{
		navMeshAgent.speed = value;
	}

	public void SetType(Target.Type value, bool jumping = false)
	{
		// Types other than Ground and Air keep the agent's current mask.
		switch (value)
		{
			case Target.Type.Ground:
				navMeshAgent.areaMask = 48;
				break;
			case Target.Type.Air:
				navMeshAgent.areaMask = 120;
				break;
		}

		this.jumping = jumping;
		if (jumping)
		{
			// Jumping adds one more area to the mask and also enables the jump handling in Update.
			navMeshAgent.areaMask += 128;
		}

		areaMask = navMeshAgent.areaMask;
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = Color.blue;
		Gizmos.DrawLine(position, destination);
	}

	private void OnDrawGizmosSelected()
	{
		if (navMeshAgent != null)
		{
			Gizmos.color = Color.yellow;
			Gizmos.DrawLine(position, navMeshAgent.transform.position);
		}
	}
}
