/*
 * Keeps the networked list of pickup items, with the master client holding the real list. Any
 * client asks the master by RPC to add an item (DropItem) or remove one (GetItem). The master
 * changes its list and then sends the whole list to each unit's player through UpdateInfoItems.
 * Each receiver destroys its spawned objects and rebuilds them from the arrays in UpdateItems, so
 * the list is replaced rather than patched. Local pickup needs SetPlayer first; the controller's
 * raycast gives the uid of the item in view, with zero meaning none.
 */
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using ExitGames.Client.Photon;
using Photon.Realtime;
using System.Linq;

public class ItemManager : MonoBehaviourPunCallbacks
{
    /// <summary>
    /// Set in Awake, so the last ItemManager to wake is the one every other script reaches.
    /// </summary>
    public static ItemManager instance;
    public PhotonView photonView;

    public List<Transform> testPoint;

    public float itemDistance = 2;

    /// <summary>
    /// On the master this is the real list; on other clients it is rebuilt in full by each
    /// UpdateItems call, and each entry's obj is its spawned scene object.
    /// </summary>
    private List<Item> items = new List<Item>();

    private GameObject player;
    private UnitController controller;

    private void Awake()
    {
        instance = this;
        photonView = GetComponent<PhotonView>();
    }

    void Start()
    {
        
    }

    public void Test()
    {

        if (!PhotonNetwork.IsMasterClient)
            return;

        foreach(var p in testPoint)
        {
            AddItem(new ItemId("weapon", 0), p.position);
        }
    }


    void Update()
    {
    }

    /// <summary>
    /// Returns the smallest positive uid not in use by counting up from 1 and scanning the list
    /// each time; with uids 1, 2 and 4 taken it returns 3. Zero is never handed out, which keeps it
    /// free as the "no item" value from RayCastItem.
    /// </summary>
    private int GetUID()
    {
        var uid = 0;
        do
        {
            uid++;
        }
        while (items.Find(f => f.uid == uid) != null);
        return uid;
    }


    /// <summary>
    /// Called on the master, which owns the list; the new entry has no scene object until the
    /// broadcast makes each receiver rebuild.
    /// </summary>
    private void AddItem(ItemId id, Vector3 pos)
    {
        var item = new Item();
        item.id = id;
        item.pos = pos;
        item.uid = GetUID();
        items.Add(item);

        UpdateItemsAllUsers();
    }

    public void DropItem(string sid, int nid, Vector3 pos)
    {
        // Sent only to the master, so every uid comes from one list and two drops cannot get the
        // same uid.
        photonView.RPC("CreateItem", PhotonNetwork.MasterClient, sid, nid, pos);
    }

    [PunRPC]
    void CreateItem(string sid, int nid, Vector3 pos)
    {
        AddItem(new ItemId(sid, nid), pos);
    }

    private void UpdateItemsAllUsers()
    {
        foreach(var u in UnitManager.instance.units)
        {
            var p = u.GetPlayer();
            UpdateInfoItems(p);
        }
    }

    public void UpdateInfoItems(Player targetPlayer)
    {
        // The master holds the real list and sends it even when empty, so that the last item taken
        // goes on every client too; another client's empty list may just not be filled yet.
        if (items.Count > 0 || PhotonNetwork.IsMasterClient)
        {
            // The items travel as four parallel arrays of equal length indexed alike, and
            // UpdateItems zips them back together by index.
            List<Vector3> pos = new List<Vector3>();
            List<string> sids = new List<string>();
            List<int> nids = new List<int>();
            List<int> uids = new List<int>();
            for (int i = 0; i < items.Count; i++)
            {
                pos.Add(items[i].pos);
                sids.Add(items[i].id.group);
                nids.Add(items[i].id.index);
                uids.Add(items[i].uid);
            }
            photonView.RPC("UpdateItems", targetPlayer, pos.ToArray(), sids.ToArray(), nids.ToArray(), uids.ToArray());
        }
    }

