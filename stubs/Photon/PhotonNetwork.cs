// Stand-in for Photon PUN: PhotonNetwork with one local client and no server. The room exists
// only here; callbacks reach the scripts on a later frame, as network messages do. Other players
// join, leave and spawn objects through stand-in-only calls (JoinOther, LeaveOther, InstantiateAs).
using System;
using System.Collections.Generic;
using Photon.Realtime;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Photon.Pun
{
    public class ServerSettings
    {
        public AppSettings AppSettings = new AppSettings();
    }

    public static class PhotonNetwork
    {
        // The server clock starts this far ahead of the game time, more than any round lasts.
        const double ServerTimeOffset = 100000;
        const short NoRandomMatchFound = 32760;

        static bool connected;
        static Room room;
        // Bumped on disconnect and reset: callbacks posted before are dropped.
        static int session;
        static Dictionary<string, GameObject> prefabs;
        static List<PhotonView> networkViews;

        public static ServerSettings PhotonServerSettings { get; private set; }
        public static AuthenticationValues AuthValues { get; private set; }
        public static Player LocalPlayer { get; private set; }

        static PhotonNetwork()
        {
            Engine.OnReset += Reset;
            Reset();
        }

        static void Reset()
        {
            connected = false;
            room = null;
            session++;
            prefabs = new Dictionary<string, GameObject>();
            networkViews = new List<PhotonView>();
            PhotonServerSettings = new ServerSettings();
            AuthValues = null;
            LocalPlayer = new Player(string.Empty, null, true);
        }

        public static string NickName
        {
            get { return LocalPlayer.NickName; }
            set { LocalPlayer.NickName = value; }
        }

        public static Room CurrentRoom
        {
            get { return room; }
        }

        // In join order; empty outside a room.
        public static Player[] PlayerList
        {
            get { return room == null ? new Player[0] : room.players.ToArray(); }
        }

        public static Player MasterClient
        {
            get { return room == null ? null : room.master; }
        }

        public static bool IsMasterClient
        {
            get { return room != null && room.master == LocalPlayer; }
        }

        public static string CloudRegion
        {
            get
            {
                if (!connected)
                {
                    return null;
                }
                string region = PhotonServerSettings.AppSettings.FixedRegion;
                return string.IsNullOrEmpty(region) ? "local" : region;
            }
        }

        // Server time in seconds: the game time, far ahead, so an unset start time reads as long past.
        public static double Time
        {
            get { return UnityEngine.Time.timeAsDouble + ServerTimeOffset; }
        }

        public static bool ConnectUsingSettings()
        {
            if (connected)
            {
                Debug.LogWarning("ConnectUsingSettings: already connected.");
                return false;
            }
            connected = true;
            string userId = Guid.NewGuid().ToString();
            AuthValues = new AuthenticationValues(userId);
            LocalPlayer.UserId = userId;
            Post(t => t.OnConnectedToMaster());
            return true;
        }

        // No other client exists, so there is never an open room to join.
        public static bool JoinRandomRoom()
        {
            if (!connected || room != null)
            {
                Debug.LogError("JoinRandomRoom: not connected, or already in a room.");
                return false;
            }
            Post(t => t.OnJoinRandomFailed(NoRandomMatchFound, "No match found"));
            return true;
        }

        public static bool CreateRoom(string roomName, RoomOptions roomOptions = null, object typedLobby = null)
        {
            if (!connected || room != null)
            {
                Debug.LogError("CreateRoom: not connected, or already in a room.");
                return false;
            }
            room = new Room(roomOptions ?? new RoomOptions(), LocalPlayer);
            Post(t => t.OnJoinedRoom());
            return true;
        }

        // Leaves the room (its networked objects are destroyed) and the connection.
        public static void Disconnect()
        {
            if (!connected)
            {
                return;
            }
            DestroyViews(null);
            room = null;
            connected = false;
            session++;
            Post(t => t.OnDisconnected(DisconnectCause.DisconnectByClientLogic));
        }

        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group = 0, object[] data = null)
        {
            return Spawn(LocalPlayer, prefabName, position, rotation, data);
        }

        public static void Destroy(GameObject targetGo)
        {
            if (targetGo == null)
            {
                return;
            }
            networkViews.Remove(targetGo.GetComponent<PhotonView>());
            Object.Destroy(targetGo);
        }

        /// <summary>Stand-in only: registers the prefab that Instantiate clones under that name.</summary>
        public static void RegisterPrefab(string name, GameObject prefab)
        {
            prefabs[name] = prefab;
        }

        /// <summary>Stand-in only: another player joins the local room (null if it is closed or full).</summary>
        public static Player JoinOther(string nickName)
        {
            if (room == null || !room.IsOpen || (room.MaxPlayers > 0 && room.PlayerCount >= room.MaxPlayers))
            {
                Debug.LogWarning("JoinOther " + nickName + ": no room, or the room is closed or full.");
                return null;
            }
            Player player = new Player(nickName, room.publishUserId ? Guid.NewGuid().ToString() : null, false);
            room.players.Add(player);
            Post(t => t.OnPlayerEnteredRoom(player));
            return player;
        }

        /// <summary>Stand-in only: another player leaves; its networked objects are destroyed.</summary>
        public static void LeaveOther(Player player)
        {
            if (room == null || player == null || player.IsLocal || !room.players.Remove(player))
            {
                Debug.LogWarning("LeaveOther: not another player of the current room.");
                return;
            }
            DestroyViews(player);
            Post(t => t.OnPlayerLeftRoom(player));
        }

        /// <summary>Stand-in only: another player spawns a registered prefab as its owner.</summary>
        public static GameObject InstantiateAs(Player owner, string prefabName, Vector3 position, Quaternion rotation, object[] data)
        {
            if (room == null || owner == null || !room.players.Contains(owner))
            {
                Debug.LogError("InstantiateAs " + prefabName + ": the owner is not in the current room.");
                return null;
            }
            return Spawn(owner, prefabName, position, rotation, data);
        }

        static GameObject Spawn(Player owner, string prefabName, Vector3 position, Quaternion rotation, object[] data)
        {
            GameObject prefab;
            if (room == null)
            {
                Debug.LogError("PhotonNetwork.Instantiate " + prefabName + ": not in a room.");
                return null;
            }
            if (!prefabs.TryGetValue(prefabName, out prefab) || prefab == null || prefab.GetComponent<PhotonView>() == null)
            {
                Debug.LogError("PhotonNetwork.Instantiate " + prefabName + ": no registered prefab of that name with a PhotonView.");
                return null;
            }
            GameObject clone = Object.Instantiate(prefab, position, rotation);
            PhotonView view = clone.GetComponent<PhotonView>();
            view.Setup(owner, data);
            networkViews.Add(view);
            return clone;
        }

        // Destroys the networked objects of that owner, or all of them for null.
        static void DestroyViews(Player owner)
        {
            networkViews.RemoveAll(view => view == null);
            foreach (PhotonView view in networkViews.ToArray())
            {
                if (owner == null || view.Owner == owner)
                {
                    networkViews.Remove(view);
                    Object.Destroy(view.gameObject);
                }
            }
        }

        // Delivers a callback on a later frame to every enabled MonoBehaviourPunCallbacks.
        internal static void Post(Action<MonoBehaviourPunCallbacks> callback)
        {
            int postedIn = session;
            Engine.Post(() =>
            {
                if (postedIn != session)
                {
                    return;
                }
                foreach (MonoBehaviourPunCallbacks target in Object.FindObjectsOfType<MonoBehaviourPunCallbacks>())
                {
                    if (target != null && target.isActiveAndEnabled)
                    {
                        Engine.Call(() => callback(target));
                    }
                }
            });
        }
    }
}
