// Stand-in for UnityEngine.Renderer and MeshRenderer (Unity engine): enabled flag, materials and bounds, no drawing.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }

        public Material sharedMaterial
        {
            get => m_Materials != null && m_Materials.Length > 0 ? m_Materials[0] : null;
            set
            {
                var a = m_Materials != null && m_Materials.Length > 0 ? (Material[])m_Materials.Clone() : new Material[1];
                a[0] = value;
                m_Materials = a;
            }
        }

        public Material[] sharedMaterials
        {
            get => m_Materials == null ? new Material[0] : (Material[])m_Materials.Clone();
            set => m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
        }

        // Like Unity, reading material(s) gives this renderer its own copies the first time.
        public Material[] materials
        {
            get
            {
                if (m_Materials == null) m_Materials = new Material[0];
                bool changed = false;
                var a = (Material[])m_Materials.Clone();
                for (int i = 0; i < a.Length; i++)
                    if (a[i] != null && !ReferenceEquals(a[i].m_Owner, this))
                    {
                        a[i] = new Material(a[i]) { name = a[i].name + " (Instance)", m_Owner = this };
                        changed = true;
                    }
                if (changed) m_Materials = a;
                return (Material[])m_Materials.Clone();
            }
            set => sharedMaterials = value;
        }

        // A renderer without materials gets a default one here, so scripts that tint it have something to tint.
        public Material material
        {
            get
            {
                if (m_Materials == null || m_Materials.Length == 0 || m_Materials[0] == null)
                    sharedMaterial = new Material(Shader.Find("Standard")) { name = "Default-Material", m_Owner = this };
                return materials[0];
            }
            set => sharedMaterial = value;
        }

        public Bounds bounds
        {
            get
            {
                var mf = GetComponent<MeshFilter>();
                var mesh = mf != null ? mf.sharedMesh : null;
                Bounds local = mesh != null ? mesh.bounds : new Bounds(Vector3.zero, Vector3.one);
                return Physics.WorldBounds(transform, local.center, local.extents);
            }
        }
    }

    public class MeshRenderer : Renderer { }
}
