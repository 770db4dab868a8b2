/*
 * Declares PropertyAttribute subclasses that carry header, progress-bar and object-search settings
 * as plain fields. It adds two extension classes: one forwards a timer request to Timer.Register
 * with the calling behaviour attached, and one provides range checks for any IComparable type.
 */
using System;
using UnityEngine;

public class CustomProgressBarAttribute : PropertyAttribute
{
    public bool hideWhenZero;
    public string label;
}

public class SearchObjectAttribute : PropertyAttribute
{
    public Type searchObjectType;
    public string s = string.Empty;

    /// <summary>
    /// Each constructor sets only one of the two fields; the other keeps its initializer value or
    /// null.
    /// </summary>
    public SearchObjectAttribute(Type searchObjectType)
    {
        this.searchObjectType = searchObjectType;
    }

    public SearchObjectAttribute(string s)
    {
        this.s = s;
    }
}

public class FancyHeaderAttribute : PropertyAttribute
{
    public string text, color;
    public float size, space;
    public FancyHeaderAttribute(string text, float size, string color, float space) { this.text = text; this.size = size; this.color = color; this.space = space; }
}

public static class TimerExtensions
{
    public static void AttachTimer(this MonoBehaviour behaviour, float duration, Action onComplete,
        Action<float> onUpdate = null, bool isLooped = false, bool useRealTime = false)
    {
        Timer.Register(duration, onComplete, onUpdate, isLooped, useRealTime, behaviour, true);
    }
}

public static class ComparableExtensions
{
    public static bool IsBetweenInclusive<T>(this T actual, T lower, T upper) where T : IComparable<T>
    {
        // Both bounds included: 1.IsBetweenInclusive(1, 5) and 5.IsBetweenInclusive(1, 5) are
        // true, 6 is false.
        return actual.CompareTo(lower) >= 0 && !(actual.CompareTo(upper) > 0);
    }

    public static bool IsBetweenExclusive<T>(this T actual, T lower, T upper) where T : IComparable<T>
    {
        // Lower bound included, upper excluded: 1.IsBetweenExclusive(1, 5) is true but 5 is false.
        return actual.CompareTo(lower) >= 0 && actual.CompareTo(upper) < 0;
    }
}
