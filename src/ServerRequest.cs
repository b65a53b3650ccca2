using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using ExitGames.Client.Photon;
using Photon;
using SelroVan;
using SelroVan.Events;
using SelroVan.GameData;
using SelroVan.GameOperations;
using SelroVan.Operations;
using SelroVan.Rating;
using SelroVan.Users;
using SelroVan.Utils;
#if !UNITY_WEBPLAYER
using Steamworks;
#endif

public class ServerRequest : SingletonCrossScene<ServerRequest>, IPhotonListener
{
	#region Game state
	public static bool isOfflinePlay = true;
	public static bool isPlayingFromLobby;
	public static bool isTutorial;

	private static PhotonClient _photonClient;

	public static int recievedTeam;
	public static bool isPvp;
	public static int randomNumber;
	public static int difficulty;

	public static Dictionary<int, bool> recievedTeamsHumanity;

	public static AccountData account;
	public static SelroVan.Events.GameReadyEvent.OpponentData opponentData;
	public static MissionData missionData;

	public static int unitTurnIndex;

	public static Dictionary<int, int> currentDiscounts;
	public static int currentDiscountsEndDay;

	public static Dictionary<int, List<RewardItemData>> precalculatedChallengeRewards;
	#endregion

	#region Temp
	private static ServerGameLogic _serverGameLogic;
	private static IPhotonListener _photonListener;
	private static bool _isPaused = false;
	private static bool _isWaitingForResponse = false;
	private static Thread _updaterThread;
    private static long _lastAuthorizationTime = 0;
    #endregion

    #region Debug
    private static OperationCodes _operationCode;
    #endregion
    #region Photon callbacks

    void IPhotonListener.OnServerEvent(AbstractEvent e)
    {
        if (_photonListener != null)
        {
            _photonListener.OnServerEvent(e);
        }
    }

    void IPhotonListener.OnServerResponse(AbstractResponse response)
    {
	    HandleServerResponse(response);
    }

    void IPhotonListener.OnPhotonStateChanged(PhotonClientState state)
    {
		Debug.Log("OnPhotonStateChanged: " + state);
		if (_photonListener == null)
		{
			Debug.Log("No listener to handle status change");
			return;
		}
        _photonListener.OnPhotonStateChanged(state);
    }


	#endregion
    #region One time listeners

	private static Dictionary<long, System.Action<AbstractResponse>> _callbacksMap = new Dictionary<long, System.Action<AbstractResponse>>();

	private static void LocalSetOneTimeResponseListener(System.Action<AbstractResponse> callback, long requestUID)
	{
		if (callback == null || requestUID == -1)
		{
			return;
		}
		lock (_callbacksMap)
		{
			_callbacksMap.Add(requestUID, callback);
		}
	}

	public static void ClearOneTimeResponseListener()
	{
		lock (_callbacksMap)
		{
			_callbacksMap.Clear();
		}
	}

	#endregion

	public static int GetDiscount(int id)
	{
		if (currentDiscounts == null || !currentDiscounts.ContainsKey(id))
		{
			return 0;
		}
		return currentDiscounts[id];
	}

	public void OnApplicationPause(bool paused)
    {
		_isPaused = paused;
		Debug.Log ("OnApplicationPause " + paused);

		if(_photonClient != null && !isTutorial)
        {
			DeviceInfo.deviceWakeupFromSleep = paused;
			if(! paused)
			{
				StopCoroutine("DeviceWakeupFromSleepTimer");
				DeviceInfo.deviceWakeupFromSleep = true;
				StartCoroutine("DeviceWakeupFromSleepTimer");
			}
		}
	}

	IEnumerator TryToReconnectGame()
	{
		yield return new WaitForSeconds(GameParameters.applicationBlockTime / 1000.0f);
		if(_isWaitingForResponse)
		{
			_isWaitingForResponse = false;
		    Disconnect();
            ApplicationWrapper.LoadLevel("ConnectionScene");
		}
	}

	public static bool IsPaused()
	{
		return _isPaused;
	}

	IEnumerator DeviceWakeupFromSleepTimer()
	{
		float timer = 0;
		while(timer < 5f)
		{
			timer += Time.deltaTime;
			yield return null;
		}
		DeviceInfo.deviceWakeupFromSleep = false;
	}

	public void OnApplicationQuit()
	{
		Disconnect();
	}

