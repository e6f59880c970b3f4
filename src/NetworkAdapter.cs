/*
 * Base for a network service adapter: subclasses do the work in the abstract methods and report
 * each outcome through the protected On methods, which raise the matching public event for
 * listeners. isConnected is set from the matchmaking result and cleared on either disconnect.
 * Callers can therefore read the link state without tracking events. Instantiate clones the
 * adapter.
 */
using System;
using UnityEngine;

public abstract class NetworkAdapter : MonoBehaviour
{
	public event Action<NetworkAdapter, bool> onAuthenticate;
	public event Action<NetworkAdapter, bool> onMatchmakingComplete;
	public event Action<NetworkAdapter> onMatchmakingCanceled;
	public event Action<NetworkAdapter, bool> onHostInitiated;
	public event Action<NetworkAdapter, byte[]> onMessageReceived;
	public event Action<NetworkAdapter> onDisconnected;
	public event Action<NetworkAdapter> onOpponentDisconnected;

	// True from a successful matchmaking until either side disconnects.
	public bool isConnected { get; private set; }

	public abstract bool isAuthenticated { get; }
	public abstract bool isHost { get; }

	/// <summary>
	/// Unity names a clone with "(Clone)" appended; copying the name back keeps the prefab's name
	/// on the copy.
	/// </summary>
	public NetworkAdapter Instantiate()
	{
		NetworkAdapter adapter = Instantiate(this);
		adapter.name = name;
		return adapter;
	}

	public abstract void Authenticate();
	public abstract void FindMatch();
	public abstract void InvitePlayer();
	public abstract void InitHost();
	public abstract void AcceptInvitation(string id);
	public abstract void CancelSearch();
	public abstract void SendMessage(byte[] message, bool reliable);
	public abstract void Disconnect();
	public abstract void Close();

	// The inbox holds the invites already received; joining from it accepts the latest one.
	public void AcceptFromInbox()
	{
		AcceptInvitation(null);
	}

	protected void OnAuthenticate(bool success)
	{
		// An event with no subscribers is null, so each raiser checks before invoking.
		if (onAuthenticate != null)
			onAuthenticate(this, success);
	}

	protected void OnMatchmakingComplete(bool success)
	{
		// The result is stored as is, so a failed search also clears the flag, and listeners
		// already see it.
		isConnected = success;
		if (onMatchmakingComplete != null)
			onMatchmakingComplete(this, success);
	}

	protected void OnMatchmakingCanceled()
	{
		if (onMatchmakingCanceled != null)
			onMatchmakingCanceled(this);
	}

	protected void OnHostInitiated(bool success)
	{
		if (onHostInitiated != null)
			onHostInitiated(this, success);
	}

	protected void ReceivedMessage(byte[] data)
	{
		if (onMessageReceived != null)
			onMessageReceived(this, data);
	}

	protected void OnDisconnected()
	{
		isConnected = false;
		if (onDisconnected != null)
			onDisconnected(this);
	}

	protected void OnOpponentDisconnected()
	{
		isConnected = false;
		if (onOpponentDisconnected != null)
			onOpponentDisconnected(this);
	}
}
