// Stand-in for LeTai.TrueShadow (UI soft-shadow package): the TrueShadow component holding its settings; nothing is drawn.
using UnityEngine;

namespace LeTai.TrueShadow
{
    public class TrueShadow : MonoBehaviour
    {
        [SerializeField] float size = 32f;
        [SerializeField] float offsetAngle = 90f;
        [SerializeField] float offsetDistance = 8f;
        [SerializeField] Color color = new Color(0f, 0f, 0f, 0.5f);
        [SerializeField] bool inset;

        public float Size { get => size; set => size = Mathf.Max(0f, value); }
        public Color Color { get => color; set => color = value; }
        public bool Inset { get => inset; set => inset = value; }
        // Computed from the angle and distance, as in the package: Offset.Set(...) changes a copy only.
        public Vector2 Offset => new Vector2(Mathf.Cos(offsetAngle * Mathf.Deg2Rad), Mathf.Sin(offsetAngle * Mathf.Deg2Rad)) * offsetDistance;
    }
}
