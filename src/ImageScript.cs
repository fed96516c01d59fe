using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Image slot that PlayFabScript fills: the texture, the texts and the link its button opens.
/// </summary>
public class ImageScript : MonoBehaviour
{
    public RawImage m_image;
    public Button m_button;
    public Text m_titleText;
    public Text m_descriptionText;
    public string m_action;
    private void Awake()
    {
        m_button.onClick.AddListener(OpenActionLink);
    }
    public void OpenActionLink()
    {
        Application.OpenURL(m_action);
    }
    public void InitText(string _title, string _description)
    {
        m_titleText.text = _title;
        m_descriptionText.text = _description;
    }
    /// <summary>
    /// Toggles only the children, as VideoScript does.
    /// </summary>
    public void SetEnable(bool _active)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(_active);
        }
    }
}
