// Stand-in for UnityEngine.TextAsset (Unity engine): a text file asset the host builds from a string.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        [SerializeField] string m_Text;

        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Text = text ?? ""; }

        public string text => m_Text;
        public byte[] bytes => Encoding.UTF8.GetBytes(m_Text);
        public long dataSize => bytes.Length;
        public override string ToString() => m_Text;
    }
}
