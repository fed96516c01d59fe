using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Touch stick: direction is the drag from the press point, each axis -1..1 at radius pixels.
/// </summary>
public class FP_Joystick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    public float radius = 100f;
    public Vector2 direction;
    private Vector2 startPos;

    public void OnPointerDown(PointerEventData eventData)
    {
        startPos = eventData.position;
        direction = Vector2.zero;
    }

    public void OnDrag(PointerEventData eventData)
    {
        Vector2 d = eventData.position - startPos;
        direction = new Vector2(Mathf.Clamp(d.x / radius, -1f, 1f), Mathf.Clamp(d.y / radius, -1f, 1f));
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        direction = Vector2.zero;
    }
}
