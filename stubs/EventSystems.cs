// Stand-in for UnityEngine.EventSystems: EventSystem.RaycastAll over host-given Image rectangles, topmost first, pointer data, EventTrigger.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityStandIn;

namespace UnityEngine.EventSystems;

/// <summary>
/// Pointer interfaces, event data, a hit test and EventTrigger: RaycastAll walks each root's
/// hierarchy, keeps live objects whose enabled raycast-target Image rectangle holds the pointer,
/// and lists them last-drawn first.
/// </summary>
public interface IEventSystemHandler
{
}

public interface IPointerEnterHandler : IEventSystemHandler
{
    void OnPointerEnter(PointerEventData eventData);
}

public interface IPointerExitHandler : IEventSystemHandler
{
    void OnPointerExit(PointerEventData eventData);
}

public interface IPointerClickHandler : IEventSystemHandler
{
    void OnPointerClick(PointerEventData eventData);
}

public enum EventTriggerType
{
    PointerEnter = 0,
    PointerExit = 1,
    PointerDown = 2,
    PointerUp = 3,
    PointerClick = 4
}

public class BaseEventData
{
    public BaseEventData(EventSystem eventSystem)
    {
    }
}

public class PointerEventData : BaseEventData
{
    public PointerEventData(EventSystem eventSystem) : base(eventSystem)
    {
    }

    public Vector2 position { get; set; }
}

public struct RaycastResult
{
    public GameObject gameObject { get; set; }
}

public abstract class UIBehaviour : MonoBehaviour
{
}

[DefaultExecutionOrder(-1000)]
public class EventSystem : UIBehaviour
{
    public static EventSystem current { get; set; }

    private void OnEnable()
    {
        if (current == null)
            current = this;
    }

    private void OnDisable()
    {
        if (current == this)
            current = null;
    }

    // Hits in drawing order reversed: the object drawn last (later in the hierarchy) is topmost and comes first, as in Unity.
    public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
    {
        raycastResults.Clear();
        foreach (GameObject root in Host.Roots)
            Hit(root.transform, eventData.position, raycastResults);
        raycastResults.Reverse();
    }

    private static void Hit(Transform t, Vector2 p, List<RaycastResult> hits)
    {
        if (!t._go.Live || t.localScale.x == 0f || t.localScale.y == 0f)
            return;
        Image img = t.GetComponent<Image>();
        if (img != null && img.enabled && img.raycastTarget && img._screenRect is float[] r
            && p.x >= r[0] && p.x <= r[0] + r[2] && p.y >= r[1] && p.y <= r[1] + r[3])
            hits.Add(new RaycastResult { gameObject = t.gameObject });
        foreach (Transform child in t._children)
            Hit(child, p, hits);
    }
}

/// <summary>
/// Only enter, exit and click reach the entries here, so PointerDown and PointerUp entries never
/// fire, unlike Unity's EventTrigger, which also handles down, up, drag, drop and scroll.
/// </summary>
public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    [Serializable]
    public class TriggerEvent : UnityEvent<BaseEventData>
    {
    }

    [Serializable]
    public class Entry
    {
        public EventTriggerType eventID = EventTriggerType.PointerClick;
        public TriggerEvent callback = new TriggerEvent();
    }

    public List<Entry> triggers = new List<Entry>();

    private void Execute(EventTriggerType id, BaseEventData eventData)
    {
        foreach (Entry entry in triggers.ToArray())
            if (entry.eventID == id)
                entry.callback?.Invoke(eventData);
    }

    public virtual void OnPointerEnter(PointerEventData eventData) => Execute(EventTriggerType.PointerEnter, eventData);
    public virtual void OnPointerExit(PointerEventData eventData) => Execute(EventTriggerType.PointerExit, eventData);
    public virtual void OnPointerClick(PointerEventData eventData) => Execute(EventTriggerType.PointerClick, eventData);
}
