using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class MultiplayerServicesAdapter : MonoBehaviour
{
	public class Invite
	{
		public readonly string id;
		public readonly bool autoAccept;

		// The game shows no invite message, so it is not kept.
		public Invite(string id, string message, bool autoAccept)
		{
			this.id = id;
			this.autoAccept = autoAccept;
		}
	}

	public event Action<MultiplayerServicesAdapter, Invite> onInviteReceived;
	public event Action<MultiplayerServicesAdapter, List<Invite>> onInvitesListUpdated;

	public abstract bool isAuthenticated { get; }

	// The service is hooked up as soon as the adapter exists, before any caller asks it anything.
	private void OnEnable()
	{
		Activate();
	}

	public MultiplayerServicesAdapter Instantiate()
	{
		MultiplayerServicesAdapter adapter = Instantiate(this);
		adapter.name = name;
		return adapter;
	}

	protected abstract void Activate();

	public abstract void SetInviteProcessing(bool value);

	// Invites reach this adapter only once accepted (OnInviteReceived); there is no inbox to list.
	public virtual int GetInvitesCount()
	{
		return 0;
	}

	public virtual void RequestInvites()
	{
		if (onInvitesListUpdated != null)
			onInvitesListUpdated(this, new List<Invite>());
	}

	protected void OnInviteReceived(Invite invite)
	{
		if (onInviteReceived != null)
			onInviteReceived(this, invite);
	}
}
