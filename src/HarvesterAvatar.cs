/*
 * Mirrors a harvester from synced data instead of simulating it. SyncPosition hands position and
 * velocity to AvatarMovement, and SyncState decodes a single byte produced by ConvertState.
 * SetState plays the view effects for each change among the three states, and LateUpdate turns the
 * avatar toward the crystal while mining. Hit is empty, so damage has no effect on the avatar.
 */
using UnityEngine;

public class HarvesterAvatar : Target {
	private const float AIM_SMOOTH_RATIO = 10.0f;
	private const float MOVEMENT_SMOOTH = 10.0f;
	private const byte DEFAULT_STATE = 255;
    private const byte LOADED_STATE = 254;
	public float rotationSpeed = 5.0f;
	public HarvesterView view;
	public AvatarMovement avatarMovement;
    public Vector3 center;
	public TargetFogController fogController;

	private Vector3 smoothVelocity;
	private Vector3 miningPoint;
	private Map map;

	public State state { get; private set; }
	public override Vector3 pivot { get { 
			return base.pivot + center;
		} }

	public override void Init(Faction faction) {
		// The map is looked up on the first Init only and kept for later reinitialisation.
		if(map == null) {
			map = Map.Find();
		}
		base.Init(faction);
		state = State.Default;
		avatarMovement.Init();
		view.Init(faction.colorSchemeId);
		fogController.Init(faction.ally);
	}

    public void SetState(State value){
        // Repeated syncs of the same state do nothing, so view effects play once per change;
        // leaving Loaded for Mining or Default plays Upload first.
        if(state != value) {
            switch (value) {
                case State.Default: {
                    if(state == State.Loaded) {
                        view.Upload();
                    } else if(state == State.Mining) {
                        view.Mining(false);
                    }
                }break;
                case State.Loaded: {
                    if(state == State.Mining) {
                        view.Mining(false);
                    }
                    view.Load();
                }break;
                case State.Mining: {
                    if(state == State.Loaded) {
                        view.Upload();
                    }
                    view.Mining(true);
                }break;
            }
            state = value;
        }
    }

	void LateUpdate() {
        if(state != State.Default) {
            if (state == State.Mining) {
                Vector3 target = miningPoint;
                target.y = position.y;
                rotation = Quaternion.Slerp(rotation, Quaternion.LookRotation(target - position, Vector3.up), AIM_SMOOTH_RATIO * Time.deltaTime);
            }
        }
    }

	public void SyncPosition(Vector3 position, Vector3 velocity, float deltaTime) {
		avatarMovement.SyncPosition(position, velocity, deltaTime);
	}

	public override void SetVisible(bool value) {
		base.SetVisible(value);
		view.SetVisible(value);
	}

    public override void Hit(Damage damage) { }

	public override void Explose() {
		view.Explose();
		Destroy();
	}

	public override void Destroy() {
		base.Destroy();
		avatarMovement.Release();
		Remove();
	}

	public void SyncState(byte value) {
		if(value == DEFAULT_STATE) {
            SetState(State.Default);
        }else if (value == LOADED_STATE) {
            SetState(State.Loaded);
        } else {
            // Any byte other than 254 and 255 is a crystal index. E.g. a harvester mining point id
            // 3 sends 3, and the avatar takes crystals[3] of the mineral point the map finds for
            // its faction and position, so ids must stay below 254.
            int crystalId = value;
            MineralPoint mineralPoint = map.GetMineralPoint(faction, position);
            miningPoint = mineralPoint.crystals[crystalId].position;
            SetState(State.Mining);
        }
    }

	/// <summary>
	/// Return and Upload map to Loaded; Follow and None map to Default, so finishing an upload
	/// plays view.Upload on the mirror.
	/// </summary>
	public static byte ConvertState(Harvester harvester) {
        if(harvester.state == Harvester.State.Mining) {
            // The id is cast to a byte, so it only decodes as a crystal in SyncState when it is
            // between 0 and 253.
            return (byte)harvester.miningPoint.id;
        } else if (harvester.state == Harvester.State.Return || harvester.state == Harvester.State.Upload){
            return LOADED_STATE;
        } else {
            return DEFAULT_STATE;
        }
    }

    public enum State {
        Default, Mining, Loaded
    }
}
