using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Touch area for looking: sums the drag deltas until GetDelta takes them.
/// </summary>
public class FP_Lookpad : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    public bool isPressed;
    private Vector2 delta;

    public void OnPointerDown(PointerEventData eventData)
    {
        isPressed = true;
    }

    public void OnDrag(PointerEventData eventData)
    {
        delta += eventData.delta;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        isPressed = false;
    }

    public Vector2 GetDelta()
    {
        Vector2 d = delta;
        delta = Vector2.zero;
        return d;
    }
}
