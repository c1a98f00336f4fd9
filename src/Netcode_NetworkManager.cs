/*
 * Extends the network manager to count players added on the server and publish that count through
 * the messenger. StartHostUI only starts hosting.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Netcode_NetworkManager : NetworkManager {

    public int totalPlayers = 0;
	private Netcode_GameManager gameManager;
    private NetworkDiscovery discovery;

    void Start () {
		gameManager = Netcode_GameManager.GetInstance();
	}

    public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
    {
        base.OnServerAddPlayer(conn, playerControllerId);
        // The count rises after the base adds the player, so the first join publishes 1.
        totalPlayers += 1;
        Netcode_GameManagerMessenger.GetInstance().CmdSetTotalPlayers(totalPlayers);
    }

    public void StartHostUI()
    {
        StartHost();
    }

}
