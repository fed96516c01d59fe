/*
 * Serializable record of a character's appearance choices plus a list of equipped item ids, which
 * SetEquip keeps to one entry per group. The stat methods read item data from ItemInfo: hit points
 * from shield groups, damage from the weapon, and block from the first item that has one.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class CharacterSetupInfo {

	public PsychoticLab.Gender gender;

    public PsychoticLab.SkinColor skinColor;

    public PsychoticLab.Elements elements;

    public PsychoticLab.FacialHair facialHair;


    public PsychoticLab.HeadCovering headCovering;


    public int facialHairType;

    public int headType;

    /// <summary>
    /// Fields defaulting to -1 start empty; the two-element arrays hold two slots each.
    /// </summary>
    public int headCoveringType = -1;

    public int eyebrowType;

    public int hairType;

    public int[] armUpper = new int[2];

    public int[] armLower = new int[2];

    public int[] hand = new int[2];

    public int[] leg = new int[2];

    public int torso;

    public int chest = -1;

    public int back = -1;

    public int[] shoulder = new int[2] { -1, -1 };

    public int[] elbow = new int[2] { -1, -1 };

    public int hipsAttachment = -1;

    public int hips;

    public int[] knee = new int[2] { -1, -1 };

    public int hairColor;

    public int primaryColor;

    public int secondaryColor;

    public int metalPrimaryColor;

    public int metalSecondaryColor;

    public int leatherPrimaryColor;

    public int leatherSecondaryColor;

    public int bodyArtColor;

    public float bodyArtAmount = 1f;
    public List<ItemId> equip = new List<ItemId>();
    /// <summary>
    /// Removes any entry of the same group, then adds itemId and returns false. When
    /// isAbilityDelete is set and that exact item is already equipped, it is removed instead, true
    /// is returned, and the group is left empty.
    /// </summary>
    public bool SetEquip(ItemId itemId, bool isAbilityDelete)
    {
        for(int i=0;i< equip.Count; i++)
        {
            if (equip[i].group == itemId.group)
            {
                if (isAbilityDelete && equip[i].index == itemId.index)
                {
                    equip.RemoveAt(i);
                    Debug.Log("delete item");
                    return true;
                }
                else
                    equip.RemoveAt(i);
            }
        }
        equip.Add(itemId);
        return false;
    }
    public ItemId GetWeapon()
    {
        return equip.Find(f => f.group == "weapon");
    }
    public int GetHP()
    {
        // Base of 5, plus 5 per level for each shield item: a level 2 item in a group with
        // offsetLevel 1 adds 15, for 20 in total.
        int hp = 5;
        foreach(var id in equip)
        {
            var gr = ItemInfo.instance.groups.Find(f => f.id == id.group);
            if(gr.isShield)
            {
                var item = ItemInfo.instance.GetItem(id);
                hp += (item.level+gr.offsetLevel)*5;
            }
        }
        return hp;
    }
    public int GetDamage()
    {
        var weapon = GetWeapon();
        // No weapon equipped gives zero damage.
        if (weapon == null)
            return 0;
        return ItemInfo.instance.GetItem(weapon).damage;
    }
    public float GetBlock()
    {
        foreach(var id in equip)
        {
            var item = ItemInfo.instance.GetItem(id);
            if(item.block>0)
            {
                return item.block;
            }
        }
        // Falls back to 0.5 when no equipped item has a positive block.
        return 0.5f;
    }
}
