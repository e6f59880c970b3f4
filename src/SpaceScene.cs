/*
 * Drives a planet scene: the planet spins and its atmosphere faces the camera every frame, while
 * ZoomInPlanet and ZoonOut start a timed camera move between two points with the field of view
 * shaped by an animation curve.
 */
using UnityEngine;

public class SpaceScene : MonoBehaviour
{
	public enum State
	{
		Default,
		Zoom
	}

	public Transform planetAtmosphere;
	public Transform planet;

	public Camera mainCamera;
	public Vector3 planetRotate;
	public Interval fovRange;
	public AnimationCurve fovAnimationCurve;
	public float animationTime;
	public Vector3 cameraZoomPoint;
	public Vector3 cameraDefaultPoint;

	private Transform cameraTransfrom;
	private State state;
	private float timer;

	void Start()
	{
		cameraTransfrom = mainCamera.transform;
		cameraTransfrom.position = cameraDefaultPoint;
		mainCamera.fieldOfView = fovRange.max;
	}

	void Update()
	{
		float deltaTime = Time.deltaTime;
		planetAtmosphere.LookAt(cameraTransfrom);
		planet.Rotate(planetRotate * deltaTime, Space.Self);

		switch(state)
		{
			case State.Default:
				if(timer > 0f) {
					timer -= deltaTime;
					// t runs from 0 to 1 as the timer drains, so the camera travels from the zoom
					// point back to the default point.
					float t = 1f - timer / animationTime;
					mainCamera.fieldOfView = fovRange.Lerp(fovAnimationCurve.Evaluate(t));
					cameraTransfrom.position = Vector3.Slerp(cameraZoomPoint, cameraDefaultPoint, t);
				}
			break;

			case State.Zoom:
				if(timer > 0f) {
					timer -= deltaTime;
					// Here t runs from 1 to 0, taking the camera from the default point to the
					// zoom point; with animationTime 2 and 0.5 s left, t is 0.25.
					float t = timer / animationTime;
					mainCamera.fieldOfView = fovRange.Lerp(fovAnimationCurve.Evaluate(t));
					cameraTransfrom.position = Vector3.Slerp(cameraZoomPoint, cameraDefaultPoint, t);
				}
			break;
		}
	}

	public void ZoomInPlanet(bool animated = true)
	{
		if(state != State.Zoom) {
			state = State.Zoom;
			if(animated) {
				timer = animationTime;
			}else{
				// Without animation the timer is cleared so Update does nothing, and the camera is
				// placed at the zoomed view at once.
				timer = 0f;
				mainCamera.fieldOfView = fovRange.min;
				cameraTransfrom.position = cameraZoomPoint;
			}
		}
	}

	public void ZoonOut()
	{
		if(state != State.Default) {
			timer = animationTime;
			state = State.Default;
		}
	}

	[ContextMenu("Zoom In")]
	private void EditorZoomIn()
	{
		mainCamera.transform.position = cameraZoomPoint;
		mainCamera.fieldOfView = fovRange.min;
		planetAtmosphere.LookAt(cameraTransfrom);
	}

	[ContextMenu("Zoom Out")]
	private void EditorZoomOut()
	{
		mainCamera.transform.position = cameraDefaultPoint;
		mainCamera.fieldOfView = fovRange.max;
		planetAtmosphere.LookAt(cameraTransfrom);
	}
}
