// Stand-in for UnityEngine.GameObject: active flags, layer, components (interface lookups too).
using System;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine;

/// <summary>
/// Keeps components in a list and links into a Transform tree, with new parentless objects becoming
/// Engine roots; activeInHierarchy walks the parent chain on each read, lookups return the first
/// match in list order, and SetActive and AddComponent report changes to Engine.
/// </summary>
public sealed class GameObject : Object
{
    internal readonly List<Component> _components = new List<Component>();
    internal bool _activeSelf = true;
    internal int _kind; // 0 loaded scene, 1 DontDestroyOnLoad, 2 prefab asset

    public int layer { get; set; }
    public Transform transform { get; }

    public GameObject() : this("New Game Object")
    {
    }

    public GameObject(string name) : this(name, (Transform)null)
    {
    }

    internal GameObject(string name, Transform parent)
    {
        this.name = name;
        transform = new Transform();
        Engine.Attach(this, transform);
        if (parent == null)
            Engine.AddRoot(this);
        else
        {
            transform._parent = parent;
            parent._children.Add(transform);
            _kind = parent.gameObject._kind;
        }
    }

    public bool activeSelf => _activeSelf;
    public bool activeInHierarchy => _activeSelf && (transform._parent == null || transform._parent.gameObject.activeInHierarchy);
    internal bool Live => !_dead && _kind != 2 && activeInHierarchy;

    public void SetActive(bool value)
    {
        if (_activeSelf == value)
            return;
        _activeSelf = value;
        Engine.Sync(this);
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type componentType)
    {
        var c = (Component)Activator.CreateInstance(componentType, true);
        Engine.Attach(this, c);
        Engine.SyncComponent(c);
        return c;
    }

    public T GetComponent<T>()
    {
        foreach (Component c in _components)
            if (c is T t)
                return t;
        return default;
    }

    public bool TryGetComponent<T>(out T component)
    {
        component = GetComponent<T>();
        return component != null;
    }

    public T GetComponentInChildren<T>(bool includeInactive = false)
    {
        T[] all = GetComponentsInChildren<T>(includeInactive);
        return all.Length > 0 ? all[0] : default;
    }

    public T[] GetComponentsInChildren<T>(bool includeInactive = false)
    {
        var list = new List<T>();
        Collect(this, includeInactive, list);
        return list.ToArray();
    }

    private static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
    {
        if (!includeInactive && !go.activeInHierarchy)
            return;
        foreach (Component c in go._components)
            if (c is T t)
                list.Add(t);
        foreach (Transform child in go.transform._children)
            Collect(child.gameObject, includeInactive, list);
    }

    public T GetComponentInParent<T>(bool includeInactive = false)
    {
        for (Transform t = transform; t != null; t = t._parent)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy)
                continue;
            T found = t.gameObject.GetComponent<T>();
            if (found != null)
                return found;
        }
        return default;
    }
}
