// Stand-in for UnityEngine.UI: Graphic, Image, Selectable and Button.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI;

/// <summary>
/// Graphic, Image and Selectable only hold settings; Button invokes onClick on a click while
/// active, enabled and interactable.
/// </summary>
public class Graphic : UIBehaviour
{
    [field: SerializeField] public Color color { get; set; } = Color.white;
    [field: SerializeField] public bool raycastTarget { get; set; } = true;
}

public class Image : Graphic
{
    internal float[] _screenRect;

    [field: SerializeField] public Sprite sprite { get; set; }
    [field: SerializeField] public float fillAmount { get; set; } = 1f;
}

public class Selectable : UIBehaviour
{
    [field: SerializeField] public bool interactable { get; set; } = true;
}

public class Button : Selectable, IPointerClickHandler
{
    [Serializable]
    public class ButtonClickedEvent : UnityEvent
    {
    }

    [field: SerializeField] public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        if (isActiveAndEnabled && interactable)
            onClick.Invoke();
    }
}