    public static void WaitForResponse(OperationCodes operationCode, string logString = "")
	{
        _isWaitingForResponse = true;
		_operationCode = operationCode;
	    Debug.Log (logString + ":" + operationCode + ": waiting for response from server...");
	    ProgressDialogUI.ShowProgress("label_status_connecting", true);
	    SingletonCrossScene<ServerRequest>.Instance().StartCoroutine(SingletonCrossScene<ServerRequest>.Instance().TryToReconnectGame());
	}

	private static void HandleServerResponse(AbstractResponse response)
	{
		if (response.code == OperationCodes.LogEvent)
		{
			//don't callback for log requests
			return;
		}
		System.Action<AbstractResponse> listener = null;
		lock (_callbacksMap)
		{
		    if (_callbacksMap.TryGetValue(response.requestUID, out listener))
			{
				Debug.Log("OnServerResponse: " + response.code + ", listener=" + listener);
                _callbacksMap.Remove(response.requestUID);
			}
		}

       	if (listener != null)
		{
            listener(response);
		}

		if (_photonListener != null)
		{
			_photonListener.OnServerResponse(response);
		}
    }
    #region Photon commands

	public static PhotonClientState GetConnectionState()
	{
		if (_photonClient == null)
		{
			return PhotonClientState.None;
		}
		return _photonClient.GetState();
	}

	public static int GetPing()
	{
		if (_photonClient == null)
		{
			return 0;
		}

		return _photonClient.GetPing();
	}

    public static void SaveGame()
    {
		if (_serverGameLogic == null)
		{
			Debug.LogError("Not in local game!");
			return;
		}
	    Stream stream = Utils.OpenPersistentFileOutput(ApplicationWrapper.loadedLevelName + "_saved_game");
        var writer = new BinaryWriter(stream);

        _serverGameLogic.Save(writer);
        writer.Close();
		Debug.Log("Game saved: " + ApplicationWrapper.loadedLevelName + "_saved_game");
    }

    public static void DeleteSavedGame()
    {
        Stream stream = Utils.OpenPersistentFileInput(ApplicationWrapper.loadedLevelName + "_saved_game");
        if (stream == null)
        {
			Debug.LogError("No saved game for level: " + ApplicationWrapper.loadedLevelName);
            return;
        }
        stream.Close();
	    Utils.DeletePersistentFile(ApplicationWrapper.loadedLevelName + "_saved_game");
		Debug.Log("Saved game deleted: " + ApplicationWrapper.loadedLevelName + "_saved_game");
    }

    public static void Disconnect()
    {
        if (_photonClient != null)
        {
            _photonClient.Disconnect();
        }
    }

	public static bool CanSendRequest()
	{
		return !IsPaused() && IsConnected() && IsAuthorized();
	}

	public static void DebugSetPause(bool pause)
	{
		SingletonCrossScene<ServerRequest>.Instance().OnApplicationPause (pause);
	}

    public static void StartGame(int missionId, int difficulty, AccountData.PlayerUnits[] selectedMates, AccountData.ArmorType selectedArmor, bool isPvp, System.Action<AbstractResponse> listener)
	{
		if ((!isOfflinePlay && !CanSendRequest()) || account == null)
		{
			return;
		}

		account.selectedMates = selectedMates;
		account.selectedArmor = selectedArmor;
		account.savedMissionId = missionId;

		var request = new StartGameRequest
		{
			missionId = missionId,
			isPvp = isPvp,
			selectedMates = selectedMates,
			selectedArmor = selectedArmor,
			difficulty = difficulty,
		};
	    Execute(request, listener);
	}

