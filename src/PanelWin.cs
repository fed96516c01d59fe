/*
 * Sets the result panel's title to WIN or LOSE; MenuManager.ShowWin calls Init before showing the
 * panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelWin : MonoBehaviour
{
    public Text textTitle;
    
    void Start()
    {
        
    }

    void Update()
    {
        
    }

    public void Init(bool isWin)
    {
        textTitle.text = isWin ? "WIN" : "LOSE";
    }
}
