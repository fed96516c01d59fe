/*
 * Fills one scoreboard row from a Photon player: place, nickname, score, and the "dead", "kills"
 * and "assist" custom properties. The local player's row is tinted green.
 */
using UnityEngine;
using UnityEngine.UI;
using Photon.Pun;
using Photon.Realtime;
using Photon.Pun.UtilityScripts;
using ExitGames.Client.Photon;

public class UIUserStat : MonoBehaviour
{
    public Text textPlace;
    public Text textName;
    public Text textKills;
    public Text textDead;
    public Text textAssist;
    public Text textScore;

    void Start()
    {
        
    }

    void Update()
    {
        
    }

    public void Init(int place, Player player, bool isMy)
    {
        textPlace.text = place.ToString();
        // Place, score, deaths, kills and assists all follow isMy. The name keeps its default
        // colour.
        textPlace.color = isMy ? Color.green : Color.white;
        textName.text = player.NickName;
        // GetScore is the score from the PUN utility extension, which is also what
        // UIPanelStatistic sorts by.
        textScore.text = player.GetScore().ToString();
        textScore.color = isMy ? Color.green : Color.white;
        textDead.color = isMy ? Color.green : Color.white;
        textKills.color = isMy ? Color.green : Color.white;
        textAssist.color = isMy ? Color.green : Color.white;

        // A player who has not set a stat yet shows "0" instead of failing on a missing key.
        if (player.CustomProperties.ContainsKey("dead"))
        {
            textDead.text = player.CustomProperties["dead"].ToString();
        }
        else
        {
            textDead.text = "0";
        }
        if (player.CustomProperties.ContainsKey("kills"))
        {
            textKills.text = player.CustomProperties["kills"].ToString();
        }
        else
        {
            textKills.text = "0";
        }
        if (player.CustomProperties.ContainsKey("assist"))
        {
            textAssist.text = player.CustomProperties["assist"].ToString();
        }
        else
        {
            textAssist.text = "0";
        }
    }
}