    public static void CheckLocalGameCreated()
    {
		if (!isOfflinePlay)
		{
			return;
		}
	    var par = GameLogic.Instance().GetComponent<MissionParams>();
	    if (missionData == null)
                {
                    missionData = new MissionData();
                    missionData.sceneName = ApplicationWrapper.loadedLevelName;
                    missionData.forcedMateId = (int)par.forcedMateId;
                    missionData.id = par.sceneIdReadOnly;
                    missionData.isMainMission = true;
                    missionData.minCreepsLevel = par.minCreepsLevel;
                    missionData.maxCreepsLevel = par.maxCreepsLevel;
                }
        if (account == null)
                {
                    account = Utils.LoadAccount();
                    account.selectedArmor = par.testHeroArmor;
                    var mates = new List<AccountData.PlayerUnits>();
                    var nMatesAdded = 0;
                    if (par.testMate1 > 0)
                    {
                        mates.Add(par.testMate1);
                    }
                    if (par.testMate2 > 0 && nMatesAdded < GameUtils.GetMissionMatesCount(missionData))
                    {
                        mates.Add(par.testMate2);
                    }
                    account.selectedMates = mates.ToArray();
                }
		_serverGameLogic = new ServerGameLogic(missionData, false);
        _serverGameLogic.RegisterUser(new LocalUser(), true);
        _serverGameLogic.RegisterUser(new AIUser(_serverGameLogic), false);
		_serverGameLogic.EndRegistration();

		string path = "/Export/" + ApplicationWrapper.loadedLevelName;
		Stream binaryDataStream = Utils.LoadBinary(path);
		Stream eventsDataStream = Utils.LoadBinary(path + "_events");
        Stream existingGameStream = Utils.OpenPersistentFileInput(ApplicationWrapper.loadedLevelName + "_saved_game");

        _serverGameLogic.Init(binaryDataStream, eventsDataStream, difficulty, existingGameStream);
	    randomNumber = _serverGameLogic.randomNumber;
	    precalculatedChallengeRewards = _serverGameLogic.GetPrecalculatedChallengeRewards();
	    difficulty = _serverGameLogic.difficulty;
		binaryDataStream.Close();
		if (eventsDataStream != null)
		{
			eventsDataStream.Close();
		}
		if (existingGameStream != null)
		{
			existingGameStream.Close();
		}
		recievedTeam = 0;
	    recievedTeamsHumanity = _serverGameLogic.GetTeamsHumanity();
	}

    public static void SendGameReady()
    {
        var request = new ClientReadyRequest();
        ExecuteGameOperation(request);
    }

	public static void ResetAccountProgress(System.Action<AbstractResponse> listener)
	{
		var request = new ResetAccountProgressRequest();
        Execute(request, listener);
	}

	public static void SendSyncGameRequest(List<SyncGameResponse.UnitInfo> unitInfoList)
	{
		Execute (new SyncGameRequest{ units = unitInfoList }, null);
	}

	//cardIndex - hand position, cardId - card type, equipSlot - index of slot in hero card slots
	public static void EquipCard(int cardIndex, int cardId, int equipSlot, bool reload, int unitId = -1, int[] cardsInHand = null)
	{
		ExecuteGameOperation (new UseCardRequest
		{
			cardIndex = cardIndex,
			cardId = cardId,
			equipSlot = equipSlot,
			action = reload ? (byte)4 : (byte)3,
			unitId = unitId,
			cardsInHand = cardsInHand
		});
		LogUseCardRequest (cardIndex, cardId, unitId);
	}

	public static void UseCard(int cardIndex, int cardId, int i, int j, bool asMove = false, int qtePercent = -1, int unitId = -1, int[] cardsInHand = null)
	{
		ExecuteGameOperation (new UseCardRequest
		{
			cardIndex = cardIndex,
			targetCellI = i,
			targetCellJ = j,
			cardId = cardId,
			action = asMove ? (byte)1 : (byte)2,
			qtePercent = qtePercent,
			unitId = unitId,
            cardsInHand = cardsInHand
		});
		LogUseCardRequest (cardIndex, cardId, unitId);
	}

	public static void UseCardAsMove(int cardIndex, int cardId, int i, int j, ServerUnit.Direction direction, int unitId = -1, int[] cardsInHand = null)
	{

        ExecuteGameOperation(new UseCardRequest
        {
			cardIndex = cardIndex,
			cardId = cardId,
			targetCellI = i,
			targetCellJ = j,
			action = 1,
			qtePercent = -1,
			moveDirection = (int)direction,
			unitId = unitId,
            cardsInHand = cardsInHand
        });
		LogUseCardRequest (cardIndex, cardId, unitId);
    }

	public static void SetUnitDirection(ServerUnit.Direction direction)
	{
		var request = new ChangeUnitDirectionRequest {direction = direction};
        ExecuteGameOperation(request);
	}

	public static void EndTurn()
	{
		var request = new EndTurnRequest();
        ExecuteGameOperation(request);
	}

