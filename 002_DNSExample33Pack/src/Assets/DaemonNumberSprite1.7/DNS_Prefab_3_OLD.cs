using UnityEngine;

/// <summary>
/// DNS Prefab 3.
/// This is not for use; this is an older version of the DNS Prefab 3s that make use of Unity's Animation, Physics and Particles.
/// This is here to maintain compatibility with projects using &lt; 1.3.
/// </summary>
[System.Serializable]
public class DNS_Prefab_3_OLD:MonoBehaviour
{
	/// <summary>
	/// Drives one floating damage number. Destroy is scheduled only in ReceiveDamageNumberStats, so
	/// an instance that never gets stats stays alive.
	/// </summary>
	public UnityEngine.UI.Text ui_Text;
	private GameObject target_Camera;
	
	private bool face_Camera;
	
	//Will a Damage Number be deleted after a set time?
	public float number_Lifespan;
	
	//Damage Number Size
	public float number_Size;

	
	//If true, the Damage Number will use random values to set its size
	public bool random_Number_Size;
	
	//The minimum size of a Damage Number when using Random Number Size
	public float random_Size_Min;
	
	//The maximum size of a Damage Number when using Random Number Size
	public float random_Size_Max;
	
	//Will these Damage Number grow based on their characters/damage number length?
	public bool is_Dynamic;
	
	//If they do dynamically change in size, this helps control by how much per character
	public float dynamic_Scale;

	//Should a Damage Number be created gradually large?
	public bool grow;
		
	//Will the Damage Numbers grow beyond the Number Size?
	public bool overgrow;
		
	//How fast should they grow if we are growing them?
	public float grow_Speed;
	
	//Will the Damage Numbers 'Spring' between a certain minimum and maximum size?
	public bool spring;
	
	//If the spring max does not meet the min, this decides if we should start toggling general between them
	private bool spring_Reverse;
		
	//How fast should they 'spring' if we are growing them?
	public float spring_Speed;
		
	//If these damage numbers 'spring' back and forth, what is the min and max?
	public float spring_Min;
	public float spring_Max;
	
	
	//Should these DNS's rotate endlessly?
	public bool rotate;
	
	//How fast should these DNSs rotate
	public float rotate_Amount;
	
	//On what axis should these DNSs rotate on (X YZ we are basically going from 3 to 6 O'Clock)
	public Vector3 rotate_Axis;

	
	//The base speed of a damage Number
	public float number_Speed;

	//In which vector/direction should the damage number fly?
	public Vector3 launch_Velocity;
	
	//Should these damage numbers fly in a random direction when instantiated?
	public bool random_Velocity;
	
	//The numbers in this will fly in a random direction like fountain
	public bool fountain_Effect;
	
	//Should Gravity take an effect on these Damage Numbers
	public bool gravity;
	
	//Should these numbers use random speeds when made
	public bool random_Speed;
	
	//if we activate random speeds, at what minimum?
	public float random_Speed_Min;
	
	//if we activate random speeds, at what maximum?
	public float random_Speed_Max;

	
	//This string will be sent to create new DNS's, and they will break it down and use it 
	//for Damage Numbee and Color purposes.
	private string damage_Amount;
	
	//This is used to create the color when 
	private string number_Color_Temp;
	
	//Internal variable for SetNumberColor's Color parameter.
	private Color number_Color;

	//Should these DNS's be a random number color each instance?
	public bool color_Random;
	
	//Should these DNS's be a fade toward the color of the ending color parameter?
	public bool color_Fader;
		
	//How fast should these DNS's fade?
	public float color_Fader_Rate;
	//What color should they start as (overrided by explicit color sent from damage actor)
	public Color color_Fader_Start;
	//What color should they end as (overrided by explicit color sent from damage actor)
	public Color color_Fader_End;
	/// <summary>
	/// Fade progress used as the Color.Lerp t. It is never reset here, so re-enabling does not
	/// restart the fade.
	/// </summary>
	private float color_Fader_Position;

	//--------------------------------------------------------------------
	
	public void OnEnable()
	{
				//We reference the camera in-scene and tag it
				face_Camera = true;
				// The scene needs an object tagged MainCamera, otherwise the LookAt calls hit a
				// null reference.
				target_Camera = GameObject.FindGameObjectWithTag("MainCamera");
	
				//Does this damage number simply appear sized?
				if (grow == false)
				{
					// The scale writes below run in order and the last one wins: spring overrides
					// grow's zero start, and a random size overrides spring_Min when grow is off.
					transform.localScale = new Vector3(number_Size, number_Size, number_Size);
				}
		
				//Does this damage number instead grow first before rapidly expanding?
				if (grow == true)
				{
					transform.localScale = Vector3.zero;
				}
		
				//If the number is instead preppedforspring...
				if (spring == true)
				{
					transform.localScale = new Vector3(spring_Min,spring_Min,spring_Min);
					spring_Reverse = false;
				}
		
				//if we are going to generate a random size, we need to end up 
				//changing the number size then doing the logic
				if (random_Number_Size == true)
				{
					number_Size = Random.Range(random_Size_Min, random_Size_Max);
					
					if (grow == false)
					{
						transform.localScale = new Vector3(number_Size, number_Size, number_Size);
					}
				}
			
				//If Face Camera is on, look straight at it.
				if (face_Camera == true && rotate == true) 
				{
					// With rotate on, the number faces the camera only once here, and Update then
					// spins it freely.
					transform.LookAt(target_Camera.transform);
				}
				
				
				//We turn off gravity entirely if this is not picked
				if (gravity == false) 
				{
					transform.GetComponent<Rigidbody>().useGravity = false;
				}

				
	}




