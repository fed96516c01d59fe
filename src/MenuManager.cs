/*
 * Drives the in-game HUD: health bar, damage readouts, team scores, respawn timer, pop-up
 * messages, floating health bars and the win and statistics panels. Other scripts call its public
 * methods through the static instance. Update polls GameScores and GameManager each frame and runs
 * two timers: one hides the enemy-damage number and the other fades the damage panel. Awake hides
 * the prefabs, so only the clones made by AddTextMsg and CreateGameHP are shown.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Photon.Pun;
using UnityEngine.EventSystems;

public class MenuManager : MonoBehaviour
{
    public static MenuManager instance;

    public Image imageHP;
    public Text textDmg;

    public GameObject panelWin;

    public Text textDamage;
    /// <summary>
    /// Seconds left before the damage number is hidden; zero or below means it is already hidden.
    /// </summary>
    private float timeDamage;
    public Text textScore1, textScore2;
    public Text timeText;

    public GameObject prefabTextMsg;
    public Transform rootMessages;

    public GameObject prefabGameHP;
    public Transform rootGameHP;

    public Camera mainCamera;

    public Image panelDamage;
    private bool isDamage;
    /// <summary>
    /// Runs from 0 to 2 while the damage panel flashes.
    /// </summary>
    private float damageTime;

    public GameObject panelStatistic;
    public Text textRegion;
    public Sprite[] spriteHP;

    private void Awake()
    {
        instance = this;
        textDamage.gameObject.SetActive(false);
        prefabTextMsg.SetActive(false);
        prefabGameHP.SetActive(false);
        panelDamage.gameObject.SetActive(false);
    }

    void Start()
    {
    }

    void Update()
    {
        if(timeDamage > 0)
        {
            timeDamage -= Time.deltaTime;
            if(timeDamage <= 0)
            {
                textDamage.gameObject.SetActive(false);
            }
        }
        textScore1.text = GameScores.instance.score1.ToString();
        textScore2.text = GameScores.instance.score2.ToString();
        // The text is written only while the timer is above zero, so afterwards it keeps its last
        // value.
        if(GameManager.instance.timeRespawn > 0)
        {
            var time = Mathf.RoundToInt(GameManager.instance.timeRespawn);
            timeText.text = "Respawn time: " + time;
        }
        if (isDamage)
        {
            damageTime += Time.deltaTime;
            if (damageTime >= 2)
            {
                damageTime = 2;
            }
            // PingPong over 0..1 rises to 1 at one second and falls back to 0 at two. Doubled and
            // clamped, the alpha is full from 0.5 s to 1.5 s; at 0.25 s or 1.75 s it is 0.5.
            float alpha = Mathf.PingPong(damageTime, 1);
            panelDamage.color = new Color(1, 1, 1, Mathf.Clamp01(alpha * 2));
            if (damageTime >= 2)
            {
                isDamage = false;
                panelDamage.gameObject.SetActive(false);
            }
        }

        // The P key plays the damage flash.
        if (Input.GetKeyDown(KeyCode.P))
        {
            ShowDamage(0, false);
        }
    }

    public void UpdateHP(int hp, int maxHP)
    {
       // Fraction of health: 30 of 120 gives 0.25. Multiplying by 1.0f first keeps this from being
       // integer division.
       imageHP.fillAmount = 1.0f * hp / maxHP;
    }

    public void UpdateDmg(int dmg)
    {
        textDmg.text = "DMG: " + dmg;
    }

    public void ShowWin(bool isWin)
    {
        panelWin.GetComponent<PanelWin>().Init(isWin);
        panelWin.SetActive(true);

        // The reward is given after the panel shows, with the same win flag.
        GameManager.instance.Reward(isWin);
    }

    public void OnMainMenu()
    {
        // Leaves the Photon session before loading the menu scene.
        PhotonNetwork.Disconnect();
        SceneManager.LoadScene("menu");
    }

    public void ShowDamage(int damage, bool isEnemy)
    {
        if (isEnemy)
        {
            textDamage.gameObject.SetActive(true);
            textDamage.text = isEnemy ? damage.ToString() : "-" + damage;
            textDamage.color = isEnemy ? Color.yellow : Color.red;
            timeDamage = 2;
        }
        else
        {

            // Restarts the flash from transparent, even if one is already running.
            damageTime = 0;
            panelDamage.color = new Color(1, 1, 1, 0);
            panelDamage.gameObject.SetActive(true);
            isDamage = true;
        }

    }

    public void AddTextMsg(string text)
    {
        var obj = Instantiate(prefabTextMsg);
        obj.transform.SetParent(rootMessages, false);
        obj.GetComponent<Text>().text = text;
        obj.SetActive(true);
    }

    /// <summary>
    /// The clone follows target through UIGameHP and is returned so the caller can keep it.
    /// </summary>
    public UIGameHP CreateGameHP(Transform target, Color color)
    {
        var obj = Instantiate(prefabGameHP);
        obj.transform.SetParent(rootGameHP, false);

        obj.GetComponent<UIGameHP>().target = target;
        obj.GetComponent<UIGameHP>().image.color = color;
        obj.SetActive(true);

        return obj.GetComponent<UIGameHP>();
    }

    public void OnStatistic()
    {
        panelStatistic.GetComponent<UIPanelStatistic>().Init();
        panelStatistic.SetActive(true);
    }

    public void InitGroup(bool isBlue)
    {
        // Sprite 0 is used for the blue side and sprite 1 for the other.
        imageHP.sprite = spriteHP[isBlue ? 0 : 1];
    }
}
