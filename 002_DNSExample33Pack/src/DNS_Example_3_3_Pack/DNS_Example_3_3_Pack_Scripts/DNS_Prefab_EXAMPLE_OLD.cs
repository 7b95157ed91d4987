/*
 * Controls a single damage number: it turns toward the main camera, animates its scale with
 * optional grow, overgrow and spring behaviour, fades its text colour and pushes itself off
 * through its Rigidbody. OnEnable prepares the scale and gravity, and Update performs the
 * per-frame animation. ReceiveDamageNumberStats, sent by the spawner straight after instantiation,
 * sets the colour through SetNumberColor, writes the text, launches the object and schedules its
 * destruction. Stats arrive as "amount|colour", for example "100|RGBA(0.000, 0.000, 0.000,
 * 1.000)".
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class DNS_Prefab_EXAMPLE_OLD : MonoBehaviour
{
    public Text ui_Text;

    private GameObject target_Camera;
    /// <summary>
    /// OnEnable always sets this true and nothing here clears it, so only rotate decides whether
    /// the number keeps facing the camera.
    /// </summary>
    private bool face_Camera;
    public float number_Lifespan;
    public float number_Size;
    public bool random_Number_Size;
    public float random_Size_Min;
    public float random_Size_Max;
    public bool is_Dynamic;
    public float dynamic_Scale;
    public bool grow;
    public bool overgrow;
    public float grow_Speed;
    public bool spring;
    private bool spring_Reverse;
    public float spring_Speed;
    public float spring_Min;
    public float spring_Max;
    public bool rotate;
    public float rotate_Amount;
    public Vector3 rotate_Axis;
    public float number_Speed;
    public Vector3 launch_Velocity;
    public bool random_Velocity;
    public bool fountain_Effect;
    public bool gravity;
    public bool random_Speed;
    public float random_Speed_Min;
    public float random_Speed_Max;
    private string damage_Amount;
    private string number_Color_Temp;
    private Color number_Color;
    public bool color_Random;
    public bool color_Fader;
    public float color_Fader_Rate;
    public Color color_Fader_Start;
    public Color color_Fader_End;
    /// <summary>
    /// Fade progress, raised in Update by color_Fader_Rate per second and held once it reaches 1.
    /// </summary>
    private float color_Fader_Position;

    /// <summary>
    /// Later steps override earlier ones: grow sets the scale to zero, spring replaces it with
    /// spring_Min, and a random size replaces both when grow is off.
    /// </summary>
    public virtual void OnEnable() 
    {
        face_Camera = true;
        // An object tagged MainCamera must exist for the LookAt calls here and in Update.
        target_Camera = GameObject.FindGameObjectWithTag("MainCamera");
        
        if (!grow) 
            transform.localScale = new Vector3(number_Size, number_Size, number_Size);
        if (grow) 
            transform.localScale = Vector3.zero;
        if (spring) 
        {
            transform.localScale = new Vector3(spring_Min, spring_Min, spring_Min);
            spring_Reverse = false;
        }
        if (random_Number_Size) 
        {
            number_Size = UnityEngine.Random.Range(random_Size_Min, random_Size_Max);
            if (!grow) 
                transform.localScale = new Vector3(number_Size, number_Size, number_Size);
        }
        // When rotating, the number aims at the camera only once here; Update then only spins it.
        if (face_Camera && rotate) 
            transform.LookAt(target_Camera.transform);
        // This only disables gravity and never enables it, so a true value leaves the Rigidbody's
        // own setting unchanged.
        if (!gravity) 
            transform.GetComponent<Rigidbody>().useGravity = false;
    }

    public virtual void Update() 
    {
        if (face_Camera && !rotate) 
            transform.LookAt(target_Camera.transform);
        if (rotate) 
            transform.Rotate(rotate_Axis * (rotate_Amount * Time.deltaTime));
        // With grow on, the scale eases toward number_Size. If overgrow is also on, it first eases
        // toward double that size. When x reaches 1.9 times number_Size, overgrow is cleared and
        // the scale settles back to number_Size. A factor of deltaTime*grow_Speed, such as
        // 0.016*10, closes 16 percent of the remaining gap that frame.
        if (grow) if (!overgrow) transform.localScale = Vector3.Lerp(transform.localScale, new Vector3(number_Size, number_Size, number_Size), Time.deltaTime * grow_Speed); else if (overgrow) 
        {
            transform.localScale = Vector3.Lerp(transform.localScale, new Vector3(number_Size * 2, number_Size * 2, number_Size * 2), Time.deltaTime * grow_Speed);
            if (!(transform.localScale.x < number_Size * 1.9f)) 
                overgrow = false;
        }
        // Spring oscillates between spring_Min and spring_Max, testing last frame's scale before
        // each step. The 1.1 margins exist because Lerp only approaches its target; for example,
        // with spring_Max 2 the direction reverses at x >= 1.818. A flip in the first block lets
        // the second block run in the same frame.
        if (spring) 
        {
            if (!spring_Reverse) 
            {
                if (!(transform.localScale.x < spring_Max / 1.1f)) 
                    spring_Reverse = true;
                transform.localScale = Vector3.Lerp(transform.localScale, new Vector3(spring_Max, spring_Max, spring_Max), Time.deltaTime * spring_Speed);
            }
            if (spring_Reverse) 
            {
                if (!(transform.localScale.x > spring_Min * 1.1f)) 
                    spring_Reverse = false;
                transform.localScale = Vector3.Lerp(transform.localScale, new Vector3(spring_Min, spring_Min, spring_Min), Time.deltaTime * spring_Speed);
            }
        }
        // Because Color.Lerp clamps its factor, the colour stays at color_Fader_End once the
        // position exceeds 1. A rate of 0.5 means a two-second fade.
        if (color_Fader) 
        {
            ui_Text.color = Color.Lerp(color_Fader_Start, color_Fader_End, color_Fader_Position);
            if (!(color_Fader_Position >= 1)) 
                color_Fader_Position += Time.deltaTime * color_Fader_Rate;
        }
    }

    /// <summary>
    /// The colour is handled before the text. A '|' is required in the string, or IndexOf gives -1
    /// and Remove throws.
    /// </summary>
    public virtual void ReceiveDamageNumberStats(string damage_Stats) 
    {
        SetNumberColor(damage_Stats);
        damage_Amount = damage_Stats.Remove(damage_Stats.IndexOf("|"));
        ui_Text.text = damage_Amount;
        
        if (is_Dynamic) 
        {
            // The length of the amount sets the size: "100" with dynamic_Scale 0.5 yields 1.5.
            // When grow is on, this becomes the target Update grows toward.
            number_Size = damage_Amount.Length * dynamic_Scale;
            if (!grow) 
                transform.localScale = new Vector3(number_Size, number_Size, number_Size);
        }
        // Only one launch mode applies, checked in order: random_Velocity, fountain_Effect, then
        // launch_Velocity times number_Speed or times a random speed. ForceMode.VelocityChange
        // changes velocity directly, independent of mass.
        if (random_Velocity) 
            transform.GetComponent<Rigidbody>().AddForce(new Vector3(UnityEngine.Random.Range(-number_Speed, number_Speed), UnityEngine.Random.Range(-number_Speed, number_Speed), UnityEngine.Random.Range(-number_Speed, number_Speed)), ForceMode.VelocityChange); else if (fountain_Effect) 
        {
            // For each nonzero launch_Velocity component, a random burst is added. Its own axis
            // gets between number_Speed/2 and number_Speed, and the other axes get between
            // -number_Speed and number_Speed. The whole burst is scaled by the component, so
            // negative values push the opposite way.
            if (launch_Velocity.x > 0 || !(launch_Velocity.x >= 0)) transform.GetComponent<Rigidbody>().AddForce(launch_Velocity.x * new Vector3(UnityEngine.Random.Range(number_Speed / 2, number_Speed), UnityEngine.Random.Range(-number_Speed, number_Speed), UnityEngine.Random.Range(-number_Speed, number_Speed)), ForceMode.VelocityChange);
            if (launch_Velocity.y > 0 || !(launch_Velocity.y >= 0)) transform.GetComponent<Rigidbody>().AddForce(launch_Velocity.y * new Vector3(UnityEngine.Random.Range(-number_Speed, number_Speed), UnityEngine.Random.Range(number_Speed / 2, number_Speed), UnityEngine.Random.Range(-number_Speed, number_Speed)), ForceMode.VelocityChange);
            if (launch_Velocity.z > 0 || !(launch_Velocity.z >= 0)) transform.GetComponent<Rigidbody>().AddForce(launch_Velocity.z * new Vector3(UnityEngine.Random.Range(-number_Speed, number_Speed), UnityEngine.Random.Range(-number_Speed, number_Speed), UnityEngine.Random.Range(number_Speed / 2, number_Speed)), ForceMode.VelocityChange);
        } else if (!random_Speed) transform.GetComponent<Rigidbody>().AddForce(launch_Velocity * number_Speed, ForceMode.VelocityChange); else transform.GetComponent<Rigidbody>().AddForce(launch_Velocity * UnityEngine.Random.Range(random_Speed_Min, random_Speed_Max), ForceMode.VelocityChange);
        // Destruction is scheduled only once stats have been received.
        UnityEngine.Object.Destroy(gameObject, number_Lifespan);
    }

    /// <summary>
    /// A random colour is applied to the text directly, or stored as the fade's end colour when
    /// fading. Only with both flags off is the colour parsed from the string; with fading on and
    /// color_Random off, that colour goes unused.
    /// </summary>
    public virtual void SetNumberColor(string color) 
    {
        if (color_Random && !color_Fader) ui_Text.color = new Color(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value, 1); else if (color_Random && color_Fader) color_Fader_End = new Color(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value, 1); else if (!color_Random && !color_Fader) 
        {
            number_Color_Temp = color.Remove(color.IndexOf("|"));
            // The text after '(' is parsed: "10|RGBA(1.000, 0.000, 0.000, 1.000)" leaves "1.000,
            // 0.000, 0.000, 1.000)". Red, green and blue are each read up to a comma, and alpha up
            // to ')'. InvariantCulture ensures the dot is read as the decimal point in any locale.
            number_Color_Temp = color.Remove(0, color.IndexOf("(") + 1);
            number_Color.r = float.Parse(number_Color_Temp.Remove(number_Color_Temp.IndexOf(",")), System.Globalization.CultureInfo.InvariantCulture);
            number_Color_Temp = number_Color_Temp.Remove(0, number_Color_Temp.IndexOf(",") + 1);
            number_Color.g = float.Parse(number_Color_Temp.Remove(number_Color_Temp.IndexOf(",")), System.Globalization.CultureInfo.InvariantCulture);
            number_Color_Temp = number_Color_Temp.Remove(0, number_Color_Temp.IndexOf(",") + 1);
            number_Color.b = float.Parse(number_Color_Temp.Remove(number_Color_Temp.IndexOf(",")), System.Globalization.CultureInfo.InvariantCulture);
            number_Color_Temp = number_Color_Temp.Remove(0, number_Color_Temp.IndexOf(",") + 1);
            number_Color.a = float.Parse(number_Color_Temp.Remove(number_Color_Temp.IndexOf(")")), System.Globalization.CultureInfo.InvariantCulture);
            ui_Text.color = number_Color;
        }
    }

    public virtual void Main() 
    {
    }
}
