/*
 * Moves a camera rig over the scene from touch drags, by following targets, or by animating to a
 * point, and turns a 0 to 1 zoom into the camera's orthographic size. Touch handlers move the rig
 * directly while dragging and keep part of each drag as acceleration. Each LateUpdate then picks
 * one mode in priority order: follow targets, animated movement, or coasting on that acceleration
 * as it decays. Every move goes through SetPosition, which raises onPositionUpdated with the
 * displacement. Input-driven moves are clamped by the camera border, and zoom is saved to
 * PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DynamicCamera : AObject
{
    [Header("Behaviour")]
    public bool kinetic = true;
    /// <summary>
    /// Maps how close each extra target is (1 at the follow point, 0 at gluingRange or farther) to
    /// how strongly it pulls the follow point toward itself.
    /// </summary>
    public AnimationCurve gluingCurve;

    [Header("Kinetic Motion")]
    public float damping = 50f;
    /// <summary>
    /// Share of each drag offset kept as acceleration for coasting after release.
    /// </summary>
    public float accelerationRate = 0.5f;
    /// <summary>
    /// A release starts coasting only when the acceleration magnitude exceeds this.
    /// </summary>
    public float minAcceleration = 0.1f;

    [Header("Target Behaviour")]
    public float gluingRange = 10f;

    [Header("Zoom")]
    public Interval zoomRange = new Interval(20, 30);
    public float zoomSensitivityRate = 0.25f;

    [Header("Components")]
    public Camera gameCamera;
    public CameraBorder cameraBorder { private set; get; }

    protected List<AObject> targets = new List<AObject>();

    public float zoom { private set; get; }

    private const string SENSITIVITY = "game.sensitivity";
    private const string ZOOM = "game.zoom";

    #region Inspector Variables

    public CameraBorder border { get { return cameraBorder; } }

    #endregion

    #region Delegates & Events



    public event Action<DynamicCamera, Vector3> onPositionUpdated;
    public event Action<DynamicCamera, float> onZoomUpdated;

    #endregion

    #region Unity Activity

    private const float SMOOTH_TIME = 0.1f;

    private Vector3 impulse;
    private float timer;
    private float gluing;

    private bool kineticMotion;
    private Vector3 acceleration;
    private Vector3 velocity;

    private bool animatedZoom;
    private float animatedZoomVelocity;
    private float animatedZoomValue;

    private bool animatedMovement;
    private Vector3 animatedTargetPoint;
    private Vector3 animatedVelocity;

    [NonSerialized] public bool disableControl;

    /// <summary>
    /// Caches the first DynamicCamera found in a static field, so later calls skip the scene
    /// search.
    /// </summary>
    public static DynamicCamera Find()
    {
        if (cameraReference == null)
        {
            cameraReference = FindObjectOfType<DynamicCamera>();
        }
        return cameraReference;
    }

    private static DynamicCamera cameraReference;

    private void Awake()
    {
        cameraBorder = CameraBorder.Find();
        if (cameraBorder == null)
        {
            Debug.Log("Camera border not found.");
        }
    }

    public void Init(InteractiveElementController controller, Vector3 point)
    {
        // Uses 0.5 when no zoom has been saved yet.
        zoom = PlayerPrefs.GetFloat(ZOOM, 0.5f);
        SetZoom(zoom);

        SetElementController(controller);
        SetPosition(point);
    }

    public void SetElementController(InteractiveElementController controller)
    {
        // The handlers are added, not replaced, so subscribing the same controller twice makes
        // each event fire its handler twice.
        controller.onTouchBegan += OnTouchBegan;
        controller.onTouchMoved += OnTouchMoved;
        controller.onTouchEnded += OnTouchEnded;
        controller.onMultiTouch += OnMultiTouch;
        controller.onZoom += OnZoom;
    }

    private void LateUpdate()
    {
        // Nothing moves while kinetic is off or while deltaTime is zero.
        if (kinetic)
        {
            float deltaTime = Time.deltaTime;

            if (deltaTime > 0)
            {
                if (targets.Count > 0)
                {
                    // The follow point starts at the first target, and each later target pulls it
                    // by the curve value. For example, at distance 5 with gluingRange 10 the curve
                    // is evaluated at 0.5.
                    Vector3 targetPoint = targets[0].position;

                    for (int i = 1; i < targets.Count; i++)
                    {
                        float distance = Vector3.Distance(targets[i].position, targetPoint);
                        targetPoint = Vector3.Lerp(targetPoint, targets[i].position, gluingCurve.Evaluate(1f - Mathf.Clamp01(distance / gluingRange)));
                    }

                    // Keeps the rig's height so following only moves it horizontally.
                    targetPoint.y = position.y;

                    // When farther than 1 unit it uses SmoothDamp. When closer it lerps with t =
                    // distance / 10, so the step grows as the gap shrinks: at 0.5 units t is 0.05,
                    // and at 60 fps the lerp factor is about 0.33.
                    if ((position - targetPoint).sqrMagnitude > 1f)
                    {
                        SetPosition(Vector3.SmoothDamp(position, targetPoint, ref animatedVelocity, SMOOTH_TIME));
                    }
                    else
                    {
                        float t = (Vector3.Distance(position, targetPoint) / 10f);
                        SetPosition(Vector3.Lerp(position, targetPoint, deltaTime / t));
                    }
                }
                else if (animatedMovement)
                {
                    // animatedMovement stays set after arrival, so the rig keeps damping toward
                    // the point until a touch begins.
                    SetPosition(Vector3.SmoothDamp(position, animatedTargetPoint, ref animatedVelocity, SMOOTH_TIME));
                }
                else if (acceleration != Vector3.zero)
                {
                    // Acceleration decays even when kineticMotion is false, but the rig only moves
                    // once a release has started coasting.
                    acceleration = Vector3.SmoothDamp(acceleration, Vector3.zero, ref velocity, damping * deltaTime);

                    if (kineticMotion)
                    {
                        SetPosition(CheckPosition(position + acceleration));
                    }
                }
            }
        }
    }

    #endregion

    #region Common Methods

    private void SetPosition(Vector3 point)
    {
        // Listeners receive the change in position, not the new position.
        Vector3 displacement = point - position;

        position = point;

        if (onPositionUpdated != null)
        {
            onPositionUpdated.Invoke(this, displacement);
        }
    }

    public bool Raycast(Vector3 point, LayerMask layerMask, float distance = 100f)
    {
        // Projects the world point to the screen, then casts from the camera through that pixel
        // and reports whether anything on layerMask lies within distance.
        Vector3 screenPoint = gameCamera.WorldToScreenPoint(point);
        Ray ray = gameCamera.ScreenPointToRay(screenPoint);
        return Physics.Raycast(ray, distance, layerMask);
    }

    public void Follow(params AObject[] targetsList)
    {
        // Replaces any earlier targets, so calling it with no arguments stops following, just as
        // Release does.
        targets.Clear();
        targets.AddRange(targetsList);
    }

    public void Release()
    {
        targets.Clear();
    }

    public Vector3 CheckPosition(Vector3 point)
    {
        return cameraBorder.CheckPosition(point);
    }

    public bool CheckVisibility(Vector3 point)
    {
        Rect screenRect = new Rect(0f, 0f, Screen.width, Screen.height);
        return screenRect.Contains(gameCamera.WorldToScreenPoint(point));
    }

    public void UpdateBorderPosition(Vector3 point)
    {
        cameraBorder.position = point;
        // Clamps the current position again against the moved border.
        SetPosition(CheckPosition(position));
    }

    public void SetZoom(float value)
    {
        zoom = Mathf.Clamp01(value);
        gameCamera.orthographicSize = zoomRange.Lerp(zoom);
        // World units per screen pixel, since orthographic size is half the view height. For
        // example, size 25 on a 1000-pixel-high screen gives 0.05.
        scaleRatio = gameCamera.orthographicSize * 2f / Screen.height;

        if (onZoomUpdated != null)
        {
            onZoomUpdated.Invoke(this, zoom);
        }

        PlayerPrefs.SetFloat(ZOOM, value);
    }

    #endregion

    #region Private Methods

    private void OnTouchBegan(Vector3 point)
    {
        if (!disableControl)
        {
            // Drag input is ignored while targets are being followed.
            if (targets.Count == 0)
            {
                if (kinetic)
                {
                    // A new touch stops coasting and any animated move.
                    kineticMotion = false;
                    acceleration = Vector3.zero;
                }

                animatedMovement = false;
            }
        }
    }

    private float scaleRatio;

    private void OnTouchMoved(Vector3 point, Vector2 delta)
    {
        if (!disableControl)
        {
            if (targets.Count == 0)
            {
                // Negates the pixel delta along the rig's right and forward axes so the scene
                // follows the finger, then converts it to world units with scaleRatio.
                Vector3 direction = -(goTransform.right * delta.x + goTransform.forward * delta.y);
                Vector3 offset = direction * scaleRatio;

                acceleration = offset * accelerationRate;
                SetPosition(CheckPosition(position + offset));
            }
        }
    }

    private void OnTouchEnded(Vector3 point)
    {
        if (!disableControl)
        {
            if (targets.Count == 0)
            {
                // Coasting starts only after a fast enough drag.
                if (kinetic && acceleration.magnitude > minAcceleration)
                {
                    kineticMotion = true;
                }
            }
        }
    }

    private void OnMultiTouch(int count)
    {
        if (!disableControl)
        {
            if (targets.Count == 0)
            {
                // Does the same as OnTouchEnded, starting coasting when acceleration is large
                // enough.
                if (kinetic && acceleration.magnitude > minAcceleration)
                {
                    kineticMotion = true;
                }
            }
        }
    }

    private void OnZoom(float delta)
    {
        // A positive delta lowers zoom. The step scales with scaleRatio, so the same delta changes
        // zoom more when the view is wider.
        SetZoom(zoom - delta * scaleRatio * zoomSensitivityRate);
    }

    #endregion

    #region Public Methods

    public void MoveTo(Vector3 point, bool animate = true)
    {
        // Stops any target following, so this point takes over in LateUpdate.
        targets.Clear();
        point.y = position.y;

        if (animate)
        {
            animatedTargetPoint = CheckPosition(point);
            animatedMovement = true;
        }
        else
        {
            animatedTargetPoint = CheckPosition(point);
            SetPosition(animatedTargetPoint);
        }
    }

    public Vector3 TransformPoint(Vector3 point)
    {
        // Converts a world point into the rig's local space.
        return goTransform.InverseTransformPoint(point);
    }

    #endregion

    #region Correction Methods

    [ContextMenu("Correct Camera Location")]
    private void CorrectCameraLocation()
    {
        Transform cameraTransform = gameCamera.transform;

        Vector3 localPosition = cameraTransform.localPosition;

        // Moves the camera back by tan(90° − pitch) × height so that its view axis meets the rig's
        // origin. For example, a 45° pitch at height 10 gives z = −10.
        localPosition.z = -Mathf.Tan(Mathf.Deg2Rad * (90 - cameraTransform.rotation.eulerAngles.x)) * localPosition.y;
        cameraTransform.localPosition = localPosition;
    }

    [ContextMenu("Zoom In")]
    private void ZoomIn()
    {
        // Zoom 0 selects the first end of zoomRange.
        SetZoom(0f);
    }

    [ContextMenu("Zoom Out")]
    private void ZoomOut()
    {
        SetZoom(1f);
    }

    [ContextMenu("Default Zoom")]
    private void DefaultZoom()
    {
        SetZoom(0.5f);
    }

    #endregion
}
