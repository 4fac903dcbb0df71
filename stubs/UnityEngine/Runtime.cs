// Stand-in for UnityEngine Time, Debug, Application, Camera, renderers, assets, audio, Animator, CanvasGroup, layers.
using System;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine;

/// <summary>
/// Time advances only through Advance, which scales deltaTime by timeScale; audio and Animator
/// calls are only recorded in lists.
/// </summary>
public static class Time
{
    internal static double s_time, s_unscaledTime, s_levelTime;
    internal static float s_timeScale = 1f, s_deltaTime, s_unscaledDeltaTime;
    internal static int s_frameCount;

    public static float time => (float)s_time;
    public static float unscaledTime => (float)s_unscaledTime;
    public static float timeSinceLevelLoad => (float)s_levelTime;
    public static float deltaTime => s_deltaTime;
    public static float unscaledDeltaTime => s_unscaledDeltaTime;
    public static int frameCount => s_frameCount;

    public static float timeScale
    {
        get => s_timeScale;
        set => s_timeScale = Math.Max(0f, value);
    }

    internal static void Advance(float dt)
    {
        s_frameCount++;
        s_unscaledDeltaTime = dt;
        s_deltaTime = dt * s_timeScale;
        s_unscaledTime += dt;
        s_time += s_deltaTime;
        s_levelTime += s_deltaTime;
    }

    internal static void Reset()
    {
        s_time = s_unscaledTime = s_levelTime = 0;
        s_deltaTime = s_unscaledDeltaTime = 0f;
        s_timeScale = 1f;
    }
}

public static class Debug
{
    public static void Log(object message) => Console.Error.WriteLine(message);
    public static void Log(object message, Object context) => Log(message);
    public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
    public static void LogWarning(object message, Object context) => LogWarning(message);
    public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
    public static void LogError(object message, Object context) => LogError(message);
}

public static class Application
{
    public static void Quit() => Host.QuitRequested = true;
}

public sealed class Camera : Behaviour
{
    /// <summary>
    /// Returns the first enabled live camera in Engine order, with no MainCamera tag check as Unity
    /// makes.
    /// </summary>
    public static Camera main
    {
        get
        {
            foreach (Component c in Engine.All)
                if (c is Camera cam && cam.enabled && cam._go.Live)
                    return cam;
            return null;
        }
    }

    /// <summary>
    /// Only adds the camera position, with no projection or screen size as Unity uses.
    /// </summary>
    public Vector3 ScreenToWorldPoint(Vector3 position)
    {
        Vector3 p = transform.position;
        return new Vector3(position.x + p.x, position.y + p.y, p.z + position.z);
    }
}

public class Renderer : Component
{
    [field: SerializeField] public bool enabled { get; set; } = true;
    [field: SerializeField] public int sortingLayerID { get; set; }
    [field: SerializeField] public int sortingOrder { get; set; }
}

public sealed class SpriteRenderer : Renderer
{
    [field: SerializeField] public Sprite sprite { get; set; }
    [field: SerializeField] public Color color { get; set; } = Color.white;
}

public sealed class Sprite : Object
{
    private Sprite()
    {
    }
}

public sealed class AudioClip : Object
{
    private AudioClip()
    {
    }
}

public sealed class AudioSource : Behaviour
{
    public List<AudioClip> LastPlayed { get; } = new List<AudioClip>();

    public void PlayOneShot(AudioClip clip) => LastPlayed.Add(clip);
    public void PlayOneShot(AudioClip clip, float volumeScale) => LastPlayed.Add(clip);
}

public sealed class Animator : Behaviour
{
    public List<string> Triggers { get; } = new List<string>();

    public void SetTrigger(string name) => Triggers.Add(name);    }

public sealed class CanvasGroup : Behaviour
{
    [field: SerializeField] public float alpha { get; set; } = 1f;
    [field: SerializeField] public bool blocksRaycasts { get; set; } = true;
    [field: SerializeField] public bool interactable { get; set; } = true;
}

public struct SortingLayer
{
    /// <summary>
    /// Every name maps to 0 here; Unity returns each sorting layer's own ID.
    /// </summary>
    public static int NameToID(string name) => 0;
    public static string IDToName(int id) => id == 0 ? "Default" : "<unknown layer>";
}

public struct LayerMask
{
    public int value { get; set; }

    public static implicit operator int(LayerMask mask) => mask.value;
    public static implicit operator LayerMask(int mask) => new LayerMask { value = mask };
}
