// Stand-in for the Game Center service (its native bridge): sign-in, matchmaking, invites and data between two programs on this machine.
using System;
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

// The local player is the one named by the environment variable GAMECENTER_PLAYER. Once signed in, the program
// links to the other program over 127.0.0.1 and the port in GAMECENTER_PORT: the first one to get the port
// listens, the other connects, and a lost link is made again. Both programs use the link for every match
// and invite that follows.
// A frame on the link is a little-endian Int32 length, then that many bytes: the frame type and its payload.
public class GameCenterMultiplayer : MonoBehaviour
{
	const byte HELLO = 1;  // payload: the sender's player id (UTF-8); the first frame on a link
	const byte SEARCH = 2; // the sender looks for a match
	const byte INVITE = 3; // the sender invites the receiver
	const byte CANCEL = 4; // the sender stopped searching or withdrew its invite
	const byte ACCEPT = 5; // the sender joins the receiver's search or invite: the match starts
	const byte DATA = 6;   // payload: one message of the game, unchanged
	const byte LEAVE = 7;  // the sender left the match
	// Reported by the link thread, never sent.
	const byte LINKED = 100;
	const byte UNLINKED = 101;

	enum State { Idle, Searching, Inviting, Playing }

	public event Action<GameCenterMultiplayer, bool> onAuthenticate;
	public event Action<GameCenterMultiplayer> onMatchmakerCancelled;
	public event Action<GameCenterMultiplayer> onMatchmakerFailed;
	public event Action<GameCenterMultiplayer, string> onOpponentConnect;
	public event Action<GameCenterMultiplayer, string> onOpponentDisconnect;
	public event Action<GameCenterMultiplayer, string> onBestHostChosen;
	public event Action<GameCenterMultiplayer> onPlayerDisconnect;
	public event Action<GameCenterMultiplayer, byte[]> onDataReceived;
	public event Action<GameCenterMultiplayer, string> onAcceptedInviteReceived;

	string playerId;
	string opponentId;
	string inviterId; // the other player, while their invite stands
	State state;
	TcpClient link;

	// Filled by the link thread (and by calls whose answer comes later), run on the main thread in Update.
	readonly ConcurrentQueue<Action> pending = new ConcurrentQueue<Action>();
	volatile bool closed;
	bool linking;
	TcpListener listener;
	TcpClient opened;

	// A program has one session: the one signed in last.
	static GameCenterMultiplayer session;

	// Once linking, the game's clock runs at most SPEED times as fast as the wall clock, so that two programs keep
	// about the same time (the engine's loop makes its frames as fast as it can). A program that fell behind (waiting
	// for its input, or stopped) goes on from its own time instead of catching up.
	const double SPEED = 4;
	const double MAX_LAG = 0.1; // wall-clock seconds
	readonly Stopwatch wallClock = new Stopwatch();
	double gameClockStart;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	void Update()
	{
		Pace();
		Action action;
		while (pending.TryDequeue(out action))
			action();
	}

	void Pace()
	{
		if (!linking)
			return;
		double game = (Time.realtimeSinceStartup - gameClockStart) / SPEED;
		double wall = wallClock.Elapsed.TotalSeconds;
		if (!wallClock.IsRunning || wall > game + MAX_LAG)
		{
			gameClockStart = Time.realtimeSinceStartup;
			wallClock.Restart();
		}
		else if (game > wall)
			Thread.Sleep(TimeSpan.FromSeconds(game - wall));
	}

	void OnDestroy()
	{
		Close();
	}

	// Ends the session: the link thread stops and the other program sees the link lost.
	void Close()
	{
		closed = true;
		if (listener != null)
			listener.Stop();
		if (opened != null)
			opened.Close();
	}

	public void Authenticate()
	{
		string id = Environment.GetEnvironmentVariable("GAMECENTER_PLAYER");
		bool success = !string.IsNullOrEmpty(id);
		if (success && playerId == null)
		{
			playerId = id;
			// A session left by an engine reset (tests start the program again in the same process) ends here.
			if (!ReferenceEquals(session, null))
				session.Close();
			session = this;
			int port;
			linking = int.TryParse(Environment.GetEnvironmentVariable("GAMECENTER_PORT"), out port);
			if (linking)
				new Thread(() => Link(port)) { IsBackground = true }.Start();
		}
		pending.Enqueue(() => { if (onAuthenticate != null) onAuthenticate(this, success); });
	}

	public bool IsAuthenticated()
	{
		return playerId != null;
	}

	public string GetPlayerId()
	{
		return playerId;
	}

	public void FindMatch(int minOpponents, int maxOpponents, int playerGroup, int version)
	{
		state = State.Searching;
		Send(SEARCH, null);
	}

	// The matchmaker's invite screen: the player invited is the one at the other end of the link.
	public void ShowMatchmatchmaker(int minOpponents, int maxOpponents, int playerGroup, int version)
	{
		state = State.Inviting;
		Send(INVITE, null);
	}

	public void CancelSearch()
	{
		if (state != State.Playing)
		{
			Send(CANCEL, null);
			state = State.Idle;
		}
		pending.Enqueue(() => { if (onMatchmakerCancelled != null) onMatchmakerCancelled(this); });
	}

