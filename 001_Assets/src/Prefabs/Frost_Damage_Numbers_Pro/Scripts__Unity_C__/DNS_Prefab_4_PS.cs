using UnityEngine;

// This script is attached to each prefab that can spawn a particle system. On awake the script will check if there is a particle system attached. If so, it will spawn it.
// Additionally, if it's activated it will spawn a particle from a numer prefab whenever it gets destroyed - 'play_On_Destroy'.
// If you'd like to further change the behaviour of the particle system itself, please head to the DNS_ParticleSystem script.

public class DNS_Prefab_4_PS : MonoBehaviour
{
	public GameObject particle_System_GameObject;						// The particle system GameObject.
	[HideInInspector]
	public bool play_On_Destroy;										// A checkbox for playing the particle system when the number is destroyed.
	private bool pooled_Prefab;											// Internal trigger.
	
	void Awake()														// Function triggered when spawning the prefab on runtime.
	{
		if (particle_System_GameObject && particle_System_GameObject.GetComponent<DNS_ParticleSystem>()) //Checks if the particle system slot contains a particle system.
		{
			particle_System_GameObject = Instantiate (Resources.Load(particle_System_GameObject.name), transform.position, Quaternion.identity) as GameObject;//Spawns the attached particle system.
			particle_System_GameObject.transform.parent = transform;	// Attaches it to the spell as a child.
			if(particle_System_GameObject.GetComponent<ParticleSystem>().loop) play_On_Destroy = false;//If it's on loop, will play automatically.
		}
		CheckPlayOptions ();											// Check out for additional options, if enabled.
	}
	
	void CheckPlayOptions ()											// Checks a few options for this particular script.
	{
		if (particle_System_GameObject) 								// If there is a particle system:
		{
			if (play_On_Destroy) 										// "play_On_Destroy" is set to true, will hide the particle system from the numbers' point of view.
			{
				particle_System_GameObject.gameObject.SetActive (false);//DISABLED
			}
			else if (!play_On_Destroy) 									// If not, will simply enable the particle.
			{
				particle_System_GameObject.gameObject.SetActive (true);	//ACTIVE
			}
		}
	}
	
	private void ReceiveParticleSystem (string received_ParticleSystem)	// Receives a particle system reference from the manager.
	{
		Destroy (particle_System_GameObject);							// Destroys the active particle system from the existing prefab.
		
		particle_System_GameObject = Instantiate (Resources.Load(received_ParticleSystem), transform.position, Quaternion.identity) as GameObject;//Spawns the attached particle based on the reference string.
		particle_System_GameObject.transform.parent = transform;		// Attaches it to the spell as a child.
		if(particle_System_GameObject.GetComponent<ParticleSystem>().loop) play_On_Destroy = false;//If it's on loop, will play automatically.
	}

	void OnDisable()													// When the number gets disabled...
	{
		if (pooled_Prefab && particle_System_GameObject)				// If pooled... This only matters if the particle systems are being pooled.
		{
			particle_System_GameObject.gameObject.SetActive(true);		// Enables it again (if necessary).
			particle_System_GameObject.transform.position = transform.position;// Puts it back in place.
			particle_System_GameObject.SendMessage ("CheckPlayStatePooled", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	void OnDestroy()													// When the number gets destroyed...
	{
		if (play_On_Destroy && particle_System_GameObject) 				// If the particle system should play when the damage number is destroyed.
		{
			particle_System_GameObject.gameObject.SetActive (true);		// Enables the particle system.
			particle_System_GameObject.transform.parent = null;			// Disconnects the particle system from the number parent.
			particle_System_GameObject.SendMessage ("CheckPlayState", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	void PooledPrefab()													// Receives message from PooledAsset.cs
	{
		pooled_Prefab = true;											// Means this prefab is being pooled.
		if(play_On_Destroy) particle_System_GameObject.transform.parent = null;// Disconnects the particle system from the number parent.
	}
}
