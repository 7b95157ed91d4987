using UnityEngine;

public class DNS_TESTSCENE : MonoBehaviour
{

    //This gameobject is for testing dynamic damage numbers in the test scene. 
    public GameObject prefab_Spawner;

    void Update()
    {

        //Change the damage number colors on the prefab itself.
        if (Input.GetButtonDown("Fire1"))
        {
            //Arbitrary damage numbers are generated here. In your game you should reference your enemy damage numbers. 
            prefab_Spawner.gameObject.SendMessage("SpawnDNSPrefab", Mathf.RoundToInt(Random.Range(0, 1000)) + "|" + Color.black.ToString(), SendMessageOptions.DontRequireReceiver);
        }

        if (Input.GetButton("Fire2"))
        {
            prefab_Spawner.gameObject.SendMessage("SpawnDNSPrefab", Mathf.RoundToInt(Random.Range(0, 1000)) + "|" + Color.black.ToString(), SendMessageOptions.DontRequireReceiver);
        }
    }
}
