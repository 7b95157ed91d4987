/*
 * Builds a damage-number test scene in code, for the old kit or the new one, and drives it from
 * text commands. Build registers the particle prefabs in Resources before it makes the number
 * prefabs, so the Resources.Load calls in the loop find them. It attaches every script by type
 * name through reflection and sets fields by name, private ones included. Command turns words into
 * button presses or SendMessage calls on Spawner and Pooled, the shared state it and Send target.
 * Screen lists live numbers and particle objects as text.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

// The damage-number test scenes as their scene files would wire them: a spawner (and in the new kit a pooled one)
// holding six number prefabs set between them so each option is on in one of them, the particle prefabs the
// Resources folders serve, the test-scene script, and a player and a wall that projectiles hit.
public class DnsScene
{
    /// <summary>
    /// True for the old kit; this picks the stats-sender script in throw and the scene name that
    /// Screen prints.
    /// </summary>
    public bool Old;
    public GameObject Spawner, Pooled, Player, Wall;

    // Each prefab's settings, as its inspector would hold them.
    static readonly (string, object)[][] Options =
    {
        new (string, object)[] { ("launch_Velocity", Vector3.up), ("number_Speed", 2f), ("face_Camera", true) },
        new (string, object)[] { ("random_Velocity", true), ("number_Speed", 2f), ("grow", true), ("overgrow", true), ("grow_Speed", 5f), ("gravity", true) },
        new (string, object)[] { ("fountain_Effect", true), ("launch_Velocity", Vector3.one), ("number_Speed", 2f), ("spring", true), ("spring_Min", 0.5f),
            ("spring_Max", 1.5f), ("spring_Speed", 5f), ("color_Random", true), ("color_Fader", true), ("color_Fader_Rate", 1f),
            ("color_Fader_Start", Color.white), ("color_Fader_End", Color.red) },
        new (string, object)[] { ("random_Speed", true), ("launch_Velocity", Vector3.up), ("random_Speed_Min", 1f), ("random_Speed_Max", 3f), ("rotate", true),
            ("rotate_Amount", 90f), ("rotate_Axis", Vector3.up), ("face_Camera", true), ("is_Dynamic", true), ("dynamic_Scale", 0.3f) },
        new (string, object)[] { ("color_Random", true), ("gravity", true), ("launch_Velocity", Vector3.up), ("number_Speed", 3f), ("random_Number_Size", true),
            ("random_Size_Min", 1f), ("random_Size_Max", 2f) },
        new (string, object)[] { ("launch_Velocity", Vector3.up), ("number_Speed", 1f) },
    };

    // The particle prefab each number carries (by name), and whether it waits to play until the number is gone.
    static readonly (string, bool)[] Particles = { ("DNS_ParticleSystem_Spark", true), ("DNS_ParticleSystem_Spark", false), ("DNS_ParticleSystem_Loop", false), ("DNS_ParticleSystem_Fire_EXAMPLE", true) };

    /// <summary>
    /// Looks a script type up by name in the assembly that holds Board, and gives null when there
    /// is no such type.
    /// </summary>
    static Type Script(string name) => typeof(Board).Assembly.GetType(name);

    /// <summary>
    /// Sets a field by name, public or private, through reflection; an unknown name makes GetField
    /// return null, and SetValue then throws NullReferenceException.
    /// </summary>
    static void Set(Component c, string field, object value) =>
        c.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(c, value);

    public static DnsScene Build(bool old)
    {
        // The builder takes the kit's scene name, and the scene stays inactive until s.Start is
        // called at the end.
        SceneBuilder s = new SceneBuilder(old ? "DNS_Example_3_3" : "DNS_TestScene");
        DnsScene scene = new DnsScene { Old = old };
        s.Add<Camera>("Main Camera", null, new Vector3(0, 0, -10), "MainCamera");

        Type particleScript = Script(old ? "DNS_ParticleSystem_OLD" : "DNS_ParticleSystem");
        foreach (string name in new[] { "DNS_ParticleSystem_Spark", "DNS_ParticleSystem_Loop", "DNS_ParticleSystem_Fire_EXAMPLE" })
        {
            // Particle prefabs play on awake, so each copy starts when it is enabled.
            ParticleSystem ps = s.Particles(name, s.Prefabs, true);
            // Only the Loop prefab loops; the Fire example lasts 2 and the others 1.
            ps.loop = name.EndsWith("Loop");
            ps.duration = name.EndsWith("EXAMPLE") ? 2 : 1;
            ps.gameObject.AddComponent(particleScript);
            Resources.Register(name, ps.gameObject);
        }

        // The old kit has one more prefab, the EXAMPLE one, so it has seven names against the new
        // kit's six.
        string[] names = old
            ? new[] { "DNS_Prefab_EXAMPLE_OLD", "DNS_Prefab_1_OLD", "DNS_Prefab_2_OLD", "DNS_Prefab_3_OLD", "DNS_Prefab_4_OLD", "DNS_Prefab_5_OLD", "DNS_Prefab_6_OLD" }
            : new[] { "DNS_Prefab_1", "DNS_Prefab_2", "DNS_Prefab_3", "DNS_Prefab_4", "DNS_Prefab_5", "DNS_Prefab_6" };
        GameObject[] prefabs = new GameObject[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            GameObject number = s.Obj(names[i], s.Prefabs);
            number.AddComponent<Rigidbody>();
            Component script = number.AddComponent(Script(names[i]));
            Set(script, "ui_Text", s.Text("Text", number.transform));
            Set(script, "number_Lifespan", 1f);
            Set(script, "number_Size", 1f);
            // The old kit shifts the option index back by one, so EXAMPLE and _1_OLD both take set
            // 0: i=0 gives max(0,-1)=0, i=1 gives 0 and i=6 gives 5. In the new kit, i maps
            // straight to sets 0 to 5.
            foreach (var (field, value) in Options[Math.Max(0, i - (old ? 1 : 0)) % Options.Length]) Set(script, field, value);
            // The companion name drops _OLD and adds the kit's suffix, so DNS_Prefab_2_OLD becomes
            // DNS_Prefab_2_PS_OLD. When Script finds no such type, the number gets no particle.
            Type companion = Script(names[i].Replace("_OLD", "") + (old ? "_PS_OLD" : "_PS"));
            if (companion != null)
            {
                // Particles cycle every four prefabs: i=5 takes entry 1, a spark whose
                // play_On_Destroy is false.
                var (particle, onDestroy) = Particles[i % Particles.Length];
                Component ps = number.AddComponent(companion);
                Set(ps, "particle_System_GameObject", Resources.Load(particle));
                Set(ps, "play_On_Destroy", onDestroy);
            }
            prefabs[i] = number;
        }

        Type spawnerScript = Script(old ? "DNS_PrefabSpawner_OLD" : "DNS_PrefabSpawner");
        // The main spawner receives every spawn and particle message, and the test-scene script
        // below gets it as prefab_Spawner.
        scene.Spawner = s.Obj("Spawner", null);
        Component main = scene.Spawner.AddComponent(spawnerScript);
        Set(main, "DNS_Prefabs", prefabs);
        Set(main, "Spawn_At_Contact_Point", true);
        // Only the new kit gets matchSpawnerRotation, the 30-degree tilt and the pooled spawner;
        // Pooled stays null in the old kit, and Command and Send check for that.
        if (!old)
        {
            Set(main, "matchSpawnerRotation", true);
            scene.Spawner.transform.rotation = Quaternion.Euler(0, 0, 30);
            scene.Pooled = s.Obj("PooledSpawner", null, new Vector3(2, -2, 0));
            DNS_PrefabSpawner_Pooled pooled = scene.Pooled.AddComponent<DNS_PrefabSpawner_Pooled>();
            pooled.Pool_Max = 3;
            pooled.DNS_Prefabs = prefabs;
        }
        Set(s.Obj("TestScene", null).AddComponent(Script(old ? "DNS_TESTSCENE_OLD" : "DNS_TESTSCENE")), "prefab_Spawner", scene.Spawner);

        // Both targets sit at y=3, three units either side of the point (0,3,0) where throw starts
        // its projectiles.
        scene.Player = Target(s, "Player", new Vector3(-3, 3, 0), "Player", spawnerScript, prefabs);
        scene.Wall = Target(s, "Wall", new Vector3(3, 3, 0), "Untagged", spawnerScript, prefabs);
        s.Start();
        return scene;
    }

    /// <summary>
    /// Makes a tagged sphere target of radius 1 with a child spawner that holds the same prefabs
    /// and is set to spawn at the contact point.
    /// </summary>
    static GameObject Target(SceneBuilder s, string name, Vector3 position, string tag, Type spawnerScript, GameObject[] prefabs)
    {
        GameObject target = s.Obj(name, null, position, tag);
        target.AddComponent<SphereCollider>().radius = 1;
        Component spawner = s.Obj("Spawner", target.transform).AddComponent(spawnerScript);
        Set(spawner, "DNS_Prefabs", prefabs);
        Set(spawner, "Spawn_At_Contact_Point", true);
        return target;
    }

    /// <summary>A command as the test scene's input or a caller of the spawners; false when it is not one of its own.</summary>
    public bool Command(Session session, string[] w)
    {
        // The arguments are joined again with spaces, so spawn and particle pass a name of several
        // words whole.
        string arg = string.Join(" ", w.Skip(1));
        switch (w[0])
        {
            case "fire":
                // Fire1 is held for exactly one frame and then released.
                Input.SetButton("Fire1", true);
                session.Frames(1);
                Input.SetButton("Fire1", false);
                break;
            case "fire2":
                // A count that is not a number throws FormatException, which Session.Run turns
                // into the expected form "fire2 N".
                int frames = int.Parse(arg);
                Input.SetButton("Fire2", true);
                session.Frames(frames);
                Input.SetButton("Fire2", false);
                break;
            case "prefab": Send("PrefabToUse", int.Parse(arg)); break;
            case "spawn": Spawner.SendMessage("SpawnDNSPrefab", arg); break;
            case "pooled":
                // Returning false makes the old kit report pooled as an unknown command.
                if (Pooled == null) return false;
                Pooled.SendMessage("SpawnDNSPrefab", arg);
                break;
            case "particle": Spawner.SendMessage("SetDNSPrefab_ParticleSystem", arg); break;
            // Three invariant-culture numbers are read from w[1] to w[3]; fewer words throw
            // IndexOutOfRangeException, which Session.Run also reports as the expected form.
            case "contact": Send("ContactPointPosition", new Vector3(Session.Number(w[1]), Session.Number(w[2]), Session.Number(w[3]))); break;
            case "follow": Send("FollowSpawner", null); break;
            case "throw":
                // Any argument other than wall aims at the player.
                GameObject target = arg == "wall" ? Wall : Player;
                GameObject shot = new GameObject("Projectile");
                shot.tag = "DNS_StatsSender";
                shot.transform.position = new Vector3(0, 3, 0);
                shot.AddComponent<SphereCollider>().radius = 0.25f;
                shot.AddComponent<MeshRenderer>();
                Rigidbody body = shot.AddComponent<Rigidbody>();
                // Without gravity the shot flies straight: aimed at the wall it moves at (10,0,0),
                // and the surfaces touch when its centre reaches x=1.75, about 0.18 s in, within
                // the 0.3 s wait.
                body.useGravity = false;
                body.velocity = (target.transform.position - shot.transform.position).normalized * 10;
                shot.AddComponent(Script(Old ? "DNS_StatsSender_EXAMPLE_OLD" : "DNS_StatsSender_Template_OLD"));
                // throw returns after its own 0.3 s wait and skips the single frame that the other
                // commands end with.
                session.Wait(0.3f);
                return true;
            default: return false;
        }
        session.Frames(1);
        return true;
    }

    void Send(string message, object value)
    {
        // DontRequireReceiver lets the message reach an object that has no matching method without
        // raising an error; the pooled spawner gets the same message when it exists.
        Spawner.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
        if (Pooled != null) Pooled.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Looks only at the MonoBehaviour that GetComponent returns. It accepts it when its type name
    /// starts with DNS_Prefab_ and lacks _PS, so companion particle scripts are never taken for
    /// numbers.
    /// </summary>
    public static Component Number(GameObject go) =>
        go.GetComponent<MonoBehaviour>() is MonoBehaviour m && m.GetType().Name.StartsWith("DNS_Prefab_") && !m.GetType().Name.Contains("_PS") ? m : null;

    /// <summary>
    /// The field is read by reflection because the number's script type differs from prefab to
    /// prefab.
    /// </summary>
    public static Text TextOf(Component number) => (Text)number.GetType().GetField("ui_Text").GetValue(number);

    public string Screen()
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine(Old ? "scene dns-old" : "scene dns");
        // Root objects and children of active parents are listed, so prefabs under the inactive
        // holder drop out.
        foreach (GameObject go in Engine.Objects.Where(o => o.transform.parent == null || o.transform.parent.gameObject.activeInHierarchy))
        {
            Component n = Number(go);
            // An inactive number still prints, marked off, while its text is not empty.
            if (n != null && (go.activeSelf || TextOf(n).text != ""))
            {
                Text t = TextOf(n);
                sb.AppendLine("number " + n.GetType().Name + " \"" + t.text + "\" " + t.color + " at " + go.transform.position
                    + " scale " + go.transform.localScale.x.ToString("F2") + (go.activeSelf ? " on" : " off"));
            }
            ParticleSystem ps = go.GetComponent<ParticleSystem>();
            // A particle counts as waiting while it is inactive in the hierarchy, and as left
            // behind once it has no parent.
            if (ps != null)
                sb.AppendLine("particle " + go.name + " " + (!go.activeInHierarchy ? "waiting" : ps.isPlaying ? "playing" : "stopped")
                    + (go.transform.parent == null ? " left behind" : " on " + go.transform.parent.name));
        }
        return sb.ToString().TrimEnd();
    }
}
