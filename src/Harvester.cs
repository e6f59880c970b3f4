/*
 * Drives a harvesting unit through a move, mine, return and unload cycle. FixedUpdate checks the
 * current state only on steps where GetTick(DELAY) passes. Follow waits for arrival and starts
 * Mining, and Mining fills progress to 1 and raises onMiningCompleted. Return waits for arrival
 * and starts Upload, and Upload drains progress to 0 and raises onUploadCopmleted. Both finished
 * phases drop to None, so the next leg has to come from a call to Follow or Return. Every
 * transition goes through SetState, which raises onStateUpdated, and Update turns the unit toward
 * the crystal while mining.
 */
using System;
using UnityEngine;

public class Harvester : Target {
    private const int DELAY = 5;
    private const float STOPPING_DISTANCE = 0.1f;
    private const float AIM_SMOOTH_RATIO = 10.0f;
    public NavMeshMovement movement;
    public HarvesterView view;
    public Vector3 center;
    public float miningTime;
    public float uploadTime;
    public int resources;
    public TargetFogController fogController;
    public HarvesterAvatar avatar;

    /// <summary>
    /// Target of the current leg, set by Follow and Return and compared with position to detect
    /// arrival.
    /// </summary>
    private Vector3 destination;
    
    public Harvester() { }

    public event Action<Harvester, State> onStateUpdated;
    public event Action<Harvester> onUploadCopmleted;
    public event Action<Harvester> onMiningCompleted;

    public State state { get; private set; }
    public float progress { get; private set; }
    public MineralPoint.MiningPoint miningPoint { get; private set; }
    public override Vector3 pivot { get { return base.pivot + center; } }

    void Start() {
        movement.SetType(type, false);
        RandomizeTick(20);
    }

    void FixedUpdate() {
        if (GetTick(DELAY)) {
            // Scaled by DELAY so that one pass covers the steps skipped between passes; e.g. a
            // 0.02 s fixed step gives dt 0.1, and with miningTime 2 progress rises by 0.05 per
            // pass.
            float dt = Time.deltaTime * DELAY;
            switch (state) {
                case State.Follow: {
                    if (Utils.IsRangeLow(destination, position, STOPPING_DISTANCE)) {
						movement.Stop(false);
                        view.Mining(true);
                        SetState(State.Mining);
                    }
                } break;
                case State.Mining: {
                    // Exact equality is reachable because Clamp01 stops progress at exactly 1.
                    if (progress == 1.0f) {
                        view.Mining(false);
                        view.Load();
                        SetState(State.None);
                        if (onMiningCompleted != null) {
                            onMiningCompleted(this);
                        }
                    } else if (Utils.IsRangeHigh(miningPoint.location, position, STOPPING_DISTANCE)) {
                        Follow(miningPoint);
                    } else {
                        progress = Mathf.Clamp01(progress + dt / miningTime);
                    }
                } break;
                case State.Return: {
                    if (Utils.IsRangeLow(destination, position, STOPPING_DISTANCE)) {
						movement.Stop(false);
                        SetState(State.Upload);
                    }
                } break;
                case State.Upload: {
                    // Upload counts down from whatever mining left, so a harvester whose progress
                    // is already 0 finishes on its first pass.
                    if (progress == 0.0f) {
                        view.Upload();
                        SetState(State.None);
                        if (onUploadCopmleted != null) {
                            onUploadCopmleted(this);
                        }
                    } else {
                        progress = Mathf.Clamp01(progress - dt / uploadTime);
                    }
                } break;
            }
        }
    }

    void Update() {
        if (state == State.Mining) {
            Vector3 target = miningPoint.point;
            // Flattening the target to the unit's height keeps the turn to yaw only, and Slerp by
            // AIM_SMOOTH_RATIO times deltaTime eases toward the crystal each frame.
            target.y = position.y;
            rotation = Quaternion.Slerp(rotation, Quaternion.LookRotation(target - position, Vector3.up), AIM_SMOOTH_RATIO * Time.deltaTime);
        }
    }

    void OnDrawGizmos() {
        Gizmos.color = Color.blue;
        Gizmos.DrawLine(position, destination);
    }

    public override void Init(Faction faction) {
        base.Init(faction);
        // Set directly, so onStateUpdated is not raised for the initial state.
        state = State.None;
        view.Init(faction.colorSchemeId);
        fogController.Init(faction.ally);
        movement.Init();
    }

    public void Stop() {
        SetState(State.None);
    }

    public void Follow(MineralPoint.MiningPoint value) {
        miningPoint = value;
        destination = miningPoint.location;
        SetState(State.Follow);
        movement.MoveTo(destination);
    }

    public void Return(Vector3 point) {
        destination = point;
        SetState(State.Return);
        movement.MoveTo(point);
    }

    /// <summary>
    /// Clears the carried amount and progress; Upload leaves progress at 0 but does not itself
    /// reset resources.
    /// </summary>
    public void Release() {
        progress = 0.0f;
        resources = 0;
    }

    private void SetState(State value) {
        state = value;
        if (onStateUpdated != null) {
            onStateUpdated(this, value);
        }
    }

    public override void SetVisible(bool value) {
        base.SetVisible(value);
        view.SetVisible(value);
    }

    public override void Explose() {
        view.Explose();
        Destroy();
    }

    public override void Destroy() {
        base.Destroy();
        movement.Release();
		Remove();
    }

    public enum State {
        None,
        Follow,
        Mining,
        Return,
        Upload
    }
}