	public void Update()
	{
				bool springTrue = true;        //because reasons, had an idea for multi-state

				//Just Face Camera, but ruin the other rotation. Taken out if a rotation code will exist
				if (face_Camera == true && rotate == false) 
				{
					transform.LookAt(target_Camera.transform);
				}

				if (rotate == true)
				{
					transform.Rotate((rotate_Axis * (rotate_Amount * Time.deltaTime)));
				}
				
				//Grow the Damage Numbers if they grow back to size
				if (grow == true)
				{
					if (overgrow == false)
					{
						// With t = deltaTime * grow_Speed, each frame closes that fraction of the
						// gap, so the scale approaches the target without reaching it. At 50 fps
						// and grow_Speed 5, t is 0.1.
						transform.localScale = Vector3.Lerp(transform.localScale, new Vector3(number_Size, number_Size, number_Size), Time.deltaTime * grow_Speed);
					}
					
					else if (overgrow == true)
					{
						// Aims at double size and clears overgrow at 1.9 times, because the lerp
						// never reaches 2. For size 1 it turns at 1.9 and then settles back to 1.
						transform.localScale = Vector3.Lerp(transform.localScale, new Vector3(number_Size*2, number_Size*2, number_Size*2), Time.deltaTime * grow_Speed);
						
						if (transform.localScale.x >= (number_Size*1.9f))
						{
							overgrow = false;
						}
					}
				}
		
				//The spring goes through two stages; one to the max, and another to the min
				if (spring == true)
				{
					//This will send it to the maximum size
					if (spring_Reverse == false)
					{
						// The 1.1 margins flip direction before the lerp stalls near its target: a
						// spring_Max of 2.2 turns at 2.0, and a spring_Min of 1 turns back at 1.1.
						if (transform.localScale.x >= (spring_Max/1.1f))
						{
							spring_Reverse = true;
						}

						transform.localScale = Vector3.Lerp(transform.localScale, new Vector3(spring_Max, spring_Max, spring_Max), Time.deltaTime * spring_Speed); 
					}
			
					//This will send it back to the minimum
					if (spring_Reverse == springTrue)
					{
						if (transform.localScale.x <= (spring_Min*1.1f))
						{
							spring_Reverse = false;
						}
				
						transform.localScale = Vector3.Lerp(transform.localScale, new Vector3(spring_Min, spring_Min, spring_Min), Time.deltaTime * spring_Speed); 
					}
				}
		
				//If this feature is activated, slowly change the color to the second color; if this is not an animation color
				//change, this may be a constant color change (like blue > black > blue > black...)
				//This happens much faster if color_Fader_Rate is higher (and if rate is higher, stretch is shorter)
				if (color_Fader == true)
				{
					// Evaluated before the increment, so the first frame shows color_Fader_Start.
					// Color.Lerp clamps t, so passing 1 holds color_Fader_End. A rate of 0.5 takes
					// about 2 seconds.
					ui_Text.color = Color.Lerp(color_Fader_Start,color_Fader_End, color_Fader_Position);
					
					if (color_Fader_Position < 1)
					{
						color_Fader_Position += Time.deltaTime * (color_Fader_Rate);
					}
				}
	}

	
		
//------------------------------------------------------------------------------------------

