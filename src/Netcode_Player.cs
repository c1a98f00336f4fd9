/*
 * Moves the owning player from axis input and sends its position, yaw and camera pitch to the
 * server every frame, tagged with a rising counter. The server stores these in SyncVars. Other
 * clients either snap to them or, when predict is on, extrapolate from the last two samples. Death
 * runs CmdPlayerdied, then RpcPlayerDied on every client. There only the owner detaches the
 * camera, has the server destroy this object, notifies the game manager and shows the game-over
 * plane.
 */
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// SyncVar changes go out at most every 0.1 s, so remote copies get roughly ten samples a second
/// while msgNum may skip several values between them.
/// </summary>
[NetworkSettings(channel = 0, sendInterval = 0.1f)]
public class Netcode_Player : NetworkBehaviour
{

    public CharacterBase.CharacterData data;

    public float speed;

    public Transform cameraPosition;

    public Transform vomitPositionMelee;
    public Transform vomitPositionRange;

    public Transform weaponPosition;


    public MeshRenderer playerMesh;
    public GameObject playerMeshGo;

    Transform cameraTransform;

    Vector3 movementDirection;

    CharacterTransmitter transmitter;
    CharacterHitman hitman;

    public static bool predict = true;

    [SyncVar] Vector3 netPosition; 
    [SyncVar] float netRotation;
    [SyncVar] float netCameraAngle;
    [SyncVar] int msgNum;

    /// <summary>
    /// On the owner this counts outgoing commands; on remote copies it holds the last msgNum seen,
    /// so a mismatch marks a new sample.
    /// </summary>
    int localMsgNum = 0;

    /// <summary>
    /// The ...1 fields hold the newest received sample and the ...2 fields the one before it.
    /// </summary>
    Vector3 lastPos1;
    Vector3 lastPos2;

    float lastRot1;
    float lastRot2;

    float timeStamp1;
    float timeStamp2;

    void Awake() {
        hitman = GetComponent<CharacterHitman>();
        transmitter = GetComponent<CharacterTransmitter>();
    }

	
	// Use this for initialization
	void Start ()
    {
        // Vomit spawn points are reparented to the camera so they follow the view; the owner's own
        // mesh is hidden.
        if(isLocalPlayer)
        {

            Camera.main.transform.parent = cameraPosition;
            Camera.main.transform.position = cameraPosition.position;
            Camera.main.transform.rotation = cameraPosition.rotation;


            vomitPositionMelee.parent = Camera.main.transform;
            vomitPositionRange.parent = Camera.main.transform;

            playerMeshGo.SetActive(false);

            Transform go = Camera.main.transform.Find("GameOverPlane");

            if(go) 
                go.gameObject.SetActive(false);

            cameraTransform = Camera.main.transform;

            lastPos1 = transform.position;

        }else
        {
            if(transmitter)
                transmitter.enabled = false;

            if(hitman)
                hitman.enabled = false;
        }
	}
	
	// Update is called once per frame
	void Update ()
    {

        if (isLocalPlayer)
        {

            movementDirection.x = Input.GetAxis("Horizontal");
            movementDirection.z = Input.GetAxis("Vertical");

            // Moves along world X and Z regardless of facing; speed is in units per second.
            transform.position += movementDirection * speed * Time.deltaTime;

            CmdUpdatePlayerPos(
                                            transform.position, 
                                            transform.rotation.eulerAngles.y,
                                            cameraTransform.rotation.eulerAngles.x,
                                            localMsgNum++
                                           );

        }else
        {


            if(predict == false)
            {
                transform.position = netPosition;
                transform.rotation = Quaternion.Euler(0, netRotation, 0);

            }else
            {

                // A new sample shifts the history and snaps the copy to it.
                if (localMsgNum != msgNum)
                {
                    localMsgNum = msgNum;

                    timeStamp2 = timeStamp1;
                    timeStamp1 = Time.realtimeSinceStartup;

                    lastRot2 = lastRot1;
                    lastRot1 = netRotation;

                    lastPos2 = lastPos1;
                    lastPos1 = netPosition;


                    transform.position = netPosition;
                    transform.rotation = Quaternion.Euler(0, netRotation, 0);


                }else
                {
                    // Example: lastPos2 (0,0,0) and lastPos1 (1,0,0) arrived 0.1 s apart; 0.05 s
                    // later percentual is 0.5, giving (1.5,0,0).
                    float progress = Time.realtimeSinceStartup - timeStamp1;
                    float deltaTime = timeStamp1 - timeStamp2;

                    // Equal timestamps would divide by zero, so the copy then holds still.
                    if(deltaTime > 0.0f)
                    {
                        float percentual = progress / deltaTime;

                        Vector3 advance = (lastPos1 - lastPos2) * percentual;
                        // DeltaAngle takes the shorter turn: 350 to 10 degrees counts as +20.
                        float advanceRotation = Mathf.DeltaAngle(lastRot2, lastRot1) * percentual;

                        transform.rotation = Quaternion.Euler(0, lastRot1 + advanceRotation, 0);
                        transform.position = lastPos1 + advance;

                    }



                }

            }

            

            cameraPosition.localRotation = Quaternion.Euler(netCameraAngle, 0, 0);

        }

        

        

	}

    [Command]
    private void CmdUpdatePlayerPos(Vector3 position, float rotation, float cameraRotation, int msgNumber)
    {

        netPosition = position;
        netRotation = rotation;

        netCameraAngle = cameraRotation;

        msgNum = msgNumber;

    }

    [Command]
    public void CmdPlayerdied()
    {
        RpcPlayerDied();
    }

    [Command]
    void CmdDestroyNetPlayer()
    {
        NetworkServer.Destroy(gameObject);
    }


    [ClientRpc]
    void RpcPlayerDied() {


        // The camera is unparented before this object is destroyed so it stays in the scene.
        if(isLocalPlayer)
        {
            Camera.main.transform.parent = null;

            CmdDestroyNetPlayer();
            Netcode_GameManager.GetInstance().OnePlayerDied();

            Transform go = Camera.main.transform.Find("GameOverPlane");

            if(go) 
                go.gameObject.SetActive(true);

        }
    }






    #region MISC

        /// <summary>
        /// On a host both flags are true, so both calls run.
        /// </summary>
        void OnApplicationQuit()
        {
            if(isServer)
                NetworkManager.singleton.StopHost();
            if(isClient)
                NetworkManager.singleton.StopClient();
        }


    #endregion
}
