/*
 * Wraps a Photon TCP peer for the game client: it connects, sends operation requests, and turns
 * server replies, events and status changes into state changes and listener calls. Most Photon
 * callbacks only enqueue closures under a lock, and Update runs one queued action per call, so
 * both Service (to pump the peer) and Update (to apply results) must be called regularly. Requests
 * that fail to send are resent a few times, then parked in _failedRequest and replayed once a
 * reconnect authorization succeeds. ProtocolConverter unwraps serialized messages carried under
 * one fixed parameter key and maps replies back to operation codes.
 */
using ExitGames.Client.Photon;
using Photon;

using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using WarhammerCommon.Login;
using WarhammerCommon.Protocol;
using WarhammerCommon.Protocol.Requests;
using WarhammerCommon.Protocol.Responses;

using SelroVan.Events;
using SelroVan.GameData;
using SelroVan.Operations;
using SelroVan.Utils;

public class PhotonClient : IPhotonPeerListener
{
    /// <summary>
    /// Drives IsConnected, IsAuthorized and Connect's early return; most changes go through
    /// SetState so the listener hears them, but HandleEvent and the reconnect branch of
    /// OnOperationResponse assign it directly without notifying.
    /// </summary>
    private PhotonClientState _state;
	private PhotonPeer _peer;
    private IPhotonListener _listener;
    /// <summary>
    /// Set by Disconnect so the next unhandled status becomes a plain Disconnected state rather
    /// than a ConnectionError; HandleStatusChanged resets it.
    /// </summary>
    private bool _disconnectedByRequest;
    /// <summary>
    /// FIFO of work posted by the Photon callbacks; every access is locked, and Update dequeues and
    /// runs one action per call.
    /// </summary>
    private Queue<Action> _actionsStack;
    /// <summary>
    /// Server message still waiting for a free MessageBox; only the latest one is kept, and Update
    /// retries it.
    /// </summary>
    private MessageFromServerEvent _messageFromServer;

    /// <summary>
    /// True between sending a reconnecting Authorize and receiving its reply; while it is set,
    /// ExecuteRequest parks requests instead of sending them.
    /// </summary>
    private bool _isReconnecting;
    /// <summary>
    /// Last sent request other than Login or Authorize, kept so a SendError can resend it; any
    /// operation response clears it.
    /// </summary>
    private AbstractOperation _lastRequest;
    /// <summary>
    /// Resends of _lastRequest since the last response; HandleStatusChanged allows at most three.
    /// </summary>
    private int _sendRequestAttempts;
    /// <summary>
    /// One request held back while offline or reconnecting, replayed after a successful reconnect
    /// authorization.
    /// </summary>
    private AbstractOperation _failedRequest;

    /// <summary>
    /// Set when an error response or a listener exception forces Disconnect; the resulting status
    /// change then loads ConnectionScene.
    /// </summary>
    private bool _shouldLoadConnectionScene;

    public PhotonClient()
    {
		_actionsStack = new Queue<Action>();
        // A peer exists from construction, so Service, Disconnect and GetPing can run before
        // Connect, which replaces it.
        _peer = new PhotonPeer(this, ConnectionProtocol.Tcp);
        // DisconnectTimeout is in milliseconds, here 10 seconds.
        _peer.DisconnectTimeout = 10000;
    }

    public void SetListener(IPhotonListener listener)
    {
        _listener = listener;
    }

