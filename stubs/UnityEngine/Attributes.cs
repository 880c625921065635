// Stand-in for the Unity engine, which is not rebuilt: the inspector attributes src uses
using System;

namespace UnityEngine
{
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }

    /// <summary>
    /// Bounds are discarded; Unity keeps them in public min and max fields.
    /// </summary>
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    public class MinAttribute : Attribute { public MinAttribute(float min) { } }

    public class CreateAssetMenuAttribute : Attribute { public string menuName { get; set; } }
}
