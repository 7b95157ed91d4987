/*
 * Manages the particle effect attached to a damage number. Awake and ReceiveParticleSystem each
 * load a fresh copy by name from Resources and parent it to this object. CheckPlayOptions then
 * either shows the effect at once or hides it until OnDestroy. OnDestroy detaches the effect so it
 * outlives this object and sends it CheckPlayState. A looping system clears play_On_Destroy, so it
 * plays immediately.
 */
using System;
using UnityEngine;

[Serializable]
public class DNS_Prefab_EXAMPLE_PS_OLD : MonoBehaviour
{
    public GameObject particle_System_GameObject;
    [HideInInspector]
    public bool play_On_Destroy;

    public virtual void Awake() 
    {
        if (particle_System_GameObject && particle_System_GameObject.GetComponent<DNS_ParticleSystem_OLD>()) 
        {
            // The referenced object's name must match an asset under Resources.
            particle_System_GameObject = (GameObject)Instantiate(Resources.Load(particle_System_GameObject.name), transform.position, Quaternion.identity);
            particle_System_GameObject.transform.parent = transform;
            if (particle_System_GameObject.GetComponent<ParticleSystem>().loop) play_On_Destroy = false;
        }
        CheckPlayOptions();
    }

    public virtual void CheckPlayOptions() 
    {
        if (particle_System_GameObject) if (play_On_Destroy) particle_System_GameObject.gameObject.SetActive(false); else if (!play_On_Destroy) particle_System_GameObject.gameObject.SetActive(true);
    }

    public virtual void ReceiveParticleSystem(string received_ParticleSystem) 
    {
        // Replaces whatever system is current, including one held hidden for play on destroy.
        Destroy(particle_System_GameObject);
        particle_System_GameObject = (GameObject)Instantiate(Resources.Load(received_ParticleSystem), transform.position, Quaternion.identity);
        particle_System_GameObject.transform.parent = transform;
        if (particle_System_GameObject.GetComponent<ParticleSystem>().loop) play_On_Destroy = false;
        CheckPlayOptions();
    }

    public virtual void OnDestroy() 
    {
        if (play_On_Destroy && particle_System_GameObject) 
        {
            particle_System_GameObject.gameObject.SetActive(true);
            particle_System_GameObject.transform.parent = null;
            // Unparenting first lets the effect survive this object's destruction.
            particle_System_GameObject.SendMessage("CheckPlayState", SendMessageOptions.DontRequireReceiver);
        }
    }

    public virtual void Main() 
    {
    }
}
