using UnityEngine;
using System.Collections;
using UnityEngine.UI;

// This script determines the behavior of your damage number prefab. It handles lifespan, scale, rotation, velocity, random colors, color faders, and more.
// There is a script for each prefab even though the body of these scripts was identical, to allow variation between prefabs.
// Further customization of each prefab can be handled through the script attached to this prefab.

public class DNS_Prefab_6 : MonoBehaviour
{
	public Text ui_Text;												// Attach the UI.Text component.
	private GameObject target_Camera;									// The prefab faces the camera on runtime, so we pick it up when the prefab is spawned.
	public bool face_Camera;											// Enable/disable camera facing.
	public float number_Lifespan;										// How long the prefab lasts before being destroyed.
	public float number_Size;											// A basic multiplier for the scale of the prefab.
	public bool random_Number_Size;										// Randomizes scale within set parameters.
	public float random_Size_Min;										// Minimum random size.
	public float random_Size_Max;										// Maximum random size.
	public bool is_Dynamic;												// Each number has a bigger scale based of its length.
	public float dynamic_Scale;											// Only if "is_Dynamic". Multiplier for dynamic scaling.
	public bool grow;													// The prefab will start from zero scale and grow towards its target scale.
	public bool overgrow;												// Only if "grow" is enabled. Prefab will overshoot its objective and go beyond.
	private bool overgrow_Reverse;										// Internal trigger.
	public float grow_Speed;											// Speed of the growth.
	public bool spring;													// Only if "grow" is disabled. Each prefab will do a 'yoyo' between two scales.
	private bool spring_Reverse;										// Internal trigger.
	public float spring_Speed;											// Speed for the springing. 
	public float spring_Min;											// Minimum value for the spring.
	public float spring_Max;											// Maximum value for the spring.
	public bool rotate;													// Ignores face_Camera. Rotation of the prefab.
	public float rotate_Amount;											// Speed of rotation.
	public Vector3 rotate_Axis;											// Axis of rotation.
	public float number_Speed;											// Speed of the prefab on launch.
	public Vector3 launch_Velocity;										// General launch velocity of the prefab.
	public bool random_Velocity;										// Only uses speed to determine pushing.
	public bool fountain_Effect;										// Launches the prefabs outside of the inputed velocity, like a fountain.
	public bool gravity;												// Gravity. Needs a rigidbody.
	public bool random_Speed;											// Randomizes the speed towards the base velocity.
	public float random_Speed_Min;										// Minimum random speed.
	public float random_Speed_Max;										// Maximum random speed.
	private string damage_Amount;										// The number it displays.
	private string number_Color_Temp;									// Holder for color from DamageManager.
	private Color number_Color;											// Final color.
	public bool color_Random;											// Use a random color as the initial color.
	public bool color_Fader;											// Applies a fading change from one color to another.
	public float color_Fader_Rate;										// How fast the colors change.
	public Color color_Fader_Start;										// Starting color for the fading.
	public Color color_Fader_End;										// Ending color for the fading.
	private float color_Fader_Position;									// Internal fading variable.
	private bool pooled_Prefab;											// Internal trigger for checking if prefab should be pooled or destroyed.

	private void OnEnable ()											// Function triggered when enabling the prefab.
	{
		// Looked up again on every enable. A camera tagged "MainCamera" must exist whenever
		// face_Camera is on, or LookAt has no target.
		target_Camera = GameObject.FindGameObjectWithTag ("MainCamera");// Finds the camera.
		// Order matters here: spring then overwrites this scale with spring_Min, and a random size
		// overwrites it again unless growing.
		if (!grow) transform.localScale = new Vector3 (number_Size, number_Size, number_Size);// Replaces the set scale with a scale based on the 'number_Size' variable.
		if (grow) transform.localScale = Vector3.zero;					// Starts from 0 when growing.
		// Pooled objects keep their field values between uses, so per-run state is reset here.
		overgrow_Reverse = false;										// Resets for eventual pooled use.
		if (spring) 
		{
			transform.localScale = new Vector3 (spring_Min, spring_Min, spring_Min);//Resets for eventual pooled use.
			spring_Reverse = false;
		}
		if (random_Number_Size) 										// If random number sizing is toggled.
		{
			// Overwrites number_Size for good, so a pooled reuse starts from the last random size.
			// is_Dynamic may replace it again when the stats arrive.
			number_Size = Random.Range (random_Size_Min, random_Size_Max);// Sets a random size between the two given numbers.
			if (!grow) transform.localScale = new Vector3 (number_Size, number_Size, number_Size);//If not growing, applies the random size right away.
		}
		// Aims at the camera once. Update then rotates from that start and skips LookAt while
		// rotate is on.
		if (face_Camera && rotate) transform.LookAt(target_Camera.transform);//Cancels out the rotation in cae "face_Camera" is enabled.
		// Needs a Rigidbody on this object. Gravity is only ever switched off here, never back on.
		if (!gravity) transform.GetComponent<Rigidbody>().useGravity = false;// Disables gravity if not needed.
		if (color_Fader) 
		{
			ui_Text.color = color_Fader_Start;							//Uses the starting color for the fader.
			color_Fader_Position = 0;									// Resets the position.
		}
	}

