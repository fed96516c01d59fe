/*
 * Runs the match clock from a start time stored in the room property "gt", and compares the team
 * scores when time runs out. The master client writes PhotonNetwork.Time as the start on Start, on
 * StartGame, or when it takes over and no start is set. Every client reads the start back in
 * OnRoomPropertiesUpdate and works out the time left on the shared network clock. When the clock
 * reaches zero, or the room drops below two players, the result is shown and the component
 * disables itself.
 */
using System.Collections;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.UI;

public class GameTimer : MonoBehaviourPunCallbacks
{

    public static GameTimer instance;
    private double timer;
    public Text timeText;
    /// <summary>
    /// Match length in seconds; StartGame replaces it on every client.
    /// </summary>
    private double gameLenght = 30f;
    private string timerKey = "gt";

    private bool isStart;
    private bool isInit;

    void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        if (PhotonNetwork.IsMasterClient)
        {
            PhotonNetwork.CurrentRoom.IsVisible = true;
            Init();
        }
    }

    public override void OnRoomPropertiesUpdate(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
    {
        if (propertiesThatChanged.ContainsKey(timerKey))
        {
            timer = (double)propertiesThatChanged[timerKey];
        }
    }


	public override void OnMasterClientSwitched(Player newMasterClient)
	{
        if (!PhotonNetwork.CurrentRoom.CustomProperties.ContainsKey(timerKey))
        {
            Debug.Log("The new master starts a new round, cause we didn't start yet.");
            Init();
        }
    }


    void Update()
    {
        if (PhotonNetwork.CurrentRoom == null)
        {
            return;
        }

        // Latches once, and only when an opponent is in the room and a start time within gameLenght
        // of the current time is known. Until then timer is 0, and the time left stays negative on
        // a synced clock.
        if (!isInit && PhotonNetwork.CurrentRoom.PlayerCount >= 2 && (gameLenght - (PhotonNetwork.Time - timer)) > 0)
        {
            isInit = true;
            isStart = true;
        }

        if (isStart)
        {
            // For example, a length of 300, a start of 1000 and a network time of 1125 leave 175,
            // which is shown as 2:55.
            double timeLeft = gameLenght - (PhotonNetwork.Time - timer);
            if (timeLeft > 0)
            {
                // show time
                int m = Mathf.FloorToInt((float)timeLeft / 60);
                int s = Mathf.FloorToInt((float)timeLeft % 60);
                timeText.text = m + ":" + s.ToString("00");

                if (PhotonNetwork.CurrentRoom.PlayerCount < 2)
                {
                    // уявили что вин, что противник вийшов
                    MenuManager.instance.ShowWin(true);
                    this.enabled = false;
                }

            }
            else
            {
                timeText.text = string.Empty;
                UnitController u = UnitManager.instance.GetMyUnit();

                // If there is no unit yet, nothing is shown and the check repeats on the next
                // frame.
                if (u != null)
                {
                    int g = u.GetGroup();

                    bool isWin = false;
                    // A tie counts as a win for both groups.
                    if (g == 0)
                    {
                        if (GameScores.instance.score1 >= GameScores.instance.score2)
                        {
                            isWin = true;
                        }
                    }

                    if (g == 1)
                    {
                        if (GameScores.instance.score2 >= GameScores.instance.score1)
                        {
                            isWin = true;
                        }
                    }


                    MenuManager.instance.ShowWin(isWin);
                    this.enabled = false;
                } 
                    
            }
        }

    }

    void Init()
    {
        // only if master client
        ExitGames.Client.Photon.Hashtable ht = new ExitGames.Client.Photon.Hashtable();
        ht[timerKey] = PhotonNetwork.Time;
        PhotonNetwork.CurrentRoom.SetCustomProperties(ht);
    }


    public void StartGame(float t)
    {
        // The length is set before the master check so every client uses the same value, while
        // only the master rewrites the shared start time.
        gameLenght = t;

        if (!PhotonNetwork.IsMasterClient)
        {
            return;
        }

        Init();
    }
}
