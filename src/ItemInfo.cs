/*
 * Holds the item catalog as groups of items edited in the inspector, and survives scene loads. On
 * Awake each item gets its list index as its id, and its bought flag is loaded from PlayerPrefs.
 * GetItem turns an ItemId, made of a group id and an index, into its catalog entry.
 */
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]

public class ItemInfoItem
{
    public List<string> connectGroup = new List<string>();
    private int id;
    public int level;
    public int damage;
    public int cost;
    public bool isRange;
    public float block;
    public List<string> idleAnim = new List<string>();
    public List<string> attackAnim = new List<string>();
    public List<string> blockAnim = new List<string>();
    public bool isHide;
    public List<string> items;
    public List<string> itemsMale;
    public List<string> itemsFemale;
    public bool isBuy;
    public string attackSound;

    public string GetFirstId()
    {
        // Shared items are checked first, then male, then female; the first entry found is
        // returned, or an empty string when all three lists are empty.
        if (items.Count>0)
        {
            return items[0];
        }

        if (itemsMale.Count > 0)
        {
            return itemsMale[0];
        }

        if (itemsFemale.Count > 0)
        {
            return itemsFemale[0];
        }

        return string.Empty;
    }

    public int Id()
    {
        return id;
    }

    public void SetId(int id)
    {
        this.id = id;
    }
}

[System.Serializable]
public class ItemInfoGroup
{
    public string id;
    public bool isShield;
    public bool isAbilityDelete = true;
    public int costStart;
    public List<ItemInfoItem> items;
    public List<ItemId> connectItems = new List<ItemId>();
    public int offsetLevel; // for visual poses

    public int cameraPos;
    public Vector3 cameraAngle;
}

[System.Serializable]
public class ItemId
{
    public string group;
    public int index;

    public ItemId()
    {

    }

    public ItemId(string group, int index)
    {
        this.group = group;
        this.index = index;
    }
}

public class ItemInfo : MonoBehaviour
{
    public static ItemInfo instance;
    public List<ItemInfoGroup> groups;

    public int defaultMoney = 100;

    void Awake()
    {
        instance = this;

        foreach(ItemInfoGroup group in groups)
        {
            for (int i = 0; i < group.items.Count; i++)
            {
                group.items[i].SetId(i);
                // A flag already set in the inspector stays set, so saved data can only mark more
                // items as bought.
                if (!group.items[i].isBuy)
                {
                    // For a group "swords" and index 2 the key is buy_swords_2; a missing key
                    // reads as 0, which means not bought.
                    group.items[i].isBuy = (PlayerPrefs.GetInt("buy_" + group.id + "_" + i) == 1);
                }
            }
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        DontDestroyOnLoad(this.gameObject);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public ItemInfoItem GetItem(ItemId itemId)
    {
        // Throws when no group has that id or when the index is out of range.
        return groups.Find(f => f.id == itemId.group).items[itemId.index];
    }
}
