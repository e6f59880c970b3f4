/*
 * Drives a construction effect in three timed phases. Play raises a platform over
 * platformAnimationTime. Heads then keep moving to random heights and aiming a shared laser at
 * mesh vertices. Stop lowers the platform while easing the heads back to rest. One state field and
 * one timer serve every phase, and a reversal mid-animation converts the time left so the platform
 * carries on from where it is. Awake binds each head to the laser and records its rest position,
 * and this must happen before any head is updated.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConstructionAnimation : AObject
{
    public enum State
    {
        Default, Openning, Constructing, Closing
    }

    [System.Serializable]
    public class ConstructionHead
    {
        private const float STOPPING_DISTANCE = 0.01f;

        public Transform transform;
        public Vector3 laserOffset;
        public float speed = 0.5f;

        private int id;
        private Vector3 point;
        private Vector3 location;
        private Vector3 velocity;
        private ConstructionLaser laser;
        private float timer;

        private Vector3 defaultPosition;

        public Vector3 laserPoint
        {
            get { return transform.TransformPoint(laserOffset); }
        }

        public void Init(int id, ConstructionLaser laser)
        {
            this.id = id;
            this.laser = laser;
            this.timer = 0f;
            this.defaultPosition = transform.localPosition;
        }

        /// <summary>
        /// Returns true only once the dwell timer has run out, which the caller takes as a request
        /// for a new work point. Until then the head SmoothDamps toward location. Once it is within
        /// STOPPING_DISTANCE it snaps there and casts the laser a single time, because location
        /// then equals the position and the branch is skipped. The timer keeps counting during
        /// travel as well.
        /// </summary>
        public bool Update(float deltaTime)
        {
            if (timer > 0f)
            {
                timer -= deltaTime;
                if (location != transform.localPosition)
                {
                    if (Utils.IsDistanceLow(location, transform.localPosition, STOPPING_DISTANCE))
                    {
                        location = transform.localPosition;
                        laser.Cast(id, laserPoint, point);
                    }
                    else
                    {
                        transform.localPosition = Vector3.SmoothDamp(transform.localPosition, location, ref velocity, speed);
                    }
                }
                return false;
            }
            return true;
        }

        public void Reset()
        {
            transform.localPosition = defaultPosition;
        }

        /// <summary>
        /// Lerping from the current position with a rising progress makes the head close in faster
        /// each frame; at progress 1 it lands exactly on defaultPosition.
        /// </summary>
        public void Closing(float progress)
        {
            transform.localPosition = Vector3.Lerp(transform.localPosition, defaultPosition, progress);
        }

        /// <summary>
        /// Hides this head's beam until Update sees it reach the new location and casts again.
        /// </summary>
        public void SetWorkPoint(Vector3 location, Vector3 point, float time)
        {
            this.location = location;
            this.point = point;
            this.timer = time;
            this.laser.Hide(this.id);
        }
    }

    private struct WorkPoint
    {
        public Vector3 point;
        public float weight;

        public WorkPoint(Vector3 point, float weight)
        {
            this.point = point;
            this.weight = weight;
        }
    }

    private const float MIN_PITCH = 0.8f;
    private const float MAX_PITCH = 1.2f;
    /// <summary>
    /// Added to a work point's weight each time it is chosen, so it counts as 2 extra units of
    /// distance in GetWorkPoint and steers later picks elsewhere.
    /// </summary>
    private const float WEIGHT_DELTA = 2f;
    /// <summary>
    /// Vertices at or below this height are never used as work points.
    /// </summary>
    private const float MIN_VERTEX_HEIGHT = 0.25f;

    public Interval headHeightRange;
    public Interval headUpdateDelay;

    public Transform constructionPlatform;
    public ConstructionHead[] heads;
    public ConstructionLaser laser;
    public AudioSource audioSource;
    public AudioClip openPlatformClip;
    public AudioClip moveHeadClip;
    public AudioClip closePlatformClip;

    public State state { get; private set; }
    public float platformAnimationTime = 1f;
    public Vector3 platformConstructionPosition = Vector3.up;

    /// <summary>
    /// Seconds left in the current opening or closing phase; it counts down and may end slightly
    /// negative on the last frame.
    /// </summary>
    private float timer;
    private List<WorkPoint> workPoints = new List<WorkPoint>();
    public bool visible { get; private set; }

    private void Awake()
    {
        this.laser.Init(heads.Length);
        this.laser.show = false;
        for (int i = 0; i < heads.Length; i++)
        {
            heads[i].Init(i, laser);
        }
    }

    public void Play(Vector3[] vertices)
    {
        if (state != State.Openning)
        {
            // Example: with platformAnimationTime 1 and 0.3 s of closing left, the platform is 70%
            // down, so opening gets 0.7 s and resumes from there. Calling Play while already
            // opening only refreshes the work points.
            timer = (state == State.Closing) ? platformAnimationTime - timer : platformAnimationTime;
            state = State.Openning;
            PlaySound(openPlatformClip);
        }

        InitWorkPoints(vertices);
    }

    public void Stop()
    {
        if (state != State.Default && state != State.Closing)
        {
            // Stopping mid-opening mirrors the elapsed time in the same way; from Constructing the
            // full time is used.
            timer = (state == State.Openning) ? platformAnimationTime - timer : platformAnimationTime;
            state = State.Closing;
            PlaySound(closePlatformClip);
        }
        // The laser is stopped and hidden even when no phase change happens.
        laser.Stop();
        this.laser.show = false;
    }

    public void SetVisible(bool value)
    {
        visible = value;
        laser.SetVisible(value);
        if (visible)
        {
            audioSource.enabled = true;
            // Update writes no positions while hidden, so on becoming visible while idle
            // everything is snapped back to rest.
            if (state == State.Default)
            {
                audioSource.Stop();
                laser.Clear();
                constructionPlatform.localPosition = Vector3.zero;
                for (int i = 0; i < heads.Length; i++)
                {
                    heads[i].Reset();
                }
            }
            else if (state == State.Constructing)
            {
                // The platform may not have moved while hidden, so it is placed at its raised
                // position directly.
                constructionPlatform.localPosition = platformConstructionPosition;
            }
        }
        else
        {
            audioSource.enabled = false;
        }
    }

    private void Update()
    {
        float deltaTime = Time.deltaTime;
        if (deltaTime <= 0f) return;

        switch (state)
        {
            case State.Openning:
                // A reversal can leave no time at all (Stop then Play in one frame), which still
                // has to end the state.
                if (timer >= 0f)
                {
                    timer -= deltaTime;
                    if (visible)
                    {
                        // Progress rises from 0 to 1 as timer falls, so a timer of 0.25 out of 1 s
                        // gives 0.75. The timer runs even while hidden.
                        var progress = 1f - (timer / platformAnimationTime);
                        constructionPlatform.localPosition = Vector3.Lerp(Vector3.zero, platformConstructionPosition, progress);
                    }
                    if (timer <= 0f)
                    {
                        state = State.Constructing;
                        // Beams appear only once the platform is fully raised.
                        this.laser.show = true;
                    }
                }
                break;
            case State.Constructing:
                if (this.visible && workPoints.Count > 0)
                {
                    for (int i = 0; i < heads.Length; i++)
                    {
                        if (heads[i].Update(deltaTime))
                        {
                            var location = heads[i].transform.localPosition;

                            // Only the height is randomised; x and z stay where the head already
                            // is.
                            location.y = headHeightRange.random;
                            heads[i].SetWorkPoint(location, GetWorkPoint(location), headUpdateDelay.random);
                            // Not forced, so the move sound starts only if nothing is playing, and
                            // several heads retargeting in one frame don't restart it.
                            PlaySound(moveHeadClip, false);
                        }
                    }
                }
                break;
            case State.Closing:
                if (timer >= 0f)
                {
                    timer -= deltaTime;
                    if (visible)
                    {
                        float progress = 1f - (timer / platformAnimationTime);
                        constructionPlatform.localPosition = Vector3.Lerp(platformConstructionPosition, Vector3.zero, progress);
                        for (int i = 0; i < heads.Length; i++)
                        {
                            heads[i].Closing(progress);
                        }
                    }
                    if (timer <= 0f)
                    {
                        state = State.Default;
                    }
                }
                break;
        }
    }

    private void PlaySound(AudioClip clip, bool forced = true)
    {
        // Nothing plays while hidden, and a forced sound cuts off the current clip. Pitch is
        // randomised between 0.8 and 1.2 on each play.
        if (visible && (forced || !audioSource.isPlaying))
        {
            audioSource.Stop();
            audioSource.pitch = Random.Range(MIN_PITCH, MAX_PITCH);
            audioSource.clip = clip;
            audioSource.Play();
        }
    }

    private void InitWorkPoints(Vector3[] vertices)
    {
        // A fresh list drops the weights from any earlier Play. Each starting weight is random in
        // 0 to 2, so the first picks are not purely the nearest vertices.
        workPoints = new List<WorkPoint>();
        for (int i = 0; i < vertices.Length; i++)
        {
            var vertex = vertices[i];
            if (vertex.y > MIN_VERTEX_HEIGHT)
            {
                workPoints.Add(new WorkPoint(vertex, Random.Range(0f, 2f)));
            }
        }
    }

    private Vector3 GetWorkPoint(Vector3 location)
    {
        float minDistance = float.PositiveInfinity;
        int index = -1;
        for (int i = 0; i < workPoints.Count; i++)
        {
            // The score is distance plus weight. A vertex 0.5 away with weight 1 scores 1.5 and
            // beats one 0.2 away that has already been picked twice, whose weight is at least 4.
            float distance = Vector3.Distance(workPoints[i].point, location) + workPoints[i].weight;
            if (distance < minDistance)
            {
                index = i;
                minDistance = distance;
            }
        }

        if (index >= 0)
        {
            // WorkPoint is a struct, so it is copied, changed and written back for the new weight
            // to stick.
            WorkPoint workPoint = workPoints[index];
            workPoint.weight += WEIGHT_DELTA;
            workPoints[index] = workPoint;

            // The vertex is converted from goTransform's local space to world space for the laser.
            return this.goTransform.TransformPoint(workPoint.point);
        }
        else
        {
            // Reached only when there are no work points; the head then aims at its own location.
            return location;
        }
    }

    private void OnDrawGizmosSelected()
    {
        if (heads != null)
        {
            Gizmos.color = Color.green;
            for (int i = 0; i < heads.Length; i++)
            {
                // Marks each head's beam origin in the editor while the object is selected.
                Gizmos.DrawSphere(heads[i].laserPoint, 0.025f);
            }
        }
    }
}