	public void AcceptLastInvite()
	{
		if (inviterId != null)
			Join();
		else
			pending.Enqueue(() => { if (onMatchmakerFailed != null) onMatchmakerFailed(this); });
	}

	// Both sides choose the same player: the lower id.
	public void ChooseBestHostingPlayer()
	{
		string hostId = string.CompareOrdinal(playerId, opponentId) < 0 ? playerId : opponentId;
		pending.Enqueue(() => { if (onBestHostChosen != null) onBestHostChosen(this, hostId); });
	}

	// Every message arrives, so reliable and unreliable are the same here.
	public void SendData(byte[] message, bool reliable)
	{
		if (state == State.Playing)
			Send(DATA, message);
	}

	public void Disconnect()
	{
		if (state == State.Playing)
		{
			Send(LEAVE, null);
			state = State.Idle;
		}
		pending.Enqueue(() => { if (onPlayerDisconnect != null) onPlayerDisconnect(this); });
	}

	void Join()
	{
		Send(ACCEPT, null);
		state = State.Playing;
		inviterId = null;
		string id = opponentId;
		pending.Enqueue(() => { if (onOpponentConnect != null) onOpponentConnect(this, id); });
	}

	void Send(byte type, byte[] payload)
	{
		if (link == null)
			return;
		int length = payload == null ? 0 : payload.Length;
		byte[] frame = new byte[5 + length];
		BinaryPrimitives.WriteInt32LittleEndian(frame, 1 + length);
		frame[4] = type;
		if (payload != null)
			payload.CopyTo(frame, 5);
		try
		{
			link.GetStream().Write(frame, 0, frame.Length);
		}
		catch (IOException)
		{
			// The link is lost; its thread reports it.
		}
	}

	// Main thread: one frame from the link thread.
	void Receive(TcpClient client, byte type, byte[] payload)
	{
		if (type == LINKED)
		{
			link = client;
			Send(HELLO, Encoding.UTF8.GetBytes(playerId));
			// What this side was waiting for before the link existed.
			if (state == State.Searching)
				Send(SEARCH, null);
			else if (state == State.Inviting)
				Send(INVITE, null);
			return;
		}
		if (client != link)
			return;
		switch (type)
		{
		case UNLINKED:
			link = null;
			client.Close();
			inviterId = null;
			if (state == State.Playing)
			{
				state = State.Idle;
				if (onOpponentDisconnect != null)
					onOpponentDisconnect(this, opponentId);
			}
			break;
		case HELLO:
			opponentId = Encoding.UTF8.GetString(payload);
			break;
		case SEARCH:
			if (state == State.Searching)
				Join();
			break;
		case INVITE:
			// The player accepts every invite at once, as if from the service's notice.
			inviterId = opponentId;
			if (onAcceptedInviteReceived != null)
				onAcceptedInviteReceived(this, opponentId);
			break;
		case CANCEL:
			inviterId = null;
			break;
		case ACCEPT:
			if (state == State.Searching || state == State.Inviting)
			{
				state = State.Playing;
				if (onOpponentConnect != null)
					onOpponentConnect(this, opponentId);
			}
			else if (state == State.Idle)
			{
				// This side stopped waiting before the answer came.
				Send(LEAVE, null);
			}
			break;
		case DATA:
			if (state == State.Playing && onDataReceived != null)
				onDataReceived(this, payload);
			break;
		case LEAVE:
			if (state == State.Playing)
			{
				state = State.Idle;
				if (onOpponentDisconnect != null)
					onOpponentDisconnect(this, opponentId);
			}
			break;
		}
	}

	// Link thread: makes the link, reads its frames, and makes it again when it is lost.
	void Link(int port)
	{
		while (!closed)
		{
			TcpClient client = Open(port);
			if (client == null)
			{
				Thread.Sleep(250);
				continue;
			}
			opened = client;
			pending.Enqueue(() => Receive(client, LINKED, null));
			try
			{
				Stream stream = client.GetStream();
				byte[] length = new byte[4];
				while (true)
				{
					stream.ReadExactly(length);
					byte[] frame = new byte[BinaryPrimitives.ReadInt32LittleEndian(length)];
					stream.ReadExactly(frame);
					pending.Enqueue(() => Receive(client, frame[0], frame[1..]));
				}
			}
			catch (Exception e) when (e is IOException || e is ObjectDisposedException)
			{
				pending.Enqueue(() => Receive(client, UNLINKED, null));
			}
		}
	}

	// The first program to get the port listens for the other; when the port is taken, it connects.
	TcpClient Open(int port)
	{
		try
		{
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
		}
		catch (SocketException)
		{
			try
			{
				return new TcpClient("127.0.0.1", port) { NoDelay = true };
			}
			catch (SocketException)
			{
				return null;
			}
		}
		try
		{
			TcpClient client = listener.AcceptTcpClient();
			client.NoDelay = true;
			return client;
		}
		catch (SocketException)
		{
			return null; // stopped by OnDestroy
		}
		finally
		{
			listener.Stop();
		}
	}
}
