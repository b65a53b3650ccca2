// Stand-in for the Photon client library (ExitGames.Client.Photon): not Photon itself. There is no network:
// a peer reaches only a server object registered in this process under the address it connects to.
using System;
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public enum ConnectionProtocol { Udp, Tcp }
    public enum DebugLevel { OFF, ERROR, WARNING, INFO, ALL }
    public enum StatusCode
    {
        Connect, Disconnect, ExceptionOnConnect, EncryptionEstablished, SendError,
        QueueOutgoingReliableWarning, QueueOutgoingUnreliableWarning, QueueOutgoingAcksWarning,
        QueueSentWarning, QueueIncomingReliableWarning, QueueIncomingUnreliableWarning
    }

    public interface IPhotonPeerListener
    {
        void DebugReturn(DebugLevel level, string message);
        void OnOperationResponse(OperationResponse operationResponse);
        void OnStatusChanged(StatusCode statusCode);
        void OnEvent(EventData eventData);
    }

    public class OperationRequest
    {
        public byte OperationCode;
        public Dictionary<byte, object> Parameters;
    }

    public class OperationResponse
    {
        public byte OperationCode;
        public short ReturnCode;
        public string DebugMessage;
        public Dictionary<byte, object> Parameters;
    }

    public class EventData
    {
        public Dictionary<byte, object> Parameters = new Dictionary<byte, object>();
    }

    /// <summary>An in-process server a peer can connect to (the game-server stand-in implements it).</summary>
    public interface IPhotonServer
    {
        /// <summary>A peer connects for the named application; false refuses it (the peer reports a failed connect).</summary>
        bool OnConnect(PhotonPeer peer, string application);
        /// <summary>A request sent with OpCustom; answer with <see cref="PhotonPeer.SendResponse"/> / <see cref="PhotonPeer.SendEvent"/>.</summary>
        void OnOperationRequest(PhotonPeer peer, OperationRequest request);
        void OnDisconnect(PhotonPeer peer);
    }

    /// <summary>
    /// Connects only to a server registered under the address; status changes, responses and events reach the
    /// listener in order during <see cref="Service"/>.
    /// </summary>
    public class PhotonPeer
    {
        static readonly Dictionary<string, IPhotonServer> s_Servers = new Dictionary<string, IPhotonServer>();

        /// <summary>Makes <paramref name="server"/> reachable under <paramref name="address"/>; null removes it.</summary>
        public static void RegisterServer(string address, IPhotonServer server)
        {
            lock (s_Servers)
            {
                if (server == null) s_Servers.Remove(address);
                else s_Servers[address] = server;
            }
        }

        readonly IPhotonPeerListener _listener;
        readonly Queue<Action> _incoming = new Queue<Action>();
        IPhotonServer _server;

        public PhotonPeer(IPhotonPeerListener listener, ConnectionProtocol protocol)
        {
            _listener = listener;
        }

        /// <summary>Milliseconds; kept, there is no link to time out.</summary>
        public int DisconnectTimeout { get; set; } = 10000;
        public int TimePingInterval { get; set; } = 1000;

        public bool Connect(string serverAddress, string applicationName)
        {
            if (_server != null) return false;
            IPhotonServer server;
            lock (s_Servers) s_Servers.TryGetValue(serverAddress ?? "", out server);
            if (server != null && server.OnConnect(this, applicationName))
            {
                _server = server;
                Enqueue(() => _listener.OnStatusChanged(StatusCode.Connect));
            }
            else
            {
                Enqueue(() => _listener.OnStatusChanged(StatusCode.ExceptionOnConnect));
                Enqueue(() => _listener.OnStatusChanged(StatusCode.Disconnect));
            }
            return true;
        }

        public void Disconnect()
        {
            IPhotonServer server = _server;
            if (server == null) return;
            _server = null;
            server.OnDisconnect(this);
            Enqueue(() => _listener.OnStatusChanged(StatusCode.Disconnect));
        }

        public bool EstablishEncryption()
        {
            if (_server == null) return false;
            Enqueue(() => _listener.OnStatusChanged(StatusCode.EncryptionEstablished));
            return true;
        }

        /// <summary>Hands the request to the connected server; false when not connected.</summary>
        public bool OpCustom(OperationRequest request, bool sendReliable, byte channelId, bool encrypt)
        {
            if (_server == null)
            {
                Enqueue(() => _listener.DebugReturn(DebugLevel.ERROR, "OpCustom: not connected"));
                return false;
            }
            _server.OnOperationRequest(this, request);
            return true;
        }

        /// <summary>Called by the server: the response reaches the listener on the next <see cref="Service"/>.</summary>
        public void SendResponse(OperationResponse response) { Enqueue(() => _listener.OnOperationResponse(response)); }
        /// <summary>Called by the server: the event reaches the listener on the next <see cref="Service"/>.</summary>
        public void SendEvent(EventData eventData) { Enqueue(() => _listener.OnEvent(eventData)); }

        /// <summary>Delivers everything that arrived since the last call, in order.</summary>
        public void Service()
        {
            while (true)
            {
                Action next;
                lock (_incoming)
                {
                    if (_incoming.Count == 0) return;
                    next = _incoming.Dequeue();
                }
                next();
            }
        }

        void Enqueue(Action a) { lock (_incoming) _incoming.Enqueue(a); }
    }
}
