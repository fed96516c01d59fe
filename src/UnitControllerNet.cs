/*
 * Sets up a networked character from the data it was spawned with: index 0 holds a
 * CharacterSetupInfo JSON string and index 1 the battle group as a string. Start applies the skin
 * and equipment, sets weapon type, HP and damage on the sibling UnitController, labels the unit
 * with its owner's nickname, colours the HP bar by group and creates a separate HP widget through
 * MenuManager. Init must be called before Start runs, or the camera preview gets no equipment and
 * SetIdleAnim does nothing. Each frame, Update compares the team scores against the group of the
 * local player's unit and shows the win or loss screen once.
 */
using Photon.Pun;
using PsychoticLab;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Контроллер для мультиплеера
/// </summary>
public class UnitControllerNet : MonoBehaviour
{
    private CharacterRandomizer characterRandomizer;
    private CharacterSetupInfo info;
    private PhotonView photonView;
    public Image imageHP;
    public Text unitName;
    private int group;
    private CameraUnitController cameraUnitController;
    public bool isInit;
    private UIGameHP gameHp;


    /// <summary>
    /// инициализация компонентов
    /// </summary>
    private void Awake()
    {
        characterRandomizer = GetComponent<CharacterRandomizer>();
        photonView = GetComponent<PhotonView>();
    }

    /// <summary>
    /// Установка визульных настроек(скин)
    /// </summary>
    private void Start()
    {
        // The cast requires a string at index 0; the JSON is parsed into info, which every later
        // step reads.
        string infoJson = (string)photonView.InstantiationData[0];
        info = JsonUtility.FromJson<CharacterSetupInfo>(infoJson);
        Debug.Log("Load info = " + infoJson);
        characterRandomizer.Setup(info, false);
        characterRandomizer.ApplyAllEquip(info);

        // cameraUnitController is set only through Init, so the preview copy is dressed only if
        // Init ran before Start.
        if (cameraUnitController != null)
        {
            cameraUnitController.ApplyAllEquip(info);
        }

        // SetIdleAnim reads info, so it must come after info is parsed above.
        SetIdleAnim();

        ItemId weaponId = info.GetWeapon();

        // With no weapon equipped, the unit falls back to melee.
        if (weaponId != null)
        {
            ItemInfoItem item = ItemInfo.instance.GetItem(weaponId);
            GetComponent<UnitController>().SetWeapon(item.isRange ? WeaponType.range : WeaponType.melee);
        }
        else
        {
            GetComponent<UnitController>().SetWeapon(WeaponType.melee);
        }

        GetComponent<UnitController>().SetHP(info.GetHP());
        GetComponent<UnitController>().SetDamage(info.GetDamage());

        unitName.text = photonView.Owner.NickName;
		// Index 1 carries the group as text; int.Parse throws if it is not a number.
		string groupStr = (string)photonView.InstantiationData[1];
        group = int.Parse(groupStr);
        // Group 0 is blue; every other value is red.
        imageHP.color = group == 0 ? Color.blue : Color.red;
        // The widget is kept so OnDestroy can remove it together with this object.
        gameHp = MenuManager.instance.CreateGameHP(transform, imageHP.color);

        // isInit becomes true only after info, group and the HP widget are all set.
        isInit = true;
    }


    /// <summary>
    /// Создание анимации пассивной анимации 
    /// </summary>
    public void SetIdleAnim()
    {
        if (cameraUnitController == null)
        {
            return;
        }

        Debug.Log("SetIdleAnim");

        // Plays the first idle animation of the equipped weapon item; this needs info to be set,
        // as it is when Start calls it.
        string anim = ItemInfo.instance.GetItem(info.GetWeapon()).idleAnim[0];

        cameraUnitController.Play(anim);
    }

    /// <summary>
    /// Установка камеры для анимации, см SetIdleAnim
    /// </summary>
    /// <param name="cameraUnitController"></param>
    public void Init(CameraUnitController cameraUnitController)
    {
        this.cameraUnitController = cameraUnitController;
    }


    /// <summary>
    /// Отслеживает условие выигрыша
    /// </summary>
    private void Update()
    {
        // The check uses the local player's unit, not this object. For example, if the local unit
        // is in group 0 and score1 reaches winScore, ShowWin(true) is called and this component
        // disables itself, so the screen is shown only once.
        UnitController unitController = UnitManager.instance.GetMyUnit();

        if (unitController != null)
        {
            if (unitController.GetGroup() == 0)
            {
                if (GameScores.instance.score1 >= GameScores.instance.winScore)
                {
                    MenuManager.instance.ShowWin(true);
                    enabled = false;
                }
                else if (GameScores.instance.score2 >= GameScores.instance.winScore)
                {
                    MenuManager.instance.ShowWin(false);
                    enabled = false;
                }
            }
            else if (unitController.GetGroup() == 1)
            {
                if (GameScores.instance.score2 >= GameScores.instance.winScore)
                {
                    MenuManager.instance.ShowWin(true);
                    enabled = false;
                }
                else if (GameScores.instance.score1 >= GameScores.instance.winScore)
                {
                    MenuManager.instance.ShowWin(false);
                    enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Группа сражения
    /// </summary>
    /// <returns></returns>
    public int GetGroup()
    {
        // Holds 0 before Start has parsed InstantiationData[1].
        return group;
    }

    /// <summary>
    /// инфо о установках персонажа
    /// </summary>
    /// <returns></returns>
    public CharacterSetupInfo GetInfo()
    {
        return info;
    }

    /// <summary>
    /// При удалении объекта дополнительный UI уничтожается 
    /// </summary>
    private void OnDestroy()
    {
        // gameHp stays null if Start never ran.
        if (gameHp != null)
        {
            Destroy(gameHp.gameObject);
        }
    }
}
