/*
 * Drives a remotely controlled avatar from position updates. SyncPosition supplies a destination,
 * velocity and interval. Update moves a hidden agent transform toward that destination at a speed
 * eased from the previous speed to the new one, and the visible position trails the agent,
 * projected onto the nav mesh. Jump stores two points; Update first walks the agent to the start
 * point, then plays an arc to the end point and sets Landing. Init must run after Awake, since it
 * places the agent spawned there.
 */
using UnityEngine;

public class AvatarMovement : Movement
{
	private static float STOPPING_DISTANCE = 0.01f;
	private static float MOVEMENT_SMOOTH = 10.0f;
	private static float MIN_DISTANCE = 0.1f;

	public GameObject agentPrefab;
	public float jumpingSpeed;
	public AnimationCurve jumpingAnimationCurve;

	private Vector3 startJumpPoint;
	private Vector3 endJumpPoint;
	private float jumpTime;
	private float jumpTimer;
	private float jumpHeight;

	private Vector3 smoothVelocity;
	private Vector3 velocity;

	private float lastSpeed;
	private float desiredSpeed;
	private float syncDeltaTime;
	private float speed;
	private float accelerationTimer;

	private Transform agentTransform;
	private bool onJumpFlag;

	public float rotationSpeed = 5.0f;
	public float baseOffest = 0.1f;
	public Vector3 jumpingVector = Vector3.up;

	/// <summary>
	/// Fraction from 0 to 1 of the current jump, used by Update to place the agent along the arc;
	/// outside Jumping it is 0.
	/// </summary>
	public override float jumpProgress
	{
		get { return state == State.Jumping ? jumpTimer/jumpTime : 0; }
	}

	public override Vector3 jumpOffset
	{
		get { return jumpingVector*jumpingAnimationCurve.Evaluate(jumpProgress); }
	}

	private void Awake()
	{
		// The agent is a separate object spawned at this object's position. Its transform is the
		// point that actually moves, and the visible position follows it.
		var agentObject = (GameObject) Instantiate(agentPrefab, position, Quaternion.identity);
		agentObject.name = agentPrefab.name;

		agentTransform = agentObject.transform;
	}

	public AvatarMovement Instantiate(Vector3 position, Quaternion rotation)
	{
		var movement = (AvatarMovement) Instantiate(this, position, rotation);
		movement.name = name;

		return movement;
	}

	public override void Init()
	{
		speed = 0.0f;
		accelerationTimer = 0.0f;
		syncDeltaTime = 0.0f;
		velocity = Vector3.zero;		

		state = State.Staying;
		onJumpFlag = false;

		agentTransform.position = position;
	}

	public override void Release()
	{
		speed = 0.0f;
		accelerationTimer = 0.0f;
		syncDeltaTime = 0.0f;
		velocity = Vector3.zero;
	}

