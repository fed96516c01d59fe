/*
 * One pooled preview camera rig. Init replaces any model it holds with a new instance of the
 * prefab, attached to one of three mounts. UIRenderManager sets isOn to mark the rig as in use.
 */
using UnityEngine;

public class UIRenderIcon : MonoBehaviour
{
    public Transform target;
    public Transform target1;
    public Transform target2;
    GameObject item;
    public bool isOn;

    public void Init(GameObject prefab, int cameraPos, Vector3 cameraAngle)
    {
        if(item != null)
        {
            Destroy(item);
        }
        // The model is created at the origin and rotated by cameraAngle in Euler degrees.
        // SetParent with false keeps those values as its local pose under the mount.
        item = Instantiate(prefab, Vector3.zero, Quaternion.Euler(cameraAngle));
        Transform targ;
        if(cameraPos == 0)
        {
            targ = target;
        }
        else if (cameraPos == 1)
        {
            targ = target1;
        }
        else
        {
            targ = target2;
        }
        item.transform.SetParent(targ, false);
        item.SetActive(true);
    }
}
