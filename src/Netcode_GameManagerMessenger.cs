/*
 * Carries the player count from the server to clients. The command sets the synced total and its
 * label, and the hook repeats both on each client when the value changes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class Netcode_GameManagerMessenger : NetworkBehaviour
{

	private static Netcode_GameManagerMessenger localInstance;

	[SyncVar]
	public Netcode_GameManager.GameStates gamestate;

	[SyncVar(hook = "OnTotalPlayers")]
	public int totalPlayers;
	public Text totalPlayersText;

	void Awake()
	{
		localInstance = this;
	}

	public static Netcode_GameManagerMessenger GetInstance()
	{
		return localInstance;
	}

	[Command]
	public void CmdSetTotalPlayers(int players)
	{
		totalPlayers = players;
		totalPlayersText.text = totalPlayers.ToString();
	}

	/// <summary>
	/// UNET hooks receive the new value without storing it, so the field is assigned here.
	/// </summary>
	void OnTotalPlayers(int players)
	{
		totalPlayers = players;
		totalPlayersText.text = totalPlayers.ToString();
	}

}
