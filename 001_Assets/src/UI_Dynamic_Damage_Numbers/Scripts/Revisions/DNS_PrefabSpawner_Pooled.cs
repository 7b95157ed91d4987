using UnityEngine;

public class DNS_PrefabSpawner_Pooled : MonoBehaviour
{
    //This is the prefab spawner that will generate the Dynamic Damage Number prefabs. This can be attached to player or enemies. Object Pooling revision creates pools of prefabs and disables them when they expire. 
    public int Pool_Max;
    public GameObject[] DNS_Prefabs;
    int DNS_Prefabs_Index;
    public bool Spawn_At_Contact_Point;
    public bool matchSpawnerRotation;

    Vector3 DNS_SpawnPoint;
    bool follow_Spawner;

    GameObject damage_Number_Spawned;

    GameObject[] pooled_Prefab_0;
    GameObject[] pooled_Prefab_1;
    GameObject[] pooled_Prefab_2;
    GameObject[] pooled_Prefab_3;
    GameObject[] pooled_Prefab_4;
    GameObject[] pooled_Prefab_5;
    int pool_Counter;
	
	//This method instantiates the prefabs on awake. 
    void Awake()
    {
        int i = 0;

        //Here we create the pool_max amount of prefabs from prefab 0. This repeats for all 6 prefabs. These are then disabled. 
        if (DNS_Prefabs[0])
        {
            pooled_Prefab_0 = new GameObject[Pool_Max];

            for (; i < Pool_Max; i++)
            {
                pooled_Prefab_0[i] = Instantiate(DNS_Prefabs[0], transform.position, Quaternion.identity);

                pooled_Prefab_0[i].SetActive(false);
            }

            i = 0;
        }

        if (DNS_Prefabs[1])
        {
            pooled_Prefab_1 = new GameObject[Pool_Max];

            for (; i < Pool_Max; i++)
            {
                pooled_Prefab_1[i] = Instantiate(DNS_Prefabs[1], transform.position, Quaternion.identity);

                pooled_Prefab_1[i].SetActive(false);
            }

            i = 0;
        }

        if (DNS_Prefabs[2])
        {
            pooled_Prefab_2 = new GameObject[Pool_Max];

            for (; i < Pool_Max; i++)
            {
                pooled_Prefab_2[i] = Instantiate(DNS_Prefabs[2], transform.position, Quaternion.identity);

                pooled_Prefab_2[i].SetActive(false);
            }

            i = 0;
        }

        if (DNS_Prefabs[3])
        {
            pooled_Prefab_3 = new GameObject[Pool_Max];

            for (; i < Pool_Max; i++)
            {
                pooled_Prefab_3[i] = Instantiate(DNS_Prefabs[3], transform.position, Quaternion.identity);

                pooled_Prefab_3[i].SetActive(false);
            }

            i = 0;
        }

        if (DNS_Prefabs[4])
        {
            pooled_Prefab_4 = new GameObject[Pool_Max];

            for (; i < Pool_Max; i++)
            {
                pooled_Prefab_4[i] = Instantiate(DNS_Prefabs[4], transform.position, Quaternion.identity);

                pooled_Prefab_4[i].SetActive(false);
            }

            i = 0;
        }

        if (DNS_Prefabs[5])
        {
            pooled_Prefab_5 = new GameObject[Pool_Max];

            for (; i < Pool_Max; i++)
            {
                pooled_Prefab_5[i] = Instantiate(DNS_Prefabs[5], transform.position, Quaternion.identity);

                pooled_Prefab_5[i].SetActive(false);
            }

            i = 0;
        } 
    }

    void PrefabToUse(int prefab)
    {
        DNS_Prefabs_Index = prefab;
    }

