/*
 * Declares an empty serializable CharacterData type inside an empty behaviour.
 */
using UnityEngine;


public class CharacterBase : MonoBehaviour
{
	[System.Serializable]
	public class CharacterData
	{
	}
}
