// Stand-in for namespaces the scripts import without naming their types (NWH.SB3 sound package, Papae.UnitySDK)
// and for Unity.VisualScripting's collection extensions that NarrativeManager calls on a HashSet.
using System;
using System.Collections.Generic;

namespace NWH.SB3 { internal static class NamespacePlaceholder { } }

namespace Papae.UnitySDK.Extensions { internal static class NamespacePlaceholder { } }

namespace Unity.VisualScripting
{
    public static class LinqUtility
    {
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items) collection.Add(item);
        }

        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items) action(item);
        }
    }
}
