/*
 * Launches a vomit projectile with a speed and lifetime chosen by transmission type, and destroys
 * it through NetworkServer once that lifetime runs out.
 */
using UnityEngine;
using UnityEngine.Networking;


public class Vomito : MonoBehaviour
{

	public enum TransmissionType
	{
		MELEE,
		RANGE
	}

	public float meleeSpeed = 2;
	public float meleeTime = 0.5f;
	public float rangeSpeed = 10;
	public float rangeTime = 1.5f;

	Rigidbody rbody;
	float lifeTime;

	void Awake()
	{
		rbody = GetComponent<Rigidbody>();
	}

	/// <summary>
	/// direction should be unit length: melee then flies at 2 units/s for 0.5 s, range at 10
	/// units/s for 1.5 s.
	/// </summary>
	public void Send(TransmissionType type, Vector3 direction)
	{
		if(type == TransmissionType.MELEE)
		{
			rbody.velocity = direction * meleeSpeed;
			lifeTime = meleeTime;
		}else
		{
			rbody.velocity = direction * rangeSpeed;
			lifeTime = rangeTime;
		}
	}

	//runs on the server only: Netcode_Vomito turns it off on clients
	void Update()
	{
		lifeTime -= Time.deltaTime;
		if(lifeTime <= 0)
			NetworkServer.Destroy(gameObject);
	}

}
