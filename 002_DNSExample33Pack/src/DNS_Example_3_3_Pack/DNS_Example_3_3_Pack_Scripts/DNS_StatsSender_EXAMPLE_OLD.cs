/*
 * An example hit source. On collision, it tells the struck object's hierarchy where the contact
 * was, selects prefab 0 and spawns a black "100". Hitting a Player-tagged object ends there with
 * this object destroyed. Any other hit hides this object and runs BurnedExample, which spawns a
 * red "BURNED!" and then repeated red "10" numbers, each with a fire particle effect.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class DNS_StatsSender_EXAMPLE_OLD : MonoBehaviour
{
    private string DNS_Stats;
    private Color DNS_Text_Color;
    private string DNS_ParticleSystem;

    public virtual void OnEnable() 
    {
        DNS_Stats = "100";
        DNS_Text_Color = Color.black;
        DNS_ParticleSystem = "DNS_ParticleSystem_Fire_EXAMPLE";
    }

    public virtual void OnCollisionEnter(Collision other) 
    {
        if (other.gameObject.tag == "Player") 
        {
            other.gameObject.BroadcastMessage("ContactPointPosition", other.contacts[0].point, SendMessageOptions.DontRequireReceiver);
            other.gameObject.BroadcastMessage("PrefabToUse", 0, SendMessageOptions.DontRequireReceiver);
            // Colour.ToString supplies the RGBA text that the prefab parses after the '|'.
            other.gameObject.BroadcastMessage("SpawnDNSPrefab", DNS_Stats + "|" + DNS_Text_Color.ToString(), SendMessageOptions.DontRequireReceiver);
            Destroy(gameObject);
        } else 
        {
            other.gameObject.BroadcastMessage("ContactPointPosition", other.contacts[0].point, SendMessageOptions.DontRequireReceiver);
            other.gameObject.BroadcastMessage("PrefabToUse", 0, SendMessageOptions.DontRequireReceiver);
            other.gameObject.BroadcastMessage("SpawnDNSPrefab", DNS_Stats + "|" + DNS_Text_Color.ToString(), SendMessageOptions.DontRequireReceiver);
            // The collider and renderer are disabled instead of destroying the object, because
            // destroying it would stop the coroutine started next.
            gameObject.GetComponent<Collider>().enabled = false;
            gameObject.GetComponent<Renderer>().enabled = false;
            StartCoroutine(BurnedExample(other.gameObject, 3));
        }
    }

    /// <summary>
    /// With length 3, "BURNED!" spawns at 1 s, "10" spawns at 2, 3 and 4 s, and the object is
    /// destroyed at 5 s. FollowSpawner makes these later numbers appear at the spawner's own
    /// position, not at the contact point.
    /// </summary>
    public virtual IEnumerator BurnedExample(GameObject target, int length) 
    {
        target.gameObject.BroadcastMessage("FollowSpawner", SendMessageOptions.DontRequireReceiver);
        yield return new WaitForSeconds(1);
        DNS_Stats = "BURNED!";
        DNS_Text_Color = Color.red;
        target.gameObject.BroadcastMessage("SpawnDNSPrefab", DNS_Stats + "|" + DNS_Text_Color.ToString(), SendMessageOptions.DontRequireReceiver);
        target.gameObject.BroadcastMessage("SetDNSPrefab_ParticleSystem", DNS_ParticleSystem, SendMessageOptions.DontRequireReceiver);
        yield return new WaitForSeconds(1);
        DNS_Stats = "10";
        DNS_Text_Color = Color.red;
        int count = 0;
        while (count < length) 
        {
            target.gameObject.BroadcastMessage("SpawnDNSPrefab", DNS_Stats + "|" + DNS_Text_Color.ToString(), SendMessageOptions.DontRequireReceiver);
            target.gameObject.BroadcastMessage("SetDNSPrefab_ParticleSystem", DNS_ParticleSystem, SendMessageOptions.DontRequireReceiver);
            yield return new WaitForSeconds(1);
            count++;
        }
        Destroy(gameObject);
    }

    public virtual void Main() 
    {
    }
}
