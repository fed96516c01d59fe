/*
 * Runs the main menu: spawns the world prefab, shows money from PlayerPrefs and keeps the player
 * name under player_name. It loads the game scene only when the character's HP and damage are both
 * nonzero. When no money is stored, the default from ItemInfo is used.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuScene : MonoBehaviour
{
    public static MenuScene instance;
    public Text textHP;
    public Text textDamage;
    public Text textMoney;
    public GameObject panelBuy;
    public CharacterSetup characterSetup;
    public InputField playerName;
    public string plName;

    public GameObject prefabWorld;

    private void Awake()
    {
        instance = this;

        Instantiate(prefabWorld);
    }
    private void Start()
    {
        Application.targetFrameRate = 60;

        UpdateMoney();

        if (!PlayerPrefs.HasKey("player_name"))
        {
            // A first run gets a name from Player0 to Player999; it is stored only when OnStart
            // passes its checks or the name field changes.
            plName = "Player" + Random.Range(0, 1000);
        }
        else
        {
            plName = PlayerPrefs.GetString("player_name");
        }

        playerName.text = plName;
    }

    void Update()
    {
        // R wipes all PlayerPrefs; C adds 100 money and refreshes the display.
        if(Input.GetKeyDown(KeyCode.R))
        {
            Debug.Log("Delete all");
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
        }

        if (Input.GetKeyDown(KeyCode.C))
        {
            var money = PlayerPrefs.GetInt("money", ItemInfo.instance.defaultMoney);
            money += 100;
            PlayerPrefs.SetInt("money", money);
            UpdateMoney();
        }
    }

    public void OnStart()
    {
        // A zero HP or damage leaves the player in the menu with no message.
        if (characterSetup.info.GetHP() == 0)
        {
            return;
        }
        if (characterSetup.info.GetDamage() == 0)
        {
            return;
        }
        PlayerPrefs.SetString("player_name", plName);
        SceneManager.LoadScene("game");
    }

    public void UpdateParam(int hp, int damage)
    {
        textHP.text = "HP: " + hp;
        textDamage.text = "DMG: " + damage;
    }

    public void UpdateMoney()
    {
        var money = PlayerPrefs.GetInt("money", ItemInfo.instance.defaultMoney);
        textMoney.text = money.ToString();
    }

    public void ShowApplyBuy(int cost, ItemInfoItem item, ItemInfoGroup gr, UIEquipPanel panel)
    {
        panelBuy.GetComponent<UIPanelBuy>().Init(cost, item, gr, panel);
        panelBuy.SetActive(true);
    }

    public void OnPlayerNameChanged(string text)
    {
        plName = playerName.text;
        PlayerPrefs.SetString("player_name", plName);
    }
}