	private void Update()
	{
		var deltaTime = Time.deltaTime;

		if (onJumpFlag)
		{
			// Until the agent is within MIN_DISTANCE of the start point, it is steered there as an
			// ordinary destination; only then does the arc begin.
			if (Utils.IsRangeLow(agentTransform.position, startJumpPoint, MIN_DISTANCE))
			{
				SetState(State.Jumping);
				onJumpFlag = false;
			}
			else
			{
				destination = startJumpPoint;
			}
		}

		if (state == State.Jumping)
		{
			jumpTimer += deltaTime;

			if (jumpTimer >= jumpTime)
			{
				// On completion the agent lands exactly on the end point, so the arc never leaves
				// it short.
				jumpTimer = jumpTime = 0;
				agentTransform.position = endJumpPoint;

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
				var offset = Mathf.Abs(jumpHeight)*jumpingAnimationCurve.Evaluate(jumpHeight > 0 ? jumpProgress : 1.0f - jumpProgress);
				// Descending jumps (negative height) read the curve backwards so the arc mirrors
				// an ascending one. The lift is the absolute height times the curve value, e.g. a
				// 2-unit climb at progress 0.5 lifts by 2 times the curve at 0.5.
				agentTransform.position = jumpPosition + jumpingVector*offset;
			}

			// The visible position eases toward the agent instead of copying it, which smooths
			// each frame's arc step.
			position = Vector3.Lerp(position, agentTransform.position, deltaTime*MOVEMENT_SMOOTH);
		}
		else
		{
			// position
			if (deltaTime > 0 && syncDeltaTime > 0)
			{
				// This runs only after a sync with a positive interval, so the division below
				// never has a zero divisor. Speed eases from the speed at the last sync to the new
				// one over one interval, and Lerp clamps afterwards. Example: last 2, desired 4,
				// interval 0.5 s; 0.25 s later the speed is 3.
				accelerationTimer += deltaTime;

				speed = Mathf.Lerp(lastSpeed, desiredSpeed, accelerationTimer/syncDeltaTime);
				if (speed > 0)
				{
					isMoving = true;
					var dist = Vector3.Distance(agentTransform.position, destination);

					// The fraction speed*deltaTime/dist advances exactly speed*deltaTime units.
					// Lerp clamps at 1, so a tiny or zero distance (infinite fraction) lands on
					// the destination without overshoot.
					agentTransform.position = Vector3.Lerp(agentTransform.position, destination, (speed*deltaTime)/dist);
				}
				else
				{
					// With zero speed the agent settles onto the destination by exponential
					// smoothing instead.
					isMoving = false;
					agentTransform.position = Vector3.Lerp(agentTransform.position, destination,
						deltaTime*MOVEMENT_SMOOTH);
				}
			}

			// The visible position moves only when it is more than STOPPING_DISTANCE from the
			// agent. Each step is projected onto the nav mesh and raised by baseOffest.
			if (Utils.IsDistanceHigh(position, agentTransform.position, STOPPING_DISTANCE))
			{
				var calcPosition = Map.GetNavMeshPoint(Vector3.Lerp(position, agentTransform.position, deltaTime*MOVEMENT_SMOOTH), -3, 1.0f);
				calcPosition.y += baseOffest;
				position = calcPosition;
			}

			// rotation
			if (isMoving)
			{
				// Facing turns toward the last synced velocity, flattened to horizontal. A zero
				// result keeps the current rotation, because LookRotation needs a nonzero
				// direction.
				var localVelocity = Vector3.SmoothDamp(forward, velocity, ref smoothVelocity, deltaTime);
				localVelocity.y = 0;
				if (localVelocity != Vector3.zero)
					rotation = Quaternion.LookRotation(
						Vector3.Slerp(forward, localVelocity, rotationSpeed*deltaTime),
						Vector3.up);
			}
		}
	}

	/// <summary>
	/// Overrides the base without calling it, so onJump is not raised from here. Duration is
	/// horizontal distance divided by jumpingSpeed: from (0,0,0) to (3,2,4) at speed 2.5, the jump
	/// takes 5/2.5 = 2 s with height 2.
	/// </summary>
	public override void Jump(Vector3 pointA, Vector3 pointB)
	{
		startJumpPoint = pointA;
		endJumpPoint = pointB;
		jumpHeight = endJumpPoint.y - startJumpPoint.y;
		jumpTime = Vector3.Distance(startJumpPoint, new Vector3(endJumpPoint.x, startJumpPoint.y, endJumpPoint.z))/jumpingSpeed;
		jumpTimer = 0;

		onJumpFlag = true;
	}

	/// <summary>
	/// Each call restarts the speed ramp from the current speed, so frequent syncs blend rather
	/// than switch abruptly between speeds.
	/// </summary>
	public void SyncPosition(Vector3 position, Vector3 velocity, float deltaTime)
	{
		destination = position;
		this.velocity = velocity;

		lastSpeed = speed;
		desiredSpeed = velocity.magnitude;
		syncDeltaTime = deltaTime;
		accelerationTimer = 0.0f;
	}
}
