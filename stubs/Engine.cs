// Stand-in engine core (not Unity API): lifecycle calls, coroutines, destroy, Instantiate copies, scene loads, the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace UnityStandIn;

internal static class Engine
{
    internal sealed class TypeData
    {
        public int Order;
        public MethodInfo[] Methods;
    }

    internal sealed class SceneEntry
    {
        public string Name;
        public int Index;
        public Action Build;
    }

    private const int Awake = 0, OnEnable = 1, Start = 2, Update = 3, LateUpdate = 4, OnDisable = 5, OnDestroy = 6;
    private static readonly string[] s_names = { "Awake", "OnEnable", "Start", "Update", "LateUpdate", "OnDisable", "OnDestroy" };
    private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    private static readonly Dictionary<Type, TypeData> s_types = new Dictionary<Type, TypeData>();
    private static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();
    private static readonly List<Component> s_all = new List<Component>();
    private static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
    private static readonly List<Object> s_pendingDestroy = new List<Object>();
    internal static readonly List<GameObject>[] Roots = { new List<GameObject>(), new List<GameObject>(), new List<GameObject>() };
    internal static readonly List<SceneEntry> Scenes = new List<SceneEntry>();
    private static bool s_sorted = true, s_inFrame, s_loading;
    private static int s_building;
    private static SceneEntry s_pendingScene;
    internal static Scene ActiveScene;

    internal static List<Component> All
    {
        get
        {
            if (!s_sorted)
                s_all.Sort(Compare);
            s_sorted = true;
            return s_all;
        }
    }

    private static int Compare(Component a, Component b)
        => a._type.Order != b._type.Order ? a._type.Order.CompareTo(b._type.Order) : a._id.CompareTo(b._id);

    private static TypeData Info(Type type)
    {
        if (s_types.TryGetValue(type, out TypeData d))
            return d;
        MethodInfo Find(string name)
        {
            for (Type t = type; t != typeof(Component); t = t.BaseType)
                if (t.GetMethod(name, Members, null, Type.EmptyTypes, null) is MethodInfo m)
                    return m;
            return null;
        }
        int order = type.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0;
        return s_types[type] = new TypeData { Order = order, Methods = s_names.Select(Find).ToArray() };
    }

    /// <summary>
    /// An exception from a lifecycle method propagates out of this call and stops the loop that
    /// made it, whereas Unity logs a message's exception and goes on with the other components.
    /// </summary>
    private static object Call(Component c, int method)
        => c._type.Methods[method]?.Invoke(c, BindingFlags.DoNotWrapExceptions, null, null, null);

    internal static void Attach(GameObject go, Component c)
    {
        c._go = go;
        c._type = Info(c.GetType());
        go._components.Add(c);
        s_all.Add(c);
        s_sorted = false;
    }

    internal static void AddRoot(GameObject go) => Roots[go._kind].Add(go);

    internal static void RemoveRoot(GameObject go) => Roots[go._kind].Remove(go);

    internal static void SetKind(GameObject go, int kind)
    {
        foreach (GameObject g in Subtree(go))
            g._kind = kind;
    }

    private static List<GameObject> Subtree(GameObject go, List<GameObject> list = null)
    {
        list ??= new List<GameObject>();
        list.Add(go);
        foreach (Transform child in go.transform._children)
            Subtree(child.gameObject, list);
        return list;
    }

    internal static GameObject RootOf(Object o)
    {
        GameObject go = o as GameObject ?? (o as Component)?.gameObject;
        while (go?.transform._parent != null)
            go = go.transform._parent.gameObject;
        return go;
    }

    // Lifecycle: Awake when first active in hierarchy, OnEnable/OnDisable on transitions; coroutines end with the object.
    internal static void SyncComponent(Component c)
    {
        if (c._dead || c._dying || c._go._dying || s_building > 0)
            return;
        if (!c._awoken && c._go.Live)
        {
            c._awoken = true;
            Call(c, Awake);
            if (c._dead || c._dying)
                return;
        }
        bool on = c._awoken && c.EnabledFlag && c._go.Live;
        if (on != c._isOn)
        {
            c._isOn = on;
            Call(c, on ? OnEnable : OnDisable);
        }
        if (c is MonoBehaviour mb && !c._go.Live)
            StopCoroutines(mb);
    }

