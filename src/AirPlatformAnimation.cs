/*
 * Animates a flying unit's model each frame. Start caches the horizontal light direction, and Init
 * resets the stored position and the tilt. UpdateAnimation then offsets the shadow along that
 * direction and spins the engines. It also tilts the model while its position changes between
 * frames and eases it back to level when the unit is still.
 */
using UnityEngine;

public class AirPlatformAnimation : UnitComponentAnimation {

	public Transform modelTransform;
	public Transform shadowTransform;
	public Transform[] engineTransfroms;

	public float shadowOffset = 0.1f;
	public Vector3 engineRotateSpeed = Vector3.up * 720;

	public float pitchAngle = 15;
	public float smoothRatio = 3;

	private Vector3 shadowDirection;
	private Vector3 previousPosition;

	private void Start () {
		Map map = Map.Find();
		if (map != null) {
			shadowDirection = map.lightingTransform.forward;
			// Dropping y keeps the shadow offset horizontal, and normalizing makes shadowOffset
			// the exact distance; with no map the direction stays zero and the shadow sits at the
			// origin.
			shadowDirection.y = 0;
			shadowDirection.Normalize();
		}
	}

	public override void Init (UnitComponent component) {
		base.Init(component);
		previousPosition = this.position;
		modelTransform.localRotation = Quaternion.identity;
	}

	public override void UpdateAnimation (float deltaTime, bool visible = true) {
		if (visible) {
			// Converting to local space keeps the shadow on the lit side whatever way the unit
			// faces.
			Vector3 localShadowDirection = goTransform.InverseTransformVector(shadowDirection);
			shadowTransform.localPosition = localShadowDirection * shadowOffset;
			for (int i=0;i<engineTransfroms.Length;i++) {
				engineTransfroms[i].Rotate(engineRotateSpeed*deltaTime, Space.Self);
			}
			Vector3 deltaPosition = this.position - previousPosition;
			if (deltaPosition != Vector3.zero) {
				// The unit's right axis in model space, scaled by pitchAngle, becomes Euler
				// angles; if it maps to (1,0,0) the model tilts 15 degrees about x.
				Quaternion rotation = Quaternion.Euler(modelTransform.InverseTransformVector(goTransform.right) * pitchAngle);
				modelTransform.localRotation = Quaternion.Lerp(modelTransform.localRotation, rotation, deltaTime*smoothRatio);
			} else {
				modelTransform.localRotation = Quaternion.Lerp(modelTransform.localRotation, Quaternion.identity, deltaTime*smoothRatio);
			}
		}
		// Stored even when hidden, so becoming visible again compares against the last frame.
		previousPosition = position;
	}
}
