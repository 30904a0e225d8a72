/*
 * Keeps one networked player's turn, game-over state, points, cheating flag, per-player
 * deterministics lists, objectives, logs and profile data, and carries changes between the owning
 * client and the server. The client-side methods update local copies first, raise local events,
 * then send a command whose server body stores the value into a field such as NetworkplayerData or
 * NetworkturnData, whose change hooks then drive the game and UI on clients. Each Set method for
 * player data ends in OnPlayerDataChanged, which only acts on the local player's object, and the
 * server keeps its own id, host flag and colour. Turns are moved on by the server:
 * EndCurrentTurnOnServer clears hasTurn, and StartNextTurnOnServer sets it with advanced counters
 * and flags computed from all connected players.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TerraScape.Gameplay;
using TerraScape.Objectives;
using TerraScape.PlayerProfile;
using TerraScape.UI;
using UnityEngine;
using Mirror;
using Random = UnityEngine.Random;

namespace TerraScape.Networking
{
	public partial class NetworkPlayer : NetworkBehaviour
	{
	       [Client]
	       public GameOverState GetGameOverState()
	       {
		       // Without a running client this returns the default GameOverState and only logs a
		       // warning; the other client-only getters below follow the same pattern.
		       if (!NetworkClient.active)
		       {
			       Debug.LogWarning("[Client] function 'TerraScape.Gameplay.GameOverState TerraScape.Networking.NetworkPlayer::GetGameOverState()' called when client was not active");
			       return default;
		       }
		       
		       return gameOverState;
	       }

	       [Client]
	       public void SetGameOverState(GameOverState gameOver)
	       {
		       if (!NetworkClient.active)
		       {
			       Debug.LogWarning("[Client] function 'System.Void TerraScape.Networking.NetworkPlayer::SetGameOverState(TerraScape.Gameplay.GameOverState)' called when client was not active");
			       return;
		       }
		       
		       Debug.LogFormat("NETWORK PLAYER: SetGameOverState {0} [displayName = {1}, playerId = {2}]", gameOver, playerData.displayName, playerData.playerId);
          
		       // Only a real change is applied, so calling again with the same state does not
		       // touch the saved game data, the game or the server a second time.
		       if (gameOverState != gameOver)
		       {
	               gameOverState = gameOver;
	               GameData.loadedData.SetGameOverState(gameOver);
	      
	               Game.currentGame.SetLocalPlayerGameOverState(gameOver);

	               // Single-player modes stop after the local update; only multiplayer modes send
	               // the state on to the server.
	               if (GameData.loadedData.IsCurrentGameModeMultiplayer())
	               {
		               CmdSetGameOverState(playerData.playerId, gameOver);
	               }
		       }
	       }
	       /// <summary>
	       /// Server body of CmdSetGameOverState: it records the state in playerGameOvers under the
	       /// given playerId, so a later call with the same id overwrites the entry, and it also
	       /// sets this object's own gameOverState on the server.
	       /// </summary>
	       public void UserCode_CmdSetGameOverState__String__GameOverState(string playerId, GameOverState gameOver)
	       {
		       playerGameOvers[playerId] = gameOver;
		       gameOverState = gameOver;
	       }

	       public void UserCode_RpcSetGameOverState__GameOverState(GameOverState gameOver)
	       {
	       }
	       
	       public void UserCode_RpcSetGameOver__List(List<NetworkPlayer> players)
	       {
		       // Every client runs this; null or empty lists are ignored after logging, and only
		       // the local player's object ends the game, passing the full list of players.
		       Debug.LogFormat("NETWORK PLAYER: RpcSetGameOver {0} [displayName = {1}, playerId = {2}]", isHost ? " [HOST]" : "", playerData.displayName, playerData.playerId);
		       if (players == null || players.Count == 0)
		       {
			       return;
		       }

		       if (isLocalPlayer)
		       {
			       Game.currentGame.EndMultiplayerGame(players);
		       }
	       }
	       
           [Server]
           public void EndCurrentTurnOnServer()
           {
	           if (!NetworkServer.active)
	           {
		           Debug.LogWarning("[Server] function 'System.Void TerraScape.Networking.NetworkPlayer::EndCurrentTurnOnServer()' called when server was not active");
		           return;
	           }
	           
	           // Keeps the turn counters and flags and only clears hasTurn; lastOverallTurn is set
	           // to the current overallTurn, so both counters match while the player is not on
	           // turn.
	           NetworkturnData = new TurnData(false, turnData.turn, turnData.overallTurn, turnData.overallTurn, turnData.isLastTurn, turnData.checkGameOverStateAtStart);
           }

	       [Server]
	       public void StartNextTurnOnServer(TurnData prevPlayerTurnData)
	       {
		       if (!NetworkServer.active)
		       {
			       Debug.LogWarning("[Server] function 'System.Void TerraScape.Networking.NetworkPlayer::StartNextTurnOnServer(TerraScape.Networking.NetworkPlayer/TurnData)' called when server was not active");
			       return;
		       }
		       
			   // These flags are gathered over every connected player, so any single player
			   // meeting a condition marks this player's next turn.
			   bool lastTurn = false;
			   bool checkGameOverStateAtStart = false;
	           foreach (NetworkPlayer player in NetworkManager._networkManager.connectedPlayers)
	           {
		           if (GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerVS)
		           {
			           // Because && binds tighter than ||, this reads hasWonMultiplayer || (goal >
			           // 0 && points >= goal); a goal of 0 switches the points check off. With a
			           // goal of 50 and 52 points, lastTurn becomes true.
			           if (player.hasWonMultiplayer || GameData.loadedData.GetMultiplayerMapGoal() > 0 && player.playerData.points >= GameData.loadedData.GetMultiplayerMapGoal())
				        {
					        lastTurn = true;
				        }
		           }

		           if (GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop)
		           {
			           // In co-op, a full map or a player unable to build asks the next turn to
			           // check the game-over state before it starts.
			           if (player.isMapFullMultiplayer || player.cannotBuildMultiplayer)
			           {
				           checkGameOverStateAtStart = true;
			           }
		           }
	           }
	           
	           // turn counts this player's own turns, overallTurn continues from the previous
	           // player's count, and the old overallTurn becomes lastOverallTurn. With turn 3, own
	           // overallTurn 5 and previous player's overallTurn 7, the result is turn 4,
	           // overallTurn 8, lastOverallTurn 5.
	           NetworkturnData = new TurnData(true, turnData.turn + 1, prevPlayerTurnData.overallTurn + 1, turnData.overallTurn, lastTurn, checkGameOverStateAtStart);
	       }
	       
           /// <summary>
           /// Runs on every client for each player object whose turn data changes: the multiplayer
           /// panel marks whoever has the turn everywhere, but the game only starts or ends a turn
           /// through the local player's object.
           /// </summary>
           void TurnDataChangedHook(TurnData oldTurnData, TurnData newTurnData)
           {
	           Debug.LogFormat("NETWORK PLAYER: TurnDataChangedHook - hasTurn: {0}, turn: {1}, someoneWon: {2} [displayName = {3}, playerId = {4}]",
		           newTurnData.hasTurn,
		           newTurnData.turn, 
		           newTurnData.isLastTurn, 
		           playerData.displayName, 
		           playerData.playerId);
          
	   	       // Nothing is done while no game is loaded.
	   	       if (Game.currentGame != null)
	   	       {
		           if (newTurnData.hasTurn)
		           {
			           IngameMultiplayerPanel.Instance?.SetPlayersTurn(playerData.playerId);
			           
			           if (isLocalPlayer)
			           {
				           Game.currentGame.StartLocalPlayerNextTurn(newTurnData.overallTurn, newTurnData.lastOverallTurn, newTurnData.isLastTurn, newTurnData.checkGameOverStateAtStart);
			           }
		           }
		           else
		           {
			           if (isLocalPlayer)
			           {
				           Game.currentGame.EndLocalPlayerTurn();
				           
				           // In VS mode a local player who has already won gets the multiplayer
				           // components switched off right after the turn ends.
				           if (GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerVS && hasWonMultiplayer)
				           {
				           	   Game.currentGame.DisableMultiplayerComponents();
				           }
			           }
		           }  
	   	       }
           }

           public TurnData GetTurnData()
           {
	           return turnData;
           }
           
	       
	       
	       public PlayerGameData GetPlayerGameData()
	       {
		       return playerGameData;
	       }
	       
	       [Client]
		public void UpdatePoints(int currentPoints, int previousDeckThreshhold, int currentDeckThreshhold)
		{
		       if (!NetworkClient.active)
		       {
			       Debug.LogWarning("[Client] function 'System.Void TerraScape.Networking.NetworkPlayer::UpdatePoints(System.Int32,System.Int32,System.Int32)' called when client was not active");
			       return;
		       }
		       
		       Debug.LogFormat("NETWORK PLAYER: UpdatePoints [displayName = {0}, playerId = {1}]", playerData.displayName, playerData.playerId);
  
			   this.currentPoints = currentPoints;
			   this.previousDeckThreshhold = previousDeckThreshhold;
			   this.currentDeckThreshhold = currentDeckThreshhold;
	           			
			   SetPlayerPoints(currentPoints);
			   onPointsChanged?.Invoke(this, previousDeckThreshhold, currentDeckThreshhold);
  
			   CmdUpdatePoints(this, currentPoints, previousDeckThreshhold, currentDeckThreshhold);
		}
		
		public void UserCode_CmdUpdatePoints__NetworkPlayer__Int32__Int32__Int32(NetworkPlayer player, int currentPoints, int previousDeckThreshhold, int currentDeckThreshhold)
		{
		}
	       
	       [Client]
	       public void UpdateIsCheating(bool isCheating)
	       {
		       if (!NetworkClient.active)
		       {
			       Debug.LogWarning("[Client] function 'System.Void TerraScape.Networking.NetworkPlayer::UpdateIsCheating(System.Boolean)' called when client was not active");
			       return;
		       }
		       
		       Debug.LogFormat("NETWORK PLAYER: UpdateIsCheating [displayName = {0}, playerId = {1}]", playerData.displayName, playerData.playerId);
  
		       this.isCheating = isCheating;
		       onIsCheatingChanged?.Invoke(this, isCheating);
  
		       CmdUpdateIsCheating(this, isCheating);
	       }
		
		public void UserCode_CmdUpdateIsCheating__NetworkPlayer__Boolean(NetworkPlayer player, bool isCheating)
		{
		       // The server passes the flag straight on to the clients.
		       RpcUpdateIsCheating(player, isCheating);
		}
		
		public void UserCode_RpcUpdateIsCheating__NetworkPlayer__Boolean(NetworkPlayer player, bool isCheating)
		{
		}
		
	       public void UserCode_RpcSetPlayerIsCheating__NetworkPlayer__Boolean(NetworkPlayer player, bool isCheating)
	       {
			   // Applied to the player object that was passed in, which need not be the object
			   // this call runs on.
			   player.SetPlayerIsCheating(isCheating);
	       }
	       
	       [Client]
	       public List<Deterministics> GetDeckDeterministics()
	       {
		       if (!NetworkClient.active)
		       {
			       Debug.LogWarning("[Client] function 'System.Collections.Generic.List`1<TerraScape.Gameplay.Deterministics> TerraScape.Networking.NetworkPlayer::GetDeckDeterministics()' called when client was not active");
			       return default;
		       }
		       
		       // Returns the stored list itself, so callers that change it change this player's
		       // state.
		       return deckDeterministics;
	       }
	       
	        void UserCode_CmdSetDeckDeterministics__List(List<Deterministics> deckDeterministics)
	        {
	            // The server replaces the whole list reference with the one received; the other
	            // deterministics setters below do the same for their lists.
	            this.deckDeterministics = deckDeterministics;
	        }
	       
	       [Client]
	       public List<Deterministics> GetDeckBudgetDeterministics()
	       {
		       if (!NetworkClient.active)
		       {
			       Debug.LogWarning("[Client] function 'System.Collections.Generic.List`1<TerraScape.Gameplay.Deterministics> TerraScape.Networking.NetworkPlayer::GetDeckBudgetDeterministics()' called when client was not active");
			       return default;
		       }
		       
		       return deckBudgetDeterministics;
	       }
	       
	        void UserCode_CmdSetDeckBudgetDeterministics__List(List<Deterministics> deckBudgetDeterministics)
	        {
	            this.deckBudgetDeterministics = deckBudgetDeterministics;
	        }
	       
	       [Client]
	       public List<Deterministics> GetBuildingDeterministics()
	       {
		       if (!NetworkClient.active)
		       {
			       Debug.LogWarning("[Client] function 'System.Collections.Generic.List`1<TerraScape.Gameplay.Deterministics> TerraScape.Networking.NetworkPlayer::GetBuildingDeterministics()' called when client was not active");
			       return default;
		       }
		       
		       return buildingDeterministics;
	       }
	       
	        void UserCode_CmdSetBuildingDeterministics__List(List<Deterministics> buildingDeterministics)
	        {
	            this.buildingDeterministics = buildingDeterministics;
	        }
	       
	       [Client]
	       public List<Deterministics> GetExtraCategoryDeterministics()
	       {
		       if (!NetworkClient.active)
		       {
			       Debug.LogWarning("[Client] function 'System.Collections.Generic.List`1<TerraScape.Gameplay.Deterministics> TerraScape.Networking.NetworkPlayer::GetExtraCategoryDeterministics()' called when client was not active");
			       return default;
		       }
		       
		       return extraCategoryDeterministics;
	       }

	       void UserCode_CmdSetExtraCategoryDeterministics__List(List<Deterministics> extraCategoryDeterministics)
	       {
	           this.extraCategoryDeterministics = extraCategoryDeterministics;
	       }
	       
	       [Client]
	       public List<Deterministics> GetExtraDeterministics()
	       {
		       if (!NetworkClient.active)
		       {
			       Debug.LogWarning("[Client] function 'System.Collections.Generic.List`1<TerraScape.Gameplay.Deterministics> TerraScape.Networking.NetworkPlayer::GetExtraDeterministics()' called when client was not active");
			       return default;
		       }
		       
		       return extraDeterministics;
	       }
	       
	        void UserCode_CmdSetExtraDeterministics__List(List<Deterministics> extraDeterministics)
	        {
	            this.extraDeterministics = extraDeterministics;
	        }
	       
	       public void UserCode_RpcAddNotificationEntryData__NotificationEntryData(NotificationEntryData notificationEntryData)
	       {
	       }
	       
		public void UserCode_AddNotificationEntryData__NotificationEntryData(NotificationEntryData notificationEntryData)
		{
			// Appends without any check, so the same entry can be stored more than once.
			notificationEntryDatas.Add(notificationEntryData);
		}
	       
	       [Client]
	       public List<NotificationEntryData> GetNotificationEntryData()
	       {
		       if (!NetworkClient.active)
		       {
			       Debug.LogWarning("[Client] function 'System.Collections.Generic.List`1<TerraScape.Gameplay.NotificationEntryData> TerraScape.Networking.NetworkPlayer::GetNotificationEntryData()' called when client was not active");
			       return default;
		       }
		       
		       return notificationEntryDatas;
	       }
	       
	        public void UserCode_RpcAddLog__LogData(LogData logData)
	        {
		        // Only the local player's object records logs, so each client keeps just its own
		        // player's logs.
		        if (!isLocalPlayer)
		        {
			        return;
		        }

		        // The log is saved in game data first, so it is kept even while the log panel is
		        // missing or not yet initialized.
		        GameData.loadedData.logs.Add(logData);

		        if (UI.LogPanel.instance != null && UI.LogPanel.instance.isInitialized)
		        {
			        UI.LogPanel.instance.AddLog(logData);
		        }
	        }

	       [Client]
	       public List<ObjectiveData> GetObjectives()
	       {
		       if (!NetworkClient.active)
		       {
			       Debug.LogWarning("[Client] function 'System.Collections.Generic.List`1<TerraScape.Objectives.ObjectiveData> TerraScape.Networking.NetworkPlayer::GetObjectives()' called when client was not active");
			       return default;
		       }
		       
		       return objectives;
	       }
	       
	        public void UserCode_SetObjective__ObjectiveData(ObjectiveData objective)
	        {
	        }

		/// <summary>
		/// Updates or adds by uniqueID: on the first match only state and progress are copied into
		/// the existing entry and the method returns; otherwise the new object is appended. An
		/// objective with a new id thus grows the list by one.
		/// </summary>
		public void SetObjectiveLocal(ObjectiveData objective)
		{
			for (int i = 0; i < objectives.Count; i++)
			{
				if (objectives[i].uniqueID == objective.uniqueID)
				{
					objectives[i].state = objective.state;
					objectives[i].progress = objective.progress;
					return;
				}
			}
								
			objectives.Add(objective);
		}
							
	        public void UserCode_RpcUpdateObjective__ObjectiveData(ObjectiveData objective)
	        {
	        }

	       /// <summary>
	       /// Runs for every player object when its player data changes; the network manager hears
	       /// about each change, not only the local player's.
	       /// </summary>
	       void PlayerDataChangedHook(NetworkPlayerData oldPlayerData, NetworkPlayerData newPlayerData)
	       {
		       Debug.LogFormat("NETWORK PLAYER: PlayerDataChangedHook displayName = {0}, steamId = {1} playerId = {2} [displayName = {3}, steamId = {4}, playerId = {5}]\n{6}",
			       newPlayerData.playerName,
			       newPlayerData.steamId,
			       newPlayerData.playerId,
			       newPlayerData.playerName, 
			       newPlayerData.steamId, 
			       newPlayerData.playerId,
			       JsonUtility.ToJson(newPlayerData));
		      
		       NetworkManager._networkManager.OnClientPlayerDataChanged(newPlayerData);
		       // a client joining a running game again: its game, loaded before its player came, starts it once the server has its saved game, id and name
		       if (isLocalPlayer && !isServer && Game.currentGame != null && Game.currentGame.localPlayer == null && !string.IsNullOrEmpty(newPlayerData.playerId) && !string.IsNullOrEmpty(newPlayerData.playerName))
		       {
			       NetworkManager._networkManager.onServerLocalPlayerStarted?.Invoke(this);
		       }

		       // A points change notifies the game with 0 for both thresholds; the real thresholds
		       // reach listeners only through onPointsChanged in UpdatePoints.
		       if (oldPlayerData.points != newPlayerData.points)
		       {
			       if (Game.currentGame != null)
			       {
				       Game.currentGame.OnPlayerPointsChanged(this, 0, 0);
			       }
		       }
	       }
	      
	       [Client]
	       public void OnPlayerDataChanged(NetworkPlayerData playerData)
	       {
		       if (!NetworkClient.active)
		       {
			       Debug.LogWarning("[Client] function 'System.Void TerraScape.Networking.NetworkPlayer::OnPlayerDataChanged(TerraScape.Networking.NetworkPlayer/NetworkPlayerData)' called when client was not active");
			       return;
		       }
		       
		       if (isLocalPlayer)
		       {
			       Debug.LogFormat("NETWORK PLAYER: OnPlayerDataChanged displayName = {0}, steamId = {1} playerId = {2} [displayName = {3}, steamId = {4}, playerId = {5}]\n{6}",
				       playerData.playerName,
				       playerData.steamId,
				       playerData.playerId,
				       this.playerData.playerName, 
				       this.playerData.steamId, 
				       this.playerData.playerId,
				       JsonUtility.ToJson(playerData));
			      
			       NetworkManager._networkManager.OnClientPlayerDataChanged(playerData);
   
			       onPlayerDataChanged?.Invoke(playerData);
			       CmdOnPlayerDataChanged(playerData);
		       }
	       }
	       
	       public void UserCode_CmdOnPlayerDataChanged__NetworkPlayerData(NetworkPlayerData playerData)
	       {
	       	// the id, host flag and colour are the server's, given as the player was added
	       	playerData.playerId = this.playerData.playerId;
	       	playerData.isHost = this.playerData.isHost;
	       	playerData.playerColor = this.playerData.playerColor;
	       	NetworkplayerData = playerData;
	       }

	       public void SetPlayerId(string playerId)
	       {
		       // Null, empty or unchanged ids are ignored, so nothing is logged or sent for them.
		       if (!String.IsNullOrEmpty(playerId) && !playerId.Equals(playerData.playerId))
		       {
			       Debug.LogFormat("NETWORK PLAYER: SetPlayerId {0} -> {1} [playerName = {2}, steamId = {3}]",
				       playerData.playerId, 
				       playerId, 
				       playerData.playerName,
				       playerData.steamId);

			       playerData.playerId = playerId;
  
			       OnPlayerDataChanged(playerData);
		       }
	       }
	       
	       public string GetPlayerId()
	       {
		       return playerData.playerId;
	       }
	     
	       public void SetPlayerSteamId(ulong steamId)
	       {
		       // A steam id of 0 is treated as unset and ignored, as is the current id.
		       if (steamId != 0 && !steamId.Equals(playerData.steamId))
		       {
			       Debug.LogFormat("NETWORK PLAYER: SetPlayerSteamId {0} -> {1} [playerName = {2}, playerId = {3}]",
				       playerData.steamId, 
				       steamId, 
				       playerData.playerName,
				       playerData.playerId);
						
			       playerData.steamId = steamId;
  
			       OnPlayerDataChanged(playerData);
		       }
	       }
	       
	       public ulong GetPlayerSteamId()
	       {
		       return playerData.steamId;
	       }

	       /// <summary>
	       /// Returns displayName, not playerName.
	       /// </summary>
	       public string GetPlayerSteamName()
	       {
		       return playerData.displayName;
	       }

	       public void SetPlayerName(string playerName)
	       {
		       // Like SetPlayerId, this skips null, empty or unchanged names.
		       if (!String.IsNullOrEmpty(playerName) && !playerName.Equals(playerData.playerName))
		       {
			       Debug.LogFormat("NETWORK PLAYER: playerName {0} -> {1} [steamId = {2}, playerId = {3}]",
				       playerData.playerName,
				       playerName,
				       playerData.steamId,
				       playerData.playerId);

			       playerData.playerName = playerName;
  
			       OnPlayerDataChanged(playerData);
		       }
	       }
	       
	       public string GetPlayerName()
	       {
		       return playerData.playerName;
	       }

	       public string GetPlayerDisplayName()
	       {
		       return playerData.displayName;
	       }

	       public void SetPlayerIsHost(bool isHost)
	       {
		       // Unlike the id, steam id and name setters, this and the setters below have no
		       // change check, so each call logs and sends again. The server then keeps its own
		       // host flag, so a change here only lasts on the client.
		       Debug.LogFormat("NETWORK PLAYER: playerName {0} is host: {1} [steamId = {2}, playerId = {3}]",
			       playerData.playerName,
			       isHost,
			       playerData.steamId,
			       playerData.playerId);
			
		       playerData.isHost = isHost;

		       OnPlayerDataChanged(playerData);
	       }
	       
	       public bool GetPlayerIsHost()
	       {
		       return playerData.isHost;
	       }
	       
	       public void SetPlayerPoints(int points)
	       {
		       Debug.LogFormat("NETWORK PLAYER: playerName {0} points: {1} [steamId = {2}, playerId = {3}]",
			       playerData.playerName,
			       points,
			       playerData.steamId,
			       playerData.playerId);
			
		       // Also drives the points check in PlayerDataChangedHook once the changed data comes
		       // back from the server.
		       playerData.points = points;

		       OnPlayerDataChanged(playerData);
	       }
	       
	       public int GetPlayerPoints()
	       {
		       return playerData.points;
	       }

	       public string GetPlayerTitleID()
	       {
		       return playerData.playerTitleID;
	       }

	       public void SetPlayerTitleID(string playerTitleId)
	       {
		       Debug.LogFormat("NETWORK PLAYER: playerName {0} titleID: {1} [steamId = {2}, playerId = {3}]",
			       playerData.playerName,
			       playerTitleId,
			       playerData.steamId,
			       playerData.playerId);
			
		       // Any value, including null or empty, is stored as given.
		       playerData.playerTitleID = playerTitleId;

		       OnPlayerDataChanged(playerData);
	       }
	       
	       public MetaBannerData GetMetaBannerData()
	       {
		       return playerData.metaBannerData;
	       }

	       public void SetMetaBannerData(MetaBannerData metaBannerData)
	       {
		       Debug.LogFormat("NETWORK PLAYER: playerName {0} metaBannerData: {1} [steamId = {2}, playerId = {3}]",
			       playerData.playerName,
			       metaBannerData.ToString(),
			       playerData.steamId,
			       playerData.playerId);
			
		       playerData.metaBannerData = metaBannerData;

		       OnPlayerDataChanged(playerData);
	       }

	       public void SetPlayerIsCheating(bool isCheating)
	       {
		       Debug.LogFormat("NETWORK PLAYER: playerName {0} isCheating: {1} [steamId = {2}, playerId = {3}]",
			       playerData.playerName,
			       isCheating,
			       playerData.steamId,
			       playerData.playerId);
			
		       // This is the flag held in player data that RpcSetPlayerIsCheating sets;
		       // UpdateIsCheating uses its own field instead.
		       playerData.isCheating = isCheating;

		       OnPlayerDataChanged(playerData);
	       }
	       
	       public bool GetPlayerIsCheating()
	       {
		       return playerData.isCheating;
	       }

	       [Client]
	       public void UpdatePlayersList()
	       {
		       if (!NetworkClient.active)
		       {
			       Debug.LogWarning("[Client] function 'System.Void TerraScape.Networking.NetworkPlayer::UpdatePlayersList()' called when client was not active");
			       return;
		       }
		       
		       Debug.LogFormat("NETWORK PLAYER: UpdatePlayersList");
		       CmdUpdatePlayersList();
	       }

	       public void UserCode_CmdUpdatePlayersList()
	       {
		       // The list sent is whatever the network manager holds as connected on the server
		       // when the command arrives.
		       RpcUpdatePlayersList(NetworkManager._networkManager.connectedPlayers);
	       }

	       public void UserCode_RpcUpdatePlayersList__List(List<NetworkPlayer> players)
	       {
		       onPlayerListChanged?.Invoke(players);
	       }
	       
	       public void UserCode_RpcClientUpdateWaitingForReconnectionCountdown__Single(float waitingForReconnectCountdown)
	       {
	       }
	}
}