    [PunRPC]
    void UpdateItems(Vector3[] pos, string[] sid, int[] nid, int[] uid)
    {
        // Every current scene object is destroyed before the rebuild, so a removed item vanishes
        // here and a kept one is spawned anew.
        ClearItems();

        for(int i = 0; i < pos.Length; i++)
        {
            var item = new Item();
            item.id = new ItemId(sid[i], nid[i]);
            item.pos = pos[i];
            item.uid = uid[i];


            // The model comes from the first id of the item's info entry. The object is laid on
            // its side (90° about z) and given a trigger box collider and a MapItem holding the
            // uid.
            var itemInfo = ItemInfo.instance.GetItem(item.id);

            var prefab = HeroPartsLibrary.instance.GetPrefab(itemInfo.GetFirstId(), false);
            var obj = Instantiate(prefab, pos[i], Quaternion.identity);
            obj.tag = "item";
            obj.transform.localScale = Vector3.one;
            obj.transform.rotation = Quaternion.Euler(0, 0, 90);
            obj.AddComponent<BoxCollider>().isTrigger = true;
            obj.AddComponent<MapItem>().id = item.uid;

            item.obj = obj;

            items.Add(item);
        }
    }

    private void ClearItems()
    {
        for(int i = 0; i < items.Count; i++)
        {
            Debug.Log("Destroy item " + items[i].uid);
            Destroy(items[i].obj);
        }
        items.Clear();
    }

    /// <summary>
    /// Only asks the master to remove the item; the local list changes when the master's broadcast
    /// arrives.
    /// </summary>
    public void GetItem(int uid)
    {
        Debug.Log("Get item " + uid);
        photonView.RPC("DeleteItem", PhotonNetwork.MasterClient, uid);
    }

    /// <summary>
    /// Runs on the master. An unknown uid, such as a second request for an item already taken, is
    /// logged and ignored, so only the first request removes it.
    /// </summary>
    [PunRPC]
    void DeleteItem(int uid)
    {
        Debug.Log("Delete item " + uid);
        var item = items.Find(f => f.uid == uid);
        if (item == null)
        {
            Debug.Log("No find delete item " + uid);
            return;
        }
        Destroy(item.obj);
        items.Remove(item);

        UpdateItemsAllUsers();
    }


    /// <summary>
    /// Returns the item under the player's raycast and at once asks the master to remove it, so a
    /// call both reads and claims the item. The returned entry is this client's copy and is null if
    /// the uid is not in the local list.
    /// </summary>
    public Item GetNearItem()
    {
        if (player == null)
            return null;

        var uid = controller.RayCastItem();
        if (uid == 0)
            return null;

        var item = items.Find(f => f.uid == uid);
        GetItem(uid);

        return item;
    }

    /// <summary>
    /// Uses the same raycast as GetNearItem without the removal request; UIButtonGetItem polls it
    /// every frame.
    /// </summary>
    public bool IsNearItem()
    {
        if (player == null)
            return false;

        var uid = controller.RayCastItem();
        if (uid == 0)
            return false;

        return true;
    }

    /// <summary>
    /// Until this runs, the near-item checks return null or false.
    /// </summary>
    public void SetPlayer(GameObject player)
    {
        this.player = player;
        controller = player.GetComponent<UnitController>();
    }

    /// <summary>
    /// Tells every unit's player that the given player equips the item, sending only the id group
    /// and index; each receiver finds that player by UserId in EquipPlayer.
    /// </summary>
    public void EquipItem(Item item, Player player)
    {
        foreach (var u in UnitManager.instance.units)
        {
            var p = u.GetPlayer();
            photonView.RPC("EquipPlayer", p, item.id.group, item.id.index, player.UserId);
        }
    }

    [PunRPC]
    void EquipPlayer(string groupId, int indexId, string userId)
    {
        // A userId with no matching unit is logged as an error and skipped.
        var player = UnitManager.instance.units.Find(f => f.GetPlayer().UserId == userId);
        if(player == null)
        {
            Debug.LogError("No find player " + userId);
            return;
        }
        player.EquipItem(new Item() { id = new ItemId(groupId, indexId)});
    }
}