    public static void ExecuteGameOperation(AbstractGameOperation request)
    {
        request.unitTurnIndex = ServerRequest.unitTurnIndex;
        Execute(request, null);
    }

    #endregion

    #region Execute

    private static void Execute(AbstractOperation operation, System.Action<AbstractResponse> listener)
	{
		if (ServerRequest.isOfflinePlay)
		{
			LocalSetOneTimeResponseListener(listener, operation.requestUID);
			_delayedRequests.Add(new DelayedRequest(operation, 0.05f));
			return;
		}
		if (operation.operationCode != OperationCodes.LogEvent)
		{
			LocalSetOneTimeResponseListener(listener, operation.requestUID);
		}
		_photonClient.ExecuteRequest (operation);
	}

	private class DelayedRequest
	{
		public float time;
		public AbstractOperation request;
		public DelayedRequest(AbstractOperation request, float time)
		{
			this.request = request;
			this.time = time;
		}
	}
	private static List<DelayedRequest> _delayedRequests = new List<DelayedRequest>();

	public static void Update()
	{
		if (_photonClient != null)
		{
			_photonClient.Update();
		}
	}

	public static void LocalUpdate()
	{
		if (_delayedRequests.Count > 0)
		{
			for (int i = 0; i < _delayedRequests.Count; ++i)
			{
				var request = _delayedRequests[i];
				request.time -= RealTime.deltaTime;
				if (request.time > 0)
				{
					continue;
				}
				else
				{
					_delayedRequests.RemoveAt(i);
					--i;
					var clientRequest = request.request.ToClientRequest();
					var newRequest = (AbstractOperation) System.Activator.CreateInstance(request.request.GetType()); 
					Serializer.FromData((Dictionary<byte, object>)clientRequest.Parameters, newRequest);
					request.request = newRequest;

					AbstractResponse response;
					if (request.request is AbstractGameOperation && _serverGameLogic != null)
					{
						response = ((AbstractGameOperation)request.request).Execute(_serverGameLogic);
					}
					else
					{
						response = request.request.ExecuteLocal();
					}
					HandleServerResponse(response);
				}
			}
		}
	}

	public static void DropCards(int[] cardsToDrop)
	{
		var request = new DropCardsRequest {cardsToDrop = cardsToDrop};
        ExecuteGameOperation(request);
	}

	public static void AbortGame()
	{
        SingletonCrossScene<AnalyticsHelper>.Instance().OnLevelAbort(!isPvp);
		_delayedRequests.Clear();
        ExecuteGameOperation(new AbortGameRequest());
	}

	public static void RestartGame(int difficulty = -1)
	{
        SingletonCrossScene<AnalyticsHelper>.Instance().OnLevelRestart(!isPvp);
		_delayedRequests.Clear();
		if (difficulty >= 0)
		{
			// the battle loaded again is played at it (the local game made as the scene loads; online the client's copy of
			// the level reads it)
			ServerRequest.difficulty = difficulty;
		}
		ExecuteGameOperation(new RestartGameRequest{difficulty = difficulty});
	}

    public static void ReviveMainHero()
    {
        ExecuteGameOperation(new ReviveMainHeroRequest());
    }

    public static void OnGameAborted()
	{
		if (_serverGameLogic != null)
		{
			_serverGameLogic.AbortGame();
			_serverGameLogic = null;
		}
	}

	public static void OnGameRestarted()
	{
		if (_serverGameLogic != null)
		{
			_serverGameLogic.AbortGame();
			_serverGameLogic = null;
		}
        SceneLoaderLogic.LoadScene(ApplicationWrapper.loadedLevelName);
	}

	public static void OnArenaGameEnded()
	{
		if (_serverGameLogic != null)
		{
			_serverGameLogic.EndArenaGame();
		}
	}

	public static void OnGameReady()
	{
		_serverGameLogic.Start();
	}

    public static void OnMainHeroRevived()
    {
        _serverGameLogic.ReviveHero();
    }

	#endregion

    #region General methods

	public static bool IsConnected()
	{
		return _photonClient != null && _photonClient.IsConnected();
	}

	public static bool IsAuthorized()
	{
		return _photonClient != null && _photonClient.IsAuthorized();
	}

