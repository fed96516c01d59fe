/*
 * One appearance choice in the character-creation list, such as a head or hair style. Like the
 * shop cell, it holds a pooled render camera only while it overlaps the list viewport. It spawns
 * the part named prefabName to preview it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIItemSkin : MonoBehaviour
{
    public RawImage image;
    UIPanelSkin panel;
    int groupIndex;
    int index;
    string prefabName;
    RectTransform rootRect;
    RectTransform rectTransform;
    bool isRender;
    int idxRender;

    void Start()
    {
        rectTransform = GetComponent<RectTransform>();
    }

    void Update()
    {
        // Both rects come from GetWorldRect in world space, so lists at any scale compare
        // correctly.
        if (GetWorldRect(rootRect, rootRect.lossyScale).Overlaps(GetWorldRect(rectTransform, rectTransform.lossyScale)))
        {
            if (!isRender)
            {
                UIRenderIcon renderIcon;
                // If the pool is exhausted, renderIcon comes back null: the cell holds no camera and
                // asks again on the next frame.
                idxRender = UIRenderManager.instance.ShowRenders(out renderIcon);
                if (renderIcon == null)
                {
                    return;
                }
                isRender = true;
                // Skins always use the second camera mount (1) with no rotation, and pass true as
                // GetPrefab's second argument.
                renderIcon.Init(HeroPartsLibrary.instance.GetPrefab(prefabName, true), 1, Vector3.zero);
                image.texture = renderIcon.GetComponent<Camera>().targetTexture;
            }
        }
        else
        {
            if (isRender)
            {
                isRender = false;
                // Once the cell leaves the viewport, the camera goes back to the pool.
                UIRenderManager.instance.HideRender(idxRender);
            }
        }
    }

    private void OnDestroy()
    {
        if (isRender)
        {
            isRender = false;
            // Without this, a cell destroyed while visible, for example when UIPanelSkin rebuilds
            // its list, would keep its camera marked in use.
            UIRenderManager.instance.HideRender(idxRender);
        }
    }

    /// <summary>
    /// Init must run before the first Update, which reads rootRect. groupIndex and index are passed
    /// back unchanged to UIPanelSkin.SelectItem on click.
    /// </summary>
    public void Init(UIPanelSkin panel, RectTransform rootRect, int groupIndex, int index, string prefabName)
    {
        this.panel = panel;
        this.rootRect = rootRect;
        this.groupIndex = groupIndex;
        this.index = index;
        this.prefabName = prefabName;
        isRender = false;
    }

    public void OnClick()
    {
        panel.SelectItem(groupIndex, index);
    }

    public static Rect GetWorldRect(RectTransform rt, Vector2 scale)
    {
        var corners = new Vector3[4];
        rt.GetWorldCorners(corners);
        var bottomLeft = corners[0];

        return new Rect(bottomLeft, new Vector2(scale.x * rt.rect.size.x, scale.y * rt.rect.size.y));
    }
}
