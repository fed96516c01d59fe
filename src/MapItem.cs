/*
 * Marks a spawned pickup with the uid that ItemManager assigned to it.
 */
using UnityEngine;

public class MapItem : MonoBehaviour
{
    public int id;
}
