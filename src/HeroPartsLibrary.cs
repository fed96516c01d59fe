/*
 * Finds part prefabs by name in a list filled in the inspector, through a static instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class HeroPartsLibrary : MonoBehaviour
{
    public static HeroPartsLibrary instance;

    public List<GameObject> allObjects;

    void Awake()
    {
        instance = this;
    }

    public GameObject GetPrefab(string id, bool isSufux = true)
    {
        // With the suffix on, the id "Helm" matches an object named "Helm_Static"; when nothing
        // matches, null is returned.
        string targetName = isSufux ? id + "_Static" : id;
        return allObjects.Find(f => f.name == targetName);
    }
    
}