    public void Connect(string serverAdress, bool isGameServer)
    {
        // Only Connected and Authorized return early; from any other state a fresh peer is
        // created.
        if (_state == PhotonClientState.Connected || _state == PhotonClientState.Authorized)
        {
            return;
        }

        if (string.IsNullOrEmpty(serverAdress))
        {
            Debug.LogError("Invalid server adress: " + serverAdress);
            SetState(PhotonClientState.ConnectionError);
            return;
        }

        try
        {
            SetState(PhotonClientState.Connecting);
            
            Debug.Log("Server adress: " + serverAdress + ", isGameServer:" + isGameServer);
    
            _peer = new PhotonPeer(this, ConnectionProtocol.Tcp);
            _peer.DisconnectTimeout = 10000;
            // The application name picks the game server or the login server application,
            // depending on isGameServer.
            _peer.Connect(serverAdress, isGameServer ? "SelroVan" : "WarhammerLoginServer");
            
        }
        catch (Exception  e)
        {
            // Any exception from connecting ends in ConnectionError instead of reaching the
            // caller.
            Debug.LogError(e);
            SetState(PhotonClientState.ConnectionError);
        }
    }

 
    public void ExecuteRequest(AbstractOperation request)
    {
		// The flag is true only for Login and Authorize; it goes to OpCustom's last argument and
		// also keeps these two out of _lastRequest, so they are never resent on SendError.
		bool unreliable = request.operationCode == OperationCodes.Login || request.operationCode == OperationCodes.Authorize;
        // While a reconnect is pending or the link is down, the first request is parked for
        // replay; a second one arriving while one is parked is dropped, reconnecting is abandoned
        // and the peer disconnects.
        if (_isReconnecting || !IsConnected())
        {
            if (_failedRequest == null)
            {
                _failedRequest = request;
            }
            else
            {
                _isReconnecting = false;
                Disconnect();
            }
            return;
        }

        if (request.operationCode == OperationCodes.Authorize)
        {
            // A reconnecting authorization sets continueMatchMaking only when the lobby exists and
            // shows its PvP search screen, and marks the reconnect as pending.
            if (((AuthorizationRequest)request).isRecconecting)
            {
                ((AuthorizationRequest)request).continueMatchMaking = SingletonOneScene<LobbyUI>.IsExists() && SingletonOneScene<LobbyUI>.Instance().GetCurrentScreenName().Equals(SingletonOneScene<LobbyUI>.Instance().screenPvpSearch.name);
                _isReconnecting = true;
            }
            else
            {
                // A non-reconnecting authorization discards any request left over from before.
                _lastRequest = null;
                _failedRequest = null;
            }
        }

        // The request object builds its own Photon request, which is always sent reliably on
        // channel 0.
        OperationRequest operationRequest = ProtocolConverter.BeforeSendRequest(request);
        _peer.OpCustom(operationRequest, true, 0, unreliable);
        
        if (!unreliable)
        {
            _lastRequest = request;
        }        
    }

    public bool IsConnected()
    {
        // EncryptionEstablished counts as connected, which lets requests such as Authorize go out
        // before the client is authorized.
        return _state == PhotonClientState.Connected || _state == PhotonClientState.EncryptionEstablished || _state == PhotonClientState.Authorized;
    }

    public void Disconnect()
    {
        // Marks the coming status change as requested, so HandleStatusChanged sets Disconnected
        // instead of ConnectionError and skips the connection-lost analytics.
        _disconnectedByRequest = true;
        _peer.Disconnect();
    }

    #region IPhotonPeerListener

    public void OnEvent(EventData data)
    {
        // A null message means a plain Photon event, which is queued unchanged.
        IMessage message = ProtocolConverter.GetMessage(data);
        if (message != null)
        {
            // Responses arrive as events; they go to OnOperationResponse at once, and data is
            // nulled so nothing is queued for HandleEvent.
            if (message is IResponse)
            {
                data = null;
                OperationResponse operationResponse = ProtocolConverter.ConvertResponse((IResponse)message);
                OnOperationResponse(operationResponse);
            }
            else
            {
                data = ProtocolConverter.ConvertEvent((IEvent)message);
            }
        }

		if(data != null)
		{
			lock(_actionsStack)
			{
				// The lambda captures data, so HandleEvent later receives the value converted
				// above.
				_actionsStack.Enqueue(() => HandleEvent(data));
			}
		}
    }

