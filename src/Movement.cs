/*
 * Base for movers: holds the state, destination and moving flag, and defines jump and lifecycle
 * hooks with empty or zero defaults that subclasses override.
 */
using System;
using UnityEngine;

public class Movement : AObject
{
	public enum State
	{
		Staying,
		Moving,
		Jumping,
		Landing
	}

	public event Action<Movement, State> onStateUpdated;
	public event Action<Movement, Vector3, Vector3> onJump;

	public virtual float jumpProgress
	{
		get { return 0.0f; }
	}

	public virtual Vector3 jumpOffset
	{
		get { return Vector3.zero; }
	}

	public Vector3 destination { get; protected set; }

	public bool isMoving { get; protected set; }

	public State state;

	public virtual void Init()
	{
	}

	public virtual void Release()
	{
	}

	protected virtual void SetState(State value)
	{
		// Events fire only on a real change, so repeated calls with the same state raise nothing.
		if (state != value)
		{
			state = value;
			if (onStateUpdated != null)
				onStateUpdated(this, state);
		}
	}

	public virtual void Jump(Vector3 pointA, Vector3 pointB)
	{
		if (onJump != null)
			onJump(this, pointA, pointB);
	}

	public virtual Target GetMaster()
	{
		return null;
	}
}
