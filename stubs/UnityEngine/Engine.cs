// Stand-in for Unity's engine (UnityEngine): the player loop. The host (the example and its tests) builds a scene,
// then calls Engine.Step once a frame; this file runs the lifecycle, coroutines, invokes, physics and destruction
// the way Unity orders them. Not Unity; it starts nothing by itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Drives a frame loop over the live objects in all: the host calls Reset, builds a scene, then
    /// calls Step once per frame. Step advances Time and turns held input into presses. It then
    /// runs Start for unstarted behaviours, 3D physics, Update, coroutines, due invokes, 2D physics
    /// and finally timed destruction. Every lifecycle message, whether from stepping, activation,
    /// cloning or destruction, goes by name through Call, whose reflection lookups are cached per
    /// type and name.
    /// </summary>
    public static class Engine
    {
        internal class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float at;
            public float rate;
        }

        internal static readonly List<GameObject> all = new List<GameObject>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
        static HashSet<(Collider2D, Collider2D)> triggerPairs = new HashSet<(Collider2D, Collider2D)>();
        static HashSet<(Collider, Collider)> contactPairs = new HashSet<(Collider, Collider)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static int frame;

        /// <summary>Every live game object, for the host to read what the screen shows.</summary>
        public static IReadOnlyList<GameObject> Objects => all;

        /// <summary>Destroys every object and clears the world: a new scene starts from nothing.</summary>
        public static void Reset()
        {
            DestroyNow(all.Where(g => g.transform.parent == null).ToArray());
            all.Clear();
            invokes.Clear();
            routines.Clear();
            destroyQueue.Clear();
            triggerPairs.Clear();
            contactPairs.Clear();
            Resources.registry.Clear();
            Input.Clear();
            Time.time = 0;
            Time.deltaTime = 0;
        }

        /// <summary>Runs one frame of dt seconds with the input the host has set.</summary>
        public static void Step(float dt)
        {
            frame++;
            Time.deltaTime = dt;
            Time.time += dt;
            Input.BeginFrame();

            foreach (MonoBehaviour b in Live().Where(b => !b.started).ToList())
            {
                if (b.started || !b.isActiveAndEnabled) continue;
                b.started = true;
                Call(b, "Start");
            }

            Physics.Step(dt, ref contactPairs);

            foreach (MonoBehaviour b in Live().ToList())
            {
                if (!b.destroyed && b.isActiveAndEnabled) Call(b, "Update");
            }

            foreach (Coroutine c in routines.ToList())
            {
                if (!c.done && c.yieldedFrame < frame && Time.time >= c.resumeAt) Advance(c);
            }
            routines.RemoveAll(c => c.done);

            foreach (Invocation i in invokes.ToList())
            {
                if (!invokes.Contains(i) || Time.time < i.at) continue;
                if (i.owner.destroyed) { invokes.Remove(i); continue; }
                if (i.rate < 0) invokes.Remove(i); else i.at += i.rate;
                Call(i.owner, i.method);
            }

            // 2D physics steps here, after Update, coroutines and invokes, and both physics
            // systems step once per frame with that frame's dt. Unity runs its physics on a fixed
            // timestep before Update.
            Physics2D.Step(ref triggerPairs);

            foreach (var d in destroyQueue.ToList())
            {
                if (Time.time < d.at) continue;
                destroyQueue.Remove(d);
                if (d.obj is GameObject go) DestroyNow(go);
                else if (d.obj is Component comp && !comp.destroyed) DestroyComponent(comp);
            }
        }

        static IEnumerable<MonoBehaviour> Live() => all.SelectMany(g => g.components).OfType<MonoBehaviour>();

        internal static IEnumerable<GameObject> Subtree(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.children.ToList())
                foreach (GameObject g in Subtree(child.gameObject)) yield return g;
        }

        internal static void Attach(GameObject go, Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.owner = go;
            go.components.Add(c);
            if (c is MonoBehaviour) FillSerializedLists(c);
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            Attach(go, type);
            Component c = go.components[go.components.Count - 1];
            if (go.activeInHierarchy) Enable(c);
            return c;
        }

        // Unity never hands a script a null serialized list or array.
        static void FillSerializedLists(Component c)
        {
            foreach (FieldInfo f in SerializedFields(c.GetType()))
            {
                if (f.GetValue(c) != null) continue;
                if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(f.FieldType));
            }
        }

        static IEnumerable<FieldInfo> SerializedFields(Type t)
        {
            bool engineType = t.Assembly == typeof(Engine).Assembly;
            for (; t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly) continue;
                    if (engineType || f.IsPublic || f.IsDefined(typeof(SerializeField))) yield return f;
                }
            }
        }

        static void Enable(Component c)
        {
            c.EngineEnable();
            if (c is Behaviour b)
            {
                if (!b.awoken)
                {
                    b.awoken = true;
                    Call(b, "Awake");
                }
                if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, "OnEnable");
            }
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (nowActive) Activate(go); else Deactivate(go);
        }

        static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.components.ToList())
            {
                if (!go.activeInHierarchy) return;
                if (!c.destroyed) Enable(c);
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                if (child.gameObject.activeSelf) Activate(child.gameObject);
            }
        }

        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToList())
            {
                c.EngineDisable();
                if (c is MonoBehaviour b && b.awoken)
                {
                    if (b.enabled) Call(b, "OnDisable");
                    StopRoutines(b);
                }
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
            }
        }

        internal static void ScheduleDestroy(Object obj, float t) => destroyQueue.Add((obj, Time.time + t));

        // Every object of the subtree hears OnDisable and OnDestroy before any of them is gone, as when Unity
        // closes a scene; a child that a parent's OnDestroy unparents is left alive.
        static void DestroyNow(params GameObject[] roots)
        {
            var doomed = new List<GameObject>();
            foreach (GameObject go in roots) Notify(go, doomed);
            foreach (GameObject go in doomed)
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                    if (c is MonoBehaviour b) StopRoutines(b);
                }
                invokes.RemoveAll(i => i.owner.gameObject == (object)go);
                all.Remove(go);
            }
            foreach (GameObject go in roots)
            {
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            }
        }

        static void Notify(GameObject go, List<GameObject> doomed)
        {
            if (go.destroyed || doomed.Contains(go)) return;
            bool active = go.activeInHierarchy;
            foreach (Component c in go.components.ToList())
            {
                if (active) c.EngineDisable();
                if (c is MonoBehaviour b && b.awoken)
                {
                    if (active && b.enabled) Call(b, "OnDisable");
                    Call(b, "OnDestroy");
                }
            }
            doomed.Add(go);
            foreach (Transform child in go.transform.children.ToList()) Notify(child.gameObject, doomed);
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour b && b.awoken)
            {
                if (b.enabled && b.gameObject.activeInHierarchy) Call(b, "OnDisable");
                Call(b, "OnDestroy");
                StopRoutines(b);
            }
            c.destroyed = true;
            c.gameObject.components.Remove(c);
        }

        internal static GameObject CloneHierarchy(GameObject source, Transform parent, bool place, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>();
            GameObject root = CopyObjects(source, map);
            foreach (var pair in map.Where(p => p.Key is Component).ToList()) CopyFields((Component)pair.Key, (Component)pair.Value, map);
            root.transform.SetParent(parent, false);
            if (place)
            {
                root.transform.position = position;
                root.transform.rotation = rotation;
            }
            if (root.activeInHierarchy) Activate(root);
            return root;
        }

        static GameObject CopyObjects(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name + "(Clone)", new[] { source.transform.GetType() });
            copy.tag = source.tag;
            copy.SetActive(source.activeSelf);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components.Skip(1))
            {
                Attach(copy, c.GetType());
                map[c] = copy.components[copy.components.Count - 1];
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CopyObjects(child.gameObject, map);
                childCopy.transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map));
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
        }

        static object CopyValue(object value, Type type, Dictionary<Object, Object> map)
        {
            if (value == null)
            {
                if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
                return null;
            }
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), type.GetElementType(), map), i);
                return copy;
            }
            if (value is IList list && type.IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list) copy.Add(CopyValue(item, type.GetGenericArguments()[0], map));
                return copy;
            }
            return value;
        }

        static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            return methods[(type, name)] = m;
        }

        /// <summary>Calls a message method by name, as Unity does (a coroutine's first part runs at once); true when the behaviour has one.</summary>
        internal static bool Call(Behaviour b, string name, object value = null)
        {
            MethodInfo m = Find(b.GetType(), name);
            if (m == null) return false;
            object result;
            try { result = m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { value }); }
            catch (TargetInvocationException e) { LogException(e.InnerException); return true; }
            if (result is IEnumerator routine && b is MonoBehaviour mb) StartRoutine(mb, routine);
            return true;
        }

        // As Unity's player: a script's exception is written to the console, and the frame and the scene go on.
        static void LogException(Exception e) => Debug.LogError(e.GetType().Name + ": " + e.Message);

        internal static bool Send(GameObject go, string name, object value)
        {
            bool received = false;
            foreach (Behaviour b in go.components.OfType<Behaviour>().ToList())
            {
                if (!b.destroyed) received |= Call(b, name, value);
            }
            return received;
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            routines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            bool more = false;
            try { more = !c.owner.destroyed && c.owner.gameObject.activeInHierarchy && c.routine.MoveNext(); }
            catch (Exception e) { LogException(e); }
            if (!more)
            {
                c.done = true;
                return;
            }
            c.yieldedFrame = frame;
            // Only WaitForSeconds delays a resume. Any other yielded value, including a nested
            // IEnumerator or Coroutine, simply resumes on a later frame without being run or
            // waited on, unlike Unity.
            c.resumeAt = c.routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
        }

        internal static void StopRoutines(MonoBehaviour b)
        {
            foreach (Coroutine c in routines.Where(c => c.owner == (object)b)) c.done = true;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }
}