    private void HandleEvent(EventData data)
    {
        // The id picks the handler: Disconnect, GameReady and achievement events stop here, while
        // MessageFromServer is shown and still forwarded to the listener.
        AbstractEvent evt = (AbstractEvent)Serializer.DeserializeValue(typeof(AbstractEvent), data.Parameters);

        if (evt.id == EventId.Disconnect)
        {
            // Assigned directly, bypassing SetState, so the listener is not notified before
            // ConnectionScene loads.
            _state = PhotonClientState.EncryptionEstablished;
            
			ConnectionLogic.shouldClearAccount = true;
            ApplicationWrapper.LoadLevel("ConnectionScene");
            return;
        }

        if (evt.id == EventId.GameReady)
        {
            GameReadyEvent gameReady = (GameReadyEvent)evt;

            HandleGameReadyEvent(gameReady);

            // In the lobby the lobby logic takes over; elsewhere the mission scene loads from the
            // missionData that HandleGameReadyEvent just filled.
            if (SingletonOneScene<LobbyLogic>.IsExists())
            {
                SingletonOneScene<LobbyLogic>.Instance().OnGameReady(gameReady);
            }
            else
            {
                SceneLoaderLogic.LoadScene(ServerRequest.missionData.sceneName);
            }

            return;
        }

        if (evt.id == EventId.AchievementEvent)
        {
            HandleAchievementEvent(((AchievementEvent)evt));
            return;
        }

        if (evt.id == EventId.MessageFromServer)
        {
            Debug.Log("MessageFromServer received: type=" + ((MessageFromServerEvent)evt).messageType + ", data=" + ((MessageFromServerEvent)evt).data);
            ShowServerMessage((MessageFromServerEvent)evt);
        }

        if (_listener == null)
        {
            Debug.LogError("PhotonClient: no listener to handle server event: " + evt.id);
            return;
        }

        _listener.OnServerEvent(evt);
    }

    private void HandleAchievementEvent(AchievementEvent e)
    {
        // Achievements reach Steam only when GetParams returns false and Steam is initialized.
        if (ConnectionLogic.GetParams())
            return;

        if (SteamManager.Initialized)
        {
            HandleAchievementEventSteam(e);
        }
    }

    private void HandleAchievementEventSteam(AchievementEvent e)
    {
        var gameId = new Steamworks.CGameID(Steamworks.SteamUtils.GetAppID());

        // An achievement with maxProgress 1 is unlocked outright; any other sets the stat named by
        // strId to newProgress. Only a successful Steam call is reported to the server, and
        // StoreStats runs after every entry either way.
        foreach (var state in e.achievements)
        {
            var success = false;
            if (state.maxProgress == 1)
            {
                success = Steamworks.SteamUserStats.SetAchievement(state.strId);
            }
            else
            {
                success = Steamworks.SteamUserStats.SetStat(state.strId, state.newProgress);
            }

            if (success)
            {
                // Goes through ExecuteRequest, so while offline it is parked or triggers a
                // disconnect like any other request.
                ExecuteRequest(new ReceiveAchievementRequest()
                {
                    strId = state.strId,
                    newValue = state.newProgress
                });
                Debug.Log(string.Format("Player set value [{0}] to achievement [{1}]", state.newProgress, state.strId));
            }
            else
            {
                Debug.LogWarning(string.Format("Steam return failure on achievement [{0}] increment", state.strId));
            }
            Steamworks.SteamUserStats.StoreStats();
        }
    }

    /// <summary>
    /// Static, so it runs without an instance; it copies the game-ready payload into
    /// ServerRequest's static fields and looks the mission up in MissionsDB by missionId.
    /// </summary>
    public static void HandleGameReadyEvent(GameReadyEvent gameReady)
    {
        ServerRequest.recievedTeam = gameReady.team;
        ServerRequest.recievedTeamsHumanity = gameReady.teamsHumanity;
        ServerRequest.missionData = AbstractDB<MissionsDB, MissionData>.Get(gameReady.missionId);
        ServerRequest.opponentData = gameReady.opponentData;
        ServerRequest.randomNumber = gameReady.randomNumber;
        ServerRequest.precalculatedChallengeRewards = gameReady.precalculatedChallengeRewards;
        ServerRequest.difficulty = gameReady.difficulty;

        // A game with an opponent is PvP; a later game against the AI is not.
        ServerRequest.isPvp = gameReady.opponentData != null;

        Debug.LogWarning("HandleGameReadyEvent. ServerRequest.opponentData=" + ServerRequest.opponentData);
    }

