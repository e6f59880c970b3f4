/*
 * Animates a legged unit platform: it swings the legs and shadow through a stride cycle while the
 * unit walks, places the shadow along the map's light direction, and emits footprint and dust
 * effects. Start caches the flattened light direction, the extreme leg and shadow rotations, and
 * the effects library. Init resets the pose, records the starting position and subscribes to
 * movement state changes; Release removes that handler, so each Init needs a matching Release.
 * UpdateAnimation runs each frame and moves a 0..1 stride value that SetLegsAnimation turns into
 * rotations.
 */
using UnityEngine;

public class LegsPlatfromAnimation : UnitComponentAnimation {
	public float shadowOffset = 0.1f;
	public Transform leftLegTransform;
	public Transform rightLegTransform;
	public AnimationCurve animationCurve;
	public float animationSpeed;
	public Vector3 legAnimationAngle;
	public Vector3 shadowAnimationAngle;
	public Transform shadowTransform;
	public AnimationCurve shadowJumpAnimationCurve;

	public float trackSize = 0.5f;
	public bool tracksEffect = false;
	public float tracksDistance = 0.2f;
	/// <summary>
	/// Local-space points; footprints cycle through them one at a time, while dust is emitted at
	/// all of them.
	/// </summary>
	public Vector3[] trackPoints;

	/// <summary>
	/// Where the last footprint was placed; the next one drops only after the unit moves more than
	/// tracksDistance from here.
	/// </summary>
	Vector3 previousTrackPosition;
	int trackPointIndex;

	Vector3 shadowDirection;
	Quaternion defaultRotation = Quaternion.identity;
	Quaternion legAnimationRotationA, legAnimationRotationB;
	Quaternion shadowAnimationRotationA, shadowAnimationRotationB;
	float animationProgress = 0f;
	Vector3 previousPosition;
	EffectsLibrary effectsLibrary;
	Movement movement;

	/// <summary>
	/// Last visibility passed to UpdateAnimation, kept so the movement event handler can skip dust
	/// while hidden.
	/// </summary>
	bool visible;

	void Start() 
	{
		// Without a map, shadowDirection stays zero and the shadow sits at the unit's pivot.
		var map = Map.Find();
		if ( map != null ) {
			shadowDirection = map.lightingTransform.forward;
			// Flattening before normalizing keeps the offset horizontal and of length shadowOffset
			// whatever the light's pitch.
			shadowDirection.y = 0.0f;
			shadowDirection.Normalize();
		}

		// Legs swing between +legAnimationAngle and -legAnimationAngle; SetLegsAnimation blends
		// between these two.
		legAnimationRotationA = Quaternion.Euler( legAnimationAngle );
		legAnimationRotationB = Quaternion.Euler( -legAnimationAngle );

		shadowAnimationRotationA = Quaternion.Euler( shadowAnimationAngle );
		shadowAnimationRotationB = Quaternion.Euler( -shadowAnimationAngle );

		if ( tracksEffect ) {
			effectsLibrary = EffectsLibrary.Find();
		}
	}

	public override void Init( UnitComponent component ) 
	{
		leftLegTransform.localRotation = defaultRotation;
		rightLegTransform.localRotation = defaultRotation;
		shadowTransform.localRotation = defaultRotation;

		shadowTransform.localPosition = Vector3.zero;

		previousPosition = position;
		animationProgress = 0f;
		previousTrackPosition = position;

		movement = component.GetUnitMovement();
		movement.onStateUpdated += OnMovementStateUpdated;
	}
	public override void Release() {
		movement.onStateUpdated -= OnMovementStateUpdated;
	}
	void OnMovementStateUpdated( Movement movement, Movement.State state ) {
		// One dust burst per track point each time the state becomes Jumping or Landing.
		if ( visible && tracksEffect ) {
			if ( state == Movement.State.Jumping || state == Movement.State.Landing ) {
				for( var i = 0; i < trackPoints.Length; ++i ) {
					effectsLibrary.Emit( EffectsLibrary.EffectType.Dust,
						goTransform.TransformPoint( trackPoints[i] ) );
				}
			}
		}
	}

