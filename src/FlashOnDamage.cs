using System.Collections;
using UnityEngine;

/// <summary>
/// Tints every renderer under this object for a moment: red when hit, green when healed. A new
/// flash cuts the running one short, so colours always return to their originals.
/// </summary>
public class FlashOnDamage : MonoBehaviour
{
    public Color DamageColor = Color.red;
    public Color HealColor = Color.green;
    public float FlashDuration = 0.15f;

    private Renderer[] _renderers;
    private Color[] _originalColors;
    private Coroutine _flash;

    public void StartDamageFlash() => StartFlash(DamageColor);

    public void StartHealFlash() => StartFlash(HealColor);

    private void StartFlash(Color color)
    {
        // Coroutines cannot run on an inactive object; there is nothing to see then anyway.
        if (!gameObject.activeInHierarchy) return;
        if (_flash != null)
        {
            StopCoroutine(_flash);
            RestoreColors();
        }
        _flash = StartCoroutine(Flash(color));
    }

    private IEnumerator Flash(Color color)
    {
        _renderers = GetComponentsInChildren<Renderer>();
        _originalColors = new Color[_renderers.Length];
        for (int i = 0; i < _renderers.Length; i++)
        {
            _originalColors[i] = _renderers[i].material.color;
            _renderers[i].material.color = color;
        }

        // Real time, so a hit that pauses the game (game over) still ends its flash.
        yield return new WaitForSecondsRealtime(FlashDuration);
        RestoreColors();
        _flash = null;
    }

    private void RestoreColors()
    {
        if (_renderers == null) return;
        for (int i = 0; i < _renderers.Length; i++)
        {
            if (_renderers[i] != null)
                _renderers[i].material.color = _originalColors[i];
        }
        _renderers = null;
    }

    private void OnDisable()
    {
        // Disabling stops the coroutine, so the colours are put back here instead.
        RestoreColors();
        _flash = null;
    }
}
