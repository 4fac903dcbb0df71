// Stand-in for UnityEngine.Object and ScriptableObject: destroyed objects equal null; Destroy, Instantiate, DontDestroyOnLoad.
using System;
using UnityStandIn;

namespace UnityEngine;

public class Object
{
    private static int s_nextId;
    internal readonly int _id = ++s_nextId;
    internal bool _dead;
    internal bool _dying;

    public virtual string name { get; set; } = "";

    internal static bool Alive(Object o) => !ReferenceEquals(o, null) && !o._dead;

    public static implicit operator bool(Object o) => Alive(o);

    public static bool operator ==(Object a, Object b)
    {
        bool an = !Alive(a), bn = !Alive(b);
        return an || bn ? an && bn : ReferenceEquals(a, b);
    }

    public static bool operator !=(Object a, Object b) => !(a == b);

    public override bool Equals(object other) => other is Object o ? this == o : other == null && !Alive(this);

    public override int GetHashCode() => _id;

    /// <summary>
    /// Returns the bare name; Unity's ToString adds the type in parentheses after it.
    /// </summary>
    public override string ToString() => name;

    public static void Destroy(Object obj) => Engine.Destroy(obj);

    public static void DontDestroyOnLoad(Object target) => Engine.DontDestroyOnLoad(target);

    public static T Instantiate<T>(T original) where T : Object
        => Engine.Instantiate(original, null, 0, default, Quaternion.identity);

    public static T Instantiate<T>(T original, Transform parent) where T : Object
        => Engine.Instantiate(original, parent, 0, default, Quaternion.identity);

    public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        => Engine.Instantiate(original, parent, worldPositionStays ? 1 : 0, default, Quaternion.identity);

    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        => Engine.Instantiate(original, null, 2, position, rotation);

    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        => Engine.Instantiate(original, parent, 2, position, rotation);
}

public class ScriptableObject : Object
{
    public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

    /// <summary>
    /// Only runs the constructor; Unity's CreateInstance also calls Awake and OnEnable on the new
    /// object.
    /// </summary>
    public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
}
