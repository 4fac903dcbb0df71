// Host API of the stand-in engine (not Unity API): scenes, frames, prefabs, assets, pointer and mouse input.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace UnityStandIn;

public static class Host
{
    public static IReadOnlyList<GameObject> Roots => Engine.Roots[0].Concat(Engine.Roots[1]).ToList();

    public static bool QuitRequested { get; internal set; }

    public static void RegisterScene(string name, int buildIndex, Action build)
    {
        Engine.Scenes.RemoveAll(s => s.Name == name || s.Index == buildIndex);
        Engine.Scenes.Add(new Engine.SceneEntry { Name = name, Index = buildIndex, Build = build });
    }

    public static void Frame(float deltaTime) => Engine.Frame(deltaTime);

    public static GameObject MakePrefab(GameObject root)
    {
        if (root.transform._parent != null)
        {
            root.transform._parent._children.Remove(root.transform);
            root.transform._parent = null;
        }
        else
            Engine.RemoveRoot(root);
        Engine.SetKind(root, 2);
        Engine.AddRoot(root);
        Engine.Sync(root);
        return root;
    }

    public static T NewAsset<T>(string name) where T : Object
    {
        T asset = typeof(ScriptableObject).IsAssignableFrom(typeof(T))
            ? (T)(Object)ScriptableObject.CreateInstance(typeof(T))
            : (T)Activator.CreateInstance(typeof(T), true);
        asset.name = name;
        return asset;
    }

    public static void SetScreenRect(Image image, float x, float y, float width, float height)
        => image._screenRect = new[] { x, y, width, height };

    // The centre of the nearest host-given screen rectangle on the object or its parents; null when none has one.
    public static Vector2? ScreenPoint(GameObject go)
    {
        for (Transform t = go.transform; t != null; t = t._parent)
            if (t.GetComponent<Image>()?._screenRect is float[] r)
                return new Vector2(r[0] + r[2] / 2f, r[1] + r[3] / 2f);
        return null;
    }

    public static void MoveMouse(Vector2 screenPosition) => Mouse.current.position._value = screenPosition;

    public static void PerformClickAction()
    {
        foreach (InputAction action in InputAction.s_all.ToArray())
            if (action.enabled && action._binding == "<Mouse>/leftButton")
                action.Perform();
    }

    /// <summary>
    /// Enter and exit reach only the target here; Unity's input module also sends them to the
    /// target's parents, up to the ancestor it shares with the previous hover.
    /// </summary>
    public static void PointerEnter(GameObject target) => Send<IPointerEnterHandler>(target, false, (h, e) => h.OnPointerEnter(e));

    public static void PointerExit(GameObject target) => Send<IPointerExitHandler>(target, false, (h, e) => h.OnPointerExit(e));

    public static void PointerClick(GameObject target) => Send<IPointerClickHandler>(target, true, (h, e) => h.OnPointerClick(e));

    // Like ExecuteEvents: every active and enabled handler on the object; a click bubbles up to the first object that handles it.
    private static void Send<T>(GameObject target, bool bubble, Action<T, PointerEventData> call)
    {
        // Only position is filled in; Unity's input module also sets fields such as button and
        // pointerPress.
        var data = new PointerEventData(EventSystem.current) { position = Mouse.current.position.ReadValue() };
        for (GameObject go = target; go != null && go.Live; go = bubble ? go.transform.parent?.gameObject : null)
        {
            T[] handlers = go._components.Where(c => c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)).Cast<T>().ToArray();
            if (handlers.Length == 0)
                continue;
            foreach (T h in handlers)
                if (!((Component)(object)h)._dead)
                    call(h, data);
            return;
        }
    }

    public static void Reset()
    {
        Engine.Reset();
        Mouse.Reset();
        InputAction.s_all.Clear();
        EventSystem.current = null;
        QuitRequested = false;
    }
}
