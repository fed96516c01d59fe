// Stand-in for Photon PUN: players, the local room and the settings types of Photon.Realtime.
// Rooms exist only on this client; there is no server.
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.Pun;
using UnityEngine;

namespace Photon.Realtime
{
    public enum DisconnectCause
    {
        None,
        DisconnectByClientLogic
    }

    public class RoomOptions
    {
        public int MaxPlayers;
        public bool PublishUserId;
    }

    public class AuthenticationValues
    {
        public string UserId { get; private set; }

        public AuthenticationValues(string userId)
        {
            UserId = userId;
        }
    }

    public class AppSettings
    {
        public string FixedRegion;
    }

    public class Player
    {
        public string NickName { get; set; }
        // Other players' ids are null unless the room publishes them (RoomOptions.PublishUserId).
        public string UserId { get; internal set; }
        public bool IsLocal { get; private set; }
        public Hashtable CustomProperties { get; private set; }

        internal Player(string nickName, string userId, bool isLocal)
        {
            NickName = nickName;
            UserId = userId;
            IsLocal = isLocal;
            CustomProperties = new Hashtable();
        }

        public bool SetCustomProperties(Hashtable propertiesToSet)
        {
            if (propertiesToSet == null)
            {
                return false;
            }
            CustomProperties.Merge(propertiesToSet);
            return true;
        }
    }

    public class Room
    {
        internal readonly List<Player> players = new List<Player>();
        internal readonly Player master;
        internal readonly bool publishUserId;

        public int MaxPlayers { get; private set; }
        public bool IsOpen { get; set; }
        public bool IsVisible { get; set; }
        public Hashtable CustomProperties { get; private set; }

        public int PlayerCount
        {
            get { return players.Count; }
        }

        internal Room(RoomOptions options, Player creator)
        {
            MaxPlayers = options.MaxPlayers;
            publishUserId = options.PublishUserId;
            IsOpen = true;
            IsVisible = true;
            CustomProperties = new Hashtable();
            master = creator;
            players.Add(creator);
        }

        /// <summary>
        /// Merges the properties in (a null value removes its key), then OnRoomPropertiesUpdate
        /// reaches every client in the room, this one included, with the keys that were set.
        /// </summary>
        public bool SetCustomProperties(Hashtable propertiesToSet)
        {
            if (propertiesToSet == null || this != PhotonNetwork.CurrentRoom)
            {
                Debug.LogWarning("Room.SetCustomProperties: not the current room, or no properties.");
                return false;
            }
            CustomProperties.Merge(propertiesToSet);
            Hashtable changed = propertiesToSet.Copy();
            PhotonNetwork.Post(t => t.OnRoomPropertiesUpdate(changed));
            return true;
        }
    }
}
