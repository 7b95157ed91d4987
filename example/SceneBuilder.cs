using System;
using UnityEngine;
using UnityEngine.UI;

// What a scene file would hold, made in code: objects wired under an inactive root that is switched on at the end,
// so Awake and Start run as they do when Unity loads a scene; prefabs wait under an inactive holder.
public class SceneBuilder
{
    public readonly GameObject Root;
    public readonly Transform Prefabs;
    public readonly Sprite Blank = new Sprite("blank", new Vector2(1, 1));
    public readonly AudioClip Silence = AudioClip.Create("blank", 4410, 1, 44100, false);

    public SceneBuilder(string name)
    {
        Root = new GameObject(name);
        Root.SetActive(false);
        Prefabs = Obj("Prefabs", Root.transform).transform;
        Prefabs.gameObject.SetActive(false);
    }

    public GameObject Obj(string name, Transform parent, Vector3 position = default(Vector3), string tag = null, bool rect = false)
    {
        GameObject go = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        go.transform.SetParent(parent ?? Root.transform, false);
        go.transform.localPosition = position;
        if (tag != null) go.tag = tag;
        return go;
    }

    public T Add<T>(string name, Transform parent, Vector3 position = default(Vector3), string tag = null) where T : Component =>
        Obj(name, parent, position, tag).AddComponent<T>();

    public Text Text(string name, Transform parent) => Add<Text>(name, parent);

    public SpriteRenderer Sprite(GameObject go)
    {
        SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
        sr.sprite = Blank;
        return sr;
    }

    public CircleCollider2D Circle(GameObject go, float radius, bool enabled = true)
    {
        CircleCollider2D c = go.AddComponent<CircleCollider2D>();
        c.radius = radius;
        c.enabled = enabled;
        return c;
    }

    public ParticleSystem Particles(string name, Transform parent, bool playOnAwake = false)
    {
        ParticleSystem ps = Add<ParticleSystem>(name, parent);
        ps.playOnAwake = playOnAwake;
        return ps;
    }

    /// <summary>Switches the scene on: Awake and OnEnable run now, Start at the first frame.</summary>
    public void Start() => Root.SetActive(true);
}
