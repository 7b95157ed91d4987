/*
 * When a Player-tagged object collides with this object, it broadcasts the first contact point,
 * prefab index 0 and a stats string to that object's hierarchy, then destroys itself.
 */
using UnityEngine;

[System.Serializable]
public class DNS_StatsSender_Template_OLD : MonoBehaviour 
{
	string DNS_Stats;
	Color DNS_Text_Color;
	string DNS_ParticleSystem;

	public virtual void OnEnable () 
	{
		DNS_Stats = "0";
		DNS_Text_Color = Color.black;
		DNS_ParticleSystem = "EXACT_Name_Of_Your_ParticleSystem";
	}

	public virtual void OnCollisionEnter (Collision other) 
	{
		if (other.gameObject.tag == "Player")
		{
			other.gameObject.BroadcastMessage("ContactPointPosition", other.contacts[0].point, SendMessageOptions.DontRequireReceiver);
			other.gameObject.BroadcastMessage("PrefabToUse", 0, SendMessageOptions.DontRequireReceiver);
			// The payload is the stats value, a '|' separator and the colour's text form, for
			// example "0|" followed by black's text.
			other.gameObject.BroadcastMessage("SpawnDNSPrefab", this.DNS_Stats + "|" + DNS_Text_Color.ToString(), SendMessageOptions.DontRequireReceiver);
			Destroy(gameObject);
		}
	}
}
