/*
 * Holds the two team scores and keeps them in step across clients through room custom properties.
 * A client that calls AddDead raises its local copy, then writes both scores to the room. Every
 * client reads changed values back in OnRoomPropertiesUpdate. The master client seeds the
 * properties on Start, or when it takes over and finds none set yet.
 */
using System.Collections;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

public class GameScores : MonoBehaviourPunCallbacks
{


    public static GameScores instance;

    public int score1; // служба безпеки
    string gameScoreKey1 = "gsk1";

    public int score2; // опір
    string gameScoreKey2 = "gsk2";

    public int winScore = 5;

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

    void Init()
    {
        ExitGames.Client.Photon.Hashtable ht = new ExitGames.Client.Photon.Hashtable();
        ht[gameScoreKey1] = score1;
        ht[gameScoreKey2] = score2;
        PhotonNetwork.CurrentRoom.SetCustomProperties(ht);
    }

    public override void OnMasterClientSwitched(Player newMasterClient)
    {
        // A new master seeds the scores only when none have been stored yet, so running totals are
        // kept.
        if (!PhotonNetwork.CurrentRoom.CustomProperties.ContainsKey(gameScoreKey1))
        {
            Debug.Log("The new master starts a new round, cause we didn't start yet.");
            Init();
        }
    }

    public override void OnRoomPropertiesUpdate(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
    {
        if (propertiesThatChanged.ContainsKey(gameScoreKey1))
        {
            score1 = (int)propertiesThatChanged[gameScoreKey1];
        }

        if (propertiesThatChanged.ContainsKey(gameScoreKey2))
        {
            score2 = (int)propertiesThatChanged[gameScoreKey2];
        }
    }


    public void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
    {
        if (propertiesThatChanged.ContainsKey(gameScoreKey1))
        {
            score1 = (int)propertiesThatChanged[gameScoreKey1];
        }

        if (propertiesThatChanged.ContainsKey(gameScoreKey2))
        {
            score2 = (int)propertiesThatChanged[gameScoreKey2];
        }
    }

    void Update()
    {
     
    }

    public void AddDead(int group)
    {
        // A death in group 0 adds a point to score2, and a death in any other group adds one to
        // score1.
        if (group == 0)
        {
            score2++;
        }
        else
        {
            score1++;
        }

        // Both totals are pushed to the room so other clients receive them.
        Init();
    }

  
    
}
