/*
 * Hides its own GameObject as soon as the component wakes.
 */
using UnityEngine;

public class IOSEnable : MonoBehaviour
{
    void Awake()
    {
        gameObject.SetActive(false);
    }

}
