/*
 * Builds the match scoreboard. Init clears the old rows, copies the Photon player list, and sorts
 * it by score from highest to lowest. It then adds one UIUserStat row per player under that
 * player's team root, with the team read from the "group" custom property.
 */
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
using Photon.Pun.UtilityScripts;
using System.Linq;

public class UIPanelStatistic : MonoBehaviour
{
    public GameObject[] prefabUserStat;
    public Transform[] rootTeam;
    List<GameObject> items = new List<GameObject>();

    private void Awake()
    {
        foreach (GameObject go in prefabUserStat)
        {
            go.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Init()
    {
        foreach (GameObject go in items)
        {
            Destroy(go);
        }
        items.Clear();

        List<Player> players = PhotonNetwork.PlayerList.ToList();
        players.Sort(CompareUser);
        // Places count across all players, not per team. The top scorer overall gets place 1.
        int place = 1;
        string userId = UnitManager.instance.GetMyUnit().GetPlayer().UserId;
        foreach (Player player in players)
        {
            // "group" indexes both prefabUserStat and rootTeam, so every player needs that
            // property set to a valid team index.
            int group = (int)player.CustomProperties["group"];
            GameObject go = Instantiate(prefabUserStat[group]);
            go.transform.SetParent(rootTeam[group], false);
            // The local player's row is found by matching UserId and is highlighted.
            go.GetComponent<UIUserStat>().Init(place, player, player.UserId == userId);
            go.SetActive(true);
            items.Add(go);
            place++;
        }
    }

    /// <summary>
    /// Returns -1 when x scores more, so higher scores sort first. Equal scores return 0, and since
    /// List.Sort is unstable, tied players have no fixed order.
    /// </summary>
    int CompareUser(Player x, Player y)
    {
        if (x.GetScore() > y.GetScore())
        {
            return -1;
        }
        else if (x.GetScore() < y.GetScore())
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }
}