	private void Update ()												// Function that runs once per frame.
	{
		if (face_Camera && !rotate) transform.LookAt (target_Camera.transform);// Faces the prefab towards the camera at all times unless rotation is enabled.
		if (rotate) transform.Rotate(rotate_Axis * (rotate_Amount * Time.deltaTime));//Constant rotation.
		if (grow) 														// If grow is enabled:
		{
			// The lerp closes a fixed share of the gap each frame, so it eases in and never lands
			// exactly. Example: grow_Speed 6 at 60 fps gives t = 0.1, which is 10% of the
			// remaining gap per frame.
			if (!overgrow || overgrow_Reverse) transform.localScale = Vector3.Lerp (transform.localScale, new Vector3(number_Size, number_Size, number_Size), Time.deltaTime * grow_Speed);// Grows it. Simple start-to-finish lerping.
			else if (overgrow) 											// If overgrow is enabled:
			{
				transform.localScale = Vector3.Lerp (transform.localScale, new Vector3(number_Size * 2, number_Size * 2, number_Size * 2), Time.deltaTime * grow_Speed);// Grows bigger than its target.
				// Switching at 1.9x avoids the slow tail of the lerp toward 2x. With number_Size 1
				// it turns back at 1.9 and then settles toward 1. Only x is checked because the
				// scale is uniform.
				if (transform.localScale.x >= number_Size*1.9) overgrow_Reverse = true;// Shortens growth longer than necesary.
			}
		}
		if (spring)														// If spring is enabled:
		{
			if (spring_Reverse == false)								// Growing phase:
			{
				// Turns before the slow tail of the lerp. Example: spring_Max 2 flips at about
				// 1.82.
				if (transform.localScale.x >= spring_Max/1.1) spring_Reverse = true;//Prevents slow ending.
				transform.localScale = Vector3.Lerp(transform.localScale, new Vector3(spring_Max, spring_Max, spring_Max), Time.deltaTime * spring_Speed);
			}
			if (spring_Reverse == true)									// Shrinking phase:
			{
				// Example: spring_Min 0.5 flips back at 0.55.
				if (transform.localScale.x <= spring_Min*1.1) spring_Reverse = false;//Prevents slow ending.
				transform.localScale = Vector3.Lerp(transform.localScale, new Vector3(spring_Min, spring_Min, spring_Min), Time.deltaTime * spring_Speed);
			}
		}
		if (color_Fader) 												// If color fader is enabled
		{
			// Color.Lerp clamps t to 1, so overshooting the position is harmless. Example: a rate
			// of 0.5 reaches the end color after about 2 seconds.
			ui_Text.color = Color.Lerp (color_Fader_Start, color_Fader_End, color_Fader_Position);// Cycles the color from start to end.
			if (color_Fader_Position < 1) color_Fader_Position += Time.deltaTime * color_Fader_Rate;// Makes it change at a constant rate.
		}
	}
	
