// Stand-in for TextMeshProEffect (asset-store text animation component): Play starts the text reveal in the package;
// here the text is already shown in full, so Play has nothing to animate.
using UnityEngine;

public class TextMeshProEffect : MonoBehaviour
{
    public void Play() { }
}