    private void ShowServerMessage(MessageFromServerEvent e)
    {
        // With no MessageBox, or one already open, the event is stored and Update calls this again
        // until it can be shown; a newer message replaces a stored one.
        if (!MessageBox.IsExists() || MessageBox.IsShowing())
        {
            _messageFromServer = e;
            return;
        }

        // Cleared before showing so Update stops retrying.
        _messageFromServer = null;
        string msgText;

        switch(e.messageType)
        {
            case MessageFromServerEvent.MessageType.ServerMaintenance:
                // e.data is passed as the localization format argument.
                msgText = LocalizationUtils.LocalizeText("server_message_maintenance_soon", new object[]{e.data});

                SingletonCrossScene<AnalyticsHelper>.Instance().OnReceiveServerMaintenanceMessage();

                break;
            case MessageFromServerEvent.MessageType.SystemMessage:
                    msgText = e.systemMessage;
                break;
            default:
                // Unknown types still open a box, showing the raw type and data.
                msgText = "Unhandled server message: " + e.messageType + ", data=" + e.data + ", systemMessage=" + e.systemMessage;
                Debug.LogError (msgText);
            break;
        }

        MessageBox.ShowMessage(false, msgText, "button_ok");

        Debug.Log("ServerMessage: type=" + e.messageType + ", data=" + e.data);

    }

    public void OnOperationResponse(OperationResponse response)
    {
        // Any response counts as an answer, so the resend candidate and the retry counter are
        // reset before the reply is routed.
        _lastRequest = null;
        _sendRequestAttempts = 0;


        // The reply to a reconnect authorization is handled immediately instead of being queued,
        // and it never reaches the listener: the state is set directly.
        if (_isReconnecting && response.OperationCode == (byte)OperationCodes.Authorize)
        {
            // Cleared before the replay below; otherwise ExecuteRequest would park the replayed
            // request again.
            _isReconnecting = false;
            _state = PhotonClientState.Authorized;

            // A return code of 2 drops the parked request; any other code replays it.
            if (response.ReturnCode == 2)
            {
                _failedRequest = null;
            }
            else if (_failedRequest != null)
            {
                AbstractOperation operation = _failedRequest;
                _failedRequest = null;
                ExecuteRequest(operation);
            }

            // Parsed only to check for a daily reward; opening that scene is queued so it runs
            // from Update.
            AuthorizationResponse authorizationResponse = (AuthorizationResponse)CreateOperationResponse(response);
            if(authorizationResponse.isDailyRewardAvailable)
            {
	            lock(_actionsStack)
	            {
					_actionsStack.Enqueue(OpenDailyRewardScene);
	            }
            }
            return;
        }

        lock(_actionsStack)
        {
            // Every other response is queued for HandleOperationResponse and handled in arrival
            // order.
            _actionsStack.Enqueue(() => HandleOperationResponse(response));
        }
    }

    private void OpenDailyRewardScene()
    {
        // Returns only in the Lobby on a screen other than the default or PvP search screen;
        // outside the Lobby, or on those two screens, the daily reward scene loads.
        if ("Lobby".Equals(ApplicationWrapper.loadedLevelName) 
         && !SingletonOneScene<LobbyUI>.Instance().GetCurrentScreenName().Equals(SingletonOneScene<LobbyUI>.Instance().defaultScreen.name) 
         && !SingletonOneScene<LobbyUI>.Instance().GetCurrentScreenName().Equals(SingletonOneScene<LobbyUI>.Instance().screenPvpSearch.name))
        {
            return;
        }

        ServerRequest.ClearOneTimeResponseListener();
        ApplicationWrapper.LoadLevel("DailyRewardScene");
    }

    private void HandleOperationResponse(OperationResponse response)
    {
        // Any non-OK code is fatal: the link is dropped with _shouldLoadConnectionScene set, so
        // the resulting status change loads ConnectionScene.
        if (response.ReturnCode != (short)ErrorCodes.OK)
        {
            ServerRequest.ClearOneTimeResponseListener();
            Debug.LogError("Operation " + (OperationCodes)response.OperationCode + " failed: " + response.DebugMessage);

            _shouldLoadConnectionScene = true;
            Disconnect();
            return;
        }

        if (response.OperationCode == (byte)OperationCodes.Authorize)
        {
            // The state becomes Authorized before the listener sees the response, so IsAuthorized
            // is already true inside OnServerResponse.
            SetState(PhotonClientState.Authorized);
        }        

        // Failures while building the typed response or inside the listener take the same
        // disconnect path as an error code.
        try
        {
            AbstractResponse operationResponse = CreateOperationResponse(response);
            _listener.OnServerResponse(operationResponse);
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            _shouldLoadConnectionScene = true;
            Disconnect();
        }
    }

