/*
 * Holds the health a contact with this object takes away, as the tests show.
 */
using UnityEngine;
using UnityEngine.Networking;


public class Netcode_DamageData : NetworkBehaviour
{
	public int damageAmout;
}
