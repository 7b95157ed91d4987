/*
 * Keeps a detached particle effect alive while it is playing, checking once a second, then
 * destroys its game object.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class DNS_ParticleSystem_OLD : MonoBehaviour
{
    public virtual IEnumerator CheckPlayState() 
    {
        while (transform.GetComponent<ParticleSystem>().isPlaying) yield return new WaitForSeconds(1);
        UnityEngine.Object.Destroy(gameObject);
    }

    public virtual void Main() 
    {
    }
}
