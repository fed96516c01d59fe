using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Counts down until the gates open once enough players are in the room.</summary>
/// <remarks>
/// The master client sets the start time in a Custom Room Property (key "st").
/// </remarks>
public class InRoomRoundTimer : MonoBehaviourPunCallbacks
{
    public int SecondsPerTurn=5;
    public int minPlayerCount = 2;

    public double StartTime;

    private bool startRoundWhenTimeIsSynced;

    private const string StartTimeKey = "st";

	public Text timeText;
    private bool isStart;

    void Start()
    {


    }

    /// <summary>Sets the start of the round by storing PhotonNetwork.time in the Custom Room Properties.</summary>
    public void StartRoundNow()
    {
        Debug.Log("Start round");

        ExitGames.Client.Photon.Hashtable props = new ExitGames.Client.Photon.Hashtable() { { StartTimeKey, PhotonNetwork.Time } };
        PhotonNetwork.CurrentRoom.SetCustomProperties(props);
    }

    public void OnGetPlayerRoom()
    {
        Debug.Log(PhotonNetwork.CurrentRoom.IsOpen);
    }

    /// <summary>Called by PUN when a room's custom properties changed. The turn timer uses the properties "st".</summary>
    /// <remarks>
    /// Called by PUN when a room's custom properties changed. 
    /// This is called on all clients if the properties change but only in the current room.
    /// It is called only on those clients, that are in the room when the change is done.
    /// </remarks>
    public void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
    {
        if (propertiesThatChanged.ContainsKey(StartTimeKey))
        {
            this.StartTime = (double)propertiesThatChanged[StartTimeKey];
            isStart = true;
        }
    }

	public override void OnRoomPropertiesUpdate(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
	{
        if (propertiesThatChanged.ContainsKey(StartTimeKey))
        {
            this.StartTime = (double)propertiesThatChanged[StartTimeKey];
            isStart = true;
        }

    }

    /// <summary>
    /// A new master starts the countdown only if no start time was ever set.
    /// </summary>
    public override void OnMasterClientSwitched(Player newMasterClient)
	{
        if (!PhotonNetwork.CurrentRoom.CustomProperties.ContainsKey(StartTimeKey))
        {
            Debug.Log("The new master starts a new round, cause we didn't start yet.");
            StartRoundNow();
        }
	}

	/// <summary>Called every frame to check if the turn time ran out.</summary>
	void Update()
    {
        if (PhotonNetwork.CurrentRoom == null)
        {
            return; // only act if we are in a room
        }

        // The master requests the start once enough players are in. isStart is set only when the
        // property comes back, so this can fire on several frames until then.
        if (PhotonNetwork.IsMasterClient && !isStart && PhotonNetwork.CurrentRoom.PlayerCount >= minPlayerCount)
        {
            StartRoundNow();
        }

        if (isStart && PhotonNetwork.CurrentRoom.PlayerCount >= minPlayerCount)
        {

          
          // c is the seconds left: with SecondsPerTurn 5 and 3.4 s elapsed, c is 1.6 and the text
          // shows 1.
          double timer = PhotonNetwork.Time - this.StartTime;
          double c = SecondsPerTurn - timer;

            timeText.text = "Gates will open: "+((int)c).ToString();

            // The room closes to new joins in the last 2 seconds or once it is full.
            if (c<2 || PhotonNetwork.CurrentRoom.PlayerCount== PhotonNetwork.CurrentRoom.MaxPlayers)
            {
                PhotonNetwork.CurrentRoom.IsOpen = false;
            }

            // Runs once: it opens the level, starts the units and starts a 300 s round, then
            // disables this component.
            if (c < 0.1 && this.enabled==true)
            {
                LevelBlock.instance.Unlock();
                UnitManager.instance.StartGame();
                GameTimer.instance.StartGame(300);
                timeText.enabled = false;
                this.enabled = false;
            }

            

        }
        else
		{
            // When players drop below the minimum, the master reopens the room. isStart stays set,
            // so the countdown resumes from the same StartTime.
            if (!PhotonNetwork.CurrentRoom.IsOpen && PhotonNetwork.IsMasterClient)
			{
                PhotonNetwork.CurrentRoom.IsOpen = true;
            }

            timeText.text = "waiting other players";
		}

    }

	public override void OnPlayerEnteredRoom(Player newPlayer)
	{
        // Re-sending the unchanged StartTime raises a property change. That change reaches the
        // player who just joined.
        if (PhotonNetwork.IsMasterClient && isStart)
        {
            // чудернацтво, але потрібно для синхронізації на цього клієнта, потрбібно заново відтворити ініт, якщо не так, то просто не прослуховується
            ExitGames.Client.Photon.Hashtable props = new ExitGames.Client.Photon.Hashtable() { { StartTimeKey, this.StartTime } };
            PhotonNetwork.CurrentRoom.SetCustomProperties(props);
        }
	}
}
