/*
 * A group tab that shows the group id, forwards clicks to UIEquipPanel.OnSelectGroup, and marks
 * itself selected by swapping sprites.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIItemGroup : MonoBehaviour
{
    public Text text;
    ItemInfoGroup group;
    UIEquipPanel panel;
    public Image image;
    public Sprite[] sprites;

    void Start()
    {
        
    }

    void Update()
    {
        
    }

    public void Init(ItemInfoGroup group, UIEquipPanel panel)
    {
        this.group = group;
        this.panel = panel;
        text.text = group.id;
    }

    public void OnClick()
    {
        panel.OnSelectGroup(group);
    }

    public void Select(bool isSelect)
    {
        // sprites needs at least two entries: index 1 when selected, index 0 otherwise.
        image.sprite = isSelect ? sprites[1] : sprites[0];
    }

    public string GetGroupId()
    {
        return group.id;
    }
}
