using UnityEngine;

/// <summary>
/// Swaps in and owns a particle system child; play_On_Destroy holds it inactive until this object
/// is destroyed.
/// </summary>
[System.Serializable]
public class DNS_Prefab_4_PS_OLD : MonoBehaviour {

	//The gameobject holding the Particle System
	public GameObject particle_System_GameObject;
	//Check if play should be on destroy
	[HideInInspector]
	public bool play_On_Destroy;
	

//Initializing on Awake
public virtual void Awake () {

//Create the Particle System
if(particle_System_GameObject && particle_System_GameObject.GetComponent<DNS_ParticleSystem_OLD>()){
// Replaced by a new instance loaded from Resources by the same name, so the prefab must sit in a
// Resources folder under that name.
particle_System_GameObject = Instantiate(Resources.Load(particle_System_GameObject.name), transform.position, Quaternion.identity) as GameObject;
particle_System_GameObject.transform.parent = transform;
// A looping system is shown at once instead of waiting for destroy.
if(particle_System_GameObject.GetComponent<ParticleSystem>().loop){ play_On_Destroy = false; }
}

//Check Play Options
CheckPlayOptions();

}


//Check Anything Play Related
public virtual void CheckPlayOptions () {

//Play
if(particle_System_GameObject){
if(play_On_Destroy){ particle_System_GameObject.gameObject.SetActive(false); }
else if(!play_On_Destroy){ particle_System_GameObject.gameObject.SetActive(true); }
}

}


//Receive New Particle System
public virtual void ReceiveParticleSystem (string received_ParticleSystem) {

//Destroy Current Particle System
Destroy(particle_System_GameObject);

//Instantiate the Received Particle System
particle_System_GameObject = Instantiate(Resources.Load(received_ParticleSystem), transform.position, Quaternion.identity) as GameObject;
particle_System_GameObject.transform.parent = transform;

//Don't play on destroy if it is looping
if(particle_System_GameObject.GetComponent<ParticleSystem>().loop){ play_On_Destroy = false; }

//Check Play Options
CheckPlayOptions();

}//END ReceiveParticleSystem


//OnDestroy
public virtual void OnDestroy () {

//Takeout Logic
if(play_On_Destroy && particle_System_GameObject){
particle_System_GameObject.gameObject.SetActive(true);
// Detached so it outlives this object, since children are destroyed with their parent.
particle_System_GameObject.transform.parent = null;
particle_System_GameObject.SendMessage("CheckPlayState", SendMessageOptions.DontRequireReceiver);
}

}//END OnDestroy

}
