using System.Collections.Generic;
using Mirror;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Objectives;
using TerraScape.Settings;
using TerraScape.UI;
using TerraScape.Utilities;
using UnityEngine;

namespace TerraScape.Networking
{
    public partial class NetworkPlayer : NetworkBehaviour
    {
        private Dictionary<string, GameOverState> playerGameOvers = new Dictionary<string, GameOverState>();

        public bool isHost
        {
            get
            {
                return playerData.isHost;
            }
        }

        private void OnSetClientPlayerReconnecting(string steamName)
        {
            if (isLocalPlayer && IngameMultiplayerPanel.Instance != null)
            {
                IngameMultiplayerPanel.Instance.SetPlayerReconnecting(steamName);
            }
        }

        [Server]
        private void Rpc_LocalPlayerHasEndedTurn(string playerId)
        {
            if (LogPanel.instance && LogPanel.instance.isInitialized)
            {
                GameNetworking.networking.AddConnectionStatusLogForAllPlayers(playerId, LogPanel.instance.playerEndedTurnLoca);
            }

            GameNetworking.networking.StartNextPlayersTurn();
        }

        static NetworkPlayer()
        {
            RemoteProcedureCalls.RegisterCommand(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::CmdOnGameStarted(TerraScape.Networking.NetworkPlayer)", InvokeUserCode_CmdOnGameStarted__NetworkPlayer, true);
            RemoteProcedureCalls.RegisterCommand(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::CmdSetCurrentLevel(System.Int32)", InvokeUserCode_CmdSetCurrentLevel__Int32, true);
            RemoteProcedureCalls.RegisterCommand(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::CmdSetPoints(System.Int32,System.Boolean,System.String)", InvokeUserCode_CmdSetPoints__Int32__Boolean__String, true);
            RemoteProcedureCalls.RegisterCommand(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::CmdIncreaseDeckLevel(System.Collections.Generic.List`1<TerraScape.Configs.DeckLevel>)", InvokeUserCode_CmdIncreaseDeckLevel__List, true);
            RemoteProcedureCalls.RegisterCommand(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::CmdSetCurrentKeepLevel(System.Int32,System.Int32)", InvokeUserCode_CmdSetCurrentKeepLevel__Int32__Int32, true);
            RemoteProcedureCalls.RegisterCommand(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::CmdSetPreviousKeepLevel(System.Int32)", InvokeUserCode_CmdSetPreviousKeepLevel__Int32, true);
            RemoteProcedureCalls.RegisterCommand(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::CmdSetUnlockedDecks(System.Collections.Generic.List`1<TerraScape.Configs.DeckType>)", InvokeUserCode_CmdSetUnlockedDecks__List, true);
            RemoteProcedureCalls.RegisterCommand(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::CmdAddNewlyUnlockedDeck(System.String,TerraScape.Configs.DeckType)", InvokeUserCode_CmdAddNewlyUnlockedDeck__String__DeckType, true);
            RemoteProcedureCalls.RegisterCommand(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::CmdSetGuaranteedDecks(System.Collections.Generic.List`1<TerraScape.Configs.DeckType>)", InvokeUserCode_CmdSetGuaranteedDecks__List, true);
            RemoteProcedureCalls.RegisterCommand(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::CmdSetNewlyUnlockedBuildings(System.Collections.Generic.List`1<TerraScape.Configs.BuildingType>)", InvokeUserCode_CmdSetNewlyUnlockedBuildings__List, true);
            RemoteProcedureCalls.RegisterCommand(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::CmdAddUnlockedBuilding(System.String,TerraScape.Configs.BuildingType)", InvokeUserCode_CmdAddUnlockedBuilding__String__BuildingType, true);
            RemoteProcedureCalls.RegisterCommand(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::CmdSetNewlyUnlockedDecks(System.Collections.Generic.List`1<TerraScape.Configs.DeckType>)", InvokeUserCode_CmdSetNewlyUnlockedDecks__List, true);
            RemoteProcedureCalls.RegisterCommand(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::CmdSetHasDeckChoice(System.Boolean)", InvokeUserCode_CmdSetHasDeckChoice__Boolean, true);
            RemoteProcedureCalls.RegisterCommand(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::CmdSetCurrentSelectableBuildings(System.Collections.Generic.List`1<TerraScape.Configs.BuildingStack>)", InvokeUserCode_CmdSetCurrentSelectableBuildings__List, true);
            RemoteProcedureCalls.RegisterCommand(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::CmdSetCurrentSelectableExtraCards(System.Collections.Generic.List`1<TerraScape.Configs.CardStack>)", InvokeUserCode_CmdSetCurrentSelectableExtraCards__List, true);
            RemoteProcedureCalls.RegisterCommand(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::CmdSetCurrentSelectableExtras(System.Collections.Generic.List`1<TerraScape.Configs.CardStack>)", InvokeUserCode_CmdSetCurrentSelectableExtras__List, true);
            RemoteProcedureCalls.RegisterCommand(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::CmdSetCurrentSelectableDecks(System.Collections.Generic.List`1<TerraScape.Configs.DeckType>)", InvokeUserCode_CmdSetCurrentSelectableDecks__List, true);
            RemoteProcedureCalls.RegisterCommand(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::CmdSetAllUnlockedBuildings(System.Collections.Generic.List`1<TerraScape.Configs.BuildingType>)", InvokeUserCode_CmdSetAllUnlockedBuildings__List, true);
            RemoteProcedureCalls.RegisterCommand(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::CmdSetUnlockedBuildingsByMB(System.Collections.Generic.List`1<TerraScape.Configs.BuildingType>)", InvokeUserCode_CmdSetUnlockedBuildingsByMB__List, true);
            RemoteProcedureCalls.RegisterCommand(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::CmdSetAllPlacedBuildings(System.Collections.Generic.List`1<TerraScape.Configs.BuildingType>)", InvokeUserCode_CmdSetAllPlacedBuildings__List, true);
            RemoteProcedureCalls.RegisterCommand(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::CmdSetAdditionalUnlockedMergedBuildings(System.Collections.Generic.List`1<TerraScape.Configs.MergedBuildingType>)", InvokeUserCode_CmdSetAdditionalUnlockedMergedBuildings__List, true);
            RemoteProcedureCalls.RegisterCommand(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::CmdSetGameStats(TerraScape.Gameplay.GameStats)", InvokeUserCode_CmdSetGameStats__GameStats, true);
            RemoteProcedureCalls.RegisterCommand(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::CmdOnClientLoadedGameDataSet(TerraScape.Networking.NetworkPlayer)", InvokeUserCode_CmdOnClientLoadedGameDataSet__NetworkPlayer, true);
            RemoteProcedureCalls.RegisterCommand(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::CmdOnPlayerGameDataChanged(TerraScape.Networking.NetworkPlayer/PlayerGameData)", InvokeUserCode_CmdOnPlayerGameDataChanged__PlayerGameData, true);
            RemoteProcedureCalls.RegisterCommand(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::CmdUpdateHostMetaUnlockIDs(System.Collections.Generic.List`1<TerraScape.Objectives.ObjectiveData>)", InvokeUserCode_CmdUpdateHostMetaUnlockIDs__List, true);
            RemoteProcedureCalls.RegisterCommand(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::CmdOnPlayerBuiltBuilding(System.String,TerraScape.Gameplay.BuiltBuilding)", InvokeUserCode_CmdOnPlayerBuiltBuilding__String__BuiltBuilding, true);
            RemoteProcedureCalls.RegisterCommand(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::CmdOnPlayerRemovedBuilding(System.String,TerraScape.Gameplay.BuiltBuilding,System.Boolean)", InvokeUserCode_CmdOnPlayerRemovedBuilding__String__BuiltBuilding__Boolean, true);
            RemoteProcedureCalls.RegisterCommand(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::CmdOnPlayerUpgradedBuilding(System.String,TerraScape.Gameplay.BuiltBuilding,TerraScape.Gameplay.BuiltBuilding)", InvokeUserCode_CmdOnPlayerUpgradedBuilding__String__BuiltBuilding__BuiltBuilding, true);
            RemoteProcedureCalls.RegisterCommand(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::CmdOnPlayerBuiltMergedBuilding(System.String,TerraScape.Gameplay.BuiltMergedBuilding)", InvokeUserCode_CmdOnPlayerBuiltMergedBuilding__String__BuiltMergedBuilding, true);
            RemoteProcedureCalls.RegisterCommand(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::CmdOnPlayerRemovedMergedBuilding(System.String,TerraScape.Gameplay.BuiltMergedBuilding,System.Boolean)", InvokeUserCode_CmdOnPlayerRemovedMergedBuilding__String__BuiltMergedBuilding__Boolean, true);
            RemoteProcedureCalls.RegisterCommand(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::CmdOnPlayerBuiltExtra(System.String,TerraScape.Gameplay.BuiltExtra,TerraScape.Configs.BuildingType,TerraScape.Configs.MergedBuildingType,TerraScape.Configs.HexCellFeature)", InvokeUserCode_CmdOnPlayerBuiltExtra__String__BuiltExtra__BuildingType__MergedBuildingType__HexCellFeature, true);
            RemoteProcedureCalls.RegisterCommand(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::CmdOnPlayerRemovedExtra(System.String,TerraScape.Gameplay.BuiltExtra)", InvokeUserCode_CmdOnPlayerRemovedExtra__String__BuiltExtra, true);
            RemoteProcedureCalls.RegisterCommand(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::CmdOnPlayerPlacedMarker(System.String,TerraScape.Gameplay.PlacedMapMarker)", InvokeUserCode_CmdOnPlayerPlacedMarker__String__PlacedMapMarker, true);
            RemoteProcedureCalls.RegisterCommand(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::CmdOnPlayerRemovedPlacedMarker(System.String,TerraScape.Gameplay.PlacedMapMarker)", InvokeUserCode_CmdOnPlayerRemovedPlacedMarker__String__PlacedMapMarker, true);
            RemoteProcedureCalls.RegisterCommand(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::CmdOnPlayerPinged(System.String,TerraScape.Configs.HexCoordinates)", InvokeUserCode_CmdOnPlayerPinged__String__HexCoordinates, true);
            RemoteProcedureCalls.RegisterCommand(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::CmdOnPlayerRecycledBuilding(System.String,TerraScape.Configs.BuildingType,TerraScape.Configs.LegendaryBuildingType,System.Int32)", InvokeUserCode_CmdOnPlayerRecycledBuilding__String__BuildingType__LegendaryBuildingType__Int32, true);
            RemoteProcedureCalls.RegisterCommand(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::CmdOnPlayerRecycledExtra(System.String,TerraScape.Configs.ExtraCardType,System.Int32)", InvokeUserCode_CmdOnPlayerRecycledExtra__String__ExtraCardType__Int32, true);
            RemoteProcedureCalls.RegisterCommand(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::CmdEndCurrentTurn(System.String)", InvokeUserCode_CmdEndCurrentTurn__String, true);
            RemoteProcedureCalls.RegisterCommand(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::CmdSetGameOverState(System.String,TerraScape.Gameplay.GameOverState)", InvokeUserCode_CmdSetGameOverState__String__GameOverState, true);
            RemoteProcedureCalls.RegisterCommand(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::CmdUpdatePoints(TerraScape.Networking.NetworkPlayer,System.Int32,System.Int32,System.Int32)", InvokeUserCode_CmdUpdatePoints__NetworkPlayer__Int32__Int32__Int32, true);
            RemoteProcedureCalls.RegisterCommand(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::CmdUpdateIsCheating(TerraScape.Networking.NetworkPlayer,System.Boolean)", InvokeUserCode_CmdUpdateIsCheating__NetworkPlayer__Boolean, true);
            RemoteProcedureCalls.RegisterCommand(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::CmdSetDeckDeterministics(System.Collections.Generic.List`1<TerraScape.Gameplay.Deterministics>)", InvokeUserCode_CmdSetDeckDeterministics__List, true);
            RemoteProcedureCalls.RegisterCommand(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::CmdSetDeckBudgetDeterministics(System.Collections.Generic.List`1<TerraScape.Gameplay.Deterministics>)", InvokeUserCode_CmdSetDeckBudgetDeterministics__List, true);
            RemoteProcedureCalls.RegisterCommand(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::CmdSetBuildingDeterministics(System.Collections.Generic.List`1<TerraScape.Gameplay.Deterministics>)", InvokeUserCode_CmdSetBuildingDeterministics__List, true);
            RemoteProcedureCalls.RegisterCommand(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::CmdSetExtraCategoryDeterministics(System.Collections.Generic.List`1<TerraScape.Gameplay.Deterministics>)", InvokeUserCode_CmdSetExtraCategoryDeterministics__List, true);
            RemoteProcedureCalls.RegisterCommand(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::CmdSetExtraDeterministics(System.Collections.Generic.List`1<TerraScape.Gameplay.Deterministics>)", InvokeUserCode_CmdSetExtraDeterministics__List, true);
            RemoteProcedureCalls.RegisterCommand(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::AddNotificationEntryData(TerraScape.Gameplay.NotificationEntryData)", InvokeUserCode_AddNotificationEntryData__NotificationEntryData, true);
            RemoteProcedureCalls.RegisterCommand(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::SetObjective(TerraScape.Objectives.ObjectiveData)", InvokeUserCode_SetObjective__ObjectiveData, true);
            RemoteProcedureCalls.RegisterCommand(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::CmdOnPlayerDataChanged(TerraScape.Networking.NetworkPlayer/NetworkPlayerData)", InvokeUserCode_CmdOnPlayerDataChanged__NetworkPlayerData, true);
            RemoteProcedureCalls.RegisterCommand(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::CmdUpdatePlayersList()", InvokeUserCode_CmdUpdatePlayersList, true);
            RemoteProcedureCalls.RegisterRpc(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::RpcInitialize(TerraScape.Gameplay.PlayerData)", InvokeUserCode_RpcInitialize__PlayerData);
            RemoteProcedureCalls.RegisterRpc(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::RpcOnGameStarted()", InvokeUserCode_RpcOnGameStarted);
            RemoteProcedureCalls.RegisterRpc(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::RpcOnGamePausedForReconnect(System.Boolean)", InvokeUserCode_RpcOnGamePausedForReconnect__Boolean);
            RemoteProcedureCalls.RegisterRpc(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::RpcRequestGameStarted()", InvokeUserCode_RpcRequestGameStarted);
            RemoteProcedureCalls.RegisterRpc(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::RpcUpdateGameData(TerraScape.Configs.MapSize,TerraScape.Configs.MapShape,TerraScape.Configs.LandscapeType,System.String,System.Int32,TerraScape.Gameplay.GameMode,TerraScape.Configs.MultiplayerTargetScoreType,TerraScape.Settings.MultiplayerGameSpeedType,System.Boolean,System.Collections.Generic.List`1<TerraScape.Networking.BasicPlayerData>)", InvokeUserCode_RpcUpdateGameData__MapSize__MapShape__LandscapeType__String__Int32__GameMode__MultiplayerTargetScoreType__MultiplayerGameSpeedType__Boolean__List);
            RemoteProcedureCalls.RegisterRpc(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::RpcSetLoadedGameData(TerraScape.Gameplay.GameData,System.Boolean)", InvokeUserCode_RpcSetLoadedGameData__GameData__Boolean);
            RemoteProcedureCalls.RegisterRpc(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::RpcLoadScene(TerraScape.Utilities.SceneLoader/Scene)", InvokeUserCode_RpcLoadScene__Scene);
            RemoteProcedureCalls.RegisterRpc(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::RpcOnPlayerBuiltBuilding(System.String,TerraScape.Gameplay.BuiltBuilding)", InvokeUserCode_RpcOnPlayerBuiltBuilding__String__BuiltBuilding);
            RemoteProcedureCalls.RegisterRpc(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::RpcOnPlayerRemovedBuilding(System.String,TerraScape.Gameplay.BuiltBuilding,System.Boolean)", InvokeUserCode_RpcOnPlayerRemovedBuilding__String__BuiltBuilding__Boolean);
            RemoteProcedureCalls.RegisterRpc(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::RpcOnPlayerUpgradedBuilding(System.String,TerraScape.Gameplay.BuiltBuilding,TerraScape.Gameplay.BuiltBuilding)", InvokeUserCode_RpcOnPlayerUpgradedBuilding__String__BuiltBuilding__BuiltBuilding);
            RemoteProcedureCalls.RegisterRpc(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::RpcOnPlayerBuiltMergedBuilding(System.String,TerraScape.Gameplay.BuiltMergedBuilding)", InvokeUserCode_RpcOnPlayerBuiltMergedBuilding__String__BuiltMergedBuilding);
            RemoteProcedureCalls.RegisterRpc(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::RpcOnPlayerRemovedMergedBuilding(System.String,TerraScape.Gameplay.BuiltMergedBuilding,System.Boolean)", InvokeUserCode_RpcOnPlayerRemovedMergedBuilding__String__BuiltMergedBuilding__Boolean);
            RemoteProcedureCalls.RegisterRpc(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::RpcOnPlayerBuiltExtra(System.String,TerraScape.Gameplay.BuiltExtra)", InvokeUserCode_RpcOnPlayerBuiltExtra__String__BuiltExtra);
            RemoteProcedureCalls.RegisterRpc(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::RpcOnPlayerRemovedExtra(System.String,TerraScape.Gameplay.BuiltExtra)", InvokeUserCode_RpcOnPlayerRemovedExtra__String__BuiltExtra);
            RemoteProcedureCalls.RegisterRpc(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::RpcOnPlayerPlacedMarker(System.String,TerraScape.Gameplay.PlacedMapMarker)", InvokeUserCode_RpcOnPlayerPlacedMarker__String__PlacedMapMarker);
            RemoteProcedureCalls.RegisterRpc(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::RpcOnPlayerRemovedPlacedMarker(System.String,TerraScape.Gameplay.PlacedMapMarker)", InvokeUserCode_RpcOnPlayerRemovedPlacedMarker__String__PlacedMapMarker);
            RemoteProcedureCalls.RegisterRpc(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::RpcOnPlayerPinged(System.String,TerraScape.Configs.HexCoordinates)", InvokeUserCode_RpcOnPlayerPinged__String__HexCoordinates);
            RemoteProcedureCalls.RegisterRpc(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::RpcOnPlayerRecycledBuilding(System.String,TerraScape.Configs.BuildingType,TerraScape.Configs.LegendaryBuildingType,System.Int32)", InvokeUserCode_RpcOnPlayerRecycledBuilding__String__BuildingType__LegendaryBuildingType__Int32);
            RemoteProcedureCalls.RegisterRpc(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::RpcOnPlayerRecycledExtra(System.String,TerraScape.Configs.ExtraCardType,System.Int32)", InvokeUserCode_RpcOnPlayerRecycledExtra__String__ExtraCardType__Int32);
            RemoteProcedureCalls.RegisterRpc(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::RpcSetGameOverState(TerraScape.Gameplay.GameOverState)", InvokeUserCode_RpcSetGameOverState__GameOverState);
            RemoteProcedureCalls.RegisterRpc(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::RpcSetGameOver(System.Collections.Generic.List`1<TerraScape.Networking.NetworkPlayer>)", InvokeUserCode_RpcSetGameOver__List);
            RemoteProcedureCalls.RegisterRpc(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::RpcUpdateIsCheating(TerraScape.Networking.NetworkPlayer,System.Boolean)", InvokeUserCode_RpcUpdateIsCheating__NetworkPlayer__Boolean);
            RemoteProcedureCalls.RegisterRpc(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::RpcSetPlayerIsCheating(TerraScape.Networking.NetworkPlayer,System.Boolean)", InvokeUserCode_RpcSetPlayerIsCheating__NetworkPlayer__Boolean);
            RemoteProcedureCalls.RegisterRpc(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::RpcAddNotificationEntryData(TerraScape.Gameplay.NotificationEntryData)", InvokeUserCode_RpcAddNotificationEntryData__NotificationEntryData);
            RemoteProcedureCalls.RegisterRpc(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::RpcAddLog(TerraScape.Gameplay.LogData)", InvokeUserCode_RpcAddLog__LogData);
            RemoteProcedureCalls.RegisterRpc(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::RpcUpdateObjective(TerraScape.Objectives.ObjectiveData)", InvokeUserCode_RpcUpdateObjective__ObjectiveData);
            RemoteProcedureCalls.RegisterRpc(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::RpcUpdatePlayersList(System.Collections.Generic.List`1<TerraScape.Networking.NetworkPlayer>)", InvokeUserCode_RpcUpdatePlayersList__List);
            RemoteProcedureCalls.RegisterRpc(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::RpcClientUpdateWaitingForReconnectionCountdown(System.Single)", InvokeUserCode_RpcClientUpdateWaitingForReconnectionCountdown__Single);
            RemoteProcedureCalls.RegisterRpc(typeof(NetworkPlayer), "System.Void TerraScape.Networking.NetworkPlayer::SetClientPlayerReconnecting(System.String)", InvokeUserCode_SetClientPlayerReconnecting__String);
        }

        [Command]
        private void CmdSetGuaranteedDecks(List<DeckType> guaranteedDecks)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.Write(guaranteedDecks);
            SendCommandInternal("System.Void TerraScape.Networking.NetworkPlayer::CmdSetGuaranteedDecks(System.Collections.Generic.List`1<TerraScape.Configs.DeckType>)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        [Command]
        private void CmdSetNewlyUnlockedBuildings(List<BuildingType> newlyUnlockedBuildings)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.Write(newlyUnlockedBuildings);
            SendCommandInternal("System.Void TerraScape.Networking.NetworkPlayer::CmdSetNewlyUnlockedBuildings(System.Collections.Generic.List`1<TerraScape.Configs.BuildingType>)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        [Command]
        private void CmdAddUnlockedBuilding(string playerId, BuildingType unlockedBuilding)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.WriteString(playerId);
            writer.Write(unlockedBuilding);
            SendCommandInternal("System.Void TerraScape.Networking.NetworkPlayer::CmdAddUnlockedBuilding(System.String,TerraScape.Configs.BuildingType)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        [Command]
        private void CmdSetNewlyUnlockedDecks(List<DeckType> newlyUnlockedDecks)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.Write(newlyUnlockedDecks);
            SendCommandInternal("System.Void TerraScape.Networking.NetworkPlayer::CmdSetNewlyUnlockedDecks(System.Collections.Generic.List`1<TerraScape.Configs.DeckType>)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        [Command]
        private void CmdSetHasDeckChoice(bool hasDeckChoice)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.WriteBool(hasDeckChoice);
            SendCommandInternal("System.Void TerraScape.Networking.NetworkPlayer::CmdSetHasDeckChoice(System.Boolean)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        [Command]
        private void CmdSetCurrentSelectableBuildings(List<BuildingStack> currentSelectableBuildings)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.Write(currentSelectableBuildings);
            SendCommandInternal("System.Void TerraScape.Networking.NetworkPlayer::CmdSetCurrentSelectableBuildings(System.Collections.Generic.List`1<TerraScape.Configs.BuildingStack>)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        [Command]
        private void CmdSetCurrentSelectableExtraCards(List<CardStack> currentSelectableExtraCards)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.Write(currentSelectableExtraCards);
            SendCommandInternal("System.Void TerraScape.Networking.NetworkPlayer::CmdSetCurrentSelectableExtraCards(System.Collections.Generic.List`1<TerraScape.Configs.CardStack>)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        [Command]
        private void CmdSetCurrentSelectableExtras(List<CardStack> currentSelectableExtraCardStacks)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.Write(currentSelectableExtraCardStacks);
            SendCommandInternal("System.Void TerraScape.Networking.NetworkPlayer::CmdSetCurrentSelectableExtras(System.Collections.Generic.List`1<TerraScape.Configs.CardStack>)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        [Command]
        private void CmdSetCurrentSelectableDecks(List<DeckType> currentSelectableDecks)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.Write(currentSelectableDecks);
            SendCommandInternal("System.Void TerraScape.Networking.NetworkPlayer::CmdSetCurrentSelectableDecks(System.Collections.Generic.List`1<TerraScape.Configs.DeckType>)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        [Command]
        private void CmdSetAllUnlockedBuildings(List<BuildingType> allUnlockedBuildings)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.Write(allUnlockedBuildings);
            SendCommandInternal("System.Void TerraScape.Networking.NetworkPlayer::CmdSetAllUnlockedBuildings(System.Collections.Generic.List`1<TerraScape.Configs.BuildingType>)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        [Command]
        private void CmdSetUnlockedBuildingsByMB(List<BuildingType> unlockedBuildingsByMB)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.Write(unlockedBuildingsByMB);
            SendCommandInternal("System.Void TerraScape.Networking.NetworkPlayer::CmdSetUnlockedBuildingsByMB(System.Collections.Generic.List`1<TerraScape.Configs.BuildingType>)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        [Command]
        private void CmdSetAllPlacedBuildings(List<BuildingType> allPlacedBuildings)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.Write(allPlacedBuildings);
            SendCommandInternal("System.Void TerraScape.Networking.NetworkPlayer::CmdSetAllPlacedBuildings(System.Collections.Generic.List`1<TerraScape.Configs.BuildingType>)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        [Command]
        private void CmdSetAdditionalUnlockedMergedBuildings(List<MergedBuildingType> additionalUnlockedMergedBuildings)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.Write(additionalUnlockedMergedBuildings);
            SendCommandInternal("System.Void TerraScape.Networking.NetworkPlayer::CmdSetAdditionalUnlockedMergedBuildings(System.Collections.Generic.List`1<TerraScape.Configs.MergedBuildingType>)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        [Command]
        private void CmdSetGameStats(GameStats gameStats)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.Write(gameStats);
            SendCommandInternal("System.Void TerraScape.Networking.NetworkPlayer::CmdSetGameStats(TerraScape.Gameplay.GameStats)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        [ClientRpc]
        public void RpcUpdateGameData(MapSize mapSize, MapShape mapShape, LandscapeType landshape, string seed, int customMultiplayerMapGoal, GameMode mpGameMode, MultiplayerTargetScoreType targetScoreType, MultiplayerGameSpeedType gameSpeedType, bool legendariesEnabled, List<BasicPlayerData> basicPlayerDatas)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.Write(mapSize);
            writer.Write(mapShape);
            writer.Write(landshape);
            writer.WriteString(seed);
            writer.WriteInt(customMultiplayerMapGoal);
            writer.Write(mpGameMode);
            writer.Write(targetScoreType);
            writer.Write(gameSpeedType);
            writer.WriteBool(legendariesEnabled);
            writer.Write(basicPlayerDatas);
            SendRPCInternal("System.Void TerraScape.Networking.NetworkPlayer::RpcUpdateGameData(TerraScape.Configs.MapSize,TerraScape.Configs.MapShape,TerraScape.Configs.LandscapeType,System.String,System.Int32,TerraScape.Gameplay.GameMode,TerraScape.Configs.MultiplayerTargetScoreType,TerraScape.Settings.MultiplayerGameSpeedType,System.Boolean,System.Collections.Generic.List`1<TerraScape.Networking.BasicPlayerData>)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        [ClientRpc]
        public void RpcSetLoadedGameData(GameData gameData, bool isLoadedData)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.Write(gameData);
            writer.WriteBool(isLoadedData);
            SendRPCInternal("System.Void TerraScape.Networking.NetworkPlayer::RpcSetLoadedGameData(TerraScape.Gameplay.GameData,System.Boolean)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        [Command]
        public void CmdOnClientLoadedGameDataSet(NetworkPlayer player)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.WriteNetworkBehaviour(player);
            SendCommandInternal("System.Void TerraScape.Networking.NetworkPlayer::CmdOnClientLoadedGameDataSet(TerraScape.Networking.NetworkPlayer)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        [ClientRpc]
        public void RpcLoadScene(SceneLoader.Scene scene)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.Write(scene);
            SendRPCInternal("System.Void TerraScape.Networking.NetworkPlayer::RpcLoadScene(TerraScape.Utilities.SceneLoader/Scene)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        [Command]
        public void CmdOnPlayerGameDataChanged(PlayerGameData playerGameData)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.Write(playerGameData);
            SendCommandInternal("System.Void TerraScape.Networking.NetworkPlayer::CmdOnPlayerGameDataChanged(TerraScape.Networking.NetworkPlayer/PlayerGameData)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        [Command]
        public void CmdUpdateHostMetaUnlockIDs(List<ObjectiveData> metaUnlockedObjectives)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.Write(metaUnlockedObjectives);
            SendCommandInternal("System.Void TerraScape.Networking.NetworkPlayer::CmdUpdateHostMetaUnlockIDs(System.Collections.Generic.List`1<TerraScape.Objectives.ObjectiveData>)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        [Command]
        private void CmdOnPlayerBuiltBuilding(string playerId, BuiltBuilding builtBuilding)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.WriteString(playerId);
            writer.Write(builtBuilding);
            SendCommandInternal("System.Void TerraScape.Networking.NetworkPlayer::CmdOnPlayerBuiltBuilding(System.String,TerraScape.Gameplay.BuiltBuilding)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        protected static void InvokeUserCode_CmdOnPlayerBuiltBuilding__String__BuiltBuilding(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdOnPlayerBuiltBuilding called on client.");
            }
            else ((NetworkPlayer)obj).UserCode_CmdOnPlayerBuiltBuilding__String__BuiltBuilding(reader.ReadString(), reader.Read<BuiltBuilding>());
        }

        [Command]
        private void CmdOnPlayerRemovedBuilding(string playerId, BuiltBuilding builtBuilding, bool byDemolition)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.WriteString(playerId);
            writer.Write(builtBuilding);
            writer.WriteBool(byDemolition);
            SendCommandInternal("System.Void TerraScape.Networking.NetworkPlayer::CmdOnPlayerRemovedBuilding(System.String,TerraScape.Gameplay.BuiltBuilding,System.Boolean)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        protected static void InvokeUserCode_CmdOnPlayerRemovedBuilding__String__BuiltBuilding__Boolean(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdOnPlayerRemovedBuilding called on client.");
            }
            else ((NetworkPlayer)obj).UserCode_CmdOnPlayerRemovedBuilding__String__BuiltBuilding__Boolean(reader.ReadString(), reader.Read<BuiltBuilding>(), reader.ReadBool());
        }

        [Command]
        private void CmdOnPlayerUpgradedBuilding(string playerId, BuiltBuilding oldBuilding, BuiltBuilding newBuilding)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.WriteString(playerId);
            writer.Write(oldBuilding);
            writer.Write(newBuilding);
            SendCommandInternal("System.Void TerraScape.Networking.NetworkPlayer::CmdOnPlayerUpgradedBuilding(System.String,TerraScape.Gameplay.BuiltBuilding,TerraScape.Gameplay.BuiltBuilding)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        protected static void InvokeUserCode_CmdOnPlayerUpgradedBuilding__String__BuiltBuilding__BuiltBuilding(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdOnPlayerUpgradedBuilding called on client.");
            }
            else ((NetworkPlayer)obj).UserCode_CmdOnPlayerUpgradedBuilding__String__BuiltBuilding__BuiltBuilding(reader.ReadString(), reader.Read<BuiltBuilding>(), reader.Read<BuiltBuilding>());
        }

        [ClientRpc]
        private void RpcOnPlayerBuiltBuilding(string builtPlayerId, BuiltBuilding builtBuilding)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.WriteString(builtPlayerId);
            writer.Write(builtBuilding);
            SendRPCInternal("System.Void TerraScape.Networking.NetworkPlayer::RpcOnPlayerBuiltBuilding(System.String,TerraScape.Gameplay.BuiltBuilding)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        protected static void InvokeUserCode_RpcOnPlayerBuiltBuilding__String__BuiltBuilding(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcOnPlayerBuiltBuilding called on server.");
            }
            else ((NetworkPlayer)obj).UserCode_RpcOnPlayerBuiltBuilding__String__BuiltBuilding(reader.ReadString(), reader.Read<BuiltBuilding>());
        }

        [ClientRpc]
        private void RpcOnPlayerRemovedBuilding(string builtPlayerId, BuiltBuilding builtBuilding, bool byDemolition)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.WriteString(builtPlayerId);
            writer.Write(builtBuilding);
            writer.WriteBool(byDemolition);
            SendRPCInternal("System.Void TerraScape.Networking.NetworkPlayer::RpcOnPlayerRemovedBuilding(System.String,TerraScape.Gameplay.BuiltBuilding,System.Boolean)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        protected static void InvokeUserCode_RpcOnPlayerRemovedBuilding__String__BuiltBuilding__Boolean(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcOnPlayerRemovedBuilding called on server.");
            }
            else ((NetworkPlayer)obj).UserCode_RpcOnPlayerRemovedBuilding__String__BuiltBuilding__Boolean(reader.ReadString(), reader.Read<BuiltBuilding>(), reader.ReadBool());
        }

        [ClientRpc]
        private void RpcOnPlayerUpgradedBuilding(string builtPlayerId, BuiltBuilding oldBuilding, BuiltBuilding newBuilding)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.WriteString(builtPlayerId);
            writer.Write(oldBuilding);
            writer.Write(newBuilding);
            SendRPCInternal("System.Void TerraScape.Networking.NetworkPlayer::RpcOnPlayerUpgradedBuilding(System.String,TerraScape.Gameplay.BuiltBuilding,TerraScape.Gameplay.BuiltBuilding)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        protected static void InvokeUserCode_RpcOnPlayerUpgradedBuilding__String__BuiltBuilding__BuiltBuilding(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcOnPlayerUpgradedBuilding called on server.");
            }
            else ((NetworkPlayer)obj).UserCode_RpcOnPlayerUpgradedBuilding__String__BuiltBuilding__BuiltBuilding(reader.ReadString(), reader.Read<BuiltBuilding>(), reader.Read<BuiltBuilding>());
        }

        [Command]
        private void CmdOnPlayerBuiltMergedBuilding(string playerId, BuiltMergedBuilding builtMergedBuilding)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.WriteString(playerId);
            writer.Write(builtMergedBuilding);
            SendCommandInternal("System.Void TerraScape.Networking.NetworkPlayer::CmdOnPlayerBuiltMergedBuilding(System.String,TerraScape.Gameplay.BuiltMergedBuilding)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        protected static void InvokeUserCode_CmdOnPlayerBuiltMergedBuilding__String__BuiltMergedBuilding(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdOnPlayerBuiltMergedBuilding called on client.");
            }
            else ((NetworkPlayer)obj).UserCode_CmdOnPlayerBuiltMergedBuilding__String__BuiltMergedBuilding(reader.ReadString(), reader.Read<BuiltMergedBuilding>());
        }

        [Command]
        private void CmdOnPlayerRemovedMergedBuilding(string playerId, BuiltMergedBuilding builtMergedBuilding, bool byDemolition)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.WriteString(playerId);
            writer.Write(builtMergedBuilding);
            writer.WriteBool(byDemolition);
            SendCommandInternal("System.Void TerraScape.Networking.NetworkPlayer::CmdOnPlayerRemovedMergedBuilding(System.String,TerraScape.Gameplay.BuiltMergedBuilding,System.Boolean)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        protected static void InvokeUserCode_CmdOnPlayerRemovedMergedBuilding__String__BuiltMergedBuilding__Boolean(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdOnPlayerRemovedMergedBuilding called on client.");
            }
            else ((NetworkPlayer)obj).UserCode_CmdOnPlayerRemovedMergedBuilding__String__BuiltMergedBuilding__Boolean(reader.ReadString(), reader.Read<BuiltMergedBuilding>(), reader.ReadBool());
        }

        [ClientRpc]
        private void RpcOnPlayerBuiltMergedBuilding(string builtPlayerId, BuiltMergedBuilding builtMergedBuilding)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.WriteString(builtPlayerId);
            writer.Write(builtMergedBuilding);
            SendRPCInternal("System.Void TerraScape.Networking.NetworkPlayer::RpcOnPlayerBuiltMergedBuilding(System.String,TerraScape.Gameplay.BuiltMergedBuilding)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        protected static void InvokeUserCode_RpcOnPlayerBuiltMergedBuilding__String__BuiltMergedBuilding(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcOnPlayerBuiltMergedBuilding called on server.");
            }
            else ((NetworkPlayer)obj).UserCode_RpcOnPlayerBuiltMergedBuilding__String__BuiltMergedBuilding(reader.ReadString(), reader.Read<BuiltMergedBuilding>());
        }

        [ClientRpc]
        private void RpcOnPlayerRemovedMergedBuilding(string builtPlayerId, BuiltMergedBuilding builtMergedBuilding, bool byDemolition)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.WriteString(builtPlayerId);
            writer.Write(builtMergedBuilding);
            writer.WriteBool(byDemolition);
            SendRPCInternal("System.Void TerraScape.Networking.NetworkPlayer::RpcOnPlayerRemovedMergedBuilding(System.String,TerraScape.Gameplay.BuiltMergedBuilding,System.Boolean)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        protected static void InvokeUserCode_RpcOnPlayerRemovedMergedBuilding__String__BuiltMergedBuilding__Boolean(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcOnPlayerRemovedMergedBuilding called on server.");
            }
            else ((NetworkPlayer)obj).UserCode_RpcOnPlayerRemovedMergedBuilding__String__BuiltMergedBuilding__Boolean(reader.ReadString(), reader.Read<BuiltMergedBuilding>(), reader.ReadBool());
        }

        [Command]
        private void CmdOnPlayerBuiltExtra(string playerId, BuiltExtra builtExtra, BuildingType buildingType, MergedBuildingType mergedBuildingType, HexCellFeature featureType)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.WriteString(playerId);
            writer.Write(builtExtra);
            writer.Write(buildingType);
            writer.Write(mergedBuildingType);
            writer.Write(featureType);
            SendCommandInternal("System.Void TerraScape.Networking.NetworkPlayer::CmdOnPlayerBuiltExtra(System.String,TerraScape.Gameplay.BuiltExtra,TerraScape.Configs.BuildingType,TerraScape.Configs.MergedBuildingType,TerraScape.Configs.HexCellFeature)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        protected static void InvokeUserCode_CmdOnPlayerBuiltExtra__String__BuiltExtra__BuildingType__MergedBuildingType__HexCellFeature(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdOnPlayerBuiltExtra called on client.");
            }
            else ((NetworkPlayer)obj).UserCode_CmdOnPlayerBuiltExtra__String__BuiltExtra__BuildingType__MergedBuildingType__HexCellFeature(reader.ReadString(), reader.Read<BuiltExtra>(), reader.Read<BuildingType>(), reader.Read<MergedBuildingType>(), reader.Read<HexCellFeature>());
        }

        [Command]
        private void CmdOnPlayerRemovedExtra(string playerId, BuiltExtra builtExtra)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.WriteString(playerId);
            writer.Write(builtExtra);
            SendCommandInternal("System.Void TerraScape.Networking.NetworkPlayer::CmdOnPlayerRemovedExtra(System.String,TerraScape.Gameplay.BuiltExtra)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        protected static void InvokeUserCode_CmdOnPlayerRemovedExtra__String__BuiltExtra(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdOnPlayerRemovedExtra called on client.");
            }
            else ((NetworkPlayer)obj).UserCode_CmdOnPlayerRemovedExtra__String__BuiltExtra(reader.ReadString(), reader.Read<BuiltExtra>());
        }

        [ClientRpc]
        private void RpcOnPlayerBuiltExtra(string builtPlayerId, BuiltExtra builtExtra)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.WriteString(builtPlayerId);
            writer.Write(builtExtra);
            SendRPCInternal("System.Void TerraScape.Networking.NetworkPlayer::RpcOnPlayerBuiltExtra(System.String,TerraScape.Gameplay.BuiltExtra)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        protected static void InvokeUserCode_RpcOnPlayerBuiltExtra__String__BuiltExtra(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcOnPlayerBuiltExtra called on server.");
            }
            else ((NetworkPlayer)obj).UserCode_RpcOnPlayerBuiltExtra__String__BuiltExtra(reader.ReadString(), reader.Read<BuiltExtra>());
        }

        [ClientRpc]
        private void RpcOnPlayerRemovedExtra(string builtPlayerId, BuiltExtra builtExtra)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.WriteString(builtPlayerId);
            writer.Write(builtExtra);
            SendRPCInternal("System.Void TerraScape.Networking.NetworkPlayer::RpcOnPlayerRemovedExtra(System.String,TerraScape.Gameplay.BuiltExtra)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        protected static void InvokeUserCode_RpcOnPlayerRemovedExtra__String__BuiltExtra(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcOnPlayerRemovedExtra called on server.");
            }
            else ((NetworkPlayer)obj).UserCode_RpcOnPlayerRemovedExtra__String__BuiltExtra(reader.ReadString(), reader.Read<BuiltExtra>());
        }

        [Command]
        private void CmdOnPlayerPlacedMarker(string playerId, PlacedMapMarker placedMarker)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.WriteString(playerId);
            writer.Write(placedMarker);
            SendCommandInternal("System.Void TerraScape.Networking.NetworkPlayer::CmdOnPlayerPlacedMarker(System.String,TerraScape.Gameplay.PlacedMapMarker)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        protected static void InvokeUserCode_CmdOnPlayerPlacedMarker__String__PlacedMapMarker(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdOnPlayerPlacedMarker called on client.");
            }
            else ((NetworkPlayer)obj).UserCode_CmdOnPlayerPlacedMarker__String__PlacedMapMarker(reader.ReadString(), reader.Read<PlacedMapMarker>());
        }

        [Command]
        private void CmdOnPlayerRemovedPlacedMarker(string playerId, PlacedMapMarker placedMarker)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.WriteString(playerId);
            writer.Write(placedMarker);
            SendCommandInternal("System.Void TerraScape.Networking.NetworkPlayer::CmdOnPlayerRemovedPlacedMarker(System.String,TerraScape.Gameplay.PlacedMapMarker)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        protected static void InvokeUserCode_CmdOnPlayerRemovedPlacedMarker__String__PlacedMapMarker(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdOnPlayerRemovedPlacedMarker called on client.");
            }
            else ((NetworkPlayer)obj).UserCode_CmdOnPlayerRemovedPlacedMarker__String__PlacedMapMarker(reader.ReadString(), reader.Read<PlacedMapMarker>());
        }

        [ClientRpc]
        private void RpcOnPlayerPlacedMarker(string builtPlayerId, PlacedMapMarker placedMarker)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.WriteString(builtPlayerId);
            writer.Write(placedMarker);
            SendRPCInternal("System.Void TerraScape.Networking.NetworkPlayer::RpcOnPlayerPlacedMarker(System.String,TerraScape.Gameplay.PlacedMapMarker)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        protected static void InvokeUserCode_RpcOnPlayerPlacedMarker__String__PlacedMapMarker(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcOnPlayerPlacedMarker called on server.");
            }
            else ((NetworkPlayer)obj).UserCode_RpcOnPlayerPlacedMarker__String__PlacedMapMarker(reader.ReadString(), reader.Read<PlacedMapMarker>());
        }

        [ClientRpc]
        private void RpcOnPlayerRemovedPlacedMarker(string builtPlayerId, PlacedMapMarker placedMarker)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.WriteString(builtPlayerId);
            writer.Write(placedMarker);
            SendRPCInternal("System.Void TerraScape.Networking.NetworkPlayer::RpcOnPlayerRemovedPlacedMarker(System.String,TerraScape.Gameplay.PlacedMapMarker)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        protected static void InvokeUserCode_RpcOnPlayerRemovedPlacedMarker__String__PlacedMapMarker(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcOnPlayerRemovedPlacedMarker called on server.");
            }
            else ((NetworkPlayer)obj).UserCode_RpcOnPlayerRemovedPlacedMarker__String__PlacedMapMarker(reader.ReadString(), reader.Read<PlacedMapMarker>());
        }

        [Command]
        private void CmdOnPlayerPinged(string playerId, HexCoordinates coordinates)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.WriteString(playerId);
            writer.Write(coordinates);
            SendCommandInternal("System.Void TerraScape.Networking.NetworkPlayer::CmdOnPlayerPinged(System.String,TerraScape.Configs.HexCoordinates)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        protected static void InvokeUserCode_CmdOnPlayerPinged__String__HexCoordinates(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdOnPlayerPinged called on client.");
            }
            else ((NetworkPlayer)obj).UserCode_CmdOnPlayerPinged__String__HexCoordinates(reader.ReadString(), reader.Read<HexCoordinates>());
        }

        [ClientRpc]
        private void RpcOnPlayerPinged(string playerId, HexCoordinates coordinates)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.WriteString(playerId);
            writer.Write(coordinates);
            SendRPCInternal("System.Void TerraScape.Networking.NetworkPlayer::RpcOnPlayerPinged(System.String,TerraScape.Configs.HexCoordinates)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        protected static void InvokeUserCode_RpcOnPlayerPinged__String__HexCoordinates(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcOnPlayerPinged called on server.");
            }
            else ((NetworkPlayer)obj).UserCode_RpcOnPlayerPinged__String__HexCoordinates(reader.ReadString(), reader.Read<HexCoordinates>());
        }

        [Command]
        public void CmdOnPlayerRecycledBuilding(string playerId, BuildingType buildingType, LegendaryBuildingType legendaryBuildingType, int count)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.WriteString(playerId);
            writer.Write(buildingType);
            writer.Write(legendaryBuildingType);
            writer.WriteInt(count);
            SendCommandInternal("System.Void TerraScape.Networking.NetworkPlayer::CmdOnPlayerRecycledBuilding(System.String,TerraScape.Configs.BuildingType,TerraScape.Configs.LegendaryBuildingType,System.Int32)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        protected static void InvokeUserCode_CmdOnPlayerRecycledBuilding__String__BuildingType__LegendaryBuildingType__Int32(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdOnPlayerRecycledBuilding called on client.");
            }
            else ((NetworkPlayer)obj).UserCode_CmdOnPlayerRecycledBuilding__String__BuildingType__LegendaryBuildingType__Int32(reader.ReadString(), reader.Read<BuildingType>(), reader.Read<LegendaryBuildingType>(), reader.ReadInt());
        }

        [ClientRpc]
        public void RpcOnPlayerRecycledBuilding(string builtPlayerId, BuildingType buildingType, LegendaryBuildingType legendaryBuildingType, int count)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.WriteString(builtPlayerId);
            writer.Write(buildingType);
            writer.Write(legendaryBuildingType);
            writer.WriteInt(count);
            SendRPCInternal("System.Void TerraScape.Networking.NetworkPlayer::RpcOnPlayerRecycledBuilding(System.String,TerraScape.Configs.BuildingType,TerraScape.Configs.LegendaryBuildingType,System.Int32)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        protected static void InvokeUserCode_RpcOnPlayerRecycledBuilding__String__BuildingType__LegendaryBuildingType__Int32(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcOnPlayerRecycledBuilding called on server.");
            }
            else ((NetworkPlayer)obj).UserCode_RpcOnPlayerRecycledBuilding__String__BuildingType__LegendaryBuildingType__Int32(reader.ReadString(), reader.Read<BuildingType>(), reader.Read<LegendaryBuildingType>(), reader.ReadInt());
        }

        [Command]
        public void CmdOnPlayerRecycledExtra(string playerId, ExtraCardType extraType, int count)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.WriteString(playerId);
            writer.Write(extraType);
            writer.WriteInt(count);
            SendCommandInternal("System.Void TerraScape.Networking.NetworkPlayer::CmdOnPlayerRecycledExtra(System.String,TerraScape.Configs.ExtraCardType,System.Int32)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        protected static void InvokeUserCode_CmdOnPlayerRecycledExtra__String__ExtraCardType__Int32(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdOnPlayerRecycledExtra called on client.");
            }
            else ((NetworkPlayer)obj).UserCode_CmdOnPlayerRecycledExtra__String__ExtraCardType__Int32(reader.ReadString(), reader.Read<ExtraCardType>(), reader.ReadInt());
        }

        [ClientRpc]
        public void RpcOnPlayerRecycledExtra(string builtPlayerId, ExtraCardType extraType, int count)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.WriteString(builtPlayerId);
            writer.Write(extraType);
            writer.WriteInt(count);
            SendRPCInternal("System.Void TerraScape.Networking.NetworkPlayer::RpcOnPlayerRecycledExtra(System.String,TerraScape.Configs.ExtraCardType,System.Int32)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        protected static void InvokeUserCode_RpcOnPlayerRecycledExtra__String__ExtraCardType__Int32(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcOnPlayerRecycledExtra called on server.");
            }
            else ((NetworkPlayer)obj).UserCode_RpcOnPlayerRecycledExtra__String__ExtraCardType__Int32(reader.ReadString(), reader.Read<ExtraCardType>(), reader.ReadInt());
        }

        [Command]
        public void CmdEndCurrentTurn(string playerId)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.WriteString(playerId);
            SendCommandInternal("System.Void TerraScape.Networking.NetworkPlayer::CmdEndCurrentTurn(System.String)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        protected static void InvokeUserCode_CmdEndCurrentTurn__String(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdEndCurrentTurn called on client.");
            }
            else ((NetworkPlayer)obj).UserCode_CmdEndCurrentTurn__String(reader.ReadString());
        }

        [Command]
        public void CmdSetGameOverState(string playerId, GameOverState gameOver)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.WriteString(playerId);
            writer.Write(gameOver);
            SendCommandInternal("System.Void TerraScape.Networking.NetworkPlayer::CmdSetGameOverState(System.String,TerraScape.Gameplay.GameOverState)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        protected static void InvokeUserCode_CmdSetGameOverState__String__GameOverState(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdSetGameOverState called on client.");
            }
            else ((NetworkPlayer)obj).UserCode_CmdSetGameOverState__String__GameOverState(reader.ReadString(), reader.Read<GameOverState>());
        }

        [ClientRpc]
        public void RpcSetGameOverState(GameOverState gameOver)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.Write(gameOver);
            SendRPCInternal("System.Void TerraScape.Networking.NetworkPlayer::RpcSetGameOverState(TerraScape.Gameplay.GameOverState)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        protected static void InvokeUserCode_RpcSetGameOverState__GameOverState(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcSetGameOverState called on server.");
            }
            else ((NetworkPlayer)obj).UserCode_RpcSetGameOverState__GameOverState(reader.Read<GameOverState>());
        }

        [ClientRpc]
        public void RpcSetGameOver(List<NetworkPlayer> players)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.Write(players);
            SendRPCInternal("System.Void TerraScape.Networking.NetworkPlayer::RpcSetGameOver(System.Collections.Generic.List`1<TerraScape.Networking.NetworkPlayer>)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        protected static void InvokeUserCode_RpcSetGameOver__List(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcSetGameOver called on server.");
            }
            else ((NetworkPlayer)obj).UserCode_RpcSetGameOver__List(reader.Read<List<NetworkPlayer>>());
        }

        [Command]
        public void CmdUpdatePoints(NetworkPlayer player, int currentPoints, int previousDeckThreshhold, int currentDeckThreshhold)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.WriteNetworkBehaviour(player);
            writer.WriteInt(currentPoints);
            writer.WriteInt(previousDeckThreshhold);
            writer.WriteInt(currentDeckThreshhold);
            SendCommandInternal("System.Void TerraScape.Networking.NetworkPlayer::CmdUpdatePoints(TerraScape.Networking.NetworkPlayer,System.Int32,System.Int32,System.Int32)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        protected static void InvokeUserCode_CmdUpdatePoints__NetworkPlayer__Int32__Int32__Int32(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdUpdatePoints called on client.");
            }
            else ((NetworkPlayer)obj).UserCode_CmdUpdatePoints__NetworkPlayer__Int32__Int32__Int32(reader.ReadNetworkBehaviour<NetworkPlayer>(), reader.ReadInt(), reader.ReadInt(), reader.ReadInt());
        }

        [Command]
        public void CmdUpdateIsCheating(NetworkPlayer player, bool isCheating)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.WriteNetworkBehaviour(player);
            writer.WriteBool(isCheating);
            SendCommandInternal("System.Void TerraScape.Networking.NetworkPlayer::CmdUpdateIsCheating(TerraScape.Networking.NetworkPlayer,System.Boolean)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        protected static void InvokeUserCode_CmdUpdateIsCheating__NetworkPlayer__Boolean(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdUpdateIsCheating called on client.");
            }
            else ((NetworkPlayer)obj).UserCode_CmdUpdateIsCheating__NetworkPlayer__Boolean(reader.ReadNetworkBehaviour<NetworkPlayer>(), reader.ReadBool());
        }

        [ClientRpc]
        public void RpcUpdateIsCheating(NetworkPlayer player, bool isCheating)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.WriteNetworkBehaviour(player);
            writer.WriteBool(isCheating);
            SendRPCInternal("System.Void TerraScape.Networking.NetworkPlayer::RpcUpdateIsCheating(TerraScape.Networking.NetworkPlayer,System.Boolean)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        protected static void InvokeUserCode_RpcUpdateIsCheating__NetworkPlayer__Boolean(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcUpdateIsCheating called on server.");
            }
            else ((NetworkPlayer)obj).UserCode_RpcUpdateIsCheating__NetworkPlayer__Boolean(reader.ReadNetworkBehaviour<NetworkPlayer>(), reader.ReadBool());
        }

        [ClientRpc]
        public void RpcSetPlayerIsCheating(NetworkPlayer player, bool isCheating)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.WriteNetworkBehaviour(player);
            writer.WriteBool(isCheating);
            SendRPCInternal("System.Void TerraScape.Networking.NetworkPlayer::RpcSetPlayerIsCheating(TerraScape.Networking.NetworkPlayer,System.Boolean)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        protected static void InvokeUserCode_RpcSetPlayerIsCheating__NetworkPlayer__Boolean(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcSetPlayerIsCheating called on server.");
            }
            else ((NetworkPlayer)obj).UserCode_RpcSetPlayerIsCheating__NetworkPlayer__Boolean(reader.ReadNetworkBehaviour<NetworkPlayer>(), reader.ReadBool());
        }

        [Command]
        private void CmdSetDeckDeterministics(List<Deterministics> deckDeterministics)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.Write(deckDeterministics);
            SendCommandInternal("System.Void TerraScape.Networking.NetworkPlayer::CmdSetDeckDeterministics(System.Collections.Generic.List`1<TerraScape.Gameplay.Deterministics>)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        protected static void InvokeUserCode_CmdSetDeckDeterministics__List(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdSetDeckDeterministics called on client.");
            }
            else ((NetworkPlayer)obj).UserCode_CmdSetDeckDeterministics__List(reader.Read<List<Deterministics>>());
        }

        [Command]
        private void CmdSetDeckBudgetDeterministics(List<Deterministics> deckBudgetDeterministics)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.Write(deckBudgetDeterministics);
            SendCommandInternal("System.Void TerraScape.Networking.NetworkPlayer::CmdSetDeckBudgetDeterministics(System.Collections.Generic.List`1<TerraScape.Gameplay.Deterministics>)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        protected static void InvokeUserCode_CmdSetDeckBudgetDeterministics__List(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdSetDeckBudgetDeterministics called on client.");
            }
            else ((NetworkPlayer)obj).UserCode_CmdSetDeckBudgetDeterministics__List(reader.Read<List<Deterministics>>());
        }

