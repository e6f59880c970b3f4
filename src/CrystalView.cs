/*
 * Shows a crystal's remaining amount by swapping meshes: progress 1 selects the first mesh and 0
 * the last. Changes made while the crystal is hidden are applied when it becomes visible again.
 */
using UnityEngine;

public class CrystalView : DefaultFogTracker
{
	public MeshFilter meshFilter;
	public Mesh[] meshes;
	public Vector3 miningOffset;

	private float progress;

	public Vector3 miningLocation
	{
		get { return goTransform.TransformPoint(miningOffset); }
	}

	public void SetProgress(float value, bool forced = false)
	{
		progress = value;
		// Example with 5 meshes: progress 0.4 picks index round(4*0.6) = 2. The clamp in SetMesh
		// keeps progress values outside 0..1 in range.
		if (visible || forced)
			SetMesh(value == 0 ? meshes.Length - 1 : Mathf.RoundToInt((meshes.Length - 1) * (1.0f - progress)));
	}

	private void SetMesh(int index)
	{
		meshFilter.mesh = meshes[Mathf.Clamp(index, 0, meshes.Length - 1)];
	}

	public override void OnVisiblityUpdated(bool value)
	{
		base.OnVisiblityUpdated(value);
		
		if (value)
			SetMesh(progress == 0 ? meshes.Length - 1 : Mathf.RoundToInt((meshes.Length - 1) * (1.0f - progress)));
	}

	private void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawSphere(miningLocation, 0.1f);
		Gizmos.DrawLine(position, miningLocation);
	}
}
