// Stand-in for UnityEngine.TextMesh (Unity engine): 3D text label state, not drawn.
using System;

namespace UnityEngine
{
    public class TextMesh : Component
    {
        [SerializeField] string m_Text = "";
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] int m_FontSize;
        [SerializeField] float m_CharacterSize = 1f;

        public string text { get => m_Text; set => m_Text = value ?? ""; }
        public Color color { get => m_Color; set => m_Color = value; }
        public int fontSize { get => m_FontSize; set => m_FontSize = value; }
        public float characterSize { get => m_CharacterSize; set => m_CharacterSize = value; }
    }
}
