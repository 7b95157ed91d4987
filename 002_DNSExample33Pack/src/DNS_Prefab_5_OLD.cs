using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Floating damage number driven by ReceiveDamageNumberStats, which reads the amount before the
/// first "|" and, unless colour is random or fading, a colour written as "(r,g,b,a)".
/// </summary>
[System.Serializable]
public class DNS_Prefab_5_OLD : MonoBehaviour {

	//Main Script Variables
	public Text ui_Text;
	private GameObject target_Camera;
	private bool face_Camera;
	public float number_Lifespan;
	public float number_Size;
	
	//Number Scaling Stuff
	public bool random_Number_Size;
	public float random_Size_Min;
	public float random_Size_Max;
	
	//Damage Number is Scalar with Damage Amount
	public bool is_Dynamic;
	public float dynamic_Scale;
	
	//Growth Effects
	public bool grow; public bool overgrow; public float grow_Speed;
	public bool spring; private bool spring_Reverse; public float spring_Speed; public float spring_Min; public float spring_Max;
	
	//Rotation Effects
	public bool rotate; public float rotate_Amount; public Vector3 rotate_Axis;
	
	//Physics Stuff
	public float number_Speed;
	public Vector3 launch_Velocity;
	public bool random_Velocity;
	public bool fountain_Effect;
	public bool gravity;
	
	//Random Speed Stuff
	public bool random_Speed;
	public float random_Speed_Min;
	public float random_Speed_Max;
	
	//Number Stats Variables
	private string damage_Amount;
	private string number_Color_Temp;
	private Color number_Color;
	public bool color_Random;
	