    internal static void Sync(GameObject go)
    {
        if (s_building == 0 && !go._dead)
            SyncAll(Subtree(go));
    }

    private static void SyncAll(List<GameObject> gos)
    {
        List<Component> comps = gos.SelectMany(g => g._components).ToList();
        comps.Sort(Compare);
        comps.ForEach(SyncComponent);
    }

    internal static void DontDestroyOnLoad(Object target)
    {
        // Any object moves its whole root hierarchy here, whereas Unity's DontDestroyOnLoad only
        // works for root GameObjects or components on root GameObjects.
        GameObject root = RootOf(target);
        if (root == null || root._kind != 0)
            return;
        RemoveRoot(root);
        SetKind(root, 1);
        AddRoot(root);
    }

    // Destroy: at the end of the frame inside Host.Frame, at once otherwise.
    internal static void Destroy(Object o)
    {
        if (!Object.Alive(o) || o._dying)
            return;
        // Unity instead always delays Object.Destroy until after the current Update loop; only
        // DestroyImmediate acts at once.
        if (!s_inFrame)
            DestroyNow(o);
        else if (!s_pendingDestroy.Contains(o))
            s_pendingDestroy.Add(o);
    }

    private static void DestroyNow(Object o)
    {
        if (!Object.Alive(o) || o._dying)
            return;
        if (o is Transform)
        {
            Debug.LogError("Destroying the Transform component is not allowed.");
            return;
        }
        var go = o as GameObject;
        List<GameObject> gos = go != null ? Subtree(go) : new List<GameObject>();
        List<Component> comps = go != null ? gos.SelectMany(g => g._components).ToList() : new List<Component>();
        if (o is Component component)
            comps.Add(component);
        o._dying = true;
        gos.ForEach(g => g._dying = true);
        foreach (Component c in comps)
        {
            c._dying = true;
            if (c._isOn)
            {
                c._isOn = false;
                Call(c, OnDisable);
            }
            if (c is MonoBehaviour mb)
                StopCoroutines(mb);
        }
        foreach (Component c in comps)
            if (c._awoken)
                Call(c, OnDestroy);
        if (go?.transform._parent != null)
            go.transform._parent._children.Remove(go.transform);
        else if (go != null)
            RemoveRoot(go);
        foreach (Component c in comps)
        {
            c._dead = true;
            c._go._components.Remove(c);
            s_all.Remove(c);
        }
        gos.ForEach(g => g._dead = true);
        o._dead = true;
    }

    private static void FlushDestroys()
    {
        while (s_pendingDestroy.Count > 0)
        {
            Object[] batch = s_pendingDestroy.ToArray();
            s_pendingDestroy.Clear();
            foreach (Object o in batch)
                DestroyNow(o);
        }
    }

    // Instantiate: mode 0 keeps local values, 1 keeps the original's world position, 2 uses the given position/rotation.
    internal static T Instantiate<T>(T original, Transform parent, int mode, Vector3 position, Quaternion rotation) where T : Object
    {
        if (!Object.Alive(original))
            throw new ArgumentException("The Object you want to instantiate is null.");
        var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        GameObject src = original as GameObject ?? (original as Component)?.gameObject;
        // Only GameObjects and components can be cloned here; any other Object, such as a
        // ScriptableObject, throws, whereas Unity's Instantiate clones it.
        if (src == null)
            throw new ArgumentException("Cannot instantiate " + original.GetType().Name);
        var pairs = new List<(Component, Component)>();
        GameObject clone = CloneTree(src, parent, map, pairs);
        clone.name = src.name + "(Clone)";
        foreach ((Component from, Component to) in pairs)
            CopyFields(from, to, map);
        if (mode > 0)
            clone.transform.position = mode == 1 ? src.transform.position : position;
        if (mode == 2)
            clone.transform.rotation = rotation;
        Sync(clone);
        return (T)map[original];
    }

