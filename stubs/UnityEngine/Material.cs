// Stand-in for UnityEngine.Material (Unity engine): shader properties and keywords kept by id, no GPU state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        Shader m_Shader;
        int m_RenderQueue = -1;
        /// <summary>
        /// HasProperty here is true only for ids that have been given a value, so "_Color" (set in
        /// the constructor) is found but an unset shader property is not; Unity instead checks
        /// whether the shader declares the property.
        /// </summary>
        readonly Dictionary<int, object> m_Props = new Dictionary<int, object>();
        readonly HashSet<string> m_Keywords = new HashSet<string>();
        [NonSerialized] internal Renderer m_Owner;

        static readonly int ColorId = Shader.PropertyToID("_Color");
        static readonly int MainTexId = Shader.PropertyToID("_MainTex");

        public Material(Shader shader)
        {
            m_Shader = shader;
            name = shader != null ? shader.name : "";
            m_Props[ColorId] = Color.white;
        }

        public Material(Material source)
        {
            m_Shader = source.m_Shader;
            name = source.name;
            m_RenderQueue = source.m_RenderQueue;
            foreach (var kv in source.m_Props) m_Props[kv.Key] = kv.Value;
            m_Keywords.UnionWith(source.m_Keywords);
        }

        public Shader shader { get => m_Shader; set => m_Shader = value; }
        /// <summary>
        /// When unset (-1), this stub always reports 2000, whatever the shader, whereas Unity
        /// reports the shader's own render queue.
        /// </summary>
        public int renderQueue { get => m_RenderQueue >= 0 ? m_RenderQueue : 2000; set => m_RenderQueue = value; }
        public Color color { get => GetColor(ColorId); set => SetColor(ColorId, value); }
        public Texture mainTexture { get => GetTexture(MainTexId); set => SetTexture(MainTexId, value); }

        public bool HasProperty(int id) => m_Props.ContainsKey(id);
        public bool HasProperty(string name) => HasProperty(Shader.PropertyToID(name));

        public void SetColor(int id, Color v) => m_Props[id] = v;
        public void SetColor(string name, Color v) => SetColor(Shader.PropertyToID(name), v);
        public Color GetColor(int id) => m_Props.TryGetValue(id, out var o) ? (o is Color c ? c : o is Vector4 v ? (Color)v : default) : default;
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));

        public void SetFloat(int id, float v) => m_Props[id] = v;
        public void SetFloat(string name, float v) => SetFloat(Shader.PropertyToID(name), v);
        public float GetFloat(int id) => m_Props.TryGetValue(id, out var o) && o is float f ? f : 0f;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));

        public void SetVector(int id, Vector4 v) => m_Props[id] = v;
        public void SetVector(string name, Vector4 v) => SetVector(Shader.PropertyToID(name), v);
        public Vector4 GetVector(int id) => m_Props.TryGetValue(id, out var o) ? (o is Vector4 v ? v : o is Color c ? (Vector4)c : default) : default;
        public Vector4 GetVector(string name) => GetVector(Shader.PropertyToID(name));

        public void SetTexture(int id, Texture t) => m_Props[id] = t;
        public void SetTexture(string name, Texture t) => SetTexture(Shader.PropertyToID(name), t);
        public Texture GetTexture(int id) => m_Props.TryGetValue(id, out var o) ? o as Texture : null;
        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));

        public void EnableKeyword(string k) => m_Keywords.Add(k);
        public void DisableKeyword(string k) => m_Keywords.Remove(k);
        public bool IsKeywordEnabled(string k) => m_Keywords.Contains(k);
    }
}