    private AbstractResponse CreateOperationResponse(OperationResponse response)
    {
        AbstractResponse operationResponse;
        // Unlisted codes fall back to a plain AbstractResponse that carries the code.
        switch ((OperationCodes)response.OperationCode)
        {
            case OperationCodes.AbortMatchMaking:
                operationResponse = new AbortMatchMakingResponse();
                break;
            case OperationCodes.Authorize:
                operationResponse = new AuthorizationResponse();
                break;     
            case OperationCodes.CraftCards:
                operationResponse = new CraftCardResponse();
                break;
            case OperationCodes.DropCards:
                operationResponse = new DropCardsResponse();
                break;
            case OperationCodes.GetDailyReward:
                operationResponse = new GetDailyRewardResponse();
                break;
            case OperationCodes.Login:
                operationResponse = new SelroVan.Operations.LoginResponse();
                break;
            case OperationCodes.OpenBooster:
                operationResponse = new OpenBoosterResponse();
                break;
            case OperationCodes.PurchaseCash:
                // PurchaseCash uses a generic paid response that keeps its code.
                operationResponse = new PaidOperationResponse((OperationCodes)response.OperationCode);
                break;
            case OperationCodes.ReconnectGame:
                operationResponse = new ReconnectGameResponse();
                break;
            case OperationCodes.RedeemPromoCode:
                operationResponse = new RedeemPromoCodeResponse();
                break;
            case OperationCodes.UpdateLegendaryPlace:
                operationResponse = new UpdateLegendaryPlaceResponse();
                break;
            case OperationCodes.UseCard:
                operationResponse = new UseCardResponse();
                break;
            case OperationCodes.UpdateDiscounts:
                operationResponse = new UpdateDiscountsResponse();
                break;
            case OperationCodes.ReceiveSuggestion:
                operationResponse = new ReceiveSuggestionResponse();
                break;
            case OperationCodes.InfoEvents:
                operationResponse = new InfoEventsResponse();
                break;
            case OperationCodes.SyncGame:
                operationResponse = new SyncGameResponse();
                break;
            case OperationCodes.PlayerReadyForTurn:
                operationResponse = new PlayerReadyForTurnResponse();
                break;
            case OperationCodes.ReceiveADV:
                operationResponse = new ReceiveADVResponse();
                break;
            case OperationCodes.GetCoolDown:
                operationResponse = new GetCoolDownResponse();
                break;
            case OperationCodes.RewardedVideo:
                operationResponse = new RewardedVideoResponse();
                break;
            case OperationCodes.ResetAccountProgress:
                operationResponse = new ResetAccountProgressResponse();
                break;

            case OperationCodes.GetRatingByCounter:
                operationResponse = new GetRatingByCounterResponse();
                break;

            case OperationCodes.ClientIsAFK:
                operationResponse = new ClientIsAFKResponse();
                break;
                
            case OperationCodes.UnlockAddon:
                operationResponse = new UnlockAddonResponse();
                break;

            default:
                operationResponse = new AbstractResponse((OperationCodes)response.OperationCode);
                break;
        }
    
        // Fields are filled only when parameters exist; otherwise the response keeps its defaults.
        if (response.Parameters != null && response.Parameters.Count > 0)
        {
            Serializer.FromData(response.Parameters, operationResponse);
        }

        return operationResponse;
    }
   
    public void DebugReturn(DebugLevel level, string message)
    {
        Debug.LogWarning("DebugReturn: " + message);
    }

    public void OnStatusChanged(StatusCode statusCode)
    {
        Debug.Log("PhotonClient.OnStatusChanged: " + statusCode);
        // Only queued here; the reaction runs later in HandleStatusChanged through Update.
        lock (_actionsStack)
        {
			_actionsStack.Enqueue(() => HandleStatusChanged(statusCode));
        }
    }

