/*
 * Drives the local client's session on a Photon network: it connects on Start, joins a random room
 * or creates one, spawns the local player into a team, and respawns it after a countdown. The
 * local player is built from a locally instantiated rig plus a networked character whose
 * instantiation data carries the saved equipment string and the group. RPCs sent through this
 * object's photonView broadcast bullets, kill messages and health to every client, and send damage
 * numbers to one player by user id. The on-screen name list is rebuilt from
 * PhotonNetwork.PlayerList whenever a player joins or leaves.
 */
using System.Collections;
using System.Collections.Generic;
using Photon.Pun;
using Photon.Pun.UtilityScripts;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviourPunCallbacks
{
    /// <summary>
    /// Set in Awake and used by other classes to reach this manager, so the last GameManager to
    /// wake is the one they see.
    /// </summary>
    public static GameManager instance;

    public GameObject prefabPlayer;
    /// <summary>
    /// The locally instantiated rig for this client; CreateUser replaces it and DeadPlayer destroys
    /// it.
    /// </summary>
    GameObject player;

    public GameObject prefabCharacter;

    public GameObject defaultCamera;
    public GameObject prefabBullet;
    List<GameObject> playerNames = new List<GameObject>();

    /// <summary>
    /// Team remembered by PrepareCreateUser for the delayed respawn in Update.
    /// </summary>
    int curGroup;
    /// <summary>
    /// Seconds left before a respawn; zero or below means no respawn is pending.
    /// </summary>
    public float timeRespawn;

    public GameObject prefabMap;
    public GameObject prefabPlayerName;
    public Transform rootPlayerName;
    public GameObject prefabCameraPlayer;

    void Awake()
    {
        instance = this;
        Instantiate(prefabMap);
        // The name prefab acts as a hidden template; UpdatePlayerList activates each clone it
        // makes.
        prefabPlayerName.SetActive(false);
    }

    void Start()
    {
        ConnectNow();
    }

    // Update is called once per frame
    void Update()
    {
        if (timeRespawn > 0)
        {
            timeRespawn -= Time.deltaTime;
            // This fires only on the frame the countdown crosses zero, and timeRespawn then stays
            // non-positive, so the spawn is not repeated. isClearProp is false so kills, deaths
            // and score carry over across the respawn.
            if (timeRespawn <= 0)
            {
                CreateUser(curGroup, false);
                MenuManager.instance.timeText.enabled = false;
            }
        }
    }

    public void ConnectNow()
    {
        Debug.Log("ConnectAndJoinRandom.ConnectNow() will now call: PhotonNetwork.ConnectUsingSettings().");
        // An empty nickname is used when no name has been saved.
        PhotonNetwork.NickName = PlayerPrefs.GetString("player_name", string.Empty); // береться з поля вводу, у внутрішній кімнаті (нікнейм)
        Debug.Log("region = " + PhotonNetwork.PhotonServerSettings.AppSettings.FixedRegion);
        PhotonNetwork.ConnectUsingSettings();
    }


    public override void OnConnectedToMaster()
    {
        Debug.Log("OnConnectedToMaster() was called by PUN. Now this client is connected and could join a room. Calling: PhotonNetwork.JoinRandomRoom();");
        PhotonNetwork.JoinRandomRoom();
    }

    public override void OnJoinedLobby()
    {
        Debug.Log("OnJoinedLobby(). This client is connected and does get a room-item, which gets stored as PhotonNetwork.GetRoomList(). This script now calls: PhotonNetwork.JoinRandomRoom();");
        PhotonNetwork.JoinRandomRoom(); // вхід у рандомну кімнату
    }

    public override void OnJoinRandomFailed(short returnCode, string message)
    {
        Debug.Log("OnJoinRandomFailed() was called by PUN. No random room available, so we create one. Calling: PhotonNetwork.CreateRoom(null, new RoomOptions() {maxPlayers = 4}, null);");
        // PublishUserId lets clients see each other's UserId, which SendDamageToKiller matches on.
        PhotonNetwork.CreateRoom(null, new RoomOptions() { MaxPlayers = 20, PublishUserId = true }, null); // вхід у нову кімнату
    }


    public override void OnDisconnected(DisconnectCause cause)
    {
        Debug.Log("OnDisconnected(" + cause + ")");
        SceneManager.LoadScene("menu");
    }

    public override void OnJoinedRoom()
    {
        Debug.Log("OnJoinedRoom() called by PUN. Now this client is in a room. From here on, your game would be running.");

        // PlayerCount already includes this client, so teams alternate by join order: a count of 1
        // gives group 0, 2 gives group 1, and 3 gives group 0 again.
        int g = (PhotonNetwork.CurrentRoom.PlayerCount - 1) % 2;
        // The first spawn in a room passes true so the stat properties and score are reset.
        CreateUser(g, true);

        UpdatePlayerList();
    }

    public void PrepareCreateUser(int group)
    {
        defaultCamera.SetActive(true);
        curGroup = group;
        // Update counts this down and calls CreateUser once five seconds have passed.
        timeRespawn = 5f;
        MenuManager.instance.timeText.enabled = true;
    }

    public void CreateUser( int group, bool isClearProp)
    {
        // Only one local rig exists at a time; any earlier one is destroyed before the new one is
        // made.
        if (player != null)
        {
            Destroy(player);
        }

        
        Debug.Log("CREATE USER");
        Debug.Log("room max = "+PhotonNetwork.CurrentRoom.MaxPlayers);

        player = Instantiate(prefabPlayer);
        FP_Controller controller = player.GetComponentInChildren<FP_Controller>();
        FP_Input input = player.GetComponentInChildren<FP_Input>();
        FP_CameraLook cameraLook = player.GetComponentInChildren<FP_CameraLook>();
        CameraUnitController camera = player.transform.GetComponentInChildren<CameraUnitController>();
        // Null when no equipment has been saved; the value goes into the instantiation data
        // unchanged.
        string equip = PlayerPrefs.GetString("unit_info1", null);

        MenuManager.instance.InitGroup(group == 0);

        // The networked character is spawned at the rig controller's position and rotation, with
        // instantiation data holding the equipment string first and the group as text second.
        GameObject charObj = PhotonNetwork.Instantiate("ModularCharacters", controller.transform.position, controller.transform.rotation, 0, new string[] { equip, group.ToString() });
        charObj.GetComponent<UnitController>().Init(controller, input, cameraLook.headBob.MainCamera, group, camera);

        MenuManager.instance.mainCamera = cameraLook.headBob.MainCamera.GetComponent<Camera>();

        // The camera and the networked unit are linked to each other in both directions.
        camera.Init(charObj.GetComponent<UnitControllerNet>());
        charObj.GetComponent<UnitControllerNet>().Init(camera);
        defaultCamera.SetActive(false);

        if (isClearProp)
        {
            // The kills, assist and dead keys are set to null and the score is set to zero.
            ExitGames.Client.Photon.Hashtable pr = new ExitGames.Client.Photon.Hashtable();
            pr.Add("kills", null);
            pr.Add("assist", null);
            pr.Add("dead", null);
            PhotonNetwork.LocalPlayer.SetCustomProperties(pr);

            PhotonNetwork.LocalPlayer.SetScore(0);
        
        }
        // The group is published on every spawn, after any reset, so other clients can read this
        // player's team.
        ExitGames.Client.Photon.Hashtable pr2 = new ExitGames.Client.Photon.Hashtable();
        pr2.Add("group", group);
        PhotonNetwork.LocalPlayer.SetCustomProperties(pr2);

         MenuManager.instance.textRegion.text = "region=" + PhotonNetwork.CloudRegion;
    }

    public void DeadPlayer()
    {
        Destroy(player);
    }

    public override void OnPlayerEnteredRoom(Player newPlayer)
    {
        UpdatePlayerList();
        Debug.Log("PlayerEnter room");
        
        ItemManager.instance.UpdateInfoItems(newPlayer);

        UpdatePlayerList();
    }

    public override void OnPlayerLeftRoom(Player otherPlayer)
    {
        UpdatePlayerList();
    }

    public void Shot(Vector3 start, Vector3 end)
    {
        // RpcTarget.All runs ShotBullet on every client, this one included, and each client
        // creates its own local bullet.
        photonView.RPC("ShotBullet", RpcTarget.All, start, end);
    }

    [PunRPC]
    void ShotBullet(Vector3 start, Vector3 end)
    {
            GameObject b = Instantiate(prefabBullet, start, Quaternion.identity);
            b.GetComponent<Bullet>().Init(end);
    }

    

    void UpdatePlayerList()
    {
        // Old labels are destroyed first so the list matches PhotonNetwork.PlayerList exactly.
        for (int i = 0; i < playerNames.Count; i++)
        {
            Destroy(playerNames[i]);
        }
        playerNames.Clear();

        foreach (Player p in PhotonNetwork.PlayerList)
        {
            GameObject n = Instantiate(prefabPlayerName);
            // Passing false keeps the label's local layout when it is parented, rather than its
            // world position.
            n.transform.SetParent(rootPlayerName, false);
            n.GetComponent<Text>().text = p.NickName;
            n.SetActive(true);
            playerNames.Add(n);
        }
    }

    public void SendAllKilled(string killer,string dead)
    {
        // The sender builds the message text once and every client shows the same string.
        photonView.RPC("AddMessage", RpcTarget.All, killer +" killed "+dead);
    }

    [PunRPC]
    void AddMessage(string msg)
    {
        MenuManager.instance.AddTextMsg(msg);
    }

    public void SendAllHP(string userId,int health, int healthMax)
    {
        photonView.RPC("UpdateHP", RpcTarget.All, userId, health, healthMax);
    }

    [PunRPC]
    void UpdateHP(string userId, int health, int healthMax)
    {
        UnitManager.instance.UpdateHP(userId, health, healthMax);
    }

    public void Reward(bool isWin)
    {
        // Integer division: a score of 57 earns 5, and a win adds 30, so 35 is added to the saved
        // money.
        int extra = PhotonNetwork.LocalPlayer.GetScore() / 10;
        if (isWin)
        {
            extra += 30;
        }
        // When no money has been saved yet, the count starts from ItemInfo.defaultMoney.
        int m = PlayerPrefs.GetInt("money", ItemInfo.instance.defaultMoney);
        m += extra;
        PlayerPrefs.SetInt("money", m);
    }

    public void SendDamageToKiller(string userId,int damage)
    {
        // Only players whose UserId matches get the RPC; if no player matches, nothing is sent.
        foreach (Player p in PhotonNetwork.PlayerList)
        {
            if (p.UserId == userId)
            {
                photonView.RPC("ShowDamage", p, damage);
            }
        }
    }

    [PunRPC]
    void ShowDamage(int damage)
    {
        MenuManager.instance.ShowDamage(damage, true);
    }


}

public class UserStat
{
    public string userId;
    public int kills;
    public int dead;
    public int assist;
    public int score;
}
