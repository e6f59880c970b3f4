/*
 * Drives how a harvester unit looks and sounds. It applies a color scheme to the main and minimap
 * renderers, turns a tool part between a default and a loaded pose while showing the crystal only
 * when loaded, and plays the laser while mining. It also offsets a shadow along the scene light
 * and drops track effects as the unit moves. Init must run before Load or Upload, because it
 * builds both rotations those calls animate toward. Visibility, set through SetVisible, gates the
 * shadow, the tracks and the explosion.
 */
using UnityEngine;


public class HarvesterView : AObject
{
    public bool visible { get; private set; }

    public Renderer    mainRenderer;
    public Material[]  colorSchemes;
    public Renderer    miniMapRenderer;
    public Material[]  miniMapColorSchemes;
    public Renderer[]  renderers;
    public AudioSource audioSource;

    public Transform toolsTransform;
    public Transform shadowTransform;

    public HarvesterLaser       laser;
    public HarvesterCrystal     crystal;
    public Vector3              defaultAngle;
    public Vector3              loadedAgnle;
    public float                animationTime;
    public float                shadowOffset  = 0.1f;

    public bool                    tracksEffect;
    public float                   tracksDistance = 0.125f;
    public HarvesterExplosionEffect explosionEffect;

    /// <summary>
    /// Built from defaultAngle and loadedAgnle in Init; they stay at their default value until
    /// then.
    /// </summary>
    private Quaternion defaultRotation;
    private Quaternion loadedRotation;
    /// <summary>
    /// Seconds left in the current tool rotation; zero or less means no animation is running.
    /// </summary>
    private float      timer;
    private Quaternion startRotation;
    private Quaternion endRotation;
    private Vector3    shadowDirection;
    private Vector3    previousTrackPosition;

    private EffectsLibrary effectsLibrary;

    private int colorSchemeId;


    private void Start()
    {
        Map map = Map.Find();

        // Without a map, shadowDirection stays zero, so the shadow sits at the harvester's local
        // origin.
        if (map != null)
        {
            shadowDirection = map.lightingTransform.forward;
            // Flattening the light direction keeps the shadow on the ground plane; light pointing
            // straight down leaves a near-zero vector, which Normalize turns into zero.
            shadowDirection.y = 0f;
            shadowDirection.Normalize();
        }

        if (tracksEffect)
        {
            // Only looked up when tracks are enabled, and LateUpdate only uses it under the same
            // flag.
            effectsLibrary = EffectsLibrary.Find();
        }
    }

    public void SetVisible(bool value)
    {
        visible = value;

        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].enabled = value;
        }

        audioSource.enabled = value;
    }

    public void Init(int colorSchemeId)
    {
        this.colorSchemeId = colorSchemeId;

        mainRenderer.material    = colorSchemes[colorSchemeId];
        miniMapRenderer.material = miniMapColorSchemes[colorSchemeId];

        defaultRotation = Quaternion.Euler(defaultAngle);
        loadedRotation = Quaternion.Euler(loadedAgnle);

        toolsTransform.localRotation = defaultRotation;

        laser.Init();
        crystal.Hide();

        // Starting from the current position stops a track from being emitted on the first frame.
        previousTrackPosition = position;
    }

    public void Load()
    {
        crystal.Show();
        RotateTools(loadedRotation);
    }

    public void Upload()
    {
        crystal.Hide();
        RotateTools(defaultRotation);
    }

    public void Mining(bool value)
    {
        if (value)
        {
            laser.Play();
        }
        else
        {
            laser.Stop();
        }
    }

    public void Explose()
    {
        if (visible)
        {
            explosionEffect.Instantiate(position, rotation, colorSchemeId);
        }
    }

    private void Update()
    {
        if (timer > 0f)
        {
            timer -= Time.deltaTime;

            // t grows from 0 to 1 as timer falls, e.g. animationTime 0.5 and timer 0.4 give t =
            // 0.2; the last frame's negative timer pushes t past 1, which Slerp clamps to the end
            // pose.
            float t = 1f - timer / animationTime;
            toolsTransform.localRotation = Quaternion.Slerp(startRotation, endRotation, t);

            if (timer <= 0f)
            {
                OnRotateAnimationFinished();
            }
        }
    }

    private void LateUpdate()
    {
        if (visible)
        {
            // Converting the world-space light direction into local space keeps the shadow offset
            // toward the light whatever way the harvester is turned.
            Vector3 localDirection = goTransform.InverseTransformVector(shadowDirection);
            shadowTransform.localPosition = localDirection * shadowOffset;

            if (tracksEffect)
            {
                // Squared lengths avoid a square root: the default 0.125 gives a threshold of
                // 0.015625, so a track is emitted after each move longer than 0.125.
                if ((position - previousTrackPosition).sqrMagnitude > tracksDistance * tracksDistance)
                {
                    previousTrackPosition = position;
                    effectsLibrary.Emit(EffectsLibrary.EffectType.Track, position);
                }
            }
        }
    }

    private void RotateTools(Quaternion value)
    {
        // Starting from the current pose lets a Load or Upload that arrives mid-animation turn on
        // from where the tools are, without a jump.
        startRotation = toolsTransform.localRotation;
        endRotation = value;
        timer = animationTime;
    }

    private void OnRotateAnimationFinished()
    {
    }
}