	//DAMAGE! So this is the actual Call and we go from there
	public void ReceiveDamageNumberStats(string damage_Stats)
	{
		//New Service feature for 1.6; we do the color first to free the stats for color handling.
		SetNumberColor(damage_Stats);
		
		//This pulls the Damage Number
		damage_Amount = damage_Stats.Remove(damage_Stats.IndexOf("|"));
		
		//With the core text done, we put it on our Number prefab and go
		ui_Text.text = damage_Amount;
		
		//if this number should be dynamic, we increase the size of the number based on the 
		//amount, generally as text length
		if (is_Dynamic == true)
		{
			// damage_Amount is the text before the first '|', and a string without '|' makes the
			// Remove above throw. For example, "1234" with dynamic_Scale 0.25 gives size 1,
			// replacing any random size from OnEnable.
			number_Size = damage_Amount.Length * dynamic_Scale;
			
			if (grow == false)
			{
				transform.localScale = new Vector3(number_Size, number_Size, number_Size);
			}
		}
			
		//If on, each instance will launch in a random direction when made
		if (random_Velocity == true)
		{
			// Launch modes are exclusive in this order: random_Velocity, then fountain_Effect,
			// then launch_Velocity at a fixed or random speed.
			GetComponent<Rigidbody>().AddForce(new Vector3(Random.Range(-number_Speed,number_Speed), Random.Range(-number_Speed,number_Speed), Random.Range(-number_Speed,number_Speed)), ForceMode.Impulse);
		}


		//Or if this is true, the action will be forced in a fountain-mode depending on axis activated (default is -1 to 1 on 
		//X and Z, and then 1 to 2 times in Y Axis)
		else if (fountain_Effect == true)
		{
			
			// Each nonzero launch_Velocity component adds its own impulse. On its own axis the
			// impulse is between number_Speed/2 and number_Speed, scaled by that component; the
			// other axes get up to ±number_Speed. (0,1,0) at speed 4 gives Y in [2,4].
			if (launch_Velocity.x > 0 || launch_Velocity.x < 0)
			{
				GetComponent<Rigidbody>().AddForce(launch_Velocity.x * (new Vector3(Random.Range(number_Speed/2,number_Speed), Random.Range(-number_Speed,number_Speed), Random.Range(-number_Speed,number_Speed))), ForceMode.Impulse);
			}
			
			if (launch_Velocity.y > 0 || launch_Velocity.y < 0)
			{
				GetComponent<Rigidbody>().AddForce( launch_Velocity.y * (new Vector3(Random.Range(-number_Speed, number_Speed),Random.Range(number_Speed/2,number_Speed), Random.Range(-number_Speed,number_Speed))), ForceMode.Impulse); 
			}
			
			if (launch_Velocity.z > 0 || launch_Velocity.z < 0)
			{
				GetComponent<Rigidbody>().AddForce(launch_Velocity.z * (new Vector3(Random.Range(-number_Speed,number_Speed) , Random.Range(-number_Speed,number_Speed), Random.Range(number_Speed/2,number_Speed))), ForceMode.Impulse); 
			}
			
		}
		
		else if (random_Speed == false)
		{	
			GetComponent<Rigidbody>().AddForce(launch_Velocity * number_Speed, ForceMode.Impulse); 
		}
		
		else if (random_Speed == true)
		{
			GetComponent<Rigidbody>().AddForce(launch_Velocity * (Random.Range(random_Speed_Min, random_Speed_Max)), ForceMode.Impulse);
		}
		
		//Destroy this damage number after it flows past its lifetime
		Destroy(gameObject, number_Lifespan);
	}
	
			
	//A method that exclusively is used to set the color regardless of move; hence default color and skimmable from the rest of the DNR features
	public void SetNumberColor(string color)
	{	
	
				//If on, the color is completely random
				if (color_Random == true && color_Fader == false)
				{
					// Only the case with both flags off reads the string. With just color_Fader
					// on, the inspector colors are used.
					ui_Text.color = new Color(Random.value, Random.value, Random.value, 1);
				}
				
				//If on, the color_Fader_End becomes a totally random color, and thus will fade to it
				else if (color_Random == true && color_Fader == true)
				{
					color_Fader_End = new Color(Random.value, Random.value, Random.value, 1);
				}
				
				//set all values to false for the color to be custom-picked by damage actor!
				else if (color_Random == false && color_Fader == false)
				{
					//This pulls the Damage Number color
					number_Color_Temp = color.Remove(color.IndexOf("|"));
		
					//very precise token-breaking for the color initialization...
					number_Color_Temp = color.Remove(0,color.IndexOf("(")+1);
					// Channels are read as "(r,g,b,a)" after the first '(', so "125|(1,0.5,0,1)"
					// gives r 1, g 0.5, b 0 and a 1. InvariantCulture means '.' decimals on any
					// locale, and a missing ',' or ')' throws.
					number_Color.r = float.Parse(number_Color_Temp.Remove(number_Color_Temp.IndexOf(",")), System.Globalization.CultureInfo.InvariantCulture);
					number_Color_Temp = number_Color_Temp.Remove(0,number_Color_Temp.IndexOf(",")+1);
					number_Color.g = float.Parse(number_Color_Temp.Remove(number_Color_Temp.IndexOf(",")), System.Globalization.CultureInfo.InvariantCulture);
					number_Color_Temp = number_Color_Temp.Remove(0,number_Color_Temp.IndexOf(",")+1);
					number_Color.b = float.Parse(number_Color_Temp.Remove(number_Color_Temp.IndexOf(",")), System.Globalization.CultureInfo.InvariantCulture);
					
					number_Color_Temp = number_Color_Temp.Remove(0,number_Color_Temp.IndexOf(",")+1);
					number_Color.a = float.Parse(number_Color_Temp.Remove(number_Color_Temp.IndexOf(")")), System.Globalization.CultureInfo.InvariantCulture);
					
					ui_Text.color = number_Color;	//separated here instead of set in the textbox for future implications of feature, such as vibrancy, animation, and transparency (to a new alpha)
				}
	}
}
