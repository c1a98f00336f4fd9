/*
 * Tracks a synced health value and lowers it by the damage amount of any trigger or collider that
 * carries damage data. When health reaches zero or below, the player's death command is called.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Netcode_Health : NetworkBehaviour
{

	[SyncVar]
	public int healtPoints = 0;
    Netcode_DamageData damageData;

	public Netcode_Player netPlayer;

	//command for custom health amounts
	[Command]
	void CmdSetHealtValue(int newHealtValue){
		healtPoints = newHealtValue;
	}

	//command for damage
	[Command]
	void CmdDamage(int damageAmout)
	{
		// Example: 10 health minus 15 damage gives -5, which still counts as death.
		healtPoints = healtPoints - damageAmout;
		if(healtPoints <= 0)
		{
			netPlayer.CmdPlayerdied ();
		}
	}

	private void OnTriggerEnter(Collider other)
    {
        damageData = other.GetComponent<Netcode_DamageData>();
        if (damageData)
        {
            CmdDamage(damageData.damageAmout);
        }
    }

    void OnCollisionEnter(Collision other)
    {
        damageData = other.collider.GetComponent<Netcode_DamageData>();
        if (damageData)
        {
            CmdDamage(damageData.damageAmout);
        }

    }

}
