// Stand-in for DOTween: tweens that really interpolate, advanced by the host's frames after LateUpdate.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening;

public delegate void TweenCallback();

public enum Ease
{
    Unset,
    Linear,
    InQuad,
    OutQuad,
    InOutQuad,
    InBack,
    OutBack
}

public class Tween
{
    internal static readonly List<Tween> s_all = new List<Tween>();
    internal object _target;
    internal GameObject _link;
    internal float _duration, _elapsed;
    internal Ease _ease = Ease.OutQuad;
    internal bool _independent, _active = true;
    internal TweenCallback _onComplete;
    internal Action<float> _apply;

    internal static T Start<T>(T tween, object target, float duration, Action<float> apply) where T : Tween
    {
        tween._target = target;
        tween._duration = duration;
        tween._apply = apply;
        s_all.Add(tween);
        return tween;
    }

    internal static void UpdateAll(float deltaTime, float unscaledDeltaTime)
    {
        foreach (Tween t in s_all.ToArray())
        {
            if (!t._active)
                continue;
            if ((t._target is UnityEngine.Object o && !o) || (!ReferenceEquals(t._link, null) && !t._link))
            {
                t._active = false;
                continue;
            }
            t._elapsed += t._independent ? unscaledDeltaTime : deltaTime;
            if (t._elapsed >= t._duration)
                t.Finish();
            else
                t._apply(Evaluate(t._ease, t._elapsed / t._duration));
        }
        s_all.RemoveAll(t => !t._active);
    }

    internal void Finish()
    {
        _active = false;
        _apply(1f);
        _onComplete?.Invoke();
    }

    internal static float Evaluate(Ease ease, float t)
    {
        const float s = 1.70158f;
        switch (ease)
        {
            case Ease.Linear: return t;
            case Ease.InQuad: return t * t;
            case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
            case Ease.InBack: return t * t * ((s + 1f) * t - s);
            case Ease.OutBack: t -= 1f; return t * t * ((s + 1f) * t + s) + 1f;
            default: return 1f - (1f - t) * (1f - t);
        }
    }
}

public class Tweener : Tween
{
}

public static class ShortcutExtensions
{
    public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
    {
        // The start scale is read when the tween is created, whereas DOTween reads a tween's start
        // value when the tween starts playing; DOFade below does the same with alpha.
        Vector3 from = target.localScale;
        return Tween.Start(new Tweener(), target, duration, e => target.localScale = Vector3.LerpUnclamped(from, endValue, e));
    }

    public static Tweener DOScale(this Transform target, float endValue, float duration)
        => target.DOScale(new Vector3(endValue, endValue, endValue), duration);

    public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
    {
        float from = target.alpha;
        return Tween.Start(new Tweener(), target, duration, e => target.alpha = Mathf.LerpUnclamped(from, endValue, e));
    }

    public static int DOKill(this Component target, bool complete = false)
    {
        int killed = 0;
        foreach (Tween t in Tween.s_all.ToArray())
        {
            if (t._active && ReferenceEquals(t._target, target))
            {
                t.Kill(complete);
                killed++;
            }
        }
        return killed;
    }
}

public static class TweenSettingsExtensions
{
    public static T SetEase<T>(this T t, Ease ease) where T : Tween
    {
        if (t != null)
            t._ease = ease == Ease.Unset ? Ease.OutQuad : ease;
        return t;
    }

    public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
    {
        if (t != null)
            t._independent = isIndependentUpdate;
        return t;
    }

    public static T SetLink<T>(this T t, GameObject gameObject) where T : Tween
    {
        if (t != null)
            t._link = gameObject;
        return t;
    }

    public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
    {
        if (t != null)
            t._onComplete = action;
        return t;
    }
}

public static class TweenExtensions
{
    public static void Kill(this Tween t, bool complete = false)
    {
        if (t == null || !t._active)
            return;
        if (complete)
            t.Finish();
        else
            t._active = false;
    }

    public static bool IsActive(this Tween t) => t != null && t._active;
}
