/*
 * Persistent audio hub found or spawned through Find: it plays sounds round-robin on a pool of 2D
 * sources or positioned snapshots, and switches mixer snapshots between menu, game and battle
 * themes and their paused variants. The current stage decides which snapshot a pause toggles, and
 * a countdown in FixedUpdate can return to the game theme after a delay.
 */
using UnityEngine;
using UnityEngine.Audio;

public class SoundManager : MonoBehaviour
{
	public enum Sound
	{
		Select,
		Pointer,
		RallyPoint,
		GroupSelection,
		Attack,
		Alert,
		BeaconActivation,
		RemoveStructure,
		StartResearch,
		Notification,
		Invite,
		MatchFound
	}

	public enum Stage
	{
		Menu,
		Game,
		Battle
	}

	private const float PAUSE_ON_DELAY = 0.0f;
	private const float PAUSE_OFF_DELAY = 0.5f;

	public Stage stage { get; private set; }

	public AudioMixer audioMixer;
	public AudioMixerSnapshot menuSnapshot;
	public AudioMixerSnapshot gameSnapshot;
	public AudioMixerSnapshot gamePauseSnapshot;
	public AudioMixerSnapshot battleSnapshot;
	public AudioMixerSnapshot battlePauseSnapshot;
	public AudioSource[] audioSources;
	public SoundSnapshot[] soundSnapshots;
	public AudioClip[] clips;

	public float menuSnapshotTransitionTime = 2.0f;
	public float gameSnapshotTransitionTime = 3.0f;

	private int audioSourceIndex;
	private int soundSnapshotIndex;
	private static SoundManager managerReference;

	private float timer;

	public static SoundManager Find()
	{
		// Lookup order is the cached reference, then any instance in the loaded scenes, then a new
		// copy of the SoundManager prefab from Resources.
		if(managerReference == null) {
			managerReference = (SoundManager)FindObjectOfType(typeof(SoundManager));
			if(managerReference == null) {
				GameObject managerObject = Instantiate(Resources.Load("SoundManager", typeof(GameObject))) as GameObject;
				managerReference = managerObject.GetComponent<SoundManager>();
			}
		}

		return managerReference;
	}

	void Awake()
	{
		DontDestroyOnLoad(this);
	}

	void FixedUpdate()
	{
		if(timer > 0.0f) {
			timer -= Time.deltaTime;
			if(timer <= 0.0f) {
				SetGameTheme();
			}
		}
	}

	public void PlaySound(Sound sound)
	{
		AudioSource source = GetAudioSource();
		source.Stop();
		// The enum value is used as the clip index, so clips must follow the Sound order.
		source.clip = clips[(int)sound];
		source.Play();
	}

	public void PlaySound(Sound sound, Vector3 point)
	{
		SoundSnapshot snapshot = GetSoundSnapshot();
		snapshot.Play(clips[(int)sound], point);
	}

	private SoundSnapshot GetSoundSnapshot()
	{
		soundSnapshotIndex = (soundSnapshotIndex + 1) % soundSnapshots.Length;
		return soundSnapshots[soundSnapshotIndex];
	}

	private AudioSource GetAudioSource()
	{
		// Advances before reading, so with three sources the order is 1, 2, 0, 1; the Stop in
		// PlaySound cuts whatever that source was still playing.
		audioSourceIndex = (audioSourceIndex + 1) % audioSources.Length;
		return audioSources[audioSourceIndex];
	}

	public void SetPauseTheme(bool pause)
	{
		// In the Menu stage neither branch runs, so pausing leaves the menu snapshot as it is.
		if(stage == Stage.Battle) {
			if(pause){
				battlePauseSnapshot.TransitionTo(PAUSE_ON_DELAY);
			}else{
				battleSnapshot.TransitionTo(PAUSE_OFF_DELAY);
			}
		}else
		if(stage == Stage.Game) {
			if(pause){
				gamePauseSnapshot.TransitionTo(PAUSE_ON_DELAY);
			}else{
				gameSnapshot.TransitionTo(PAUSE_OFF_DELAY);
			}
		}
	}

	[ContextMenu("Menu Theme")]
	public void SetMenuTheme()
	{
		SetStage(Stage.Menu);
		menuSnapshot.TransitionTo(menuSnapshotTransitionTime);
	}

	[ContextMenu("Game Theme")]
	public void SetGameTheme()
	{
		SetStage(Stage.Game);
		gameSnapshot.TransitionTo(gameSnapshotTransitionTime);
	}

	public void SetGameTheme(float cooldown)
	{
		// Arms the countdown only when not already in the game stage; FixedUpdate switches to the
		// game theme when it reaches zero.
		if(stage != Stage.Game) {
			timer = cooldown;
		}
	}

	private void SetStage(Stage value)
	{
		stage = value;
		timer = 0f;
	}

	[ContextMenu("Battle Theme")]
	public void SetBattleTheme()
	{
		if(stage != Stage.Battle) {
			SetStage(Stage.Battle);
			battleSnapshot.TransitionTo(gameSnapshotTransitionTime);
		}

		// Every battle call clears any pending countdown, so a return to the game theme needs
		// SetGameTheme(cooldown) to be called again.
		ResetTimer();
	}

	private void ResetTimer()
	{
		timer = 0f;
	}
}
