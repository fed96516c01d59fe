using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Touch button: isPressed while held; GetClick is true once per press.
/// </summary>
public class FP_Button : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public bool isPressed;
    private bool isClicked;

    public void OnPointerDown(PointerEventData eventData)
    {
        isPressed = true;
        isClicked = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        isPressed = false;
    }

    public bool GetClick()
    {
        bool click = isClicked;
        isClicked = false;
        return click;
    }
}
