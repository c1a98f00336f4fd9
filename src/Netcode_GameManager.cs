/*
 * Keeps a static reference to the most recently awoken game manager and, when the server starts,
 * spawns a row of NPCs for all clients. Player deaths go through a command that lowers a count of
 * living players, which only changes on the server.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;

public class Netcode_GameManager : NetworkBehaviour 
{

	//references
	public List<Netcode_Health> players;

	//scene manager
	public enum GameStates 
	{
		WaitingForPlayers,
		GetReady,
		Playing,
		VictoryScreen
	}

	GameStates gameState;

	//npcs
	public GameObject NPC;
	Vector3 spawnOffset;
	int i;
	GameObject spawnedNPC;

	//ui
	Netcode_GameManagerMessenger gameManagerMessenger;

	private static Netcode_GameManager instance;

	void Awake()
	{
		instance = this;
	}

	public static Netcode_GameManager GetInstance()
	{
		return instance;
	}

    public override void OnStartServer()
    {
        spawnOffset = Vector3.zero;
        // Spawns 30 NPCs one unit apart along z, so they stand at z = 0 through z = 29.
        for (i = 0;i < 30;i++)
        {
            spawnedNPC = Instantiate(NPC, spawnOffset, Quaternion.Euler(Vector3.zero));
            NetworkServer.Spawn(spawnedNPC);
            spawnOffset.z += 1;
        }
    }

    int totalPlayers;
    int alivePlayers;

    public void OnePlayerDied()
	{
		CmdOnePlayerDied();
	}

	[Command]
	void CmdOnePlayerDied()
	{
		alivePlayers --;
	}

}