    void SpawnDNSPrefab(string stats)
    {
        //The damage number spawned will spawn at the transform of the object this script is attached. if you want to spawn at the contact point, you must use the onColliderEnter function. 
        if (!Spawn_At_Contact_Point | follow_Spawner)
        {
            DNS_SpawnPoint = transform.position;
        }

        if (DNS_Prefabs_Index == 0)
        {
            if (pool_Counter < Pool_Max)
            {
                if (pooled_Prefab_0[pool_Counter].activeSelf)
                {
                    pooled_Prefab_0[pool_Counter].SetActive(false);
                }

                pooled_Prefab_0[pool_Counter].SetActive(true);

                damage_Number_Spawned = pooled_Prefab_0[pool_Counter];

                damage_Number_Spawned.transform.position = DNS_SpawnPoint;

                damage_Number_Spawned.GetComponent<Rigidbody>().velocity = Vector3.zero;

                //Send damage amount and color to the damage number prefab. Use your own logic to control the damage number and color information. Send gameobject to return the prefabs to the pool manager.
                damage_Number_Spawned.SendMessage("PooledPrefab", gameObject, SendMessageOptions.DontRequireReceiver); //Sending self to damage number prefab for pooling operations. //Send damage amount and color to the damage number prefab. Use your own logic to control the damage number and color information. Send gameobject to return the prefabs to the pool manager.
                damage_Number_Spawned.SendMessage("ReceiveDamageNumberStats", stats, SendMessageOptions.DontRequireReceiver); //Numbers Spawned are created here

                //Move counter up for the next pooled prefab.
                pool_Counter ++;
            }

            //pool_Counter should = pool max here. Go back to column one of the pool because the former prefabs will have died naturally
            else if (pool_Counter >= Pool_Max)
            {
                pool_Counter = 0;

                if (pooled_Prefab_0[pool_Counter].activeSelf)
                {
                    pooled_Prefab_0[pool_Counter].SetActive(false);
                }

                pooled_Prefab_0[pool_Counter].SetActive(true);

                damage_Number_Spawned = pooled_Prefab_0[pool_Counter];

                damage_Number_Spawned.transform.position = DNS_SpawnPoint;

                damage_Number_Spawned.GetComponent<Rigidbody>().velocity = Vector3.zero;

                //Send damage amount and color to the damage number prefab. Use your own logic to control the damage number and color information. Send gameobject to return the prefabs to the pool manager.
                damage_Number_Spawned.SendMessage("PooledPrefab", gameObject, SendMessageOptions.DontRequireReceiver); //Sending self to damage number prefab for pooling operations. //Send damage amount and color to the damage number prefab. Use your own logic to control the damage number and color information. Send gameobject to return the prefabs to the pool manager.
                damage_Number_Spawned.SendMessage("ReceiveDamageNumberStats", stats, SendMessageOptions.DontRequireReceiver); //Numbers Spawned are created here

                //Move counter up for the next pooled prefab.
                pool_Counter ++;
            }
        }

        else if (DNS_Prefabs_Index == 1)
        {
            if (pool_Counter < Pool_Max)
            {
                if (pooled_Prefab_1[pool_Counter].activeSelf)
                {
                    pooled_Prefab_1[pool_Counter].SetActive(false);
                }

                pooled_Prefab_1[pool_Counter].SetActive(true);

                damage_Number_Spawned = pooled_Prefab_1[pool_Counter];

                damage_Number_Spawned.transform.position = DNS_SpawnPoint;

                damage_Number_Spawned.GetComponent<Rigidbody>().velocity = Vector3.zero;

                //Send damage amount and color to the damage number prefab. Use your own logic to control the damage number and color information. Send gameobject to return the prefabs to the pool manager.
                damage_Number_Spawned.SendMessage("PooledPrefab", gameObject, SendMessageOptions.DontRequireReceiver); //Sending self to damage number prefab for pooling operations. //Send damage amount and color to the damage number prefab. Use your own logic to control the damage number and color information. Send gameobject to return the prefabs to the pool manager.
                damage_Number_Spawned.SendMessage("ReceiveDamageNumberStats", stats, SendMessageOptions.DontRequireReceiver); //Numbers Spawned are created here

                //Move counter up for the next pooled prefab.
                pool_Counter ++;
            }

            //pool_Counter should = pool max here. Go back to column one of the pool because the former prefabs will have died naturally
            else if (pool_Counter >= Pool_Max)
            {
                pool_Counter = 0;

                if (pooled_Prefab_1[pool_Counter].activeSelf)
                {
                    pooled_Prefab_1[pool_Counter].SetActive(false);
                }

                pooled_Prefab_1[pool_Counter].SetActive(true);

                damage_Number_Spawned = pooled_Prefab_1[pool_Counter];

                damage_Number_Spawned.transform.position = DNS_SpawnPoint;

                damage_Number_Spawned.GetComponent<Rigidbody>().velocity = Vector3.zero;

                //Send damage amount and color to the damage number prefab. Use your own logic to control the damage number and color information. Send gameobject to return the prefabs to the pool manager.
                damage_Number_Spawned.SendMessage("PooledPrefab", gameObject, SendMessageOptions.DontRequireReceiver); //Sending self to damage number prefab for pooling operations. //Send damage amount and color to the damage number prefab. Use your own logic to control the damage number and color information. Send gameobject to return the prefabs to the pool manager.
                damage_Number_Spawned.SendMessage("ReceiveDamageNumberStats", stats, SendMessageOptions.DontRequireReceiver); //Numbers Spawned are created here

                //Move counter up for the next pooled prefab.
                pool_Counter ++;
            }
        }

        else if (DNS_Prefabs_Index == 2)
        {
            if (pool_Counter < Pool_Max)
            {
                if (pooled_Prefab_2[pool_Counter].activeSelf)
                {
                    pooled_Prefab_2[pool_Counter].SetActive(false);
                }

                pooled_Prefab_2[pool_Counter].SetActive(true);

                damage_Number_Spawned = pooled_Prefab_2[pool_Counter];

                damage_Number_Spawned.transform.position = DNS_SpawnPoint;

                damage_Number_Spawned.GetComponent<Rigidbody>().velocity = Vector3.zero;

                //Send damage amount and color to the damage number prefab. Use your own logic to control the damage number and color information. Send gameobject to return the prefabs to the pool manager.
                damage_Number_Spawned.SendMessage("PooledPrefab", gameObject, SendMessageOptions.DontRequireReceiver); //Sending self to damage number prefab for pooling operations. //Send damage amount and color to the damage number prefab. Use your own logic to control the damage number and color information. Send gameobject to return the prefabs to the pool manager.
                damage_Number_Spawned.SendMessage("ReceiveDamageNumberStats", stats, SendMessageOptions.DontRequireReceiver); //Numbers Spawned are created here

                //Move counter up for the next pooled prefab.
                pool_Counter ++;
            }

            //pool_Counter should = pool max here. Go back to column one of the pool because the former prefabs will have died naturally
            else if (pool_Counter >= Pool_Max)
            {
                pool_Counter = 0;

                if (pooled_Prefab_2[pool_Counter].activeSelf)
                {
                    pooled_Prefab_2[pool_Counter].SetActive(false);
                }

                pooled_Prefab_2[pool_Counter].SetActive(true);

                damage_Number_Spawned = pooled_Prefab_2[pool_Counter];

                damage_Number_Spawned.transform.position = DNS_SpawnPoint;

                damage_Number_Spawned.GetComponent<Rigidbody>().velocity = Vector3.zero;

                //Send damage amount and color to the damage number prefab. Use your own logic to control the damage number and color information. Send gameobject to return the prefabs to the pool manager.
                damage_Number_Spawned.SendMessage("PooledPrefab", gameObject, SendMessageOptions.DontRequireReceiver); //Sending self to damage number prefab for pooling operations. //Send damage amount and color to the damage number prefab. Use your own logic to control the damage number and color information. Send gameobject to return the prefabs to the pool manager.
                damage_Number_Spawned.SendMessage("ReceiveDamageNumberStats", stats, SendMessageOptions.DontRequireReceiver); //Numbers Spawned are created here

                //Move counter up for the next pooled prefab.
                pool_Counter ++;
            }
        }

        else if (DNS_Prefabs_Index == 3)
        {
            if (pool_Counter < Pool_Max)
            {
                if (pooled_Prefab_3[pool_Counter].activeSelf)
                {
                    pooled_Prefab_3[pool_Counter].SetActive(false);
                }

                pooled_Prefab_3[pool_Counter].SetActive(true);

                damage_Number_Spawned = pooled_Prefab_3[pool_Counter];

                damage_Number_Spawned.transform.position = DNS_SpawnPoint;

                damage_Number_Spawned.GetComponent<Rigidbody>().velocity = Vector3.zero;

                //Send damage amount and color to the damage number prefab. Use your own logic to control the damage number and color information. Send gameobject to return the prefabs to the pool manager.
                damage_Number_Spawned.SendMessage("PooledPrefab", gameObject, SendMessageOptions.DontRequireReceiver); //Sending self to damage number prefab for pooling operations. //Send damage amount and color to the damage number prefab. Use your own logic to control the damage number and color information. Send gameobject to return the prefabs to the pool manager.
                damage_Number_Spawned.SendMessage("ReceiveDamageNumberStats", stats, SendMessageOptions.DontRequireReceiver); //Numbers Spawned are created here

                //Move counter up for the next pooled prefab.
                pool_Counter ++;
            }

            //pool_Counter should = pool max here. Go back to column one of the pool because the former prefabs will have died naturally
            else if (pool_Counter >= Pool_Max)
            {
                pool_Counter = 0;

                if (pooled_Prefab_3[pool_Counter].activeSelf)
                {
                    pooled_Prefab_3[pool_Counter].SetActive(false);
                }

                pooled_Prefab_3[pool_Counter].SetActive(true);

                damage_Number_Spawned = pooled_Prefab_3[pool_Counter];

                damage_Number_Spawned.transform.position = DNS_SpawnPoint;

                damage_Number_Spawned.GetComponent<Rigidbody>().velocity = Vector3.zero;

                //Send damage amount and color to the damage number prefab. Use your own logic to control the damage number and color information. Send gameobject to return the prefabs to the pool manager.
                damage_Number_Spawned.SendMessage("PooledPrefab", gameObject, SendMessageOptions.DontRequireReceiver); //Sending self to damage number prefab for pooling operations. //Send damage amount and color to the damage number prefab. Use your own logic to control the damage number and color information. Send gameobject to return the prefabs to the pool manager.
                damage_Number_Spawned.SendMessage("ReceiveDamageNumberStats", stats, SendMessageOptions.DontRequireReceiver); //Numbers Spawned are created here

                //Move counter up for the next pooled prefab.
                pool_Counter ++;
            }
        }

        else if (DNS_Prefabs_Index == 4)
        {
            if (pool_Counter < Pool_Max)
            {
                if (pooled_Prefab_4[pool_Counter].activeSelf)
                {
                    pooled_Prefab_4[pool_Counter].SetActive(false);
                }

                pooled_Prefab_4[pool_Counter].SetActive(true);

                damage_Number_Spawned = pooled_Prefab_4[pool_Counter];

                damage_Number_Spawned.transform.position = DNS_SpawnPoint;

                damage_Number_Spawned.GetComponent<Rigidbody>().velocity = Vector3.zero;

                //Send damage amount and color to the damage number prefab. Use your own logic to control the damage number and color information. Send gameobject to return the prefabs to the pool manager.
                damage_Number_Spawned.SendMessage("PooledPrefab", gameObject, SendMessageOptions.DontRequireReceiver); //Sending self to damage number prefab for pooling operations. //Send damage amount and color to the damage number prefab. Use your own logic to control the damage number and color information. Send gameobject to return the prefabs to the pool manager.
                damage_Number_Spawned.SendMessage("ReceiveDamageNumberStats", stats, SendMessageOptions.DontRequireReceiver); //Numbers Spawned are created here

                //Move counter up for the next pooled prefab.
                pool_Counter ++;
            }

            //pool_Counter should = pool max here. Go back to column one of the pool because the former prefabs will have died naturally
            else if (pool_Counter >= Pool_Max)
            {
                pool_Counter = 0;

                if (pooled_Prefab_4[pool_Counter].activeSelf)
                {
                    pooled_Prefab_4[pool_Counter].SetActive(false);
                }

                pooled_Prefab_4[pool_Counter].SetActive(true);

                damage_Number_Spawned = pooled_Prefab_4[pool_Counter];

                damage_Number_Spawned.transform.position = DNS_SpawnPoint;

                damage_Number_Spawned.GetComponent<Rigidbody>().velocity = Vector3.zero;

                //Send damage amount and color to the damage number prefab. Use your own logic to control the damage number and color information. Send gameobject to return the prefabs to the pool manager.
                damage_Number_Spawned.SendMessage("PooledPrefab", gameObject, SendMessageOptions.DontRequireReceiver); //Sending self to damage number prefab for pooling operations. //Send damage amount and color to the damage number prefab. Use your own logic to control the damage number and color information. Send gameobject to return the prefabs to the pool manager.
                damage_Number_Spawned.SendMessage("ReceiveDamageNumberStats", stats, SendMessageOptions.DontRequireReceiver); //Numbers Spawned are created here

                //Move counter up for the next pooled prefab.
                pool_Counter ++;
            }
        }

        else if (DNS_Prefabs_Index == 5)
        {
            if (pool_Counter < Pool_Max)
            {
                if (pooled_Prefab_5[pool_Counter].activeSelf)
                {
                    pooled_Prefab_5[pool_Counter].SetActive(false);
                }

                pooled_Prefab_5[pool_Counter].SetActive(true);

                damage_Number_Spawned = pooled_Prefab_5[pool_Counter];

                damage_Number_Spawned.transform.position = DNS_SpawnPoint;

                damage_Number_Spawned.GetComponent<Rigidbody>().velocity = Vector3.zero;

                //Send damage amount and color to the damage number prefab. Use your own logic to control the damage number and color information. Send gameobject to return the prefabs to the pool manager.
                damage_Number_Spawned.SendMessage("PooledPrefab", gameObject, SendMessageOptions.DontRequireReceiver); //Sending self to damage number prefab for pooling operations. //Send damage amount and color to the damage number prefab. Use your own logic to control the damage number and color information. Send gameobject to return the prefabs to the pool manager.
                damage_Number_Spawned.SendMessage("ReceiveDamageNumberStats", stats, SendMessageOptions.DontRequireReceiver); //Numbers Spawned are created here

                //Move counter up for the next pooled prefab.
                pool_Counter ++;
            }

            //pool_Counter should = pool max here. Go back to column one of the pool because the former prefabs will have died naturally
            else if (pool_Counter >= Pool_Max)
            {
                pool_Counter = 0;

                if (pooled_Prefab_5[pool_Counter].activeSelf)
                {
                    pooled_Prefab_5[pool_Counter].SetActive(false);
                }

                pooled_Prefab_5[pool_Counter].SetActive(true);

                damage_Number_Spawned = pooled_Prefab_5[pool_Counter];

                damage_Number_Spawned.transform.position = DNS_SpawnPoint;

                damage_Number_Spawned.GetComponent<Rigidbody>().velocity = Vector3.zero;

                //Send damage amount and color to the damage number prefab. Use your own logic to control the damage number and color information. Send gameobject to return the prefabs to the pool manager.
                damage_Number_Spawned.SendMessage("PooledPrefab", gameObject, SendMessageOptions.DontRequireReceiver); //Sending self to damage number prefab for pooling operations. //Send damage amount and color to the damage number prefab. Use your own logic to control the damage number and color information. Send gameobject to return the prefabs to the pool manager.
                damage_Number_Spawned.SendMessage("ReceiveDamageNumberStats", stats, SendMessageOptions.DontRequireReceiver); //Numbers Spawned are created here

                //Move counter up for the next pooled prefab.
                pool_Counter ++;
            }
        }

        if(matchSpawnerRotation)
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
