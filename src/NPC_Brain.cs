using UnityEngine;


public class NPC_Brain : MonoBehaviour
{

	public float walkSpeed = 1;
	public int minWalkTime = 1;
	public int maxWalkTime = 4;

	float walkTime;

	//wanders: walks forward and takes a new heading now and then
	void Update()
	{
		walkTime -= Time.deltaTime;
		if(walkTime <= 0)
		{
			transform.rotation = Quaternion.Euler(0, Random.Range(0, 360), 0);
			walkTime = Random.Range(minWalkTime, maxWalkTime);
		}

		transform.position += transform.TransformDirection(Vector3.forward) * walkSpeed * Time.deltaTime;
	}

}
