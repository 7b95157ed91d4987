using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DNS_ParticleSystem : MonoBehaviour
{
    //This script is a part of the particle system that will display when a damage number is spawned or destroyed.
    //This checks and destroys the particle system when done playing to prevent garbage. 
    IEnumerator CheckPlayState()
    {
        while (transform.GetComponent<ParticleSystem>().isPlaying)
        {
            yield return new WaitForSeconds(1);
        }

        Destroy(gameObject);
    }

    //If using an object pool revision, use this method to detect and turn off the particle system when done playing to prevent garbage. 
    IEnumerator CheckPlayStatePooled()
    {
        transform.GetComponent<ParticleSystem>().Play();

        while (transform.GetComponent<ParticleSystem>().isPlaying)
        {
            yield return new WaitForSeconds(1);
        }

        gameObject.SetActive(false);
    }
}