	public static void ConnectToServer(string connectionString, IPhotonListener listener, bool isGameServer)
	{
		if (_photonClient == null)
		{
			_photonClient = new PhotonClient();
			_photonClient.SetListener(SingletonCrossScene<ServerRequest>.Instance());
		}
		SetPhotonListener(listener);
		_photonClient.Connect(connectionString, isGameServer);

		if (_updaterThread == null)
		{
			_updaterThread = new Thread(RunPhotonUpdateLoop) { Priority = System.Threading.ThreadPriority.Highest, IsBackground = true };
			_updaterThread.Start();
		}
	}

	static void RunPhotonUpdateLoop()
	{
		while (true)
		{
			try
			{
				Thread.Sleep(50);
			}
			catch (System.Exception)
			{
			}
			if (_photonClient != null)
			{
				_photonClient.Service();
			}
		}
	}

	public static void Login(string login, string deviceId, bool tutorialStarting)
	{
		var request = new LoginRequest
		{
			login = login,
			deviceId = deviceId,
			isTutorialStarting = tutorialStarting,
			clientVersion = "1.0.0"
		};
        Execute(request, null);
	}

	public static void Authorize(string login, string deviceId, string userName, bool isReconnecting, string mailRuToken = null)
	{
		
        if (!isReconnecting)
		{
            _lastAuthorizationTime = GameUtils.CurrentTime();
		}
		var request = new AuthorizationRequest 
		{
			login = login,
			deviceId = deviceId,
			userName = userName,
			isRecconecting = isReconnecting,
			lastAuthorizationTime = _lastAuthorizationTime,
			deviceModel = SystemInfo.deviceModel
				+ "[" + "graphicsDeviceName: " + SystemInfo.graphicsDeviceName
				+ "; graphicsDeviceVendor: " + SystemInfo.graphicsDeviceVendor
				+ "; graphicsDeviceVersion: " + SystemInfo.graphicsDeviceVersion
				+ "; graphicsMemorySize: " + SystemInfo.graphicsMemorySize
				+ "; operatingSystem: " + SystemInfo.operatingSystem
				+ "; processorCount: " + SystemInfo.processorCount
				+ "; processorType: " + SystemInfo.processorType
				+ "; systemMemorySize: " + SystemInfo.systemMemorySize 
				+ "; maxTextureSize: " + SystemInfo.maxTextureSize 
				+ "; buildType:" + BuildSettings.Instance.BuildType
				+ "]",
			provider = Utils.GetPlatformProvider(),
			buildType = BuildSettings.Instance.BuildType,
			mailRuToken = mailRuToken
		};
		GameDataManager.CheckDataIsLoaded();
		request.dataHashes = GameDataManager.GetDataHashes();
	    var dlcs = new List<string>();
#if !UNITY_WEBPLAYER
	    if (Platforms.SelectedCommon == Platforms.Common.Steam)
	    {
		    var dlcCount = SteamApps.GetDLCCount();
		    for (var i = 0; i < dlcCount; i++)
		    {
			    AppId_t dlcId;
			    dlcId = new Steamworks.AppId_t();
			    bool available;
			    string name;
			    var result = SteamApps.BGetDLCDataByIndex(i, out dlcId, out available, out name, 1024);
			    if (!result)
			    {
				    continue;
			    }
			    var installed = SteamApps.BIsDlcInstalled(dlcId);
			    if (!installed)
			    {
				    continue;
			    }
			    dlcs.Add(dlcId.m_AppId.ToString());
			    UnityEngine.Debug.Log("DLC " + i + ": " + dlcId.m_AppId + "  " + name + "  available=" + available + " installed=" + installed);
		    }

		    if (GameParameters.earlyAccessDlcId > 0 && GameParameters.earlyAccessPurchaseTimestamp > 0)
		    {
			    var timestamp = SteamApps.GetEarliestPurchaseUnixTime(SteamUtils.GetAppID());
				Debug.Log("PurchaseTime: " + timestamp);
				if (timestamp < GameParameters.earlyAccessPurchaseTimestamp)
			    {
				    dlcs.Add(GameParameters.earlyAccessDlcId.ToString());
			    }
		    }
	    }
#endif
	    request.dlcList = dlcs;
        Execute(request, null);
	}

	public static void SetPhotonListener(IPhotonListener listener)
	{
		_photonListener = listener;
	}

    #endregion

    #region Account

	public static void ModifyDeck(AccountData.ArmorType armorType, Dictionary<int, int> deckCards)
	{
		var request = new ModifyDeckRequest {armorType = armorType, deckCards = deckCards};
	    Execute(request, null);
	}

