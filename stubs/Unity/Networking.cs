// Stand-in for Unity's networking (UNet, UnityEngine.Networking) in host mode in one process: this
// program is the lesson's server and its own client, as the teacher's device is. Commands and RPCs
// are plain calls; a SyncVar's hook is called when the host's client sees the value change.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Networking {
    /// <summary>
    /// Host-mode networking in one process: NetworkManager.StartHost activates NetworkServer and
    /// spawns the scene's NetworkIdentity objects, then the local player. Spawn numbers netIds from
    /// 1 and runs the start callbacks, and CheckSyncVars compares hooked fields against the values
    /// remembered at spawn or at the last check.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : Attribute { public string hook; }

    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute { }

    public struct NetworkInstanceId {
        public uint Value { get; }
        public NetworkInstanceId(uint value) { Value = value; }
        public static bool operator ==(NetworkInstanceId a, NetworkInstanceId b) { return a.Value == b.Value; }
        public static bool operator !=(NetworkInstanceId a, NetworkInstanceId b) { return a.Value != b.Value; }
        public override bool Equals(object o) { return o is NetworkInstanceId other && other.Value == Value; }
        public override int GetHashCode() { return (int)Value; }
        public override string ToString() { return Value.ToString(); }
    }

    public class NetworkConnection { }

    public class NetworkIdentity : MonoBehaviour {
        public bool localPlayerAuthority;
        public NetworkInstanceId netId { get; internal set; }
        public bool isLocalPlayer { get; internal set; }
        public NetworkConnection connectionToClient { get; internal set; }
        public NetworkConnection clientAuthorityOwner { get; internal set; }
        public bool isServer => NetworkServer.active && netId.Value != 0;
        public bool hasAuthority => isServer && (isLocalPlayer || !localPlayerAuthority
            || (clientAuthorityOwner != null && clientAuthorityOwner == NetworkServer.localConnection));

        public bool AssignClientAuthority(NetworkConnection conn) {
            // Unlike UNet, which also refuses an object that was not spawned on an active server,
            // this stub makes no isServer check.
            if (!localPlayerAuthority || clientAuthorityOwner != null || conn == null) {
                Debug.LogError("AssignClientAuthority for " + name + " refused");
                return false;
            }
            clientAuthorityOwner = conn;
            if (hasAuthority) foreach (NetworkBehaviour nb in GetComponents<NetworkBehaviour>()) Engine.Safe(nb.OnStartAuthority);
            return true;
        }

        public bool RemoveClientAuthority(NetworkConnection conn) {
            if (clientAuthorityOwner == null || clientAuthorityOwner != conn) {
                Debug.LogError("RemoveClientAuthority for " + name + " refused: not the owner");
                return false;
            }
            clientAuthorityOwner = null;
            return true;
        }
    }

    public class NetworkBehaviour : MonoBehaviour {
        readonly Dictionary<FieldInfo, object> seen = new Dictionary<FieldInfo, object>();

        NetworkIdentity identity => GetComponent<NetworkIdentity>();
        public bool isServer => identity != null && identity.isServer;
        public bool isClient => NetworkServer.active;
        public bool isLocalPlayer => identity != null && identity.isLocalPlayer;
        public bool hasAuthority => identity != null && identity.hasAuthority;
        public NetworkInstanceId netId => identity != null ? identity.netId : default;
        public NetworkConnection connectionToClient => identity?.connectionToClient;

        public virtual void OnStartServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStartLocalPlayer() { }
        public virtual void OnStartAuthority() { }

        IEnumerable<(FieldInfo field, MethodInfo hook)> HookedSyncVars() {
            foreach (FieldInfo f in GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
                var sv = f.GetCustomAttribute<SyncVarAttribute>();
                if (sv?.hook == null) continue;
                MethodInfo hook = GetType().GetMethod(sv.hook, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { f.FieldType }, null);
                if (hook != null) yield return (f, hook);
            }
        }

        internal void RememberSyncVars() {
            foreach (var (f, _) in HookedSyncVars()) seen[f] = f.GetValue(this);
        }

        /// <summary>For every spawned behaviour, a hooked SyncVar whose value changed since the last frame calls its
        /// hook with the new value while the field still holds the old one; then the field takes the new value.</summary>
        internal static void CheckSyncVars(IEnumerable<GameObject> objects) {
            foreach (NetworkBehaviour nb in objects.SelectMany(g => g.GetComponents<NetworkBehaviour>()).ToList()) {
                if (!nb.isServer) continue;
                foreach (var (f, hook) in nb.HookedSyncVars()) {
                    object now = f.GetValue(nb);
                    // A value that is set and then set back between two checks fires no hook here,
                    // whereas UNet's generated setter calls the hook on a host during the
                    // assignment itself.
                    if (!nb.seen.TryGetValue(f, out object before) || Equals(before, now)) continue;
                    nb.seen[f] = now;
                    f.SetValue(nb, before);
                    Engine.Safe(() => hook.Invoke(nb, new[] { now }));
                    f.SetValue(nb, now);
                }
            }
        }
    }

    public static class NetworkServer {
        static readonly Dictionary<NetworkInstanceId, NetworkIdentity> spawned = new Dictionary<NetworkInstanceId, NetworkIdentity>();
        static uint nextId = 1;
        public static bool active { get; private set; }
        public static NetworkConnection localConnection { get; private set; }

        public static GameObject FindLocalObject(NetworkInstanceId netId) {
            return spawned.TryGetValue(netId, out NetworkIdentity id) && id ? id.gameObject : null;
        }

        internal static void StartHost() {
            active = true;
            localConnection = new NetworkConnection();
        }

        internal static void Spawn(NetworkIdentity id) {
            id.netId = new NetworkInstanceId(nextId++);
            spawned[id.netId] = id;
            NetworkBehaviour[] behaviours = id.GetComponents<NetworkBehaviour>();
            foreach (NetworkBehaviour nb in behaviours) {
                nb.RememberSyncVars();
                Engine.Safe(nb.OnStartServer);
                Engine.Safe(nb.OnStartClient);
                if (id.isLocalPlayer) Engine.Safe(nb.OnStartLocalPlayer);
                if (id.hasAuthority) Engine.Safe(nb.OnStartAuthority);
            }
        }

        internal static void Reset() {
            spawned.Clear();
            nextId = 1;
            active = false;
            localConnection = null;
        }
    }

    public class NetworkManager : MonoBehaviour {
        public static NetworkManager singleton { get; internal set; }
        public GameObject playerPrefab;

        void Awake() { singleton = this; }

        /// <summary>Starts the server and its local client: spawns the scene's networked objects, then the player.</summary>
        public void StartHost() {
            NetworkServer.StartHost();
            foreach (NetworkIdentity id in Engine.ActiveObjects().SelectMany(g => g.GetComponents<NetworkIdentity>()).ToList())
                NetworkServer.Spawn(id);
            // Unity's NetworkManager logs an error and adds no player when the player prefab is
            // empty or lacks a NetworkIdentity; this stub makes neither check before using pid.
            GameObject player = Instantiate(playerPrefab);
            var pid = player.GetComponent<NetworkIdentity>();
            pid.isLocalPlayer = true;
            pid.connectionToClient = NetworkServer.localConnection;
            NetworkServer.Spawn(pid);
        }
    }
}