	private void HandleStatusChanged(StatusCode statusCode)
	{
		Debug.Log("PhotonClient status changed: " + statusCode);
		// Encryption is requested right after connecting; its success arrives later as
		// EncryptionEstablished.
		if (statusCode == StatusCode.Connect)
		{
			SetState(PhotonClientState.Connected);
			_peer.EstablishEncryption();
		}
		else if(statusCode == StatusCode.EncryptionEstablished)
		{
			SetState(PhotonClientState.EncryptionEstablished);
		}
		else if(statusCode == StatusCode.QueueOutgoingReliableWarning
			|| statusCode == StatusCode.QueueOutgoingUnreliableWarning
			|| statusCode == StatusCode.QueueOutgoingAcksWarning
			|| statusCode == StatusCode.QueueSentWarning
			|| statusCode == StatusCode.QueueIncomingReliableWarning
			|| statusCode == StatusCode.QueueIncomingUnreliableWarning)
		{
			Debug.LogWarning("Photon warning recieved: " + statusCode);
		}
		else if (statusCode == StatusCode.SendError && _lastRequest != null && _sendRequestAttempts < 3)
		{
			// SendError resends the last request up to three times: attempts go from 0 to 1, 1 to
			// 2 and 2 to 3 with one resend each, and a fourth SendError falls through to the
			// branch below.
			if (_lastRequest != null)
			{
				_sendRequestAttempts++;
				ExecuteRequest(_lastRequest);
			}
		}
		else
		{
			// Every other status, including SendError after the retries, parks the unanswered
			// request for replay after a reconnect.
			if(_lastRequest != null) {
				_failedRequest = _lastRequest;
				_lastRequest = null;
			}
        
			bool nobodyHandled = false;
			PhotonClientState oldState = _state;
            
			// A requested disconnect ends in Disconnected and consumes the flag.
			if (_disconnectedByRequest)
			{
				SetState(PhotonClientState.Disconnected);
				_disconnectedByRequest = false;
			}
			else if(!(statusCode == StatusCode.Disconnect && _state == PhotonClientState.ConnectionError))
			{
                // Otherwise the state becomes ConnectionError and the loss is reported with the
                // previous state; a Disconnect status arriving while already in ConnectionError is
                // skipped, so one loss is reported once.
                AnalyticsHelper.isConnectionLostHandled = false;
				nobodyHandled = true;
				SetState(PhotonClientState.ConnectionError);
			}

			if (nobodyHandled)
			{
                SingletonCrossScene<AnalyticsHelper>.Instance().OnConnectionLost(statusCode.ToString(), oldState.ToString ());
			}
        
			// The flag is consumed here, and ConnectionScene is not reloaded if it is already
			// current.
			if (_shouldLoadConnectionScene && ApplicationWrapper.loadedLevelName != "ConnectionScene")
			{
				_shouldLoadConnectionScene = false;
				ApplicationWrapper.LoadLevel("ConnectionScene");
			}
		}
	}

    
    #endregion

    private void SetState(PhotonClientState state)
    {
        // Unchanged states are ignored, so the listener hears only real transitions.
        if (state == _state)
        {
            return;
        }

        _state = state;

        if (state == PhotonClientState.ConnectionError)
        {
            Debug.LogError("Connection state: " + state);
        }

        // The new state is stored even without a listener; only the notification is skipped.
        if (_listener == null)
        {
            Debug.LogError("PhotonClient: no listener to handle status change: " + state);
            return;
        }

        _listener.OnPhotonStateChanged(_state);
    }


    public void Service()
    {
        // PhotonPeer.Service sends queued commands and dispatches incoming ones, which is what
        // invokes OnEvent, OnOperationResponse and OnStatusChanged.
        _peer.Service();
    }

	public void Update()
	{
	    // One action per call, so a burst of callbacks is worked off over several calls in arrival
	    // order; the action runs outside the lock so it can enqueue more work.
	    Action action = null;
		lock (_actionsStack)
		{
		    if (_actionsStack.Count > 0)
		    {
		        action = _actionsStack.Dequeue();
		    }
		}

	    if (action != null)
	    {
	        action();
	    }

	    // Retries a server message that could not be shown earlier.
	    if (_messageFromServer != null)
	    {
	        ShowServerMessage(_messageFromServer);
	    }
	}

    public bool IsAuthorized()
    {
        return _state == PhotonClientState.Authorized;
    }
	
	public PhotonClientState GetState() {
		return _state;
	}

    public int GetPing()
    {
        return _peer.TimePingInterval;    
    }

