using UnityEngine;

public class DNS_PrefabSpawner : MonoBehaviour
{
    //This is the prefab spawner that will generate the Dynamic Damage Number prefabs. This can be attached to player or enemies. 
    public GameObject[] DNS_Prefabs;
    int DNS_Prefabs_Index;
    public bool Spawn_At_Contact_Point;
    public bool matchSpawnerRotation;

    Vector3 DNS_SpawnPoint;
    bool follow_Spawner;

    GameObject damage_Number_Spawned;
    void PrefabToUse(int prefab)
    {
        DNS_Prefabs_Index = prefab;
    }

    public void SpawnDNSPrefab(string stats)
    {
		//The damage number spawned will spawn at the transform of the object this script is attached. if you want to spawn at the contact point, you must use the onColliderEnter function. 
        if (!Spawn_At_Contact_Point | follow_Spawner)
        {
            DNS_SpawnPoint = transform.position;
        }

        //Determine which prefab to spawn and the location. 
        damage_Number_Spawned = Instantiate(DNS_Prefabs[DNS_Prefabs_Index], DNS_SpawnPoint, Quaternion.identity);

        //Send damage amount and color to the damage number prefab. Use your own logic to control the damage number and color information.
        damage_Number_Spawned.SendMessage("ReceiveDamageNumberStats", stats, SendMessageOptions.DontRequireReceiver);

        if (matchSpawnerRotation)
        {
            damage_Number_Spawned.transform.rotation = transform.rotation;
        }
    }

    void SetDNSPrefab_ParticleSystem(string particleSystem)
    {
        damage_Number_Spawned.SendMessage("ReceiveParticleSystem", particleSystem, SendMessageOptions.DontRequireReceiver);
    }

    void ContactPointPosition(Vector3 pos)
    {
        follow_Spawner = false;
        DNS_SpawnPoint = pos;
    }

    void FollowSpawner()
    {
        follow_Spawner = true;
    }

	//OnColliderEnter use this if you want to spawn at the collider point.  
	void OnCollisionEnter(Collision other)
	{
		if(other.transform.tag == "DNS_StatsSender")
		{
			//This is programmed to work with other.contacts[], but this can be changed to reflect your preferences. 
			DNS_SpawnPoint = other.contacts[0].point;
		}
	}
}
