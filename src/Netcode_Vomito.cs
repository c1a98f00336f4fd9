/*
 * The server copy runs physics and pushes its pose into SyncVars every frame. Client copies
 * disable Vomito and the collider, drop the rigidbody and copy the synced pose each frame. Pose
 * updates go out every 0.01 s, set by both the attribute and the override.
 */
using UnityEngine;
using UnityEngine.Networking;

[NetworkSettings(channel = 0, sendInterval = 0.01f)]
public class Netcode_Vomito : NetworkBehaviour
{

    public Vomito vomito;
    public Rigidbody rbody;
    public Collider col;
    public ParticleSystem particles;

    [SyncVar] Vector3 netPosition;
    [SyncVar] Vector3 netRotation;
    [SyncVar] bool hitSomething;
    [SyncVar] bool isMelee;

    Vector3 lastPos1;
    Vector3 lastPos2;

    Vector3 lastRot1;
    Vector3 lastRot2;

    float timeStamp1;
    float timeStamp2;




    void Start()
    {

        hitSomething = false;

        if(isServer == false)
        {
            vomito.enabled = false;
            col.enabled = false;

            // Without the rigidbody, client copies move only by the synced pose.
            Destroy(rbody);

            transform.position = netPosition;
            transform.rotation = Quaternion.Euler(netRotation);
            

        }else
        {
            CmdUpdateNetPos(transform.position, transform.rotation.eulerAngles);
        }

    }



	
	// Update is called once per frame
	void Update ()
    {
        
        // netPosition starts at zero, so a client copy still sitting within 1 unit of the origin
        // hides its particles until a real position arrives.
        if(Vector3.Distance(transform.position, Vector3.zero) <= 1.0f)
            particles.gameObject.SetActive(false);
        else
            particles.gameObject.SetActive(true);

	    if(isServer)
        {

            CmdUpdateNetPos(transform.position, transform.rotation.eulerAngles);

       }else
        {

           transform.position = netPosition;
           transform.rotation = Quaternion.Euler(netRotation);

        }

       

	}

    [Command]
    void CmdUpdateNetPos(Vector3 newPos, Vector3 newRot)
    {
        netPosition = newPos;
        netRotation = newRot;
    }

    [Command]
    void CmdUpdateSize(bool isMeleee)
    {
        isMelee = isMeleee;
    }

    public override float GetNetworkSendInterval()
    {
        return 0.01f;
    }
}
