// Stand-in for the iTween asset (a Unity tweening library that can't be had here): a small working replacement with
// only the calls the project makes. A tween runs over frames on the object it moves, from the object's current value
// to the target, eased, then sends its callbacks as messages. Not iTween's code.
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class iTween : MonoBehaviour
{
    /// <summary>
    /// Only these four curves exist, where iTween has many more; with no easetype the ease is
    /// linear here, while iTween defaults to easeOutExpo.
    /// </summary>
    public enum EaseType { linear, easeOutQuad, easeInOutExpo, easeOutElastic }

    string kind;
    Hashtable args;
    bool local;
    bool begun;
    float delay, duration, elapsed;
    Vector3[] points;
    float from, to;

    public static void MoveTo(GameObject target, Hashtable args) => Launch(target, "move", args);
    public static void ScaleTo(GameObject target, Hashtable args) => Launch(target, "scale", args);
    public static void RotateTo(GameObject target, Hashtable args) => Launch(target, "rotate", args);
    public static void ValueTo(GameObject target, Hashtable args) => Launch(target, "value", args);

    static void Launch(GameObject target, string kind, Hashtable args)
    {
        if (kind != "value")
        {
            foreach (iTween running in target.components.OfType<iTween>().Where(t => t.kind == kind && !t.destroyed).ToList())
            {
                running.enabled = false;
                Destroy(running);
            }
        }
        iTween tween = target.AddComponent<iTween>();
        tween.kind = kind;
        // Keys such as looptype are never read, so a tween always runs once, unlike iTween, which
        // can loop or ping-pong.
        tween.args = new Hashtable(args);
        tween.local = args.ContainsKey("islocal") && (bool)args["islocal"];
        tween.delay = Float("delay", 0, args);
    }

    static float Float(string key, float fallback, Hashtable args) => args.ContainsKey(key) ? Convert.ToSingle(args[key]) : fallback;

    void Update()
    {
        if (!begun)
        {
            elapsed += Time.deltaTime;
            if (elapsed < delay) return;
            Begin();
            return;
        }
        elapsed += Time.deltaTime;
        float t = duration > 0 ? Mathf.Clamp01(elapsed / duration) : 1;
        Apply(Ease(t));
        if (kind == "value") Callback("onupdate", Mathf.Lerp(from, to, Ease(t)));
        if (t >= 1)
        {
            enabled = false;
            Destroy(this);
            Callback("oncomplete", args["oncompleteparams"]);
        }
    }

    void Begin()
    {
        begun = true;
        elapsed = 0;
        float distance;
        if (kind == "value")
        {
            from = Float("from", 0, args);
            to = Float("to", 0, args);
            distance = Mathf.Abs(to - from);
        }
        else
        {
            Vector3 current = Current();
            if (args["path"] is Vector3[] path)
            {
                // The path is followed along straight segments between its points, while iTween's
                // MoveTo bends a path into a curve through them.
                points = new[] { current }.Concat(path).ToArray();
            }
            else
            {
                Vector3 end = args[kind == "move" ? "position" : kind] is Vector3 v ? v : current;
                end = new Vector3(Float("x", end.x, args), Float("y", end.y, args), Float("z", end.z, args));
                points = new[] { current, end };
            }
            distance = 0;
            for (int i = 1; i < points.Length; i++) distance += Vector3.Distance(points[i - 1], points[i]);
        }
        duration = args.ContainsKey("speed") ? distance / Float("speed", 1, args) : Float("time", 1, args);
        Callback("onstart", args["onstartparams"]);
    }

    Vector3 Current()
    {
        if (kind == "scale") return transform.localScale;
        if (kind == "rotate") return local ? transform.localEulerAngles : transform.eulerAngles;
        return local ? transform.localPosition : transform.position;
    }

    void Apply(float f)
    {
        if (kind == "value") return;
        Vector3 v = Along(f);
        if (kind == "scale") transform.localScale = v;
        else if (kind == "rotate" && local) transform.localEulerAngles = v;
        else if (kind == "rotate") transform.eulerAngles = v;
        else if (local) transform.localPosition = v;
        else transform.position = v;
    }

    // The point at fraction f of the way along the path's length (elastic easing may overshoot its ends).
    Vector3 Along(float f)
    {
        float total = 0;
        for (int i = 1; i < points.Length; i++) total += Vector3.Distance(points[i - 1], points[i]);
        if (total <= 0 || points.Length == 2) return Vector3.LerpUnclamped(points[0], points[points.Length - 1], f);
        float want = f * total;
        for (int i = 1; i < points.Length; i++)
        {
            float seg = Vector3.Distance(points[i - 1], points[i]);
            if (want <= seg || i == points.Length - 1) return Vector3.LerpUnclamped(points[i - 1], points[i], seg > 0 ? want / seg : 1);
            want -= seg;
        }
        return points[points.Length - 1];
    }

    float Ease(float t)
    {
        // The easetype must be an EaseType value; a name given as a string, which iTween accepts,
        // throws here.
        switch (args.ContainsKey("easetype") ? (EaseType)args["easetype"] : EaseType.linear)
        {
            case EaseType.linear: return t;
            case EaseType.easeOutQuad: return -t * (t - 2);
            case EaseType.easeInOutExpo:
                if (t <= 0 || t >= 1) return t;
                return t < 0.5f ? 0.5f * (float)Math.Pow(2, 20 * t - 10) : 0.5f * (2 - (float)Math.Pow(2, -20 * t + 10));
            default:
                if (t <= 0 || t >= 1) return t;
                return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - 0.075f) * (2 * Math.PI) / 0.3f)) + 1;
        }
    }

    void Callback(string name, object value)
    {
        if (!(args[name] is string method)) return;
        GameObject target = args[name + "target"] as GameObject ?? gameObject;
        if (target) target.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
    }
}
