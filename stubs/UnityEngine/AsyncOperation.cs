// Stand-in for UnityEngine.AsyncOperation (Unity engine): completion state a coroutine can yield on.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Host code sets isDone; allowSceneActivation is ignored, while Unity holds scene loads at 0.9
    /// when false.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        bool m_Done;
        Action<AsyncOperation> m_Completed;

        public bool isDone
        {
            get => m_Done;
            internal set
            {
                if (m_Done == value) return;
                m_Done = value;
                if (!value) return;
                progress = 1f;
                var c = m_Completed;
                m_Completed = null;
                try { c?.Invoke(this); } catch (Exception e) { EngineHost.LogException(e); }
            }
        }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }

        public event Action<AsyncOperation> completed
        {
            add { if (m_Done) value?.Invoke(this); else m_Completed += value; }
            remove { m_Completed -= value; }
        }
    }
}