	public override void UpdateAnimation( float deltaTime, bool visible = true ) {

		this.visible = visible;

		if ( visible ) {
			// Converting the world light direction to local space keeps the shadow on the lit side
			// as the unit turns.
			var localShadowDirection = goTransform.InverseTransformVector( shadowDirection );
			shadowTransform.localPosition = localShadowDirection * shadowOffset;

			// Exact comparison, so any movement since last frame counts as moving.
			if ( previousPosition != position ) {
				var jumpProgress = movement.jumpProgress;

				if ( jumpProgress > 0.0f ) {
					// Airborne: a stride only continues if one is already under way, and it ends
					// at rest. For example, progress 0.3 plus deltaTime*animationSpeed 0.25 gives
					// 0.55, which passes 0.5 and snaps to 0.
					if ( animationProgress > 0f ) {
						if ( animationProgress > 0.5f ) {
							animationProgress += deltaTime*animationSpeed;
							if ( animationProgress >= 1f ) animationProgress = 0f;
							SetLegsAnimation( animationProgress );
						} else {
							animationProgress += deltaTime*animationSpeed;
							if ( animationProgress >= 0.5f ) animationProgress = 0f;
							SetLegsAnimation( animationProgress );
						}
					}

					// Shifts the shadow back by the jump offset and scales it by the curve at the
					// current jump progress.
					shadowTransform.localPosition -= movement.jumpOffset;
					shadowTransform.localScale = Vector3.one*shadowJumpAnimationCurve.Evaluate( jumpProgress );

				} else {

					// Walking on the ground: the cycle wraps from 1 back to 0 and keeps going.
					animationProgress += deltaTime*animationSpeed;
					if ( animationProgress >= 1f ) animationProgress = 0f;
					SetLegsAnimation( animationProgress );

					var diff = position - previousTrackPosition;
					// Squared distances avoid a square root; tracksDistance 0.2 means a squared
					// threshold of 0.04.
					if ( tracksEffect && diff.sqrMagnitude > tracksDistance*tracksDistance ) {
						previousTrackPosition = position;

						// The modulo walks through trackPoints in turn; with two points the
						// indices go 0, 1, 0, 1, alternating feet.
						effectsLibrary.Emit( EffectsLibrary.EffectType.FootTrack,
							goTransform.TransformPoint( trackPoints[trackPointIndex++ % trackPoints.Length] ), trackSize );
					}
				}
			} else 
			if ( animationProgress > 0f ) {
				// Standing still: the current half-stride finishes and the legs settle at progress
				// 0, as in the airborne case.
				if ( animationProgress > 0.5f ) {
					animationProgress += deltaTime*animationSpeed;
					if ( animationProgress >= 1f ) animationProgress = 0f;
					SetLegsAnimation( animationProgress );
				} else 
				{
					animationProgress += deltaTime*animationSpeed;
					if ( animationProgress >= 0.5f ) animationProgress = 0f;
					SetLegsAnimation( animationProgress );
				}
				
			}
		}

		// Updated even while hidden, so the next visible frame compares against only one frame of
		// movement.
		previousPosition = position;
	}

	/// <summary>
	/// The right leg reads the curve at 1 - progress, mirroring the left; at progress 0 the left
	/// uses curve(0) and the right curve(1). The shadow follows the left leg's value within its own
	/// angle range.
	/// </summary>
	void SetLegsAnimation( float progress ) {
		var leftLegValue = animationCurve.Evaluate( progress );
		var rightLegValue = animationCurve.Evaluate( 1f - progress );

		leftLegTransform.localRotation = Quaternion.Lerp( legAnimationRotationA, legAnimationRotationB, leftLegValue );
		rightLegTransform.localRotation = Quaternion.Lerp( legAnimationRotationA, legAnimationRotationB, rightLegValue );
		shadowTransform.localRotation = Quaternion.Lerp( shadowAnimationRotationA, shadowAnimationRotationB, animationCurve.Evaluate( progress ) );
	}

	/// <summary>
	/// Editor-only aid: each track point is drawn as a flat 0.1 by 0.1 square.
	/// </summary>
	void OnDrawGizmosSelected() {
		Gizmos.color = Color.blue;
		if ( trackPoints != null ) {
			for( var i = 0; i < trackPoints.Length; ++i ) {
				var point = goTransform.TransformPoint( trackPoints[i] );
				Gizmos.DrawWireCube( point, new Vector3( 0.1f, 0.0f, 0.1f ) );
			}
		}
	}
}