    private static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
    {
        var go = new GameObject(src.name, parent) { layer = src.layer, _activeSelf = src._activeSelf };
        Transform s = src.transform, t = go.transform;
        t.localPosition = s.localPosition;
        t.localScale = s.localScale;
        t.rotation = s.rotation;
        map[src] = go;
        map[s] = t;
        foreach (Component c in src._components.Where(c => !(c is Transform)))
        {
            var copy = (Component)Activator.CreateInstance(c.GetType(), true);
            Attach(go, copy);
            map[c] = copy;
            pairs.Add((c, copy));
        }
        foreach (Transform child in s._children)
            CloneTree(child.gameObject, t, map, pairs);
        return go;
    }

    // Unity's rules: public or [SerializeField] fields (walking base classes) of serializable types.
    private static FieldInfo[] SerializedFields(Type type)
    {
        if (s_fields.TryGetValue(type, out FieldInfo[] fields))
            return fields;
        var list = new List<FieldInfo>();
        for (Type t = type; t != null; t = t.BaseType)
            list.AddRange(t.GetFields(Members).Where(f => !f.IsStatic && !f.IsInitOnly && !f.IsLiteral
                && !f.IsDefined(typeof(NonSerializedAttribute), false)
                && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType)));
        return s_fields[type] = list.ToArray();
    }

    private static bool Serializable(Type t)
    {
        if (t.IsArray)
            return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
        if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            return Serializable(t.GetGenericArguments()[0]);
        // Every value type passes this check, so a struct field without [Serializable] is still
        // copied on Instantiate, whereas Unity does not serialize such a struct and the clone does
        // not get its value.
        return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
            || (t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false)
                && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t));
    }

    private static void CopyFields(object from, object to, Dictionary<object, object> map)
    {
        foreach (FieldInfo f in SerializedFields(from.GetType()))
            f.SetValue(to, Copy(f.GetValue(from), map));
    }

    private static object Copy(object v, Dictionary<object, object> map)
    {
        Type t = v?.GetType();
        if (v == null || v is string || t.IsPrimitive || t.IsEnum)
            return v;
        if (v is Object o)
            return map.TryGetValue(o, out object mapped) ? mapped : o;
        if (v is Array a)
        {
            Array r = Array.CreateInstance(t.GetElementType(), a.Length);
            for (int i = 0; i < a.Length; i++)
                r.SetValue(Copy(a.GetValue(i), map), i);
            return r;
        }
        if (v is IList list && t.IsGenericType)
        {
            var r = (IList)Activator.CreateInstance(t);
            foreach (object e in list)
                r.Add(Copy(e, map));
            return r;
        }
        if (t.IsValueType && !t.IsDefined(typeof(SerializableAttribute), false))
            return v;
        object n = t.IsValueType ? RuntimeHelpers.GetObjectValue(v)
            : t.GetConstructor(Members & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        CopyFields(v, n, map);
        return n;
    }

    // Coroutines: run at once to the first yield, then resumed by Host.Frame after Update.
    internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
    {
        if (!owner._go.Live)
        {
            Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
            return null;
        }
        var co = new Coroutine { _owner = owner };
        co._stack.Push(routine ?? throw new ArgumentNullException(nameof(routine)));
        s_coroutines.Add(co);
        Step(co);
        return co;
    }

    internal static void StopCoroutines(MonoBehaviour owner)
    {
        foreach (Coroutine co in s_coroutines)
            if (ReferenceEquals(co._owner, owner))
                co._done = true;
    }

    private static bool Ready(Coroutine co)
    {
        switch (co._wait)
        {
            case WaitForSeconds _: return Time.s_time + 1e-5 >= co._until;
            case WaitForSecondsRealtime _: return Time.s_unscaledTime + 1e-5 >= co._until;
            case Coroutine other: return other._done;
            default: return true;
        }
    }

    private static void Step(Coroutine co)
    {
        co._frame = Time.s_frameCount;
        while (!co._done)
        {
            IEnumerator top = co._stack.Peek();
            bool more;
            try
            {
                more = top.MoveNext();
            }
            catch
            {
                co._done = true;
                throw;
            }
            if (!more)
            {
                co._stack.Pop();
                co._done |= co._stack.Count == 0;
                continue;
            }
            object y = co._wait = top.Current;
            if (y is IEnumerator nested)
                co._stack.Push(nested);
            else if (y is WaitForSeconds w)
                co._until = Time.s_time + w._seconds;
            else if (y is WaitForSecondsRealtime r)
                co._until = Time.s_unscaledTime + r.waitTime;
            if (!(y is IEnumerator) && !(y is Coroutine c && c._done))
                return;
        }
    }

    // Scenes: inside a frame, a build or a load the request waits for its end.
    internal static void RequestLoad(string name, int index)
    {
        SceneEntry scene = Scenes.FirstOrDefault(s => name != null ? s.Name == name : s.Index == index);
        if (scene == null)
        {
            Debug.LogError($"Scene '{name ?? index.ToString()}' couldn't be loaded because it has not been registered.");
            return;
        }
        s_pendingScene = scene;
        // Outside a frame, build or load, the scene is built before this call returns, whereas
        // Unity's SceneManager.LoadScene completes in the next frame.
        if (!s_inFrame && s_building == 0 && !s_loading)
            LoadPending();
    }

    private static void LoadPending()
    {
        while (s_pendingScene != null)
        {
            SceneEntry scene = s_pendingScene;
            s_pendingScene = null;
            s_loading = true;
            try
            {
                FlushDestroys();
                foreach (GameObject root in Roots[0].ToArray())
                    DestroyNow(root);
                Time.s_levelTime = 0;
                ActiveScene = new Scene { name = scene.Name, buildIndex = scene.Index };
                s_building++;
                try
                {
                    scene.Build?.Invoke();
                }
                finally
                {
                    s_building--;
                }
                var gos = new List<GameObject>();
                foreach (GameObject root in Roots[0].Concat(Roots[1]).ToArray())
                    Subtree(root, gos);
                SyncAll(gos);
            }
            finally
            {
                s_loading = false;
            }
        }
    }

    // One frame: Start, Update, coroutines, LateUpdate, tweens, then destroys and a pending scene load.
    internal static void Frame(float deltaTime)
    {
        Time.Advance(deltaTime);
        s_inFrame = true;
        try
        {
            foreach (Component c in All.ToArray())
            {
                if (c._isOn && !c._started && c is MonoBehaviour mb)
                {
                    c._started = true;
                    if (Call(c, Start) is IEnumerator routine)
                        mb.StartCoroutine(routine);
                }
            }
            RunAll(Update);
            foreach (Coroutine co in s_coroutines.ToArray())
                if (!co._done && co._frame != Time.s_frameCount && Ready(co))
                    Step(co);
            s_coroutines.RemoveAll(co => co._done);
            RunAll(LateUpdate);
            Tween.UpdateAll(Time.deltaTime, deltaTime);
        }
        finally
        {
            s_inFrame = false;
        }
        FlushDestroys();
        LoadPending();
    }

    private static void RunAll(int method)
    {
        foreach (Component c in All.ToArray())
            if (c._isOn && c._started && c._type.Methods[method] != null)
                Call(c, method);
    }

    internal static void Reset()
    {
        s_inFrame = s_loading = false;
        s_building = 0;
        s_pendingScene = null;
        s_pendingDestroy.Clear();
        foreach (List<GameObject> roots in Roots)
            foreach (GameObject root in roots.ToArray())
                DestroyNow(root);
        foreach (List<GameObject> roots in Roots)
            roots.Clear();
        s_all.Clear();
        s_coroutines.Clear();
        Scenes.Clear();
        ActiveScene = default;
        Time.Reset();
        Tween.s_all.Clear();
    }
}
