using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Holds no members; it only gives the object a NetworkBehaviour.
/// </summary>
public class Netcode_Hit : NetworkBehaviour 
{
}
