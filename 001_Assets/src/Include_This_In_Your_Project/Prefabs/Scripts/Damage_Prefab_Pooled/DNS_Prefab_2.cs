/*
 * Animates one floating damage number. When it is enabled it sets its starting scale and color.
 * When a stats string arrives, it launches its Rigidbody and then either deactivates or destroys
 * itself after number_Lifespan seconds. OnEnable resets the per-spawn state, so a reused object
 * starts over. Update then runs the chosen scale, rotation, facing and color-fade effects every
 * frame, and several of them may write localScale in the same frame. ReceiveDamageNumberStats
 * reads the text and color from a string shaped like amount|...(r,g,b,a).
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Pooled damage number prefab: Detects when an enemy is attacked and launches a damage stat number.
/// </summary>

public class DNS_Prefab_2 : MonoBehaviour {

	// Number text to be launched into the air
	public Text ui_Text;

	// Find main camera
	private GameObject target_Camera;

	// Make text always face camera
	public bool face_Camera = false;

	// How long does the number last before disappearing
	public float number_Lifespan = 1.25f;

	// Default scale of the UI text
	public float number_Size = 1;

	// Randomize the number size based on the values below
	public bool random_Number_Size = false;
	public float random_Size_Min = 1;
	public float random_Size_Max = 2;

	// Number size dynamically increases based on damage value
	public bool is_Dynamic = false;
	/// <summary>
	/// Multiplier per character of the damage text when is_Dynamic is on, so "1250" with 0.1 gives
	/// a scale of 0.4.
	/// </summary>
	public float dynamic_Scale = 0.1f;

	// Damage number grows from scale 0
	public bool grow = false;
	public bool overgrow = false;
	/// <summary>
	/// Set once the overgrow pass passes 1.9 times number_Size, after which Update eases back down
	/// to number_Size; OnEnable clears it when grow is on.
	/// </summary>
	private bool overgrow_Reverse = false;
	public float grow_Speed = 1;

	// Damage number "springs" in and out of scale size
	public bool spring = false;
	private bool spring_Reverse = false;
	public float spring_Speed = 1;
	public float spring_Min = 0.1f;
	public float spring_Max = 1.3f;

	// Rotate the UI text
	public bool rotate = false;
	public float rotate_Amount = 1;
	public Vector3 rotate_Axis = new Vector3(0,1,0);
	
	// Velocity of the number from the impact point
	public float number_Speed = 5;
	
	// Launch direction
	public Vector3 launch_Velocity = new Vector3(0,1,0);
	
	// Random launch angle
	public bool random_Velocity = false;

	// Particle system-like look
	public bool fountain_Effect = false;
	
	// Affect gravity
	public bool gravity = false;

	// Random speed
	public bool random_Speed = false;
	public float random_Speed_Min = 4.5f;
	public float random_Speed_Max = 6;

	// String manipulation from Action_Stream_Handler
	private string damage_Amount;
	private string number_Color_Temp;
	private Color number_Color;

	// Random damage number color
	public bool color_Random = false;

	// Fade from start to end color
	public bool color_Fader = false;
	public float color_Fader_Rate = 1;
	public Color color_Fader_Start = new Color(0.93F, 1, 0.05F, 0);
	public Color color_Fader_End = new Color(0, 0.63F, 0.05F, 0);
	private float color_Fader_Position;

	// Recycle prefabs from object pooler
	private bool pooled_Prefab = false;

		
	/// <summary>
	/// Runs on every activation, including reuse from a pool. Later steps override earlier ones:
	/// spring replaces the zero or base scale with spring_Min, and a random size without grow
	/// replaces that again.
	/// </summary>
	void OnEnable () {
	
		target_Camera = GameObject.FindGameObjectWithTag("MainCamera");
	
		if (grow == false) {
			transform.localScale = new Vector3 (number_Size, number_Size, number_Size);
		}
		if (grow == true) {
			transform.localScale = Vector3.zero;
			overgrow_Reverse = false;
		}

		if (spring == true) {
			transform.localScale = new Vector3 (spring_Min, spring_Min, spring_Min);
			spring_Reverse = false;
		}

		if (random_Number_Size == true) {
			number_Size = Random.Range (random_Size_Min, random_Size_Max);
			
			if (grow == false) {
				transform.localScale = new Vector3 (number_Size, number_Size, number_Size);
			}
		}

		// With rotate on, the camera is faced only once here and Update then spins the text;
		// without rotate, Update faces the camera every frame instead.
		if (face_Camera == true && rotate == true) {transform.LookAt (target_Camera.transform);}
		if (gravity == false) {transform.GetComponent<Rigidbody> ().useGravity = false;}
		if (color_Fader == true) {ui_Text.color = color_Fader_Start; color_Fader_Position = 0;}
	}
	
	void Update () {
	
		if (face_Camera == true && rotate == false) {
			transform.LookAt (target_Camera.transform);
		}
		
		if (rotate == true) {transform.Rotate (rotate_Axis * (rotate_Amount * Time.deltaTime));}
		
		if (grow == true) {
		
			if (overgrow == false || overgrow_Reverse == true) {
				// Lerp with t = deltaTime * grow_Speed closes a fixed share of the remaining gap
				// each frame, about 1.7% at 60 fps and speed 1, so the scale eases toward
				// number_Size.
				transform.localScale = Vector3.Lerp (transform.localScale, new Vector3 (number_Size, number_Size, number_Size), Time.deltaTime * grow_Speed);
			} else if (overgrow == true) {
				transform.localScale = Vector3.Lerp (transform.localScale, new Vector3 (number_Size*2, number_Size*2, number_Size*2), Time.deltaTime * grow_Speed);
				// The target is 2x but the switch happens at 1.9x because the easing never quite
				// reaches 2x; with number_Size 1 the scale rises past 1.9, then eases back to 1.
				if (transform.localScale.x >= number_Size * 1.9) {overgrow_Reverse = true;}
			}

		}

		if (spring == true) {
			if (spring_Reverse == false) {
				// The test runs before the Lerp, so with defaults the flip happens on a frame that
				// starts at or above 1.3 / 1.1 ≈ 1.18, and the reverse branch below also runs in
				// that frame.
				if (transform.localScale.x >= spring_Max / 1.1) {spring_Reverse = true;}
				transform.localScale = Vector3.Lerp (transform.localScale, new Vector3 (spring_Max, spring_Max, spring_Max), Time.deltaTime * spring_Speed);
			}
			if (spring_Reverse == true) {
				if (transform.localScale.x <= spring_Min * 1.1) {spring_Reverse = false;}
				transform.localScale = Vector3.Lerp (transform.localScale, new Vector3 (spring_Min, spring_Min, spring_Min), Time.deltaTime * spring_Speed);
			}
		}

		if (color_Fader == true) {
			
			// Color.Lerp clamps its factor to 0..1, so overshooting 1 still shows color_Fader_End;
			// with rate 1 the fade takes about one second.
			ui_Text.color = Color.Lerp (color_Fader_Start, color_Fader_End, color_Fader_Position);

			if (color_Fader_Position < 1) {
				color_Fader_Position += (Time.deltaTime * color_Fader_Rate);
			}

		}

	}
	
	// Damage stats passed from Action_Stream_Handler
	IEnumerator ReceiveDamageNumberStats (string damage_Stats) {

		SetNumberColor (damage_Stats);

		damage_Amount = damage_Stats.Remove (damage_Stats.IndexOf("|"));
		ui_Text.text = damage_Amount;

		if (is_Dynamic == true) {
			// Size follows the character count, not the value: "99" and "10" both give 2 *
			// dynamic_Scale. With grow on, Update eases toward this new size instead.
			number_Size = (damage_Amount.Length * dynamic_Scale);
			if (grow == false) {
				transform.localScale = new Vector3 (number_Size, number_Size, number_Size);
			}
		}

		if (random_Velocity == true) {
			GetComponent<Rigidbody> ().AddForce(new Vector3(Random.Range(-number_Speed, number_Speed), Random.Range(-number_Speed, number_Speed), Random.Range(-number_Speed, number_Speed)), ForceMode.VelocityChange);
		} else if (fountain_Effect == true) {
			// Each nonzero axis adds its own impulse: the component on that axis lies between
			// number_Speed/2 and number_Speed and the other two within ±number_Speed, all times
			// that axis value. With (0,1,0) and speed 5, y is 2.5..5.
			if (launch_Velocity.x > 0 || launch_Velocity.x < 0) {
				GetComponent<Rigidbody> ().AddForce(launch_Velocity.x * new Vector3(Random.Range(number_Speed/2, number_Speed), Random.Range(-number_Speed, number_Speed), Random.Range(-number_Speed, number_Speed)), ForceMode.VelocityChange);
			}
			if (launch_Velocity.y > 0 || launch_Velocity.y < 0) {
				GetComponent<Rigidbody> ().AddForce(launch_Velocity.y * new Vector3(Random.Range(-number_Speed, number_Speed), Random.Range(number_Speed/2, number_Speed), Random.Range(-number_Speed, number_Speed)), ForceMode.VelocityChange);
			}
			if (launch_Velocity.z > 0 || launch_Velocity.z < 0) {
				GetComponent<Rigidbody> ().AddForce(launch_Velocity.z * new Vector3(Random.Range(-number_Speed, number_Speed), Random.Range(-number_Speed, number_Speed), Random.Range(number_Speed/2, number_Speed)), ForceMode.VelocityChange);
			}
		} else {
			if (random_Speed == false) {
				GetComponent<Rigidbody> ().AddForce(launch_Velocity * number_Speed, ForceMode.VelocityChange);
			} else {
				GetComponent<Rigidbody> ().AddForce(launch_Velocity * Random.Range(random_Speed_Min, random_Speed_Max), ForceMode.VelocityChange);
			}
		}

		// Pooled objects are only deactivated, so OnEnable prepares them again on reuse. Being an
		// iterator, the body runs only when iterated, as a coroutine does.
		if (pooled_Prefab == true) {
			yield return new WaitForSeconds (number_Lifespan);
			gameObject.SetActive(false);	
		} else if (pooled_Prefab == false) {
			Destroy (gameObject, number_Lifespan);
		}

	}

	/// <summary>
	/// With color_Fader on and color_Random off nothing is set here, and Update's fade alone colors
	/// the text.
	/// </summary>
	void SetNumberColor (string color) {
	
		if (color_Random == true && color_Fader == false) {
			ui_Text.color = new Color (Random.value, Random.value, Random.value, 1);
		} else if (color_Random == true && color_Fader == true) {
			color_Fader_End = new Color (Random.value, Random.value, Random.value, 1);
		} else if (color_Random == false && color_Fader == false) {
			number_Color_Temp = color.Remove (color.IndexOf ("|"));
			// Parsing starts after the first '(' of the whole string; "42|(1,0.5,0,1)" yields 1,
			// 0.5, 0 and 1, each Remove cutting off one value and its comma.
			number_Color_Temp = color.Remove (0, color.IndexOf ("(") + 1);
			number_Color.r = float.Parse (number_Color_Temp.Remove (number_Color_Temp.IndexOf (",")), System.Globalization.CultureInfo.InvariantCulture);
			number_Color_Temp = number_Color_Temp.Remove (0, number_Color_Temp.IndexOf (",") + 1);
			number_Color.g = float.Parse (number_Color_Temp.Remove (number_Color_Temp.IndexOf (",")), System.Globalization.CultureInfo.InvariantCulture);
			number_Color_Temp = number_Color_Temp.Remove (0, number_Color_Temp.IndexOf (",") + 1);
			number_Color.b = float.Parse (number_Color_Temp.Remove (number_Color_Temp.IndexOf (",")), System.Globalization.CultureInfo.InvariantCulture);
			number_Color_Temp = number_Color_Temp.Remove (0, number_Color_Temp.IndexOf (",") + 1);
			number_Color.a = float.Parse (number_Color_Temp.Remove (number_Color_Temp.IndexOf (")")), System.Globalization.CultureInfo.InvariantCulture);

			ui_Text.color = number_Color;
		}
		
	}
	
	/// <summary>
	/// Nothing in this class resets the flag, so it must be set before the stats arrive and it
	/// stays set across reuse.
	/// </summary>
	void PooledPrefab () {
		pooled_Prefab = true;
	}

}
