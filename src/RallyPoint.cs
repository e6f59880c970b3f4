/*
 * Marks where newly built units gather. It is created with a colour-scheme material and moves only
 * onto navmesh points. It gives each unit a random destination inside its radius, and every move
 * restarts an animation that Update plays on a child transform.
 */
using UnityEngine;

public class RallyPoint : InteractiveElement {

    public UICursor selection;

    public float radius;
    public Renderer rallyPointRenderer;

    public Material[] colorSchemes;

    public Transform animationElement;
    public float animationTime;
    public AnimationCurve animationCurve;
    public Vector3 animationVector;

    float timer;

    /// <summary>
    /// Raised 0.25 above the ground position so lines and targeting aim slightly above the marker.
    /// </summary>
    public override Vector3 pivot {
        get {
            return position + Vector3.up * 0.25f;
        }
    }

    public RallyPoint Instantiate (Vector3 point, int colorSchemeId) {
        RallyPoint result = Instantiate (this);
        result.name = name;
        result.position = point;
		result.SetColorScheme (colorSchemeId);

        return result;
    }
    
    void Start () {
        RegisterElement ();
    }

    /// <summary>
    /// The position changes only when GetNavMeshPoint succeeds, but the animation timer restarts
    /// either way.
    /// </summary>
    public void SetPosition (Vector3 point) {
        Vector3 target = point;
        if (Map.GetNavMeshPoint (ref target, 48, radius)) {
            position = target;
        }
		timer = animationTime;
    }

    /// <summary>
    /// Normalizing the random point gives a unit-length direction on the ground plane. The distance
    /// falls between the unit's bound and radius: with bound 0.5 and radius 3, the point lies 0.5
    /// to 3 from the centre before being snapped to the navmesh.
    /// </summary>
    public Vector3 GetDestinationPoint (Unit unit) {
        Vector2 randomPoint = Random.insideUnitCircle.normalized;
        Vector3 delta = new Vector3 (randomPoint.x, 0.0f, randomPoint.y) * Random.Range (unit.bound, radius);
        return Map.GetNavMeshPoint (position + delta, -3, radius);
    }
	
	/// <summary>
	/// The id must be a valid index into colorSchemes.
	/// </summary>
	void SetColorScheme (int id) {
        rallyPointRenderer.material = colorSchemes[id];
	}
	

    public override void SetSelect (bool value) {
        selection.show = value;
    }

	/// <summary>
	/// Progress comes from the remaining timer. Frames with zero deltaTime are skipped, so the
	/// animation holds still in those frames.
	/// </summary>
	void Update () {
		if (timer > 0) {
			float deltaTime = Time.deltaTime;
			if (deltaTime > 0) {
				timer -= Time.deltaTime;
				animationElement.localPosition = animationVector * animationCurve.Evaluate (1.0f - timer / animationTime);
			}
		}
	}
}
