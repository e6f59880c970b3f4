/*
 * Keeps the object within deltaStep of the camera on X and Z by moving it in whole steps each late
 * update, and offers an editor action that sets camera and projector offsets.
 */
using UnityEngine;

public class ProjectorShadow : AObject
{

	public DynamicCamera dynamicCamera;
	public Transform cameraTransform;
	public Transform projectorTransform;

	public float deltaStep = 1f;

	void LateUpdate()
	{
		Vector3 cameraOffset = dynamicCamera.position - position;

		float deltaX = Mathf.Abs(cameraOffset.x);
		float deltaZ = Mathf.Abs(cameraOffset.z);

		if(deltaX > deltaStep){
			int x = (int)(deltaX / deltaStep);
			position += Vector3.right * Mathf.Sign(cameraOffset.x) * deltaStep * x;
		}

		if(deltaZ > deltaStep){
			int z = (int)(deltaZ / deltaStep);
			position += Vector3.forward * Mathf.Sign(cameraOffset.z) * deltaStep * z;
		}
	}



	[ContextMenu("Correct Location")]
	private void CorrectLocation()
	{
		Vector3 location = cameraTransform.localPosition;


		// Places the camera back by height times tan(90 - pitch): pitch 60 and height 10 give z ≈
		// -5.77.
		location.z = -Mathf.Tan((90 - cameraTransform.rotation.eulerAngles.x) * Mathf.Deg2Rad) * location.y;


		cameraTransform.localPosition = location;
		projectorTransform.localPosition = location;
	}


}
