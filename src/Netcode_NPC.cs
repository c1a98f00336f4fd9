/*
 * Synchronises NPC position and yaw. The server writes its transform into synced fields every
 * frame, and clients either copy them or, with prediction on, extrapolate from the last two
 * samples received. Only the server runs the AI brain.
 */
using UnityEngine;
using UnityEngine.Networking;

[NetworkSettings(channel = 0, sendInterval = 0.03f)]
public class Netcode_NPC : NetworkBehaviour
{

	[SyncVar]
	Vector3 npcPosition;
	[SyncVar]
	float npcRotation;
	Vector3 rotation;
    NPC_Brain npcBrain;

    public static bool predict = true;
    /// <summary>
    /// Index 1 holds the newest distinct sample and the real time it arrived, and index 2 holds the
    /// one before it.
    /// </summary>
    Vector3 lastPos1, lastPos2;
    float lastRot1, lastRot2, timeStamp1, timeStamp2;

    void Awake ()
	{
		rotation = Vector3.zero;
        npcBrain = GetComponent<NPC_Brain>();
    }

    void Start ()
	{
		if(isServer == false) //Disables any AI related scripts not intended to run on all clients.
		{
			npcBrain.enabled = false;
		}
        // Equal stamps make packetDelta zero, so extrapolation waits for two samples.
        timeStamp2 = timeStamp1 = Time.realtimeSinceStartup;
    }
	
	void Update ()
	{

		if(isServer == true)
		{
			CmdUpdateNPCPosition(transform.position, transform.rotation.eulerAngles.y); //Updates values to be sent to all clients. 
		}
		else
		{

            if (predict == false)
            {
                rotation.y = npcRotation;
                transform.rotation = Quaternion.Euler(rotation);
                transform.position = npcPosition;
            }
            else
            {
                // Any change in a synced value counts as a new sample: the history shifts and the
                // object snaps to it.
                if (lastPos1 != npcPosition || lastRot1 != npcRotation)
                {

                    timeStamp2 = timeStamp1;
                    timeStamp1 = Time.realtimeSinceStartup;

                    lastRot2 = lastRot1;
                    lastRot1 = npcRotation;
                    lastPos2 = lastPos1;
                    lastPos1 = npcPosition;

                    transform.position = npcPosition;
                    transform.rotation = Quaternion.Euler(0, npcRotation, 0);
                }
                else
                {

                    float timeDelta = Time.realtimeSinceStartup - timeStamp1;
                    float packetDelta = timeStamp1 - timeStamp2;
                    if (packetDelta > 0)
                    {
                        // Advances up to 80% of the last step. With samples 0.03 s apart and 0.015
                        // s elapsed, t = 0.4. Once a full interval has passed, t drops to 0 and
                        // the object sits at the last sample.
                        float t = timeDelta > packetDelta ? 0 : 0.8f * (timeDelta / packetDelta);
                        Vector3 newPos = (lastPos1 - lastPos2) * t;
                        // DeltaAngle takes the shortest turn, so 350 to 10 degrees is +20.
                        float newRot = Mathf.DeltaAngle(lastRot2, lastRot1) * t;

                        rotation.y = lastRot1 + newRot;
                        transform.rotation = Quaternion.Euler(rotation);
                        transform.position = lastPos1 + newPos;
                    }

                }

            }

		}
	}


	[Command]
	void CmdUpdateNPCPosition(Vector3 position, float rotation)
	{
		npcPosition = position;
		npcRotation = rotation;
	}

}
