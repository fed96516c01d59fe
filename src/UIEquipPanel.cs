/*
 * Builds an equipment menu: one button per item group from ItemInfo and, for the selected group, a
 * level-sorted list of its visible items. Choosing an item that is not bought checks the saved
 * money against its price and passes it to MenuScene's purchase confirmation. Choosing an owned
 * item equips it on characterSetup or clears that group's equipment, removes conflicting
 * equipment, saves the character info to PlayerPrefs and refreshes the shown HP and damage.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIEquipPanel : MonoBehaviour
{
    public CharacterSetup characterSetup;

    public GameObject prefabGroup;
    public Transform rootGroup;

    public GameObject prefabItem;
    public Transform rootItem;
    public RectTransform scrollItems;

    private List<UIItemGroup> groups = new List<UIItemGroup>();
    void Start()
    {
        // Templates are hidden so only the instantiated copies appear; each copy is activated
        // after it is set up.
        prefabGroup.SetActive(false);
        prefabItem.SetActive(false);
        Init();
    }

    private void Init()
    {
        foreach(var gr in ItemInfo.instance.groups)
        {
            var obj = Instantiate(prefabGroup);
            obj.transform.SetParent(rootGroup, false);
            
            var item = obj.GetComponent<UIItemGroup>();
            item.Init(gr, this);
            groups.Add(item);
        
            obj.SetActive(true);
        }
    }

    void Update()
    {
        
    }

    public void OnSelectGroup(ItemInfoGroup gr)
    {
        foreach(var g in groups)
        {
            // Only the group whose id matches is selected; every other group is deselected.
            g.Select(g.GetGroupId() == gr.id);
        }

        InitGroup(gr);
    }

    private List<GameObject> itemList = new List<GameObject>();
    private void InitGroup(ItemInfoGroup gr)
    {
        // Objects from the previously shown group are destroyed first, so switching groups never
        // stacks lists.
        foreach(var c in itemList)
        {
            Destroy(c);
        }
        itemList.Clear();

        // Sorting a copy keeps gr.items in its original order, which OnSelectItem relies on when
        // it uses IndexOf as the item index.
        var list = new List<ItemInfoItem>(gr.items);
        list.Sort(CompareItem);
        foreach (var item in list)
        {
            if (item.isHide)
                continue;
            var obj = Instantiate(prefabItem);
            obj.transform.SetParent(rootItem, false);
            obj.GetComponent<UIItem>().Init(item, this, gr, scrollItems, item.Id());
            itemList.Add(obj);
            obj.SetActive(true);
        }
    }

    /// <summary>
    /// Ascending by level; equal levels return 0, and List.Sort is not stable, so their relative
    /// order may change.
    /// </summary>
    private int CompareItem(ItemInfoItem x, ItemInfoItem y)
    {
        if (x.level > y.level) return 1;
        if (x.level < y.level) return -1;
        return 0;
    }

    public void SelectItem(ItemInfoItem item, ItemInfoGroup gr)
    {
        if (!item.isBuy)
        {
            // The default price rises by 50 per level, e.g. costStart 100, level 3, offsetLevel 0
            // gives 100 + 2*50 = 200; a positive item.cost replaces it.
            var cost = gr.costStart + (item.level + gr.offsetLevel - 1) * 50;
            if (item.cost > 0) cost = item.cost;

            // If there is too little money, the click is ignored, and no money is taken here.
            if (PlayerPrefs.GetInt("money", ItemInfo.instance.defaultMoney) < cost)
                return;
            MenuScene.instance.ShowApplyBuy(cost, item, gr, this);
        }
        else
        {
            OnSelectItem(item, gr);
        }

    }

    public void OnSelectItem(ItemInfoItem item, ItemInfoGroup gr)
    {
        // The index is the position in the unsorted group list, not in the displayed order.
        var itemId = new ItemId(gr.id, gr.items.IndexOf(item));

        var isDelete = characterSetup.info.SetEquip(itemId, gr.isAbilityDelete);

        if (gr.id == "helmet")
        {
            if(isDelete || gr.items.IndexOf(item) > 12)
            {
                characterSetup.info.elements = PsychoticLab.Elements.Yes;
            }
            else
            {
                characterSetup.info.elements = PsychoticLab.Elements.No;
            }
            characterSetup.characterRandomizer.Setup(characterSetup.info, false);
        }

        if (!isDelete)
        {
            // Before equipping, remove whole groups listed by the item and the specific group and
            // index pairs listed by the group.
            foreach (var s in item.connectGroup)
            {
                characterSetup.info.equip.RemoveAll(f => f.group == s);
            }
            
            foreach(var s in gr.connectItems)
            {
                characterSetup.info.equip.RemoveAll(f => f.group == s.group && f.index == s.index);
            }

            characterSetup.ApplyEquip(item, gr);
        }
        else
        {
            characterSetup.ClearEquip(gr);
        }
        
        // Saved after every change so the equipment persists between sessions.
        PlayerPrefs.SetString("unit_info1", JsonUtility.ToJson(characterSetup.info));

        Debug.Log("Equip = " + JsonUtility.ToJson(characterSetup.info, true));

        MenuScene.instance.UpdateParam(characterSetup.info.GetHP(), characterSetup.info.GetDamage());
    }
}
