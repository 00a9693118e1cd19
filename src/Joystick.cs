using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// On-screen stick. Horizontal and Vertical run from -1 to 1: the pointer's offset from the
/// stick's centre in screen pixels, divided by handle_range and clamped to length 1. Both read 0
/// once the pointer is released.
/// </summary>
public class Joystick : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    [SerializeField] private float handle_range = 100;
    [SerializeField] private AxisOptions axisOptions = AxisOptions.Both;
    // Optional knob image that follows the pointer.
    [SerializeField] private RectTransform handle;

    private Vector2 input = Vector2.zero;

    public float Horizontal { get { return input.x; } }
    public float Vertical { get { return input.y; } }

    public void OnPointerDown(PointerEventData eventData)
    {
        OnDrag(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        Vector2 center = transform.position;
        Vector2 offset = (eventData.position - center) / handle_range;
        if (axisOptions == AxisOptions.Horizontal)
        {
            offset.y = 0;
        }
        else if (axisOptions == AxisOptions.Vertical)
        {
            offset.x = 0;
        }
        if (offset.magnitude > 1)
        {
            offset = offset.normalized;
        }
        input = offset;
        if (handle != null)
        {
            handle.position = center + input * handle_range;
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        input = Vector2.zero;
        if (handle != null)
        {
            handle.position = transform.position;
        }
    }
}
