/*
 * Adds a glow ring and a drop shadow to a UI graphic by copying its triangle vertices at offsets
 * in new colours. ModifyMesh gathers the glow copies, then the shadow copies, and inserts them
 * before the original vertices so they draw underneath it. Field changes made from code take
 * effect after Refresh, and PulseGlow refreshes every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI Text glow (outline) and neon shadow without packages or Shaders.
///
/// Glow: ring of extra triangles in every direction.
/// Shadow: drop shadow layered at increasing offsets with falloff.
///
/// Attach to any UI Text -> inspector lets you tune color and fade.
/// </summary>
[AddComponentMenu("UI/Effects/UI Glow Shadow")]
public class UIGlowShadow : BaseMeshEffect
{
    [Header("Drop Shadow")]
    public bool enableShadow = true;
    public Color shadowColor = new Color(0f, 0f, 0f, 0.6f);
    public Vector2 shadowOffset = new Vector2(5f, -5f);
    [Range(1, 8)]
    public int shadowSamples = 4;

    [Header("Outline Glow")]
    public bool enableGlow = true;
    public Color glowColor = new Color(0.0f, 0.78f, 1f, 0.9f);
    [Range(1, 32)]
    public float glowWidth = 8f;
    [Range(4, 16)]
    public int glowSamples = 8;

    static readonly List<UIVertex> s_Verts = new List<UIVertex>();

    public override void ModifyMesh(VertexHelper vh)
    {
        if (!IsActive()) return;
        s_Verts.Clear();
        vh.GetUIVertexStream(s_Verts);
        // Each effect pass copies these n vertices once, so 8 glow samples in 2 bands plus 4
        // shadow samples make 20 copies.
        int n = s_Verts.Count;
        List<UIVertex> effects = new List<UIVertex>();

        if (enableGlow)  BuildGlow(s_Verts, n, effects);
        if (enableShadow) BuildShadow(s_Verts, n, effects);

        s_Verts.InsertRange(0, effects);
        vh.Clear();
        vh.AddUIVertexTriangleStream(s_Verts);
    }

    void BuildShadow(List<UIVertex> src, int n, List<UIVertex> dst)
    {
        // The farthest shadow is drawn first: with 4 samples, offsets are 1, 0.75, 0.5 and 0.25 of
        // shadowOffset, and alpha is scaled by 0.75, 0.8125, 0.875 and 0.9375.
        for (int i = shadowSamples; i >= 1; i--)
        {
            float t = (float)i / shadowSamples;
            Color col = shadowColor;
            col.a *= 1f - t * 0.25f;
            Append(src, n, shadowOffset * t, col, dst);
        }
    }

    void BuildGlow(List<UIVertex> src, int n, List<UIVertex> dst)
    {
        // Two bands: thin bright core + wider fainter halo.
        for (int b = 2; b >= 1; b--)
        {
            // The outer band (b=2) has a radius equal to glowWidth and the inner band half of it,
            // so the default 8 gives 8 and 4.
            float r = glowWidth * b * 0.5f;
            float alphaScale = b == 2 ? 0.28f : 0.55f;
            for (int i = 0; i < glowSamples; i++)
            {
                float angle = 2f * Mathf.PI * i / glowSamples;
                Vector2 off = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * r;
                Color col = glowColor;
                col.a *= alphaScale;
                Append(src, n, off, col, dst);
            }
        }
    }

    static void Append(List<UIVertex> src, int n, Vector2 offset, Color color, List<UIVertex> dst)
    {
        for (int i = 0; i < n; i++)
        {
            // UIVertex is a struct, so these edits touch a copy and leave the source list
            // unchanged.
            UIVertex v = src[i];
            v.position.x += offset.x;
            v.position.y += offset.y;
            v.color = color;
            dst.Add(v);
        }
    }

    public void Refresh()
    {
        graphic.SetAllDirty();
    }

    /// <summary>
    /// Loops until the caller stops the coroutine, swinging glowColor's alpha between minAlpha and
    /// maxAlpha with a period of 2π/speed, about 2.1 seconds at speed 3.
    /// </summary>
    public IEnumerator PulseGlow(float speed = 3f, float minAlpha = 0.3f, float maxAlpha = 1f)
    {
        float t = 0f;
        while (true)
        {
            t += Time.deltaTime;
            Color col = glowColor;
            col.a = Mathf.Lerp(minAlpha, maxAlpha, (Mathf.Sin(t * speed) + 1f) * 0.5f);
            glowColor = col;
            graphic.SetAllDirty();
            yield return null;
        }
    }

}
