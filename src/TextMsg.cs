/*
 * Destroys the message object five seconds after Start, so pop-up texts expire on their own.
 */
using UnityEngine;

public class TextMsg : MonoBehaviour
{

    void Start()
    {
        Destroy(gameObject, 5);
    }
}
