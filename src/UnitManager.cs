/*
 * Keeps a single shared list of UnitController objects for the scene, which units add themselves
 * to and remove themselves from. count mirrors the list size. GetMyUnit finds the unit owned by
 * the local Photon user, and UpdateHP passes health values to the unit whose owner id matches.
 * StartGame opens the passage of the local unit's group, and GetPoint picks a spawn point by group
 * index.
 */
using Photon.Pun;
using PsychoticLab;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Менеджер для синхронизации юнитов
/// </summary>
public class UnitManager : MonoBehaviour
{
    public static UnitManager instance;


    public int count; //количество детей (юнитов)
    private float timeCheckEnd = 1f;
    public List<UnitController> units = new List<UnitController>(); //список юнитов
    public List<Transform> points;  //точки, где должны появляться игроки
    private bool isStart;
    private bool isEnd;

    private void Awake()
    {
        // The static instance is whichever UnitManager ran Awake last.
        instance = this;
    }

    private void Start()
    {
    }

    /// <summary>
    /// отсчитывает таймер проверки окончания игры
    /// </summary>
    private void Update()
    {
        if (isStart&& !isEnd)
        {
            timeCheckEnd -= Time.deltaTime;
            if (timeCheckEnd <= 0)
            {
                timeCheckEnd = 3;
            }

        }
    }

    /// <summary>
    /// добавляет элемент в список ребенка
    /// </summary>
    /// <param name="unitController"></param>
    public void Add(UnitController unitController)
    {
        units.Add(unitController);
        // count is refreshed after every Add and Remove, so it always equals units.Count.
        count = units.Count;
        //отправляет инфу о предметах персонажа для дальнейших преобразований 
        ItemManager.instance.UpdateInfoItems(unitController.GetPlayer());
    }


    /// <summary>
    /// удаляет элемент из списка ребенка
    /// </summary>
    /// <param name="unitController"></param>
    public void Remove(UnitController unitController)
    {
        // Removing a unit that is not in the list leaves the list and count unchanged.
        units.Remove(unitController);
        count = units.Count;
    }

    public UnitController GetMyUnit()
    {
        foreach (var unit in units)
        {
            // Returns the first unit whose owner id matches the local authentication id, or null
            // if none is registered.
            if (unit.photonView.Owner.UserId == PhotonNetwork.AuthValues.UserId)
            {
                return unit;
            }
        }

        return null;
    }

    //получает точку, где будет заспавнен юнит, по его группе
    public Transform GetPoint(int group)
    {
        // The group is used directly as the index: group 1 gives points[1]. An index outside the
        // list throws.
        return points[group];
    }

    /// <summary>
    /// Инициализация начала игры, открытие прохода своей группы
    /// </summary>
    public void StartGame()
    {
        isStart = true;
        // The local unit must already be registered, otherwise unit is null and the next line
        // throws.
        UnitController unit = GetMyUnit();
        // Deactivates the block object at the index of the local unit's group.
        LevelBlock.instance.groupBlock[unit.GetGroup()].SetActive(false);
    }

    public void UpdateHP(string userId, int health, int healthMax)
    {
        foreach (var unit in units)
        {
            // Only the first unit whose owner id matches is updated.
            if (unit.photonView.Owner.UserId == userId)
            {
                unit.UpdateHP(health, healthMax);
                return;
            }
        }
    }
}
