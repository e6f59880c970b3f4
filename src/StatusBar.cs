/*
 * Pooled progress bar shown over a parent object: it takes an instance from SceneResources, shows
 * one of several bars chosen by type, hides the bar when progress is exactly 1, and can hold a
 * fixed camera-facing rotation.
 */
using UnityEngine;

public class StatusBar : AObject
{
	public Transform viewTransform;
	public UICursor selection;
	public UIProgressBar[] progressBars;
	public bool dynamic;

	private float progress;
	private int type;
	private Quaternion defaultRotation;

	public bool selected { set { selection.show = value; } }

	private UIProgressBar progressBar { get { return progressBars[type]; } }

	public StatusBar Instantiate(Transform parent)
	{
		GameObject instance = SceneResources.Pop(gameObject, parent.position, parent.rotation);
		instance.gameObject.SetActive(true);
		instance.transform.parent = parent;
		return instance.GetComponent<StatusBar>();
	}

	void OnEnable()
	{
		viewTransform.rotation = defaultRotation;
		selected = false;
	}

	void Start()
	{
		defaultRotation = Camera.main.transform.rotation;
		viewTransform.rotation = defaultRotation;
	}

	public void SetType(int value)
	{
		if(type != value) {
			// Values past the last bar are ignored; the new bar takes over the stored progress and
			// its visibility.
			if(value < progressBars.Length) {
				progressBar.SetActive(false);
				type = value;
				progressBar.SetActive(!(progress == 1f));
				progressBar.progress = progress;
			}
		}
	}

	public void Remove()
	{
		parent = null;
		gameObject.SetActive(false);
		SceneResources.Push(gameObject);
	}

	public void SetStatus(float value)
	{
		progressBar.SetActive(!(value == 1f));
		progressBar.progress = progress = value;
	}

	void LateUpdate()
	{
		if(dynamic) {
			// Reapplied after the parent has moved, so the bar keeps the camera's start rotation
			// instead of turning with its parent.
			viewTransform.rotation = defaultRotation;
		}
	}

	private void OnTargetHealthUpdated(Target target, float healthRate)
	{
		SetStatus(healthRate);
	}
}
