using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The online build's part of the host: the game-server stand-in on this machine, under the address the host's
/// setting names (<see cref="ConnectionLogic.serverConnectionAdress"/>), and the set-ups of the connection and
/// daily reward scenes with the objects their code fills. Called after the scenes are registered.
/// </summary>
public static class Online
{
    public static GameServer server;

    public static void Register()
    {
        server = GameServer.Start(ConnectionLogic.serverConnectionAdress);

        SceneManager.Register("ConnectionScene", () =>
        {
            ConnectionLogic logic = new GameObject("Connection").AddComponent<ConnectionLogic>();
            GameObject ui = Placeholders.Mark(new GameObject("ConnectionUI"));
            logic.statusLabel = Child("Status", ui).AddComponent<UILabel>();
            logic.retryButton = Child("RetryButton", ui);
            logic.retryButton.AddComponent<UILabel>().text = LocalizationUtils.LocalizeText("button_retry");
            logic.retryButton.AddComponent<UIButton>().onClick.Add(new EventDelegate(logic.Retry));
            logic.retryButton.SetActive(false);
            Placeholders.Mark(logic.gameObject);
        });

        SceneManager.Register("DailyRewardScene", () =>
        {
            DailyRewardsListUI rewards = new GameObject("DailyRewards").AddComponent<DailyRewardsListUI>();
            rewards.rewardsGrid = Child("Grid", rewards.gameObject).AddComponent<UIGridCentered>();
            // the tile template lies in a hidden part, so that only its copies show
            GameObject prefabs = Child("Prefabs", rewards.gameObject);
            prefabs.SetActive(false);
            rewards.containerPrefab = Container("RewardPrefab", prefabs);
            rewards.rewardPanel = Child("RewardPanel", rewards.gameObject).AddComponent<UIPanel>();
            rewards.finalReward = Container("FinalReward", rewards.rewardPanel.gameObject);
            GameObject ok = Child("OkButton", rewards.rewardPanel.gameObject);
            ok.AddComponent<UILabel>().text = LocalizationUtils.LocalizeText("button_ok");
            ok.AddComponent<UIButton>().onClick.Add(new EventDelegate(() =>
            {
                rewards.Close();
                SceneLoaderLogic.LoadScene(LobbyLogic.SCENE_NAME);
            }));
            rewards.rewardPanel.gameObject.SetActive(false);
            Placeholders.Mark(rewards.gameObject);
            ConnectionLogic.ShowDailyReward(rewards);
        });
    }

    /// <summary>What the game server does on its own: "message TEXT" sends a system message, "drop" drops the
    /// connections, "kick" sends the players back to the connection scene; "newday" starts a new day in game for the player; "stop" leaves no server at the address until "start".</summary>
    public static void Command(string command)
    {
        string[] words = command.Split(' ', 2);
        if (words[0] == "message") server.SendToAll(new SelroVan.Events.MessageFromServerEvent { messageType = SelroVan.Events.MessageFromServerEvent.MessageType.SystemMessage, systemMessage = words.Length > 1 ? words[1] : "" });
        else if (words[0] == "drop") server.DropConnections();
        else if (words[0] == "kick") server.SendToAll(new SelroVan.Events.AbstractEvent(SelroVan.Events.EventId.Disconnect));
        else if (words[0] == "newday") server.NewDay();
        else if (words[0] == "stop") server.Stop();
        else if (words[0] == "start") ExitGames.Client.Photon.PhotonPeer.RegisterServer(server.address, server);
        else throw new ArgumentException("server message TEXT|drop|kick|newday|stop|start");
    }

    static GameObject Child(string name, GameObject parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>A reward tile: its label and icons, and the highlight tween that tells the tile when it ends.</summary>
    static DailyRewardContainerUI Container(string name, GameObject parent)
    {
        GameObject go = Child(name, parent);
        TweenScale tween = go.AddComponent<TweenScale>();
        tween.duration = 0.05f;
        tween.enabled = false;
        DailyRewardContainerUI container = go.AddComponent<DailyRewardContainerUI>();
        tween.onFinished.Add(new EventDelegate(container, "OnAnimationFinished"));
        container.rewardText = Child("Amount", go).AddComponent<UILabel>();
        container.loginNumText = Child("Day", go).AddComponent<UILabel>();
        foreach (string icon in new[] { "Credits", "Parts", "ReviveRunes", "CraftRunes", "Boosters", "Unavailable" })
        {
            Child(icon, go).SetActive(false);
        }
        container.iconCredits = go.transform.Find("Credits").gameObject;
        container.iconParts = go.transform.Find("Parts").gameObject;
        container.iconReviveRunes = go.transform.Find("ReviveRunes").gameObject;
        container.iconCraftRunes = go.transform.Find("CraftRunes").gameObject;
        container.iconBoosters = go.transform.Find("Boosters").gameObject;
        container.unavailableOverlay = go.transform.Find("Unavailable").gameObject;
        return container;
    }
}
