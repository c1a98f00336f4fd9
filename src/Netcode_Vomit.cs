/*
 * On the server, spawns a vomit prefab at the melee or range point and launches it along that
 * point's forward direction. It then spawns the prefab on the network with authority given to this
 * player. Finally it tells every client to play a random clip from this object's
 * CharacterTransmitter.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Netcode_Vomit : NetworkBehaviour
{


    public GameObject vomitObject;

    public Transform vomitSpawnMelee;
    public Transform vomitSpawnRange;

    /// <summary>
    /// Only the most recent spawn is kept; each command overwrites both fields.
    /// </summary>
    GameObject instantiatedVomit;
    Vomito vomito;

    [Command]
    public void CmdVomitMelee()
    {

        if(vomitObject != null)
        {
            instantiatedVomit = Instantiate(vomitObject, vomitSpawnMelee.position, Quaternion.identity);

            vomito = instantiatedVomit.GetComponent<Vomito>();
            vomito.Send(Vomito.TransmissionType.MELEE, vomitSpawnMelee.TransformDirection(Vector3.forward));

            NetworkServer.SpawnWithClientAuthority(instantiatedVomit, gameObject);

            RpcVomitSound();

        }else
            print("No hay asignado un prefab de VOMITO. Agreguen uno al prefab de Netcode_Vomit ");

    }

    [Command]
    public void CmdVomitDistance()
    {

        if(vomitObject != null)
        {
            instantiatedVomit = Instantiate(vomitObject, vomitSpawnRange.position, Quaternion.identity);

            vomito = instantiatedVomit.GetComponent<Vomito>();
            vomito.Send(Vomito.TransmissionType.RANGE, vomitSpawnRange.TransformDirection(Vector3.forward));

            NetworkServer.SpawnWithClientAuthority(instantiatedVomit, gameObject);

            RpcVomitSound();
        }
        else
            print("No hay asignado un prefab de VOMITO. Agreguen uno al prefab de Netcode_Vomit ");

    }


    public void PlaySound()
    {
        CharacterTransmitter ct = GetComponent<CharacterTransmitter>();

        if(ct)
        {
            if (ct.audios != null && ct.audios.Length > 0) 
            {
                // The integer Range excludes its maximum, so r stays a valid index; a missing
                // component or empty clip list plays nothing.
                int r = Random.Range(0, ct.audios.Length);
                ct.source.PlayOneShot(ct.audios[r]);
            }
        }
    }


    [ClientRpc]
    public void RpcVomitSound()
    {
        PlaySound();
    }

}
