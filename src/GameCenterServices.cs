/*
 * Collects invites the player accepted through GameCenterMultiplayer and passes them to listeners
 * only while invite processing is on. Accepted invites queue in one list, and Update delivers just
 * the newest one and drops the rest. HoldInvite parks an invite in a second list, which moves into
 * the queue when processing is next enabled. isAuthenticated depends on the object found or
 * created in Activate.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameCenterServices : MultiplayerServicesAdapter
{
	public GameCenterMultiplayer gameCenterMultiplayerPrefab;

	private GameCenterMultiplayer gameCenterMultiplayer;
	private bool enableInviteProcessing;
	private readonly List<Invite> invites = new List<Invite>();
	private readonly List<Invite> holdedInvites = new List<Invite>();

	public override bool isAuthenticated
	{
		get { return gameCenterMultiplayer.IsAuthenticated(); }
	}

	private void Awake()
	{
		DontDestroyOnLoad(this);
	}

	private void Update()
	{
		if (enableInviteProcessing && invites.Count > 0)
		{
			var invite = invites[invites.Count - 1];

			OnInviteReceived(invite);
			invites.Clear();
		}
	}

	public void HoldInvite(Invite invite)
	{
		holdedInvites.Add(invite);
	}

	protected override void Activate()
	{
		gameCenterMultiplayer = FindObjectOfType<GameCenterMultiplayer>();
		if (gameCenterMultiplayer == null)
		{
			gameCenterMultiplayer = Instantiate(gameCenterMultiplayerPrefab);
			gameCenterMultiplayer.name = gameCenterMultiplayerPrefab.name;
		}
		
		gameCenterMultiplayer.onAcceptedInviteReceived += OnAcceptedInviteReceived;
	}

	public override void SetInviteProcessing(bool value)
	{
		enableInviteProcessing = value;

		if (value)
		{
			invites.AddRange(holdedInvites);
			holdedInvites.Clear();
		}
	}

	private void OnAcceptedInviteReceived(GameCenterMultiplayer gameCenter, string senderId)
	{
		// Every accepted invite is marked auto-accept, with an empty second field.
		invites.Add(new Invite(senderId, string.Empty, true));
	}
}
