// Stand-in for the UnityEngine.PlayerLoop namespace (Unity engine): only imported by the scripts; one marker type so the namespace exists.
namespace UnityEngine.PlayerLoop
{
    public struct Initialization { }
}