	//Color Fading Effects
	public bool color_Fader; public float color_Fader_Rate; public Color color_Fader_Start; public Color color_Fader_End;
	private float color_Fader_Position;
	
	
//Update Intialization
public virtual void OnEnable () {

//Start by assigning the camera the box will be pointed towards.
face_Camera = true; target_Camera = GameObject.FindGameObjectWithTag ("MainCamera");

//Give the Number it's size
if(!grow){ transform.localScale = new Vector3(number_Size, number_Size, number_Size); }
// Grow starts from zero and Update lerps up to number_Size.
if(grow){ transform.localScale = Vector3.zero; }
// Set after the grow case, so spring's starting scale wins when both are on.
if(spring){ transform.localScale = new Vector3(spring_Min, spring_Min, spring_Min); spring_Reverse = false; }

//Random Number Size
if(random_Number_Size){ number_Size = Random.Range(random_Size_Min, random_Size_Max); if(!grow){ transform.localScale = new Vector3(number_Size, number_Size, number_Size); } }

//Whether or not the stats are face the camera.
if(face_Camera && rotate){ transform.LookAt(target_Camera.transform); }
// Needs a Rigidbody here; gravity is only switched off, never on.
if(!gravity){ GetComponent<Rigidbody>().useGravity = false; }

}//END OnEnable
	
	
//Update Every Frame;
public virtual void Update () {

//Read whether or not the stat box is facing the camera
if(face_Camera && !rotate){ transform.LookAt(target_Camera.transform); }

//Rotate
if(rotate){ transform.Rotate(rotate_Axis * (rotate_Amount * Time.deltaTime)); }

//Grow
if(grow){
// Lerp by deltaTime times grow_Speed closes a share of the gap each frame, e.g. 5 at 60 fps closes
// about 8%, so it eases in and never quite arrives.
if(!overgrow){ transform.localScale = Vector3.Lerp(transform.localScale, new Vector3(number_Size, number_Size, number_Size), Time.deltaTime * grow_Speed); }
else if(overgrow){
// Overgrow aims at twice the size; since the lerp never reaches 2x it ends at 1.9x, after which
// the branch above eases back to number_Size.
transform.localScale = Vector3.Lerp(transform.localScale, new Vector3(number_Size * 2, number_Size * 2, number_Size * 2), Time.deltaTime * grow_Speed);
if(transform.localScale.x >= number_Size * 1.9f){ overgrow = false; }
}
}//END Grow

//Spring
if(spring){
if(!spring_Reverse){
// Turns back before the target, e.g. spring_Max 2 flips near 1.82, because the lerp never reaches
// spring_Max.
if(transform.localScale.x >= spring_Max/1.1f){ spring_Reverse = true; }
transform.localScale = Vector3.Lerp(transform.localScale, new Vector3(spring_Max, spring_Max, spring_Max), Time.deltaTime * spring_Speed);
}
if(spring_Reverse == true){
// Likewise flips at 1.1 times spring_Min, e.g. 1.1 for a minimum of 1.
if(transform.localScale.x <= spring_Min * 1.1f){ spring_Reverse = false; }
transform.localScale = Vector3.Lerp(transform.localScale, new Vector3(spring_Min, spring_Min, spring_Min), Time.deltaTime * spring_Speed);
}
}//END Spring

//Color Fading
if(color_Fader){ ui_Text.color = Color.Lerp(color_Fader_Start, color_Fader_End, color_Fader_Position);
// Stops advancing once past 1; Color.Lerp clamps the factor, so any overshoot holds the end
// colour.
if(color_Fader_Position < 1){ color_Fader_Position += Time.deltaTime * color_Fader_Rate; } }

}//END Update


//Receiving Damage Stats
public virtual void ReceiveDamageNumberStats (string damage_Stats) {

//Set the color
SetNumberColor(damage_Stats);

//Set the amount
damage_Amount = damage_Stats.Remove(damage_Stats.IndexOf("|"));
// The amount is everything before the first "|"; a string without one makes IndexOf return -1 and
// Remove above throw.
ui_Text.text = damage_Amount;

//Is this number scaled by its length?
if(is_Dynamic){
// Size follows the character count, e.g. "1250" with dynamic_Scale 0.25 gives 1.
number_Size = damage_Amount.Length * dynamic_Scale;
if(!grow){ transform.localScale = new Vector3(number_Size, number_Size, number_Size); }
}
				
//Start the Damage Numbers Physics
if(random_Velocity){ GetComponent<Rigidbody>().AddForce(new Vector3(Random.Range(-number_Speed, number_Speed), Random.Range(-number_Speed, number_Speed), Random.Range(-number_Speed, number_Speed)), ForceMode.VelocityChange); }
else if(fountain_Effect){
// Each nonzero launch axis adds its own kick, between half and full number_Speed along that axis
// times the component, with random ±number_Speed on the other two.
if((launch_Velocity.x > 0) || (launch_Velocity.x < 0)){ GetComponent<Rigidbody>().AddForce(launch_Velocity.x * new Vector3(Random.Range(number_Speed/2, number_Speed), Random.Range(-number_Speed, number_Speed), Random.Range(-number_Speed, number_Speed)), ForceMode.VelocityChange); }
if((launch_Velocity.y > 0) || (launch_Velocity.y < 0)){ GetComponent<Rigidbody>().AddForce(launch_Velocity.y * new Vector3(Random.Range(-number_Speed, number_Speed), Random.Range(number_Speed/2, number_Speed), Random.Range(-number_Speed, number_Speed)), ForceMode.VelocityChange); }
if((launch_Velocity.z > 0) || (launch_Velocity.z < 0)){ GetComponent<Rigidbody>().AddForce(launch_Velocity.z * new Vector3(Random.Range(-number_Speed, number_Speed), Random.Range(-number_Speed, number_Speed), Random.Range(number_Speed/2, number_Speed)), ForceMode.VelocityChange); }
}else if(!random_Speed){ GetComponent<Rigidbody>().AddForce(launch_Velocity * number_Speed, ForceMode.VelocityChange); }
else{ GetComponent<Rigidbody>().AddForce(launch_Velocity * Random.Range(random_Speed_Min, random_Speed_Max), ForceMode.VelocityChange); }

//Destroy the Damage Number
Destroy(gameObject, number_Lifespan);

}//END ReceiveDamageNumberStats


//Receiving Number Color
public virtual void SetNumberColor (string color) {

//Should Color be Random, or Specific?
if(color_Random && !color_Fader){ ui_Text.color = new Color(Random.value, Random.value, Random.value, 1); }
else if(color_Random && color_Fader){ color_Fader_End = new Color(Random.value, Random.value, Random.value, 1); }
else
if(!color_Random && !color_Fader){
number_Color_Temp = color.Remove(color.IndexOf("|"));
number_Color_Temp = color.Remove(0, color.IndexOf("(") + 1);
// Each channel is read up to the next comma; InvariantCulture keeps "0.5" from being read by
// locale rules.
number_Color.r = float.Parse(number_Color_Temp.Remove(number_Color_Temp.IndexOf(",")), System.Globalization.CultureInfo.InvariantCulture);
number_Color_Temp = number_Color_Temp.Remove(0, number_Color_Temp.IndexOf(",") + 1);
number_Color.g = float.Parse(number_Color_Temp.Remove(number_Color_Temp.IndexOf(",")), System.Globalization.CultureInfo.InvariantCulture);
number_Color_Temp = number_Color_Temp.Remove(0, number_Color_Temp.IndexOf(",") + 1);
number_Color.b = float.Parse(number_Color_Temp.Remove(number_Color_Temp.IndexOf(",")), System.Globalization.CultureInfo.InvariantCulture);
number_Color_Temp = number_Color_Temp.Remove(0, number_Color_Temp.IndexOf(",") + 1);
// Alpha ends at ")" rather than a comma.
number_Color.a = float.Parse(number_Color_Temp.Remove(number_Color_Temp.IndexOf(")")), System.Globalization.CultureInfo.InvariantCulture);
ui_Text.color = number_Color;
}//END No Fading and No Randomness

}//END SetNumberColor

}
