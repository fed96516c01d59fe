/*
 * Confirms a purchase. Init stores the price and item, and OnBuy charges the saved money, records
 * the purchase, and refreshes the equip panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPanelBuy : MonoBehaviour
{
    int cost;
    ItemInfoItem item;
    ItemInfoGroup gr;
    UIEquipPanel panel;

    void Start()
    {
        
    }

    void Update()
    {
        
    }

    public void Init(int cost, ItemInfoItem item, ItemInfoGroup gr, UIEquipPanel panel)
    {
        this.cost = cost;
        this.item = item;
        this.gr = gr;
        this.panel = panel;
    }

    public void OnBuy()
    {
        // When no "money" key is saved yet, the balance starts from
        // ItemInfo.instance.defaultMoney.
        int money = PlayerPrefs.GetInt("money", ItemInfo.instance.defaultMoney);
        money -= cost;
        PlayerPrefs.SetInt("money", money);
        // The flag is set in memory and saved under "buy_<group id>_<item id>". It is set before
        // the panel calls below, so whatever they redraw already sees the item as bought.
        item.isBuy = true;
        PlayerPrefs.SetInt("buy_" + gr.id + "_" + item.Id(), 1);
        MenuScene.instance.UpdateMoney();
        panel.OnSelectGroup(gr);
        panel.OnSelectItem(item, gr);
    }
}
