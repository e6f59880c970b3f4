using UnityEngine;

/// <summary>
/// Base of the game's scene objects: shortcuts to the cached transform, a show flag and a tick
/// counter that subclasses step from FixedUpdate to do work every few physics steps.
/// </summary>
public class AObject : MonoBehaviour {
	private Transform cachedTransform;
	private int tick;

	public Transform goTransform {
		get {
			if (cachedTransform == null)
				cachedTransform = transform;
			return cachedTransform;
		}
	}

	public Vector3 position {
		get { return goTransform.position; }
		set { goTransform.position = value; }
	}

	public Vector3 localPosition {
		get { return goTransform.localPosition; }
		set { goTransform.localPosition = value; }
	}

	public Quaternion rotation {
		get { return goTransform.rotation; }
		set { goTransform.rotation = value; }
	}

	public Vector3 localScale {
		get { return goTransform.localScale; }
		set { goTransform.localScale = value; }
	}

	public Vector3 forward {
		get { return goTransform.forward; }
	}

	public Vector3 normal {
		get { return goTransform.up; }
	}

	public Transform parent {
		get { return goTransform.parent; }
		set { goTransform.parent = value; }
	}

	public virtual bool show {
		get { return gameObject.activeSelf; }
		set { gameObject.SetActive(value); }
	}

	/// <summary>
	/// Starts the counter at a random step, so that objects made in one frame spread their work
	/// over different frames.
	/// </summary>
	protected void RandomizeTick(int range) {
		tick = Random.Range(0, range);
	}

	/// <summary>
	/// Steps the counter; true once every delay steps.
	/// </summary>
	protected bool GetTick(int delay) {
		tick++;
		return tick % delay == 0;
	}

	/// <summary>
	/// Like GetTick, without stepping the counter.
	/// </summary>
	protected bool CheckTick(int delay) {
		return tick % delay == 0;
	}
}
