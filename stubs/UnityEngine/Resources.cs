// Stand-in for UnityEngine.Resources (Unity engine): only FindObjectsOfTypeAll over loaded objects (prefabs and assets included).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            var r = new List<T>();
            foreach (var go in EngineHost.s_Objects.ToArray())
            {
                if (go.m_Destroyed) continue;
                if (go is T g) r.Add(g);
                r.AddRange(go.m_Components.OfType<T>().Where(c => !c.m_Destroyed));
            }
            r.AddRange(EngineHost.s_Assets.OfType<T>());
            return r.ToArray();
        }
    }
}
