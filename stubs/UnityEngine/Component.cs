// Stand-in for UnityEngine.Component, Behaviour, MonoBehaviour, Coroutine and the wait instructions.
using System.Collections;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine;

/// <summary>
/// Component, Behaviour and MonoBehaviour hand lookups to the owning GameObject, and coroutines and
/// enable changes to Engine.
/// </summary>
public class Component : Object
{
    internal GameObject _go;
    internal bool _awoken, _isOn, _started;
    internal Engine.TypeData _type;

    public GameObject gameObject => _go;
    public Transform transform => _go.transform;
    public override string name { get => _go.name; set => _go.name = value; }
    internal virtual bool EnabledFlag => true;

    public T GetComponent<T>() => _go.GetComponent<T>();
    public bool TryGetComponent<T>(out T component) => _go.TryGetComponent(out component);
    public T GetComponentInChildren<T>(bool includeInactive = false) => _go.GetComponentInChildren<T>(includeInactive);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _go.GetComponentsInChildren<T>(includeInactive);
    public T GetComponentInParent<T>(bool includeInactive = false) => _go.GetComponentInParent<T>(includeInactive);
}

public class Behaviour : Component
{
    [SerializeField] private bool _enabled = true;

    internal override bool EnabledFlag => _enabled;

    public bool enabled
    {
        get => _enabled;
        set
        {
            if (_enabled == value)
                return;
            _enabled = value;
            Engine.SyncComponent(this);
        }
    }

    public bool isActiveAndEnabled => _enabled && _go.activeInHierarchy;
}

public class MonoBehaviour : Behaviour
{
    public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

    public void StopCoroutine(Coroutine routine)
    {
        if (routine != null)
            routine._done = true;
    }

    public void StopAllCoroutines() => Engine.StopCoroutines(this);
}

public class YieldInstruction
{
}

public sealed class Coroutine : YieldInstruction
{
    internal MonoBehaviour _owner;
    internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
    internal object _wait;
    internal double _until;
    internal bool _done;
    internal int _frame;

    internal Coroutine()
    {
    }
}

public sealed class WaitForSeconds : YieldInstruction
{
    internal readonly float _seconds;

    public WaitForSeconds(float seconds) => _seconds = seconds;
}

/// <summary>
/// Unity's WaitForSecondsRealtime is a CustomYieldInstruction; here it is a plain class that only
/// holds waitTime.
/// </summary>
public class WaitForSecondsRealtime
{
    public float waitTime { get; set; }

    public WaitForSecondsRealtime(float time) => waitTime = time;
}
