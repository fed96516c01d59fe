using UnityEngine;

/// <summary>
/// Специально для оружия дальнего боя, необходимо для анимации отдачи
/// </summary>
public class WeaponRange : MonoBehaviour
{
    public GameObject shell;

    private void Start()
    {
        
    }

    private void Update()
    {
    }

    public void OnEnable()
    {
        // The shell is shown exactly while this component is enabled.
        shell.SetActive(true);
    }


    public void OnDisable()
    {
        shell.SetActive(false);
    }
}
