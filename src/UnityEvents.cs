using System;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

/// <summary>
/// Serializable subclasses let the inspector show and save these typed events.
/// </summary>
[Serializable]
public class UnityFloatEvent : UnityEvent<float>
{
}

/// <summary>
/// GameObject Unityevent
/// </summary>
[Serializable]
public class UnityGameObjectEvent : UnityEvent<GameObject>
{
}

/// <summary>
/// int Unityevent
/// </summary>
[Serializable]
public class UnityIntEvent : UnityEvent<int>
{
}

/// <summary>
/// int[] Unityevent
/// </summary>
[Serializable]
public class UnityintListEvent : UnityEvent<int[]>
{
}

/// <summary>
///  Sprite Unityevent
/// </summary>
[Serializable]
public class UnitySpriteEvent : UnityEvent<Sprite>
{
}

/// <summary>
///  String Unityevent
/// </summary>
[Serializable]
public class UnityStringEvent : UnityEvent<string>
{
}

/// <summary>
///  void Unityevent
/// </summary>
[Serializable]
public class UnityVoidEvent : UnityEvent<Void>
{
}
