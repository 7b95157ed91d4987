using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class DNS_Prefab_1 : MonoBehaviour {

    //Attach this script to prefabs only. There are many options for customization below.
    public Text ui_Text;
    GameObject target_Camera; //This must be your camera name if not using the singleton method.
    public bool face_Camera; //Numbers face the camera at all times if true.
    public float number_Lifespan; //This is how long the damage number is visible.
    public float number_Size; //This is the size of the number object that is visible. 
    public bool random_Number_Size;
    public float random_Size_Min;
    public float random_Size_Max;
    public bool is_Dynamic;
    public float dynamic_Scale;
    public bool grow; //If true the number will grow in size.
    public bool overgrow; //If true the object size will grow to larger than the max number size, and then reverse.
    bool overgrow_Reverse;
    public float grow_Speed; //Rate of the grow effect if true.
    public bool spring;
    bool spring_Reverse;
    public float spring_Speed;
    public float spring_Min;
    public float spring_Max;
    public bool rotate; //If true the prefab will rotate.
    public float rotate_Amount; //Rotate amount.
    public Vector3 rotate_Axis;//Rotate axis. This should be normalized in the prefab editor. 
    public float number_Speed; //Number speed force multiplier.
    public Vector3 launch_Velocity; //This is the velocity of the object when it is spawned.
    public bool random_Velocity;
    public bool fountain_Effect;
    public bool gravity; //apply gravity to objects if prefab has rigidbody.
    public bool random_Speed; //this will use the random_Speed_Min/Max values for added force.
    public float random_Speed_Min;
    public float random_Speed_Max;
    string damage_Amount;

    string number_Color_Temp; //Seperate temporary color string split by "(" "," ")".
    Color number_Color;
    public bool color_Random;
	public bool color_Fader;
	public float color_Fader_Rate;
	public Color color_Fader_Start;
	public Color color_Fader_End;
	float color_Fader_Position;

    bool pooled_Prefab;

    //set the initial settings for the prefab. In OnEnable for possible use for object pool scripts. 
    void OnEnable()
    {
        target_Camera = GameObject.FindGameObjectWithTag("MainCamera");

        if (!grow)
        {
            transform.localScale = new Vector3(number_Size, number_Size, number_Size);
        }

        if (grow)
        {
            transform.localScale = Vector3.zero;
            overgrow_Reverse = false;
        }

        if (spring)
        {
            transform.localScale = new Vector3(spring_Min, spring_Min, spring_Min);
            spring_Reverse = false;
        }

        if (random_Number_Size)
        {
            // This overwrites number_Size itself, so a re-enabled pooled object rolls a new size.
            // Without grow, this also replaces the spring_Min start scale set above.
            number_Size = Random.Range(random_Size_Min, random_Size_Max);

            if (!grow)
            {
                transform.localScale = new Vector3(number_Size, number_Size, number_Size);
            }
        }

        if (face_Camera == true && rotate == true)
        {
            // Update only tracks the camera when not rotating, so a rotating number faces the
            // camera once here and then spins freely. This needs an object tagged MainCamera.
            transform.LookAt(target_Camera.transform); //Face the camera once before rotating.
        }

        if (gravity == false)
        {
            // The prefab must have a Rigidbody. The launch code below also requires one in every
            // branch.
            transform.GetComponent<Rigidbody>().useGravity = false;
        }
		
		if (color_Fader)
		{
			ui_Text.color = color_Fader_Start;
			color_Fader_Position = 0;
		}
    }

    //Update attributes of objects incase of player moving off spawn point etc. 
    void Update()
    {
        //maintain look at for damage number. Don't do if rotating in another direction. 
        if (face_Camera == true && rotate == false)
        {
            transform.LookAt(target_Camera.transform); //Keep numbers facing the camera if face_Camera == true.
        }

        if (rotate == true)
        {
            transform.Rotate(rotate_Axis * (rotate_Amount * Time.deltaTime));
        }

        //all grow effects here
        if (grow == true)
        {
            if (!overgrow || overgrow_Reverse)
            {
                transform.localScale = Vector3.Lerp(transform.localScale, new Vector3(number_Size, number_Size, number_Size), Time.deltaTime * grow_Speed);
            }

            else if (overgrow)
            {
                transform.localScale = Vector3.Lerp(transform.localScale, new Vector3(number_Size * 2, number_Size * 2, number_Size * 2), Time.deltaTime * grow_Speed);

                // Lerp only approaches its target and never quite reaches it, so the flip happens
                // at 1.9x instead of 2x. With number_Size 1, the scale reverses once x reaches 1.9
                // and then eases back to 1.
                if (transform.localScale.x >= number_Size * 1.9)
                {
                    overgrow_Reverse = true;
                }
            }
        }

        if (spring)
        {
            //first go to max       
            if (!spring_Reverse)
            {
                // This compares last frame's scale, before this frame's Lerp. With spring_Max 2.2
                // the reversal starts at 2.0, because Lerp alone would never reach 2.2.
                if (transform.localScale.x >= spring_Max / 1.1)
                {
                    spring_Reverse = true;
                }

                transform.localScale = Vector3.Lerp(transform.localScale, new Vector3(spring_Max, spring_Max, spring_Max), Time.deltaTime * spring_Speed);
            }

            //Then go to min
            if (spring_Reverse)
            {
                // With spring_Min 0.5 the scale turns back toward max at 0.55.
                if (transform.localScale.x <= spring_Min * 1.1)
                {
                    spring_Reverse = false;
                }

                transform.localScale = Vector3.Lerp(transform.localScale, new Vector3(spring_Min, spring_Min, spring_Min), Time.deltaTime * spring_Speed);
            }
        }
		
		if (color_Fader)
		{
			// Color.Lerp clamps its position to 0..1, so overshooting past 1 on the last step just
			// holds the end color.
			ui_Text.color = Color.Lerp(color_Fader_Start, color_Fader_End, color_Fader_Position);

			if (color_Fader_Position < 1)
			{
				color_Fader_Position += Time.deltaTime * color_Fader_Rate;
			}
		}
    }

    //Receieve the damage amount as a string and pass to the textbox. Can receive either floats or strings.
    IEnumerator ReceiveDamageNumberStats(string damage_Stats)
    {
        //Determine number color from the passed variable. Set number object color here. 
        SetNumberColor(damage_Stats);

        // The shown text is everything before the first "|". A string without "|" throws here, so
        // every caller must include it.
        damage_Amount = damage_Stats.Remove(damage_Stats.IndexOf("|"));

        ui_Text.text = damage_Amount;

        if (is_Dynamic)
        {
            // The size scales with the character count, including signs and decimal points. "125"
            // with dynamic_Scale 0.5 gives 1.5.
            number_Size = damage_Amount.Length * dynamic_Scale;

            if (!grow)
            {
                transform.localScale = new Vector3(number_Size, number_Size, number_Size);
            }
        }

        //Use one if only one of the following is selected. AddForce whole numbers but not crazy numbers.
        if (random_Velocity == true)
        {
            transform.GetComponent<Rigidbody>().AddForce(new Vector3(Random.Range(-number_Speed, number_Speed), Random.Range(-number_Speed, number_Speed), Random.Range(-number_Speed, number_Speed)), ForceMode.Impulse);
        }

        else if (fountain_Effect == true)
        {
            // Each non-zero axis adds its own impulse. Its sign sets the main direction, and the
            // main component is at least number_Speed/2 times that axis value. With y = 2 and
            // number_Speed 4, the upward impulse is 4 to 8 and the sideways impulses are -8 to 8.
            if (launch_Velocity.x > 0f || launch_Velocity.x < 0f)
            {
                transform.GetComponent<Rigidbody>().AddForce(launch_Velocity.x * (new Vector3(Random.Range(number_Speed / 2, number_Speed), Random.Range(-number_Speed, number_Speed), Random.Range(-number_Speed, number_Speed))), ForceMode.Impulse);
            }

            if (launch_Velocity.y > 0f || launch_Velocity.y < 0f)
            {
                transform.GetComponent<Rigidbody>().AddForce(launch_Velocity.y * (new Vector3(Random.Range(-number_Speed, number_Speed), Random.Range(number_Speed / 2, number_Speed), Random.Range(-number_Speed, number_Speed))), ForceMode.Impulse);
            }

            if (launch_Velocity.z > 0f || launch_Velocity.z < 0f)
            {
                transform.GetComponent<Rigidbody>().AddForce(launch_Velocity.z * new Vector3(Random.Range(-number_Speed, number_Speed), Random.Range(-number_Speed, number_Speed), Random.Range(number_Speed / 2, number_Speed)), ForceMode.Impulse);
            }
        }

        else if (random_Speed == false)
        {
            transform.GetComponent<Rigidbody>().AddForce(launch_Velocity * number_Speed, ForceMode.Impulse);
        }

        else
        {
            transform.GetComponent<Rigidbody>().AddForce(launch_Velocity * Random.Range(random_Speed_Min, random_Speed_Max), ForceMode.Impulse);
        }

        // The object is disabled rather than destroyed so a pool can reuse it.
        if (pooled_Prefab)
        {
            yield return new WaitForSeconds(number_Lifespan);

            gameObject.SetActive(false);
        }

        else if (!pooled_Prefab)
        {
            Destroy(gameObject, number_Lifespan);
        }
    }

    void SetNumberColor(string color)
    {
        // With the fader on, only the end color is randomized and the start color from the
        // inspector still applies. With the fader on and random off, the passed color is ignored.
        if (color_Random && !color_Fader)
        {
            ui_Text.color = new Color(Random.value, Random.value, Random.value, 1f);
        }

        else if (color_Random && color_Fader)
        {
            color_Fader_End = new Color(Random.value, Random.value, Random.value, 1f);
        }

        else if (!color_Random && !color_Fader)
        {
            //Split string to retrieve image color and set accordingly for the numbers. 
            number_Color_Temp = color.Remove(color.IndexOf("|"));
            // Only the text after the first "(" is parsed, as four comma-separated
            // invariant-culture floats closed by ")", for example "12|(1,0.5,0,1)". A missing
            // separator makes IndexOf return -1, and Remove then throws.
            number_Color_Temp = color.Remove(0, color.IndexOf("(") + 1);
            number_Color.r = float.Parse(number_Color_Temp.Remove(number_Color_Temp.IndexOf(",")), System.Globalization.CultureInfo.InvariantCulture);
            number_Color_Temp = number_Color_Temp.Remove(0, number_Color_Temp.IndexOf(",") + 1);
            number_Color.g = float.Parse(number_Color_Temp.Remove(number_Color_Temp.IndexOf(",")), System.Globalization.CultureInfo.InvariantCulture);
            number_Color_Temp = number_Color_Temp.Remove(0, number_Color_Temp.IndexOf(",") + 1);
            number_Color.b = float.Parse(number_Color_Temp.Remove(number_Color_Temp.IndexOf(",")), System.Globalization.CultureInfo.InvariantCulture);
            number_Color_Temp = number_Color_Temp.Remove(0, number_Color_Temp.IndexOf(",") + 1);
            number_Color.a = float.Parse(number_Color_Temp.Remove(number_Color_Temp.IndexOf(")")), System.Globalization.CultureInfo.InvariantCulture);

            ui_Text.color = number_Color; //set the color
        }
    }

    //In pooled environments this flag makes the number return to the pool instead of being destroyed.
    void PooledPrefab()
    {
        // OnEnable never clears this flag, so it persists across every reuse of the object.
        pooled_Prefab = true;
    }
}