	/// <summary>
	/// Expects "amount|...(r,g,b,a)". The text before the first "|" is shown, and the color is read
	/// after the first "(". A string with no "|" makes IndexOf return -1, and Remove then throws.
	/// </summary>
	private IEnumerator ReceiveDamageNumberStats (string damage_Stats)	// Receives the damage stats from the DamageManager.
	{
		SetNumberColor (damage_Stats);									// For the color, calls the function that converts it from a string.
		damage_Amount = damage_Stats.Remove(damage_Stats.IndexOf("|"));	// Gets the number details from the full combined string.
		ui_Text.text = damage_Amount;									// Displays the processed info.

		if (is_Dynamic)													// If dynamic numers are activated.
		{
			// Counts every character of the text. Example: "125" with dynamic_Scale 0.4 gives 1.2.
			// With grow on, Update eases toward this size instead.
			number_Size = (damage_Amount.Length) * dynamic_Scale;		// Ajusts the size depending on the amount of digits of the number.
			if (!grow) transform.localScale = new Vector3 (number_Size, number_Size, number_Size);// Sets the final scale.
		}

		// VelocityChange adds straight to velocity, ignoring mass. The branches are exclusive:
		// random_Velocity wins over fountain_Effect, which wins over random_Speed.
		if (random_Velocity) {GetComponent<Rigidbody>().AddForce (new Vector3 (Random.Range (-number_Speed, number_Speed), Random.Range (-number_Speed, number_Speed), Random.Range (-number_Speed, number_Speed)), ForceMode.VelocityChange);}// Random speed that ignores velocity.
		else if (fountain_Effect)										// If fountain effect is active:
		{
			// Each nonzero axis of launch_Velocity adds its own push, scaled by that component,
			// whose sign sets the direction. That axis falls in number_Speed/2..number_Speed and
			// the others in ±number_Speed. Example: (0,2,0) with number_Speed 4 gives y 4..8 and
			// x, z -8..8.
			if (launch_Velocity.x > 0 || launch_Velocity.x < 0) GetComponent<Rigidbody>().AddForce (launch_Velocity.x * new Vector3 (Random.Range (number_Speed/2, number_Speed), Random.Range (-number_Speed, number_Speed), Random.Range (-number_Speed, number_Speed)), ForceMode.VelocityChange);// X forces.
			if (launch_Velocity.y > 0 || launch_Velocity.y < 0) GetComponent<Rigidbody>().AddForce (launch_Velocity.y * new Vector3 (Random.Range (-number_Speed, number_Speed), Random.Range (number_Speed/2, number_Speed), Random.Range (-number_Speed, number_Speed)), ForceMode.VelocityChange);// Y forces.
			if (launch_Velocity.z > 0 || launch_Velocity.z < 0) GetComponent<Rigidbody>().AddForce (launch_Velocity.z * new Vector3 (Random.Range (-number_Speed, number_Speed), Random.Range (-number_Speed, number_Speed), Random.Range (number_Speed/2, number_Speed)), ForceMode.VelocityChange);// Z forces.
		}
		else if (!random_Speed) GetComponent<Rigidbody>().AddForce (launch_Velocity * number_Speed, ForceMode.VelocityChange);// Normal velocity application.
		else GetComponent<Rigidbody>().AddForce(launch_Velocity * Random.Range(random_Speed_Min, random_Speed_Max), ForceMode.VelocityChange);// With random speed.
		
		// Read after the forces are applied. PooledPrefab must have arrived before this call, or
		// the object is destroyed instead of disabled.
		if (pooled_Prefab) 
		{
			yield return new WaitForSeconds (number_Lifespan);			// If pooled, waits for a set amount of time (the number's lifespan)...
			gameObject.SetActive(false);								// ...before disabling the prefab, so it can be pooled again once needed.
		}
		else if (!pooled_Prefab) Destroy (gameObject, number_Lifespan);	// Otherwise, after its lifespan.
	}

	private void SetNumberColor(string color)							// Converts the string color from ReceiveDamageNumberStats().
	{
		// With color_Fader on and color_Random off, no branch runs and the received color is
		// ignored, so the inspector fader colors apply.
		if (color_Random && !color_Fader) ui_Text.color = new Color (Random.value, Random.value, Random.value, 1);//Makes a random color if the option is selected.
		else if (color_Random && color_Fader) color_Fader_End = new Color (Random.value, Random.value, Random.value, 1);//If a random color is activated, applies a random ending color when used with a fader.
		else if (!color_Random && !color_Fader)
		{
			number_Color_Temp = color.Remove(color.IndexOf("|"));		// Feeds the info from the string into a holder.
			number_Color_Temp = color.Remove(0, color.IndexOf ("(") + 1);//Isolates the colors as numbers.
			// Parsed with the invariant culture, so decimals must use ".". r, g and b each end at
			// the next comma and alpha at ")". Example: "(1,0.5,0,1)" gives r 1, g 0.5, b 0, a 1.
			number_Color.r = float.Parse (number_Color_Temp.Remove (number_Color_Temp.IndexOf (",")), System.Globalization.CultureInfo.InvariantCulture);// Red chanell
			number_Color_Temp = number_Color_Temp.Remove (0, number_Color_Temp.IndexOf (",") + 1);
			number_Color.g = float.Parse(number_Color_Temp.Remove(number_Color_Temp.IndexOf(",")), System.Globalization.CultureInfo.InvariantCulture);//Green chanell
			number_Color_Temp = number_Color_Temp.Remove (0, number_Color_Temp.IndexOf (",") + 1);
			number_Color.b = float.Parse(number_Color_Temp.Remove(number_Color_Temp.IndexOf(",")), System.Globalization.CultureInfo.InvariantCulture);//Blue chanell
			number_Color_Temp = number_Color_Temp.Remove (0, number_Color_Temp.IndexOf (",") + 1);
			number_Color.a = float.Parse(number_Color_Temp.Remove(number_Color_Temp.IndexOf(")")), System.Globalization.CultureInfo.InvariantCulture);//Alpha channell
			ui_Text.color = number_Color;
		}
	}

	/// <summary>
	/// The flag is never cleared in this class, so once pooled the object is always disabled rather
	/// than destroyed.
	/// </summary>
	void PooledPrefab ()												// Receives message from PooledAsset.cs
	{
		pooled_Prefab = true;											// Means this prefab is being pooled.
	}
}
