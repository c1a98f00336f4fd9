/*
 * Turns Fire1 and Fire2 presses into melee and ranged vomit commands on the same object's
 * Netcode_Vomit.
 */
using UnityEngine;


public class CharacterTransmitter : MonoBehaviour
{

	public AudioClip[] audios;
	public AudioSource source;

	Netcode_Vomit vomit;

	void Awake()
	{
		vomit = GetComponent<Netcode_Vomit>();
	}

	//local player's vomit input
	void Update()
	{
		if(Input.GetButtonDown("Fire1"))
			vomit.CmdVomitMelee();

		if(Input.GetButtonDown("Fire2"))
			vomit.CmdVomitDistance();
	}

}
