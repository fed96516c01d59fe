using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fixed pool of render cameras, handed out by index. The last instance to run Awake becomes the
/// static instance.
/// </summary>
public class UIRenderManager : MonoBehaviour
{
    public static UIRenderManager instance;
    public List<UIRenderIcon> renders;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        foreach (UIRenderIcon render in renders)
        {
            render.gameObject.SetActive(false);
            render.isOn = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void HideRender(int idx)
    {
        // No bounds check is done, so idx must be a camera index returned by ShowRenders.
        if(renders[idx] != null)
        {
            renders[idx].gameObject.SetActive(false);
            renders[idx].isOn = false;
        }
    }

    public int ShowRenders(out UIRenderIcon renderIcon)
    {
        // Returns the first free camera. The pool never grows, so it needs as many entries as
        // there can be visible cells at once.
        for (int i = 0; i < renders.Count; i++)
        {
            if(!renders[i].isOn)
            {
                renders[i].gameObject.SetActive(true);
                renderIcon = renders[i];
                renders[i].isOn = true;
                return i;
            }
        }
        renderIcon = null;
        Debug.LogError("No find render camera");
        // When the pool is full this returns -1, which is no camera's index.
        return -1;
    }
}
