/*
 * Shows one shop item as a cell in a scrolling list, with a 3D preview drawn by a pooled render
 * camera. Init fills the labels: index, price or purchased mark, and one stat line. Each frame
 * Update checks whether the cell overlaps the list viewport. While it does, the cell holds a
 * camera from UIRenderManager and displays that camera's texture. It gives the camera back when it
 * scrolls out of view or is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIItem : MonoBehaviour
{
    public RawImage image;
    public Text textCount;
    public Text textCost;
    public Text textParam;
    ItemInfoItem item;
    UIEquipPanel panel;
    ItemInfoGroup gr;
    RectTransform rootRect;
    RectTransform rectTransform;
    bool isRender;
    int idxRender;
    public GameObject iconMoney;
    public GameObject textPurchased;

    void Start()
    {
        rectTransform = GetComponent<RectTransform>();
    }

    void Update()
    {
        // Both rects are in world space. Overlapping the viewport counts as visible, so only
        // visible cells hold one of the limited cameras.
        if(GetWorldRect(rootRect, rootRect.lossyScale).Overlaps(GetWorldRect(rectTransform, rectTransform.lossyScale)))
        {
            if(!isRender)
            {
                UIRenderIcon renderIcon;
                // If the pool is empty, renderIcon is null: the cell holds no camera and asks again
                // on the next frame.
                idxRender = UIRenderManager.instance.ShowRenders(out renderIcon);
                if(renderIcon == null)
                {
                    return;
                }
                isRender = true;
                // Any group id other than "weapon" or "shield" passes true as the second argument
                // of GetPrefab.
                bool isClothes = gr.id != "weapon" && gr.id != "shield";
                // gr.cameraPos picks the mount inside the render camera: 0, 1, or any other value
                // for the third. gr.cameraAngle rotates the spawned model.
                renderIcon.Init(HeroPartsLibrary.instance.GetPrefab(item.GetFirstId(), isClothes), gr.cameraPos, gr.cameraAngle);
                image.texture = renderIcon.GetComponent<Camera>().targetTexture;
            }
        }
        else
        {
            if(isRender)
            {
                isRender = false;
                // Once the cell scrolls out of view, the camera goes back to the pool so another
                // visible cell can take it.
                UIRenderManager.instance.HideRender(idxRender);
            }
        }
    }

    private void OnDestroy()
    {
        if(isRender)
        {
            // Without this, a cell destroyed while visible would leave its camera marked in use.
            isRender = false;
            UIRenderManager.instance.HideRender(idxRender);
        }
    }

    /// <summary>
    /// Init must run before the first Update, which reads rootRect and gr. Clearing isRender makes
    /// the next visible frame fetch a camera.
    /// </summary>
    public void Init(ItemInfoItem item, UIEquipPanel panel, ItemInfoGroup gr, RectTransform rootRect, int index)
    {
        this.item = item;
        this.panel = panel;
        this.gr = gr;
        this.rootRect = rootRect;
        isRender = false;
        textCount.text = index.ToString();
        iconMoney.SetActive(!item.isBuy);
        textPurchased.SetActive(item.isBuy);
        textCost.gameObject.SetActive(!item.isBuy);
        if(!item.isBuy)
        {
            if (item.cost == 0)
            {
                // A cost of 0 means the price is derived. For example, costStart 100, level 2 and
                // offsetLevel 1 give 100 + (2+1-1)*50 = 200.
                textCost.text = (gr.costStart + (item.level + gr.offsetLevel - 1) * 50).ToString();
            }
            else
            {
                textCost.text = item.cost.ToString();
            }
        }
        // Only one stat shows. Weapons show damage. Shield groups show HP, for example level 3
        // with offsetLevel 1 gives 20. Others show block as a whole percent, 0.25 giving "SH:
        // 25%", or nothing when block is 0.
        if(gr.id == "weapon")
        {
            textParam.text = "DM: "+ item.damage;
        }
        else if (gr.isShield)
        {
            textParam.text = "HP: " + (item.level + gr.offsetLevel) * 5;
        }
        else if (item.block > 0)
        {
            textParam.text = "SH: " + Mathf.FloorToInt(item.block * 100) + "%";
        }
        else
        {
            textParam.text = string.Empty;
        }
    }
    public void OnClick()
    {
        panel.SelectItem(item, gr);
    }

    public static Rect GetWorldRect(RectTransform rt, Vector2 scale)
    {
        var corners = new Vector3[4];
        rt.GetWorldCorners(corners);
        // GetWorldCorners puts the bottom-left corner first. The size is the local rect size times
        // the given scale.
        var bottomLeft = corners[0];

        return new Rect(bottomLeft, new Vector2(scale.x * rt.rect.size.x, scale.y * rt.rect.size.y));
    }
}