        [Command]
        private void CmdSetBuildingDeterministics(List<Deterministics> buildingDeterministics)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.Write(buildingDeterministics);
            SendCommandInternal("System.Void TerraScape.Networking.NetworkPlayer::CmdSetBuildingDeterministics(System.Collections.Generic.List`1<TerraScape.Gameplay.Deterministics>)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        protected static void InvokeUserCode_CmdSetBuildingDeterministics__List(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdSetBuildingDeterministics called on client.");
            }
            else ((NetworkPlayer)obj).UserCode_CmdSetBuildingDeterministics__List(reader.Read<List<Deterministics>>());
        }

        [Command]
        private void CmdSetExtraCategoryDeterministics(List<Deterministics> extraCategoryDeterministics)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.Write(extraCategoryDeterministics);
            SendCommandInternal("System.Void TerraScape.Networking.NetworkPlayer::CmdSetExtraCategoryDeterministics(System.Collections.Generic.List`1<TerraScape.Gameplay.Deterministics>)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        protected static void InvokeUserCode_CmdSetExtraCategoryDeterministics__List(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdSetExtraCategoryDeterministics called on client.");
            }
            else ((NetworkPlayer)obj).UserCode_CmdSetExtraCategoryDeterministics__List(reader.Read<List<Deterministics>>());
        }

        [Command]
        private void CmdSetExtraDeterministics(List<Deterministics> extraDeterministics)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.Write(extraDeterministics);
            SendCommandInternal("System.Void TerraScape.Networking.NetworkPlayer::CmdSetExtraDeterministics(System.Collections.Generic.List`1<TerraScape.Gameplay.Deterministics>)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        protected static void InvokeUserCode_CmdSetExtraDeterministics__List(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdSetExtraDeterministics called on client.");
            }
            else ((NetworkPlayer)obj).UserCode_CmdSetExtraDeterministics__List(reader.Read<List<Deterministics>>());
        }

        [ClientRpc]
        public void RpcAddNotificationEntryData(NotificationEntryData notificationEntryData)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.Write(notificationEntryData);
            SendRPCInternal("System.Void TerraScape.Networking.NetworkPlayer::RpcAddNotificationEntryData(TerraScape.Gameplay.NotificationEntryData)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        protected static void InvokeUserCode_RpcAddNotificationEntryData__NotificationEntryData(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcAddNotificationEntryData called on server.");
            }
            else ((NetworkPlayer)obj).UserCode_RpcAddNotificationEntryData__NotificationEntryData(reader.Read<NotificationEntryData>());
        }

        [Command]
        public void AddNotificationEntryData(NotificationEntryData notificationEntryData)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.Write(notificationEntryData);
            SendCommandInternal("System.Void TerraScape.Networking.NetworkPlayer::AddNotificationEntryData(TerraScape.Gameplay.NotificationEntryData)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        protected static void InvokeUserCode_AddNotificationEntryData__NotificationEntryData(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command AddNotificationEntryData called on client.");
            }
            else ((NetworkPlayer)obj).UserCode_AddNotificationEntryData__NotificationEntryData(reader.Read<NotificationEntryData>());
        }

        [ClientRpc]
        public void RpcAddLog(LogData logData)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.Write(logData);
            SendRPCInternal("System.Void TerraScape.Networking.NetworkPlayer::RpcAddLog(TerraScape.Gameplay.LogData)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        protected static void InvokeUserCode_RpcAddLog__LogData(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcAddLog called on server.");
            }
            else ((NetworkPlayer)obj).UserCode_RpcAddLog__LogData(reader.Read<LogData>());
        }

        [Command]
        public void SetObjective(ObjectiveData objective)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.Write(objective);
            SendCommandInternal("System.Void TerraScape.Networking.NetworkPlayer::SetObjective(TerraScape.Objectives.ObjectiveData)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        protected static void InvokeUserCode_SetObjective__ObjectiveData(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command SetObjective called on client.");
            }
            else ((NetworkPlayer)obj).UserCode_SetObjective__ObjectiveData(reader.Read<ObjectiveData>());
        }

        [ClientRpc]
        public void RpcUpdateObjective(ObjectiveData objective)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.Write(objective);
            SendRPCInternal("System.Void TerraScape.Networking.NetworkPlayer::RpcUpdateObjective(TerraScape.Objectives.ObjectiveData)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        protected static void InvokeUserCode_RpcUpdateObjective__ObjectiveData(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcUpdateObjective called on server.");
            }
            else ((NetworkPlayer)obj).UserCode_RpcUpdateObjective__ObjectiveData(reader.Read<ObjectiveData>());
        }

        [Command]
        public void CmdOnPlayerDataChanged(NetworkPlayerData playerData)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.Write(playerData);
            SendCommandInternal("System.Void TerraScape.Networking.NetworkPlayer::CmdOnPlayerDataChanged(TerraScape.Networking.NetworkPlayer/NetworkPlayerData)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        protected static void InvokeUserCode_CmdOnPlayerDataChanged__NetworkPlayerData(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdOnPlayerDataChanged called on client.");
            }
            else ((NetworkPlayer)obj).UserCode_CmdOnPlayerDataChanged__NetworkPlayerData(reader.Read<NetworkPlayerData>());
        }

        [Command]
        public void CmdUpdatePlayersList()
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            SendCommandInternal("System.Void TerraScape.Networking.NetworkPlayer::CmdUpdatePlayersList()", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        protected static void InvokeUserCode_CmdUpdatePlayersList(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdUpdatePlayersList called on client.");
            }
            else ((NetworkPlayer)obj).UserCode_CmdUpdatePlayersList();
        }

        [ClientRpc]
        public void RpcUpdatePlayersList(List<NetworkPlayer> players)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.Write(players);
            SendRPCInternal("System.Void TerraScape.Networking.NetworkPlayer::RpcUpdatePlayersList(System.Collections.Generic.List`1<TerraScape.Networking.NetworkPlayer>)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        protected static void InvokeUserCode_RpcUpdatePlayersList__List(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcUpdatePlayersList called on server.");
            }
            else ((NetworkPlayer)obj).UserCode_RpcUpdatePlayersList__List(reader.Read<List<NetworkPlayer>>());
        }

        [ClientRpc]
        public void RpcClientUpdateWaitingForReconnectionCountdown(float waitingForReconnectCountdown)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.WriteFloat(waitingForReconnectCountdown);
            SendRPCInternal("System.Void TerraScape.Networking.NetworkPlayer::RpcClientUpdateWaitingForReconnectionCountdown(System.Single)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        protected static void InvokeUserCode_RpcClientUpdateWaitingForReconnectionCountdown__Single(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcClientUpdateWaitingForReconnectionCountdown called on server.");
            }
            else ((NetworkPlayer)obj).UserCode_RpcClientUpdateWaitingForReconnectionCountdown__Single(reader.ReadFloat());
        }

        [ClientRpc]
        public void SetClientPlayerReconnecting(string steamName)
        {
            NetworkWriterPooled writer = NetworkWriterPool.Get();
            writer.WriteString(steamName);
            SendRPCInternal("System.Void TerraScape.Networking.NetworkPlayer::SetClientPlayerReconnecting(System.String)", writer, 0, true);
            NetworkWriterPool.Return(writer);
        }

        protected static void InvokeUserCode_SetClientPlayerReconnecting__String(NetworkBehaviour obj, NetworkReader reader, NetworkConnectionToClient senderConnection)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC SetClientPlayerReconnecting called on server.");
            }
            else ((NetworkPlayer)obj).UserCode_SetClientPlayerReconnecting__String(reader.ReadString());
        }
    }
}
