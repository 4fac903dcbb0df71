// Stand-in for the UnityEngine attributes the scripts carry (inspector hints; SerializeField and DefaultExecutionOrder are read by the engine).
using System;

namespace UnityEngine;

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public sealed class SerializeField : Attribute
{
}

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public sealed class HideInInspector : Attribute
{
}

/// <summary>
/// Unlike Unity's PropertyAttribute, this one is not abstract and has no order property for
/// ordering drawers.
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class PropertyAttribute : Attribute
{
}

public sealed class TooltipAttribute : PropertyAttribute
{
    public readonly string tooltip;

    public TooltipAttribute(string tooltip) => this.tooltip = tooltip;
}

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
public sealed class HeaderAttribute : PropertyAttribute
{
    public readonly string header;

    public HeaderAttribute(string header) => this.header = header;
}

public sealed class MinAttribute : PropertyAttribute
{
    public readonly float min;

    public MinAttribute(float min) => this.min = min;
}

public sealed class RangeAttribute : PropertyAttribute
{
    public readonly float min, max;

    public RangeAttribute(float min, float max)
    {
        this.min = min;
        this.max = max;
    }
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class CreateAssetMenuAttribute : Attribute
{
    public string fileName { get; set; }
    public string menuName { get; set; }
    public int order { get; set; }
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class DefaultExecutionOrder : Attribute
{
    public int order { get; }

    public DefaultExecutionOrder(int order) => this.order = order;
}
