// Stand-in for Photon PUN: PhotonView, RPCs and the callback base classes. An RPC that reaches the
// local player runs its [PunRPC] method right away; one for another player is only logged, as
// other players have no client here.
using System;
using System.Reflection;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    [AttributeUsage(AttributeTargets.Method)]
    public class PunRPC : Attribute
    {
    }

    public enum RpcTarget
    {
        All
    }

    public class PhotonView : MonoBehaviour
    {
        [NonSerialized] Player owner;
        [NonSerialized] object[] instantiationData;

        // A view placed in the scene has no owner set: the local player owns it once in a room.
        public Player Owner
        {
            get
            {
                if (owner != null)
                {
                    return owner;
                }
                return PhotonNetwork.CurrentRoom != null ? PhotonNetwork.LocalPlayer : null;
            }
        }

        public bool IsMine
        {
            get { return Owner != null && Owner.IsLocal; }
        }

        public object[] InstantiationData
        {
            get { return instantiationData; }
        }

        internal void Setup(Player owner, object[] data)
        {
            this.owner = owner;
            instantiationData = data;
        }

        // All here is the local player alone: the other players have no client.
        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            Send(methodName, PhotonNetwork.LocalPlayer, parameters);
        }

        public void RPC(string methodName, Player targetPlayer, params object[] parameters)
        {
            Send(methodName, targetPlayer, parameters);
        }

        void Send(string methodName, Player target, object[] parameters)
        {
            if (PhotonNetwork.CurrentRoom == null || target == null)
            {
                Debug.LogError("RPC " + methodName + ": not in a room, or no target player.");
            }
            else if (target.IsLocal)
            {
                RunLocal(methodName, parameters ?? new object[0]);
            }
            else
            {
                Debug.Log("RPC " + methodName + " to " + target.NickName + ": no client here");
            }
        }

        // Runs the [PunRPC] method of that name on every MonoBehaviour of this GameObject.
        void RunLocal(string methodName, object[] args)
        {
            bool found = false;
            foreach (MonoBehaviour behaviour in gameObject.GetComponents<MonoBehaviour>())
            {
                MethodInfo method = FindRpc(behaviour.GetType(), methodName, args);
                if (method != null)
                {
                    found = true;
                    Engine.Call(() => method.Invoke(behaviour, args));
                }
            }
            if (!found)
            {
                Debug.LogError("RPC " + methodName + ": no [PunRPC] method with these arguments on " + name);
            }
        }

        static MethodInfo FindRpc(Type type, string methodName, object[] args)
        {
            BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (; type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (MethodInfo method in type.GetMethods(flags))
                {
                    if (method.Name == methodName && method.IsDefined(typeof(PunRPC), true) && Fits(method.GetParameters(), args))
                    {
                        return method;
                    }
                }
            }
            return null;
        }

        static bool Fits(ParameterInfo[] parameters, object[] args)
        {
            if (parameters.Length != args.Length)
            {
                return false;
            }
            for (int i = 0; i < args.Length; i++)
            {
                Type t = parameters[i].ParameterType;
                bool ok = args[i] == null ? !t.IsValueType || Nullable.GetUnderlyingType(t) != null : t.IsInstanceOfType(args[i]);
                if (!ok)
                {
                    return false;
                }
            }
            return true;
        }
    }

    public class MonoBehaviourPun : MonoBehaviour
    {
        public PhotonView photonView
        {
            get { return GetComponent<PhotonView>(); }
        }
    }

    // Callbacks are found when delivered: every enabled MonoBehaviourPunCallbacks in the scene.
    public class MonoBehaviourPunCallbacks : MonoBehaviourPun
    {
        public virtual void OnConnectedToMaster()
        {
        }

        public virtual void OnJoinedLobby()
        {
        }

        public virtual void OnJoinRandomFailed(short returnCode, string message)
        {
        }

        public virtual void OnDisconnected(DisconnectCause cause)
        {
        }

        public virtual void OnJoinedRoom()
        {
        }

        public virtual void OnPlayerEnteredRoom(Player newPlayer)
        {
        }

        public virtual void OnPlayerLeftRoom(Player otherPlayer)
        {
        }

        public virtual void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged)
        {
        }

        // Never called here: the local player stays the master client.
        public virtual void OnMasterClientSwitched(Player newMasterClient)
        {
        }
    }
}
