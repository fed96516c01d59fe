/*
 * Slides each listed block toward its target at speed units per second once Unlock is called,
 * either from code or with the L key. When all blocks are within 0.1 of their targets, the
 * component turns itself off.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelBlock : MonoBehaviour
{
    public static LevelBlock instance;

    public List<LevelBlockInfo> items;

    private bool isActive;

    public GameObject[] groupBlock;

    private void Awake()
    {
        instance = this;
    }

    public float speed = 1f;

    void Update()
    {
        if (isActive)
        {
            // Stays false only when every block is within 0.1; disabling the component then stops
            // Update, so both the movement and the L key stop.
            bool action = false;

            for (int i = 0; i < items.Count; i++)
            {
                items[i].block.position = Vector3.MoveTowards(items[i].block.position, items[i].target.position, Time.deltaTime * speed);

                if (Vector3.Distance(items[i].block.position, items[i].target.position) > 0.1f)
                {
                    action = true;
                }
            }

            if (!action)
            {
                enabled = false;
            }
        }

        if (Input.GetKeyDown(KeyCode.L))
        {
            Unlock();
        }
    }

    public void Unlock()
    {
        isActive = true;
    }
}

[System.Serializable]
public class LevelBlockInfo
{
    public Transform block;
    public Transform target;
}
