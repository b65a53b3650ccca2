using System.Collections.Generic;
using Photon;
using SelroVan.Events;
using SelroVan.GameData;
using SelroVan.Operations;
using Xunit;

public class BillingAndConnectionTests : EngineTest
{
    [Fact]
    public void BuyingCreditsEndsUnpaidAndGrantsNothing()
    {
        GameDataManager.CheckDataIsLoaded();
        Constants.IS_OFFLINE_BUILD = true;
        ServerRequest.account = Utils.LoadAccount();
        int[] cashBefore = (int[])ServerRequest.account.cash.Clone();
        string initError = null;

        InAppsManager.Init(error => initError = error);
        CreditsUtil.PurchaseCredits(InappData.Product.CashPack1);
        Run(0.1f);
        ServerRequest.LocalUpdate();

        Assert.NotNull(initError);
        Assert.False(InAppsManager.IsBillingAvailable());
        Assert.Equal(cashBefore, ServerRequest.account.cash);
        Constants.IS_OFFLINE_BUILD = false;
        ServerRequest.account = null;
    }

    class StateListener : IPhotonListener
    {
        public readonly List<PhotonClientState> states = new List<PhotonClientState>();
        public void OnServerEvent(AbstractEvent e) { }
        public void OnServerResponse(AbstractResponse response) { }
        public void OnPhotonStateChanged(PhotonClientState state) { states.Add(state); }
    }

    [Fact]
    public void ConnectingWithNoServerAtTheAddressEndsInConnectionError()
    {
        var client = new PhotonClient();
        var listener = new StateListener();
        client.SetListener(listener);

        client.Connect("localhost:5055", false);
        for (int i = 0; i < 10; i++) { client.Service(); client.Update(); }

        Assert.Equal(PhotonClientState.ConnectionError, client.GetState());
        Assert.Equal(new[] { PhotonClientState.Connecting, PhotonClientState.ConnectionError }, listener.states);
    }
}
