/*
 * Keeps a unit's shadow offset along the map's horizontal light direction and, when tracksEffect
 * is set, emits a Track effect at every configured local point each time the unit moves beyond
 * tracksDistance from the last emission. Start caches the light direction and the effects library,
 * and Init records the baseline position.
 */
using UnityEngine;

public class PlatformDefaultAnimation : UnitComponentAnimation {
	public float shadowOffset = 0.1f;
	public Transform shadowTransform;

	public bool tracksEffect = false;
	public Vector3[] points;
	public float tracksDistance = 0.125f;

	Vector3 shadowDirection;
	Vector3 previousTrackPosition;

	EffectsLibrary effectsLibrary;

	void Start () 
	{
		var map = Map.Find();
		if ( map != null ) {
			shadowDirection = map.lightingTransform.forward;
			shadowDirection.y = 0.0f;
			shadowDirection.Normalize();
		}

		if ( tracksEffect ) {
			effectsLibrary = EffectsLibrary.Find();
		}
	}
	

	public override void Init( UnitComponent component ) 
	{
		previousTrackPosition = position;
	}

	public override void UpdateAnimation( float deltaTime, bool visible = true ) {

		if ( visible ) {
			var localShadowDirection = goTransform.InverseTransformVector( shadowDirection );
			shadowTransform.localPosition = localShadowDirection * shadowOffset;

			if ( tracksEffect ) {
				// Squared distances are compared; the default 0.125 gives a threshold of 0.015625.
				var diff = previousTrackPosition - position;
				if ( diff.sqrMagnitude > tracksDistance*tracksDistance ) {
					previousTrackPosition = position;
					EmitEffect();
				}
			}
		}
	}

	/// <summary>
	/// One Track effect at every point at once.
	/// </summary>
	void EmitEffect() {
		for( var i = 0; i < points.Length; ++i ) {
			var point = goTransform.TransformPoint( points[i] );
			effectsLibrary.Emit( EffectsLibrary.EffectType.Track, point );
		}
	}

	void OnDrawGizmosSelected() {
		Gizmos.color = Color.blue;
		if ( points != null ) {
			for( var i = 0; i < points.Length; ++i ) {
				var point = goTransform.TransformPoint( points[i] );
				Gizmos.DrawWireCube( point, new Vector3( 0.1f, 0.0f, 0.1f ) );
			}
		}
	}
}
