// Stand-in for the on-screen joystick (Joystick Pack-style UI control): Horizontal/Vertical in -1..1 follow pointer
// drags relative to the centre of its background rect, scaled by its radius; released, they return to zero.
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Input is the pointer's offset from the background centre over half its size, clamped to length
/// 1, and zero within deadZone or after release; unlike the package, this stub has no single-axis
/// or snap options.
/// </summary>
public class Joystick : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    [SerializeField] float handleRange = 1f;
    [SerializeField] float deadZone = 0f;
    [SerializeField] protected RectTransform background;
    [SerializeField] RectTransform handle;

    Vector2 m_Input = Vector2.zero;

    public float Horizontal => m_Input.x;
    public float Vertical => m_Input.y;

    public virtual void OnPointerDown(PointerEventData eventData) => OnDrag(eventData);

    public void OnDrag(PointerEventData eventData)
    {
        RectTransform area = background != null ? background : transform as RectTransform;
        if (area == null) return;
        if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(area, eventData.position, eventData.pressEventCamera, out Vector2 local)) return;
        Rect r = area.rect;
        Vector2 radius = r.size * 0.5f;
        if (radius.x <= 0f || radius.y <= 0f) return;
        Vector2 d = local - r.center;
        Vector2 input = new Vector2(d.x / radius.x, d.y / radius.y);
        float m = input.magnitude;
        m_Input = m <= deadZone ? Vector2.zero : (m > 1f ? input / m : input);
        if (handle != null) handle.anchoredPosition = new Vector2(m_Input.x * radius.x, m_Input.y * radius.y) * handleRange;
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
        m_Input = Vector2.zero;
        if (handle != null) handle.anchoredPosition = Vector2.zero;
    }
}
