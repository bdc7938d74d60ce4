// Stand-in for the FishNet networking library, in host mode: this process is the server and its
// one client, so an RPC runs in place when it is called. The network itself is not rebuilt.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using UnityEngine;

namespace FishNet
{
    public static class InstanceFinder
    {
        // True while the host runs; a test may switch it off to reach the client paths.
        public static bool IsServer { get; set; } = true;
    }
}

namespace FishNet.Connection
{
    public class NetworkConnection { }
}

namespace FishNet.Managing.Logging
{
    public enum LoggingType { Common }
}

namespace FishNet.Object.Synchronizing
{
    /// <summary>
    /// This only marks a field and nothing is sent, since in host mode there is one copy of each
    /// value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SyncVarAttribute : Attribute { }
}

namespace FishNet.Object
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ServerRpcAttribute : Attribute
    {
        public bool RequireOwnership = true;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ObserversRpcAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class TargetRpcAttribute : Attribute { }

    public enum DespawnType { Destroy, Pool }

    public class NetworkObject : MonoBehaviour { }

    public class NetworkBehaviour : MonoBehaviour
    {
        private bool _started;

        public bool IsServer => InstanceFinder.IsServer;

        public virtual void Awake() { }

        public virtual void OnStartServer() { }

        public virtual void OnStartClient() { }

        internal override void Started() => StartNetwork();

        private void StartNetwork()
        {
            if (_started) return;
            _started = true;
            if (IsServer) OnStartServer();
            OnStartClient();
        }

        public void Spawn(GameObject go)
        {
            foreach (var behaviour in go.GetComponentsInChildren<NetworkBehaviour>()) behaviour.StartNetwork();
        }

        public void Despawn(DespawnType despawnType) => Despawn(gameObject, despawnType);

        /// <summary>
        /// FishNet runs OnStopServer and OnStopClient on despawn, but this stub runs neither; a
        /// pooled object just goes inactive and keeps its started flag, so a later Spawn does not
        /// start it again.
        /// </summary>
        public void Despawn(GameObject go, DespawnType despawnType)
        {
            if (despawnType == DespawnType.Pool) go.SetActive(false);
            else Destroy(go);
        }

        // Objects are spawned here without an owner, so there is none to remove.
        public void RemoveOwnership() { }
    }
}

namespace FishNet.Serializing
{
    public class Writer
    {
        private readonly List<byte> _bytes = new();

        public void WriteInt32(int value)
        {
            var bytes = new byte[4];
            BinaryPrimitives.WriteInt32LittleEndian(bytes, value);
            _bytes.AddRange(bytes);
        }

        public void WriteBytes(byte[] value, int offset, int count) => _bytes.AddRange(new ArraySegment<byte>(value, offset, count));

        public ArraySegment<byte> GetArraySegment() => new(_bytes.ToArray());
    }

    public class Reader
    {
        private readonly ArraySegment<byte> _data;
        private int _position;

        public Reader(ArraySegment<byte> data) => _data = data;

        public int Remaining => _data.Count - _position;

        public int ReadInt32()
        {
            var value = BinaryPrimitives.ReadInt32LittleEndian(_data.AsSpan(_position));
            _position += 4;
            return value;
        }

        public void ReadBytes(ref byte[] buffer, int count)
        {
            _data.AsSpan(_position, count).CopyTo(buffer);
            _position += count;
        }
    }
}
