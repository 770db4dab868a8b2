using System;

/// <summary>
/// Empty payload for events that carry no value, so GameEvent can share BaseGameEvent&lt;T&gt;.
/// </summary>
[Serializable]
public struct Void
{
}