    private List<AchievementState> forSaveAchievementStates;
}

/// <summary>
/// Bridges Photon parameter dictionaries and WarhammerCommon messages: serialized messages travel
/// as a byte array under the FAKE_CODE key, and replies are rebuilt as OperationResponses with an
/// operation code.
/// </summary>
public static class ProtocolConverter
{
    private static readonly byte FAKE_CODE = 127;

    private static readonly MessageSerializer _serializer;

    /// <summary>
    /// Maps request UIDs to operation codes so replies that carry only a UID can be matched; it is
    /// accessed under its own lock.
    /// </summary>
    private static readonly Dictionary<long, OperationCodes> _requestUIDToOperationCode = new Dictionary<long, OperationCodes>();

    static ProtocolConverter()
    {
        // Init runs once, before the shared serializer is created.
        MessageSerializer.Init();
        _serializer = new MessageSerializer();
    }

    public static IMessage GetMessage(EventData eventData)
    {
        IMessage message = null;

        // Events without the FAKE_CODE parameter yield null.
        if (eventData.Parameters.ContainsKey(FAKE_CODE))
        {
            byte[] data = (byte[])eventData.Parameters[FAKE_CODE];
            message = _serializer.Deserialize(data);
        }

        return message;
    }


    public static OperationResponse ConvertResponse(IResponse message)
    {
        OperationResponse response = new OperationResponse();
        if (message is ErrorResponse)
        {
            ErrorResponse errorResponse = (ErrorResponse)message;

            // Each lookup removes its entry; a UID with no entry makes the dictionary indexer
            // throw KeyNotFoundException.
            OperationCodes operationCode = PopOperationCode(errorResponse.GetRequestUID());

            // Error and success replies carry only the operation code as parameters; an error
            // keeps its text in DebugMessage.
            AbstractResponse responseParams = new AbstractResponse(operationCode);
            response.OperationCode = (byte)responseParams.code;
            response.Parameters = Serializer.ToData(responseParams);
            response.DebugMessage = errorResponse.ErrorMessage;
        }
        else if (message is SuccessResponse)
        {
            SuccessResponse successResponse = (SuccessResponse)message;

            OperationCodes operationCode = PopOperationCode(successResponse.GetRequestUID());

            AbstractResponse responseParams = new AbstractResponse(operationCode);
            response.OperationCode = (byte)responseParams.code;
            response.Parameters = Serializer.ToData(responseParams);
        }
        else if (message is WarhammerCommon.Login.LoginResponse)
        {
            // Login server replies become a Login response whose error and game server address are
            // serialized as parameters.
            WarhammerCommon.Login.LoginResponse successResponse = (WarhammerCommon.Login.LoginResponse)message;

            SelroVan.Operations.LoginResponse loginResponse = new SelroVan.Operations.LoginResponse();
            loginResponse.error = successResponse.Error;
            loginResponse.gameServerAdress = successResponse.GameServerAdress;

            response.OperationCode = (byte)OperationCodes.Login;
            response.Parameters = Serializer.ToData(loginResponse);
        }

        // Any other response type returns an OperationResponse with the default code and no
        // parameters.
        return response;
    }
        
    public static EventData ConvertEvent(IEvent message)
    {
        EventData response = new EventData();

        return response;
    }

    private static void PutOperationCode(long requestUID, OperationCodes operationCode)
    {
        lock (_requestUIDToOperationCode)
        {
            _requestUIDToOperationCode.Add(requestUID, operationCode);
        }
    }

    private static OperationCodes PopOperationCode(long requestUID)
    {
        lock (_requestUIDToOperationCode)
        {
            OperationCodes operationCode = _requestUIDToOperationCode[requestUID];
            _requestUIDToOperationCode.Remove(requestUID);
            return operationCode;
        }
    }

    internal static OperationRequest BeforeSendRequest(AbstractOperation request)
    {       
        return request.ToClientRequest();
    }

    private static OperationRequest CreateOperationRequest(IRequest newRequest)
    {
        byte[] data = _serializer.Serialize(newRequest);
        return new OperationRequest()
        {
            Parameters = new Dictionary<byte, object>()
            {
                {FAKE_CODE, data}
            },
        };
    }

}
