// Stand-in for UnityEngine.Transform: hierarchy and positions (world = parent world + local; parent rotation/scale ignored).
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine;

public class Transform : Component
{
    internal Transform _parent;
    internal readonly List<Transform> _children = new List<Transform>();

    internal Transform()
    {
    }

    public Vector3 localPosition { get; set; }
    public Vector3 localScale { get; set; } = Vector3.one;
    /// <summary>
    /// Rotation is stored as given and ignores the parent, unlike Unity, where a child's world
    /// rotation follows its parent's rotation.
    /// </summary>
    public Quaternion rotation { get; set; } = Quaternion.identity;

    public Vector3 position
    {
        get => _parent == null ? localPosition : _parent.position + localPosition;
        set => localPosition = _parent == null ? value : value - _parent.position;
    }

    public Transform parent
    {
        get => _parent;
        set => SetParent(value, true);
    }

    public int childCount => _children.Count;

    public Transform GetChild(int index) => _children[index];

    public void SetParent(Transform parent) => SetParent(parent, true);

    public void SetParent(Transform parent, bool worldPositionStays)
    {
        if (parent == _parent || (parent != null && parent.IsChildOf(this)))
            return;
        Vector3 world = position;
        if (_parent != null)
            _parent._children.Remove(this);
        else
            Engine.RemoveRoot(_go);
        _parent = parent;
        if (parent == null)
            Engine.AddRoot(_go);
        else
        {
            parent._children.Add(this);
            Engine.SetKind(_go, parent._go._kind);
        }
        if (worldPositionStays)
            position = world;
        Engine.Sync(_go);
    }

    public Transform Find(string n)
    {
        Transform current = this;
        foreach (string part in n.Split('/'))
        {
            Transform next = null;
            foreach (Transform child in current._children)
            {
                if (child.name == part)
                {
                    next = child;
                    break;
                }
            }
            if (next == null)
                return null;
            current = next;
        }
        return current;
    }

    public void SetAsLastSibling()
    {
        // A root transform keeps its place in this stub, while Unity also moves a root object to
        // the end of the scene's root order.
        if (_parent != null && _parent._children.Remove(this))
            _parent._children.Add(this);
    }

    public bool IsChildOf(Transform parent)
    {
        for (Transform t = this; t != null; t = t._parent)
            if (t == parent)
                return true;
        return false;
    }
}
