/*
 * Attaches sound effects to UI events: each serialized group binds its clips to button focus and
 * click, tab click, or screen show and close, and every handler plays through the shared manager.
 * Start initializes all groups, and Play spreads clips over a rotating pool of audio sources so
 * overlapping sounds do not cut each other off until the pool wraps.
 */
using System;
using UnityEngine;

public class UISoundManager : MonoBehaviour
{
	[Serializable]
	public class ButtonSound
	{
		public string name;
		public AudioClip focusSound;
		public AudioClip clickSound;
		public UIButton[] buttons;

		private UISoundManager manager;

		public void Init(UISoundManager manager)
		{
			this.manager = manager;
			for (int i = 0; i < buttons.Length; i++) {
				// A group with no clip for an event never subscribes to it, so no empty clip is
				// played.
				if (focusSound != null) {
					buttons[i].onFocused += OnButtonFocused;
				}

				if (clickSound != null) {
					buttons[i].onClicked += OnButtonClicked;
				}
			}
		}

		private void OnButtonClicked(UIButton button)
		{
			manager.Play(clickSound);
		}

		private void OnButtonFocused(UIButton button)
		{
			manager.Play(focusSound);
		}
	}

	[Serializable]
	public class TabButtonSound
	{
		public string name;
		public AudioClip clickSound;
		public UITabButton[] tabs;

		private UISoundManager manager;

		public void Init(UISoundManager manager)
		{
			this.manager = manager;
			for (int i = 0; i < tabs.Length; i++) {
				if (clickSound != null) {
					tabs[i].onClicked += OnTabClicked;
				}
			}
		}

		private void OnTabClicked(UITabButton button)
		{
			manager.Play(clickSound);
		}
	}

	[Serializable]
	public class DialogSound
	{
		public string name;
		public AudioClip openSound;
		public AudioClip closeSound;
		public UIScreen[] screens;

		private UISoundManager manager;

		public void Init(UISoundManager manager)
		{
			this.manager = manager;
			for (int i = 0; i < screens.Length; i++) {
				if (openSound != null) {
					screens[i].onShowed += OnScreenShowed;
				}

				if (closeSound != null) {
					screens[i].onClosed += OnScreenClosed;
				}
			}
		}

		private void OnScreenShowed(UIScreen screen)
		{
			manager.Play(openSound);
		}

		private void OnScreenClosed(UIScreen screen)
		{
			manager.Play(closeSound);
		}
	}

	public AudioSource[] audioSources;
	public ButtonSound[] buttonsSounds;
	public TabButtonSound[] tabsSounds;
	public DialogSound[] dialogsSounds;

	private int audioSourceIndex;

	void Start()
	{
		for (int i = 0; i < buttonsSounds.Length; i++) {
			buttonsSounds[i].Init(this);
		}

		for (int i = 0; i < tabsSounds.Length; i++) {
			tabsSounds[i].Init(this);
		}

		for (int i = 0; i < dialogsSounds.Length; i++) {
			dialogsSounds[i].Init(this);
		}
	}

	public void Play(AudioClip clip)
	{
		AudioSource source = GetAudioSource();
		source.Stop();
		source.clip = clip;
		source.Play();
	}

	private AudioSource GetAudioSource()
	{
		// Advances before use, so the first Play takes source 1; Stop then cuts off whatever was
		// still sounding on the reused source.
		audioSourceIndex = (audioSourceIndex + 1) % audioSources.Length;
		return audioSources[audioSourceIndex];
	}
}
