/*
 * Test input: pressing Fire1 spawns one number, and holding Fire2 spawns one every frame. Each is
 * a random value from 0 to 999 in black, sent to prefab_Spawner.
 */
using System;
using UnityEngine;

[Serializable]
public class DNS_TESTSCENE_OLD : MonoBehaviour
{
    public GameObject prefab_Spawner;

    public virtual void Update() 
    {
        if (Input.GetButtonDown("Fire1")) 
            prefab_Spawner.gameObject.SendMessage("SpawnDNSPrefab", Mathf.RoundToInt(UnityEngine.Random.Range(0, 1000)) + "|" + Color.black.ToString(), SendMessageOptions.DontRequireReceiver);
        if (Input.GetButton("Fire2")) 
            prefab_Spawner.gameObject.SendMessage("SpawnDNSPrefab", Mathf.RoundToInt(UnityEngine.Random.Range(0, 1000)) + "|" + Color.black.ToString(), SendMessageOptions.DontRequireReceiver);
    }

    public virtual void Main() 
    {
    }
}
