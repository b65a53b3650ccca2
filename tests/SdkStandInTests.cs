using System.Collections.Generic;
using ExitGames.Client.Photon;
using OnePF;
using Xunit;

// PhotonClient, InAppsManager and CreditsUtil do not compile yet (they wait on Delegates.cs's AbstractEvent /
// AbstractResponse, InappData, MessageBox, ...): these tests drive the stand-ins the way those files call them.
public class SdkStandInTests
{
    class Recorder : IPhotonPeerListener, IPhotonServer
    {
        public readonly List<object> got = new List<object>();
        public void DebugReturn(DebugLevel level, string message) { got.Add(level); }
        public void OnOperationResponse(OperationResponse r) { got.Add(r.OperationCode); }
        public void OnStatusChanged(StatusCode s) { got.Add(s); }
        public void OnEvent(EventData e) { got.Add(e); }
        public bool OnConnect(PhotonPeer peer, string application) { return application == "SelroVan"; }
        public void OnOperationRequest(PhotonPeer peer, OperationRequest q) { peer.SendResponse(new OperationResponse { OperationCode = q.OperationCode }); }
        public void OnDisconnect(PhotonPeer peer) { got.Add("server saw disconnect"); }
    }

    [Fact]
    public void ConnectWithNoServerRegisteredReportsAFailedConnectOnService()
    {
        var client = new Recorder();
        var peer = new PhotonPeer(client, ConnectionProtocol.Tcp);
        peer.Connect("localhost:4530", "SelroVan");
        Assert.Empty(client.got);
        peer.Service();
        Assert.Equal(new object[] { StatusCode.ExceptionOnConnect, StatusCode.Disconnect }, client.got);
        Assert.False(peer.OpCustom(new OperationRequest { OperationCode = 7 }, true, 0, false));
    }

    [Fact]
    public void RegisteredServerAnswersRequestsDuringService()
    {
        var server = new Recorder();
        PhotonPeer.RegisterServer("localhost:4530", server);
        try
        {
            var client = new Recorder();
            var peer = new PhotonPeer(client, ConnectionProtocol.Tcp);
            peer.Connect("localhost:4530", "SelroVan");
            peer.Service();
            Assert.True(peer.OpCustom(new OperationRequest { OperationCode = 7 }, true, 0, false));
            Assert.Equal(new object[] { StatusCode.Connect }, client.got);
            peer.Service();
            peer.Disconnect();
            peer.Service();
            Assert.Equal(new object[] { StatusCode.Connect, (byte)7, StatusCode.Disconnect }, client.got);
            Assert.Equal(new object[] { "server saw disconnect" }, server.got);

            // the server refuses an application it does not serve
            var login = new Recorder();
            var loginPeer = new PhotonPeer(login, ConnectionProtocol.Tcp);
            loginPeer.Connect("localhost:4530", "WarhammerLoginServer");
            loginPeer.Service();
            Assert.Equal(StatusCode.ExceptionOnConnect, login.got[0]);
        }
        finally { PhotonPeer.RegisterServer("localhost:4530", null); }
    }

    [Fact]
    public void BillingAnswersUnpaidToInitAndPurchase()
    {
        var answers = new List<string>();
        System.Action<string> notSupported = e => answers.Add("not supported");
        System.Action<int, string> failed = (code, e) => answers.Add("failed " + code);
        OpenIABEventManager.billingNotSupportedEvent += notSupported;
        OpenIABEventManager.purchaseFailedEvent += failed;
        try
        {
            // as InAppsManager.InitNativeManager and PurchaseProduct call it
            OpenIAB.init(new Options { verifyMode = OptionsVerifyMode.VERIFY_ONLY_KNOWN, storeSearchStrategy = SearchStrategy.INSTALLER_THEN_BEST_FIT });
            OpenIAB.purchaseProduct("CashPack1", string.Empty);
        }
        finally
        {
            OpenIABEventManager.billingNotSupportedEvent -= notSupported;
            OpenIABEventManager.purchaseFailedEvent -= failed;
        }
        Assert.Equal(new[] { "not supported", "failed 3" }, answers);
    }
}
