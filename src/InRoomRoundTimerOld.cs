using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Counts down until the gates open once enough players are in the room.</summary>
/// <remarks>
/// The master client sets the start time in a Custom Room Property (key "st").
/// </remarks>
public class InRoomRoundTimerOld : MonoBehaviourPunCallbacks
{
    public int SecondsPerTurn=5;
    public int minPlayerCount = 2;

    public double StartTime;

    private bool startRoundWhenTimeIsSynced;

    private const string StartTimeKey = "st";

	public Text timeText;

	/// <summary>
	/// The master starts the countdown on scene start, whatever the player count.
	/// </summary>
	void Start()
    {
        if (PhotonNetwork.IsMasterClient)
        {
            PhotonNetwork.CurrentRoom.IsVisible = true;
            StartRoundNow();
        }

    }

    /// <summary>Sets the start of the round by storing PhotonNetwork.time in the Custom Room Properties.</summary>
    public void StartRoundNow()
    {
        Debug.Log("Start round");
        // A PhotonNetwork.Time near zero means the server clock is not synced yet. The flag makes
        // Update retry every frame.
        if (PhotonNetwork.Time < 0.0001f)
        {
            this.startRoundWhenTimeIsSynced = true;
            return;
        }

        this.startRoundWhenTimeIsSynced = false;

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
        // There is no start flag here; the countdown runs whenever enough players are in.
        if (propertiesThatChanged.ContainsKey(StartTimeKey))
        {
            this.StartTime = (double)propertiesThatChanged[StartTimeKey];
        }
    }

	public override void OnRoomPropertiesUpdate(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
	{
		if (propertiesThatChanged.ContainsKey(StartTimeKey))
		{
			this.StartTime = (double)propertiesThatChanged[StartTimeKey];
		}

	}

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

        if (this.startRoundWhenTimeIsSynced)
        {
            this.StartRoundNow();
        }

        if (PhotonNetwork.CurrentRoom.PlayerCount >= minPlayerCount)
        {

          
          double timer = PhotonNetwork.Time - this.StartTime;
          // The modulo makes the countdown repeat every SecondsPerTurn seconds. With 5 and 12.3 s
          // elapsed, c is 5 - 2.3 = 2.7.
          double c = SecondsPerTurn - (timer % SecondsPerTurn);

            timeText.text = "Gates will open: "+((int)c).ToString();

            // The room closes to joins in the last 2 seconds of each cycle or when it is full.
            if (c<2 || PhotonNetwork.CurrentRoom.PlayerCount== PhotonNetwork.CurrentRoom.MaxPlayers)
            {
                PhotonNetwork.CurrentRoom.IsOpen = false;
            }

            // c lies in (0, SecondsPerTurn]. If no frame lands in the last 0.1 s, the start waits
            // a full cycle.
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
            // The master reopens the room while too few players are present.
            if (!PhotonNetwork.CurrentRoom.IsOpen && PhotonNetwork.IsMasterClient)
			{
                PhotonNetwork.CurrentRoom.IsOpen = true;
            }

            timeText.text = "waiting other players";
		}

    }

       public void OnGUI()
    {
    }
}