	public static void UnlockUpgradeSlot(int slotIndex, UpgradeData.TargetType targetType, int upgradeId)
	{
		var request = new UnlockUpgradeSlotRequest {slotIndex = slotIndex, targetType = targetType, upgradeId = upgradeId};
        Execute(request, null);
	}

	public static void ApplyUpgrades(int[] upgradesIds)
	{
		var request = new SelectUpgradesRequest{upgradesIds = upgradesIds};
        Execute(request, null);
	}

	public static void DisassembleCard(int cardId, int cardsCount)
	{
		var request = new DisassembleCardRequest{cardId = cardId, count = cardsCount};
        Execute(request, null);
	}

    public static void UpgradeCard(int cardId, int upgradesCount)
    {
        var request = new UpgradeCardsRequest { cardId = cardId, count = upgradesCount };
        Execute(request, null);
    }

    public static void CraftCard(AccountUtils.CraftLevel craftLevel, bool useCraftEnhancer, System.Action<AbstractResponse> listener)
    {
        var request = new CraftCardRequest
        {
            craftLevel = craftLevel,
            useCraftEnhancer = useCraftEnhancer
        };
        Execute(request, listener);
    }

	public static void OpenBooster(System.Action<AbstractResponse> listener)
	{
		var request = new OpenBoosterRequest();
        Execute(request, listener);
	}

	public static void PurchaseCash(InappData.Product pack, string receipt, System.Action<AbstractResponse> listener)
	{
		var request = new PurchaseCashRequest{selectedProduct = pack, receipt = receipt,};
        Execute(request, listener);
	}

	public static void PurchaseCash(InappData.Product pack, string json, string signature, System.Action<AbstractResponse> listener)
	{
		var request = new PurchaseCashRequest{selectedProduct = pack, json = json, signature = signature,};
        Execute(request, listener);
	}

	public static void UnlockArmor(AccountData.ArmorType armorType)
	{
		var request = new UnlockArmorRequest{armorType = armorType};
        Execute(request, null);
	}

	public static void UnlockAddon()
	{
		var request = new UnlockAddonRequest();
        Execute(request, null);
	}

	public static void ReconnectGame()
	{
		missionData = MissionsDB.Get(account.savedMissionId);
		var request = new ReconnectGameRequest();
        Execute(request, null);
	}

	public static void FinishMateRest(AccountData.PlayerUnits mate, int[] price)
	{
		var mateConfig = account.GetMateData(mate);
		mateConfig.timeWhenRested = 0;
		account.ChargeCash(price, AccountUtils.CashOperationType.FinishMateRest);
		Utils.SaveAccount();

		var request = new FinishMateRestRequest {mate = mate, userPrice = price};
		Execute(request, null);
	}

	public static void ConvertCash(ConvertCashRequest.CashConversionPack pack)
	{
		var request = new ConvertCashRequest {conversionPack = pack,};
        Execute(request, null);
	}

	public static void UpgradeMate(AccountData.Mate mate, int upgradeId)
	{
		var request = new UpgradeMateRequest {mate = mate, upgradeId = upgradeId,};
        Execute(request, null);
	}

	public static void RedeemPromoCode(string promoCode, System.Action<AbstractResponse> listener)
	{
		var request = new RedeemPromoCodeRequest {promoCode = promoCode};
        Execute(request, listener);
	}

	public static void RedeemPromoSite(bool facebook, bool twitter, System.Action<AbstractResponse> listener)
	{
		if (facebook)
		{
			var request = new RedeemPromoCodeRequest {promoType = RedeemPromoCodeRequest.PromoType.Facebook};
			Execute(request, listener);
			return;
		}
		if (twitter)
		{
			var request = new RedeemPromoCodeRequest {promoType = RedeemPromoCodeRequest.PromoType.Twitter};
			Execute(request, listener);
			return;
		}
    }

	public static void GetDailyReward(System.Action<AbstractResponse> listener)
	{
		var request = new GetDailyRewardRequest();
        Execute(request, listener);
	}

	public static void AbortMatchMaking(bool playWithBot, System.Action<AbstractResponse> listener)
	{
		var request = new AbortMatchMakingRequest { playWithBot = playWithBot };
        Execute(request, listener);
	}

