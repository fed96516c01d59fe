/*
 * Shows and hides equipment meshes on a character model by toggling child objects named in item
 * data, and fires animator triggers. ApplyAllEquip clears every group, switches the male or female
 * hand objects, then applies each equipped item. ApplyEquip first hides its own group, its linked
 * groups and its group's linked items, so only the chosen item's elements stay visible. Once the
 * linked UnitControllerNet reports it is initialized, the idle animation is requested once.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraUnitController : MonoBehaviour {

    public List<GameObject> handMale, handFemale;
    private Animator animator;
    UnitControllerNet unitControllerNet;
    private bool isInit;
	void Start () {
        animator = GetComponent<Animator>();

    }
	
	void Update () {
	    // Init must run before the first Update, since unitControllerNet is dereferenced here;
	    // isInit keeps SetIdleAnim to a single call.
	    if(!isInit && unitControllerNet.isInit)
        {
            isInit = true;
            unitControllerNet.SetIdleAnim();
        }
	}
    public void Init(UnitControllerNet unitControllerNet)
    {
        this.unitControllerNet = unitControllerNet;
    }
    public void Play(string anim)
    {
        animator.SetTrigger(anim);
    }

    public void ShowElement(bool isShow, string id)
    {
        // Searches the direct children of every transform in the hierarchy, so a name can match at
        // any depth and every match is toggled; each match is also moved to layer 11.
        foreach(var item in gameObject.GetComponentsInChildren<Transform>())
        {
            var t = item.Find(id);
            if (t != null)
            {
                t.gameObject.layer = 11;
                t.gameObject.SetActive(isShow);
            }
        }
    }
    public void ApplyAllEquip(CharacterSetupInfo info)
    {
        foreach (var gr in ItemInfo.instance.groups)
        {
            ClearEquip(gr);
        }
        bool isMale = info.gender == PsychoticLab.Gender.Male;
        foreach(var item in handFemale)
        {
            
            item.SetActive(!isMale);
        }
        foreach (var item in handMale)
        {

            item.SetActive(isMale);
        }
        foreach (var id in info.equip)
        {
            // The group must exist in ItemInfo and the stored index must be within its items.
            var gr = ItemInfo.instance.groups.Find(f => f.id == id.group);
            ApplyEquip(gr.items[id.index], gr, info.gender == PsychoticLab.Gender.Male);
        }
    }
    public void ApplyEquip(ItemInfoItem item, ItemInfoGroup gr, bool isMale)
    {
        // Hiding before showing makes a new item replace the previous one in the same group.
        ClearEquip(gr);
        foreach(var id in item.connectGroup)
        {
            ClearEquip(ItemInfo.instance.groups.Find(f => f.id == id));
        }
        foreach (var connectItemId in gr.connectItems)
        {
            var connectItem = ItemInfo.instance.GetItem(connectItemId);
            ClearItem(connectItem);
        }
        foreach (var elem in item.items)
        {
            ShowElement(true, elem);
        }
        if (isMale)
        {
            foreach (var elem in item.itemsMale)
            {
                ShowElement(true, elem);
            }
        }
        else
        {
            foreach (var elem in item.itemsFemale)
            {
                ShowElement(true, elem);
            }
        }
        // Weapons start their first idle animation trigger, so idleAnim needs at least one entry.
        if (gr.id == "weapon")
        {
            Play(item.idleAnim[0]);
        }
    }
    public void ClearEquip(ItemInfoGroup gr)
    {
        foreach (var item in gr.items)
        {
            ClearItem(item);
        }
    }

    /// <summary>
    /// Hides the shared, male and female elements together, so it works whatever gender the item
    /// was shown for.
    /// </summary>
    void ClearItem(ItemInfoItem it)
    {
        foreach (var elem in it.items)
        {
            ShowElement(false, elem);
        }
        foreach (var elem in it.itemsMale)
        {
            ShowElement(false, elem);
        }
        foreach (var elem in it.itemsFemale)
        {
            ShowElement(false, elem);
        }
    }
}
