/*
 * Keeps a UI element over a world-space target by projecting the target's position to screen
 * coordinates every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGameHP : MonoBehaviour
{
    public Transform target;
    public Image image;

    private RectTransform CanvasRect;
    public Canvas canvas;

    private RectTransform rectTransform;

    private void Start()
    {
        CanvasRect = canvas.GetComponent<RectTransform>();

        rectTransform = GetComponent<RectTransform>();
    }

    void Update()
    {
        if(MenuManager.instance.mainCamera != null)
        {
            Vector2 screenPosition = MenuManager.instance.mainCamera.WorldToScreenPoint(target.position);

            // Screen pixels are used directly as anchoredPosition, so placement depends on canvas
            // scaling and anchors.
            rectTransform.anchoredPosition = screenPosition;
        }
    }
}
