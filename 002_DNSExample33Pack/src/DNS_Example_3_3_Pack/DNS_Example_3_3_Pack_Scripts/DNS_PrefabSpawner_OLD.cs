/*
 * Spawns damage-number prefabs and passes stats to each new instance by message. The spawn point
 * is the last stored contact point, which comes from ContactPointPosition or from a collision with
 * a DNS_StatsSender-tagged object. This object's own position is used instead when contact mode is
 * off or FollowSpawner is active.
 */
using System;
using UnityEngine;

[Serializable]
public class DNS_PrefabSpawner_OLD : MonoBehaviour
{
    public GameObject[] DNS_Prefabs;
    private int DNS_Prefabs_Index;
    public bool Spawn_At_Contact_Point;
    private Vector3? DNS_SpawnPoint;
    private bool follow_Spawner;
    private GameObject damage_Number_Spawned;

    public virtual void PrefabToUse(int prefab) => DNS_Prefabs_Index = prefab;

    public virtual void SpawnDNSPrefab(string stats) 
    {
        if (!Spawn_At_Contact_Point || follow_Spawner) 
            DNS_SpawnPoint = transform.position;
        // If no point has been stored yet, ?? falls back to this object's position.
        damage_Number_Spawned = UnityEngine.Object.Instantiate(DNS_Prefabs[DNS_Prefabs_Index], DNS_SpawnPoint ?? transform.position, Quaternion.identity);
        damage_Number_Spawned.SendMessage("ReceiveDamageNumberStats", stats, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Only the most recent spawn receives this, so it must be called after SpawnDNSPrefab.
    /// </summary>
    public virtual void SetDNSPrefab_ParticleSystem(string particleSystem) => damage_Number_Spawned.SendMessage("ReceiveParticleSystem", particleSystem, SendMessageOptions.DontRequireReceiver);

    public virtual void ContactPointPosition(Vector3 pos) 
    {
        follow_Spawner = false;
        DNS_SpawnPoint = pos;
    }

    public virtual void FollowSpawner() => follow_Spawner = true;

    public virtual void OnCollisionEnter(Collision other) 
    {
        if (other.transform.tag == "DNS_StatsSender") DNS_SpawnPoint = other.contacts[0].point;
    }

    public virtual void Main() 
    {
    }
}
