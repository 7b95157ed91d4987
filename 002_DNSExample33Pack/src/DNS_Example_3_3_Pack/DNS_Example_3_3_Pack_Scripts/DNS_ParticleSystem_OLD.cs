using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class DNS_ParticleSystem_OLD : MonoBehaviour
{
    public virtual IEnumerator CheckPlayState() 
    {
        while (((ParticleSystem)transform.GetComponent(typeof(ParticleSystem))).isPlaying) yield return new WaitForSeconds((float)1);
        UnityEngine.Object.Destroy(gameObject);
    }

    public virtual void Main() 
    {
    }
}
