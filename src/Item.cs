/*
 * Plain record that ties a unique id and a position to an item and its object.
 */
using UnityEngine;

public class Item
{
    public int uid;
    public Vector3 pos;
    public ItemId id;
    public GameObject obj;
}
