// Stand-in for NaughtyAttributes (asset-store inspector attributes): the attributes only; they change nothing at run time.
using System;

namespace NaughtyAttributes
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class BoxGroupAttribute : Attribute { public string Name { get; } public BoxGroupAttribute(string name = "") { Name = name; } }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class ButtonAttribute : Attribute { public string Text { get; } public ButtonAttribute(string text = null) { Text = text; } }

    /// <summary>
    /// Only a single condition is taken here; NaughtyAttributes also offers constructors for
    /// several conditions joined by EConditionOperator and for an enum field compared to a value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class ShowIfAttribute : Attribute { public string Condition { get; } public ShowIfAttribute(string condition) { Condition = condition; } }

    /// <summary>
    /// Same single-condition form as ShowIf, unlike the package's several overloads.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class HideIfAttribute : Attribute { public string Condition { get; } public HideIfAttribute(string condition) { Condition = condition; } }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class ReadOnlyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class RequiredAttribute : Attribute { public string Message { get; } public RequiredAttribute(string message = null) { Message = message; } }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class LabelAttribute : Attribute { public string Label { get; } public LabelAttribute(string label) { Label = label; } }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class ShowAssetPreviewAttribute : Attribute
    {
        public int Width { get; } public int Height { get; }
        public ShowAssetPreviewAttribute(int width = 64, int height = 64) { Width = width; Height = height; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class AllowNestingAttribute : Attribute { }
}