	public static void PlayerReadyForTurn()
	{
        if (!isPvp)
        {
            return;
        }
		var request = new PlayerReadyForTurn(GameUtils.CurrentTime());
        Execute(request, null);
	}

	public static void ReserveQteTime()
	{
        if (!isPvp)
        {
            return;
        }
		var request = new ReserveQteTimeRequest();
        Execute(request, null);
	}

	public static void UpdateLegendaryPlace()
	{
		if (account == null)
		{
			return;
		}
		if (account.pvpRating < PvpGroupsDB.Get(0).requiredRating)
		{
			return;
		}
		var request = new UpdateLegendaryPlaceRequest();
		Execute(request, response =>
		{
			account.legendaryLadderPlace = ((UpdateLegendaryPlaceResponse)response).legendaryPlace;
		});
	}

    public static void UpdateDiscounts(System.Action<AbstractResponse> listener)
    {
        var request = new UpdateDiscountsRequest
                          {
                              clientStore = Utils.GetPlatformProvider()
                          };
        Execute(request, listener);
    }

    public static void RequestSuggestions(System.Action<AbstractResponse> listener)
    {
        var request = new ReceiveSuggestionRequest();
        Execute(request, listener);
    }

    public static void ReportShowedSuggestion(string strId, System.Action<AbstractResponse> listener)
    {
        var request = new ShowSuggestionRequest{strId = strId};
        Execute(request, listener);
    }

	public static void LogEvent(string eventName, Dictionary<string, string> parameters)
	{
		var request = new LogEventRequest
		{
			eventName = eventName,
			parameters = parameters,
		};
        Execute(request, null);
	}

	public static void RequestInfoEvents(System.Action<AbstractResponse> listener)
	{
		var request = new InfoEventsRequest();
		Execute(request, listener);
	}

	public static void RequestADV(bool isPvp, bool isUserWin, System.Action<AbstractResponse> listener)
	{
		Execute(new ReceiveADVRequest { isPvp = isPvp, isUserWin = isUserWin }, listener);
	}

	public static void RequestUserCooldowns(System.Action<AbstractResponse> listener)
	{
		var request = new GetCoolDownRequest();
		Execute(request, listener);
	}

	public static void StartCooldown(string key, System.Action<AbstractResponse> listener)
	{
		Execute(new StartCoolDownRequest { key = key }, listener);
	}

	public static void FinishCooldown(string key, int[] price, System.Action<AbstractResponse> listener)
	{
		var request = new FinishCoolDownRequest();
		request.key = key;
		request.price = price[0];
		account.ChargeCash(price, AccountUtils.CashOperationType.FinishMateRest);
		Execute(request, listener);
	}

	public static void EndArenaGame()
	{
		var request = new EndArenaGameRequest();
		Execute(request, null);
	}

	public static void RequestRewardedVideo(System.Action<AbstractResponse> listener)
	{
		var request = new RewardedVideoRequest{ action = RewardedVideoRequest.Action.GetState };
		Execute(request, listener);
	}

	public static void RequestRewardedVideoWatched(System.Action<AbstractResponse> listener)
	{
		var request = new RewardedVideoRequest{ action = RewardedVideoRequest.Action.NotifyOneVideoWatched};
		Execute(request, listener);
	}

	public static void RequestPlayerRatingByRatingId(int ratingId, System.Action<AbstractResponse> listener)
	{
		var request = new GetRatingByCounterRequest();
		RatingColumn column = new RatingColumn();
		column.counterId = ratingId;
		request.columns = new List<RatingColumn>();
		request.columns.Add(column);
		Execute(request, listener);
	}
	#endregion

	public static int GetLevelSpecialParameter(LevelData.SpecialParameters p)
	{
		if (p == LevelData.SpecialParameters.Difficulty)
		{
			return difficulty;
		}
		else if (p == LevelData.SpecialParameters.RandomNumber)
		{
			return randomNumber;
		}
		else if (p == LevelData.SpecialParameters.EnemiesCount)
		{
			if (GameLogic.IsExists() && GameLogic.Instance().GetLevel() != null)
			{
				return GameLogic.Instance().GetLevel().GetEnemiesCount();
			}
			return 0;
		}

		return 0;
	}

	static void LogUseCardRequest(int cardIndex, int cardId, int unitId)
	{
		return;
	}
}
