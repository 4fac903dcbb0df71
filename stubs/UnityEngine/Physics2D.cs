// Stand-in for UnityEngine 2D physics queries: Collider2D, BoxCollider2D, ContactFilter2D, Physics2D.OverlapBox.
using UnityStandIn;

namespace UnityEngine;

/// <summary>
/// Colliders give axis-aligned bounds; OverlapBox scans Engine components for live colliders
/// passing the filter.
/// </summary>
public class Collider2D : Behaviour
{
    [field: SerializeField] public bool isTrigger { get; set; }
    [field: SerializeField] public Vector2 offset { get; set; }

    public virtual Bounds bounds => new Bounds(transform.position + (Vector3)offset, Vector3.zero);

    public bool OverlapPoint(Vector2 point)
    {
        if (!enabled || !_go.Live)
            return false;
        Bounds b = bounds;
        return Mathf.Abs(point.x - b.center.x) <= b.extents.x && Mathf.Abs(point.y - b.center.y) <= b.extents.y;
    }
}

public class BoxCollider2D : Collider2D
{
    [field: SerializeField] public Vector2 size { get; set; } = Vector2.one;

    public override Bounds bounds
    {
        get
        {
            Vector3 s = transform.localScale;
            return new Bounds(transform.position + (Vector3)offset, new Vector3(size.x * Mathf.Abs(s.x), size.y * Mathf.Abs(s.y), 0f));
        }
    }
}

public struct ContactFilter2D
{
    public bool useTriggers;
    public bool useLayerMask;
    public LayerMask layerMask;

    public void SetLayerMask(LayerMask mask)
    {
        layerMask = mask;
        useLayerMask = true;
    }
}

public static class Physics2D
{
    /// <summary>
    /// angle is ignored, so the query box stays axis-aligned, unlike Unity, which rotates it by
    /// angle degrees.
    /// </summary>
    public static int OverlapBox(Vector2 point, Vector2 size, float angle, ContactFilter2D contactFilter, Collider2D[] results)
    {
        int count = 0;
        foreach (Component c in Engine.All)
        {
            if (count >= results.Length)
                break;
            if (!(c is Collider2D col) || !col.enabled || !col._go.Live)
                continue;
            if (col.isTrigger && !contactFilter.useTriggers)
                continue;
            if (contactFilter.useLayerMask && (contactFilter.layerMask.value & (1 << col._go.layer)) == 0)
                continue;
            Bounds b = col.bounds;
            if (Mathf.Abs(point.x - b.center.x) <= size.x * 0.5f + b.extents.x
                && Mathf.Abs(point.y - b.center.y) <= size.y * 0.5f + b.extents.y)
                results[count++] = col;
        }
        return count;
    }
}
