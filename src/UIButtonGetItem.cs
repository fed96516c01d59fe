/*
 * Shows the pickup button only while ItemManager reports an item under the player's raycast,
 * checked every frame; a click only sets isOn.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIButtonGetItem : MonoBehaviour
{
    public GameObject button;
    public bool isOn;

    void Start()
    {
        button.SetActive(false);
    }

    void Update()
    {
        button.SetActive(ItemManager.instance.IsNearItem());
    }

    public void OnClick()
    {
        isOn = true;
    }
}
