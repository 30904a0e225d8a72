using TerraScape.Gameplay;
using UnityEngine;
using Mirror;
using TerraScape.Configs;

namespace TerraScape.Networking
{
    public partial class NetworkPlayer : NetworkBehaviour
    {
        [ClientRpc]
        public void RpcOnPlayerRemovedBuilding(string builtPlayerId, BuiltBuilding builtBuilding, bool byDemolition)
        {

        }

        [Client]
        public void UpgradeBuilding(BuiltBuilding oldBuilding, BuiltBuilding newBuilding)
        {
            if (!NetworkClient.active) return;
            
            AddGameStats(newBuilding.buildingType, newBuilding.points);

            OnPlayerUpgradedBuilding(oldBuilding, newBuilding);
        }

        [Client]
        public void OnPlayerUpgradedBuilding(BuiltBuilding oldBuilding, BuiltBuilding newBuilding)
        {
            if (!NetworkClient.active) return;

            Debug.LogFormat("NETWORK PLAYER: OnPlayerReplacedBuilding {0} {1} -> {2} {3} [playerName = {4}, playerId = {5}]", oldBuilding.buildingType, oldBuilding.prefabIndex, newBuilding.buildingType, newBuilding.prefabIndex, playerData.displayName, playerData.playerId);

            GameData.loadedData.RemoveBuiltBuilding(oldBuilding);
            GameData.loadedData.AddBuiltBuilding(newBuilding);

            CmdOnPlayerUpgradedBuilding(playerData.playerId, oldBuilding, newBuilding);
        }

        [Command]
        public void CmdOnPlayerUpgradedBuilding(string playerId, BuiltBuilding oldBuilding, BuiltBuilding newBuilding)
        {
            RpcOnPlayerUpgradedBuilding(playerId, oldBuilding, newBuilding);
        }

        [ClientRpc]
        public void RpcOnPlayerUpgradedBuilding(string builtPlayerId, BuiltBuilding oldBuilding, BuiltBuilding newBuilding)
        {

        }

        #region Merged Buildings
        [Client]
        public void OnPlayerBuiltMergedBuilding(BuiltMergedBuilding builtMergedBuilding)
        {
            if (!NetworkClient.active) return;

            Debug.LogFormat("NETWORK PLAYER: OnPlayerBuiltMergedBuilding {0} [displayName = {1}, playerId = {2}]", builtMergedBuilding.buildingType, playerData.displayName, playerData.playerId);
            GameData.loadedData.AddBuiltMergedBuilding(builtMergedBuilding);


            CmdOnPlayerBuiltMergedBuilding(playerData.playerId, builtMergedBuilding);
        }

        [Command]
        public void CmdOnPlayerBuiltMergedBuilding(string playerId, BuiltMergedBuilding builtMergedBuilding)
        {
            RpcOnPlayerBuiltMergedBuilding(playerId, builtMergedBuilding);
        }

        [ClientRpc]
        public void RpcOnPlayerBuiltMergedBuilding(string builtPlayerId, BuiltMergedBuilding builtMergedBuilding)
        {

        }

        [Client]
        public void RemoveBuiltMergedBuilding(BuiltMergedBuilding builtMergedBuilding, bool byDemolition)
        {
            if (!NetworkClient.active) return;

            OnPlayerRemovedMergedBuilding(builtMergedBuilding, byDemolition);
        }

        [Client]
        public void OnPlayerRemovedMergedBuilding(BuiltMergedBuilding builtMergedBuilding, bool byDemolition)
        {
            if (!NetworkClient.active) return;

            Debug.LogFormat("NETWORK PLAYER: OnPlayerRemovedBuilding {0} by demolition: {1} [displayName = {2}, playerId = {3}]", builtMergedBuilding.buildingType, byDemolition, playerData.displayName, playerData.playerId);

            GameData.loadedData.RemoveBuiltMergedBuilding(builtMergedBuilding);
            CmdOnPlayerRemovedMergedBuilding(playerData.playerId, builtMergedBuilding, byDemolition);
        }

        [Command]
        public void CmdOnPlayerRemovedMergedBuilding(string playerId, BuiltMergedBuilding builtMergedBuilding, bool byDemolition)
        {
            RpcOnPlayerRemovedMergedBuilding(playerId, builtMergedBuilding, byDemolition);
        }

        [ClientRpc]
        public void RpcOnPlayerRemovedMergedBuilding(string builtPlayerId, BuiltMergedBuilding builtMergedBuilding, bool byDemolition)
        {
           
        }
        #endregion

        #region Extras
        [Client]
        public void OnPlayerBuiltExtra(BuiltExtra builtExtra, BuildingType buildingType = BuildingType.None, MergedBuildingType mergedBuildingType = MergedBuildingType.None, HexCellFeature featureType = HexCellFeature.None)
        {
            if (!NetworkClient.active) return;

            Debug.LogFormat("NETWORK PLAYER: OnPlayerBuiltExtra {0} at {1} [displayName = {2}, playerId = {3}]", builtExtra.extraType, builtExtra.coordinates, playerData.displayName, playerData.playerId);

            GameData.loadedData.AddBuiltExtra(builtExtra);

            CmdOnPlayerBuiltExtra(playerData.playerId, builtExtra, buildingType, mergedBuildingType, featureType);
        }

        [Command]
        public void CmdOnPlayerBuiltExtra(string playerId, BuiltExtra builtExtra, BuildingType buildingType, MergedBuildingType mergedBuildingType, HexCellFeature featureType)
        {
            RpcOnPlayerBuiltExtra(playerId, builtExtra);
        }

        [ClientRpc]
        public void RpcOnPlayerBuiltExtra(string builtPlayerId, BuiltExtra builtExtra)
        {

        }

        [Client]
        public void RemoveBuiltExtra(BuiltExtra builtExtra)
        {
            if (!NetworkClient.active) return;

            OnPlayerRemovedExtra(builtExtra);
        }

        [Client]
        public void OnPlayerRemovedExtra(BuiltExtra builtExtra)
        {
            if (!NetworkClient.active) return;

            Debug.LogFormat("NETWORK PLAYER: OnPlayerRemovedExtra {0} [displayName = {1}, playerId = {2}]", builtExtra.extraType, playerData.displayName, playerData.playerId);

            GameData.loadedData.RemoveBuiltExtra(builtExtra);

            CmdOnPlayerRemovedExtra(playerData.playerId, builtExtra);
        }

        [Command]
        public void CmdOnPlayerRemovedExtra(string playerId, BuiltExtra builtExtra)
        {
            RpcOnPlayerRemovedExtra(playerId, builtExtra);
        }

        [ClientRpc]
        public void RpcOnPlayerRemovedExtra(string builtPlayerId, BuiltExtra builtExtra)
        {
  
        }
        #endregion
     
        #region PLACED MARKERS
        [Client]
        public void OnPlayerPlacedMarker(PlacedMapMarker placedMarker)
        {
            if (!NetworkClient.active) return;

            if(placedMarker.markerType != MapMarkerType.None)
            {
                Debug.LogFormat("NETWORK PLAYER: OnPlayerPlacedMarker {0} at {1} [displayName = {2}, playerId = {3}]", placedMarker.markerType, placedMarker.coordinates, playerData.displayName, playerData.playerId);

                if (placedMarker.markerType == MapMarkerType.Delete)
                {
                    PlacedMapMarker? marker = GameData.loadedData.placedMarkers.GetByHexCellCoordinates(placedMarker.coordinates);
                    if (marker != null && marker.Value.markerType != MapMarkerType.None)
                    {
                        GameData.loadedData.RemovePlacedMarker(marker.Value);
                    }
                }
                else
                {
                    GameData.loadedData.AddPlacedMarker(placedMarker);
                }

                CmdOnPlayerPlacedMarker(playerData.playerId, placedMarker);
            } 
        }

        [Command]
        public void CmdOnPlayerPlacedMarker(string playerId, PlacedMapMarker placedMarker)
        {
            RpcOnPlayerPlacedMarker(playerId, placedMarker);
        }

        [ClientRpc]
        public void RpcOnPlayerPlacedMarker(string builtPlayerId, PlacedMapMarker placedMarker)
        {
         
        }

        [Client]
        public void OnPlayerRemovedPlacedMarker(PlacedMapMarker placedMarker)
        {
            if (!NetworkClient.active) return;

            if (placedMarker.markerType != MapMarkerType.None)
            {
                Debug.LogFormat("NETWORK PLAYER: OnPlayerRemovedPlacedMarker {0} at {1} [displayName = {2}, playerId = {3}]", placedMarker.markerType, placedMarker.coordinates, playerData.displayName, playerData.playerId);

                if (placedMarker.markerType != MapMarkerType.Delete)
                {
                    GameData.loadedData.RemovePlacedMarker(placedMarker);
                }

                if (GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop)
                {
                    CmdOnPlayerRemovedPlacedMarker(playerData.playerId, placedMarker);
                }
            } 
        }

        [Command]
        public void CmdOnPlayerRemovedPlacedMarker(string playerId, PlacedMapMarker placedMarker)
        {
            RpcOnPlayerRemovedPlacedMarker(playerId, placedMarker);
        }

        [ClientRpc]
        public void RpcOnPlayerRemovedPlacedMarker(string builtPlayerId, PlacedMapMarker placedMarker)
        {
            
        }

        #endregion

        #region PLAYER PING
        [Client]
        public void OnPlayerPinged(HexCoordinates coordinates)
        {
            if (!NetworkClient.active) return;

            Debug.LogFormat("NETWORK PLAYER: OnPlayerPinged at {0} [displayName = {1}, playerId = {2}]", coordinates, playerData.displayName, playerData.playerId);

            CmdOnPlayerPinged(playerData.playerId, coordinates);
        }

        [Command]
        public void CmdOnPlayerPinged(string playerId, HexCoordinates coordinates)
        {
            RpcOnPlayerPinged(playerId, coordinates);
        }

        [ClientRpc]
        public void RpcOnPlayerPinged(string playerId, HexCoordinates coordinates)
        {
        }
        #endregion

        #region Recycled Cards
        [Client]
        public void OnPlayerRecycledBuilding(BuildingType buildingType, LegendaryBuildingType legendaryBuildingType, int count)
        {
            if (!NetworkClient.active) return;

            Debug.LogFormat("NETWORK PLAYER: OnPlayerRecycledBuilding {0} {1} [playerName = {2}, playerId = {3}]", buildingType, legendaryBuildingType, playerData.displayName, playerData.playerId);

 
            CmdOnPlayerRecycledBuilding(playerData.playerId, buildingType, legendaryBuildingType, count);
        }

        [Command]
        public void CmdOnPlayerRecycledBuilding(string playerId, BuildingType buildingType, LegendaryBuildingType legendaryBuildingType, int count)
        {
            RpcOnPlayerRecycledBuilding(playerId, buildingType, legendaryBuildingType, count);
        }

        [ClientRpc]
        public void RpcOnPlayerRecycledBuilding(string builtPlayerId, BuildingType buildingType, LegendaryBuildingType legendaryBuildingType, int count)
        {
    
        }

        [Client]
        public void OnPlayerRecycledExtra(ExtraCardType extraType, int count)
        {
            if (!NetworkClient.active) return;

            Debug.LogFormat("NETWORK PLAYER: OnPlayerRecycledExtra {0} [playerName = {1}, playerId = {2}]", extraType, playerData.displayName, playerData.playerId);

            CmdOnPlayerRecycledExtra(playerData.playerId, extraType, count);
        }

        [Command]
        public void CmdOnPlayerRecycledExtra(string playerId, ExtraCardType extraType, int count)
        {
            RpcOnPlayerRecycledExtra(playerId, extraType, count);
        }

        [ClientRpc]
        public void RpcOnPlayerRecycledExtra(string builtPlayerId, ExtraCardType extraType, int count)
        {

        }
        #endregion

        [Client]
        public void EndCurrentTurn()
        {
            if (!NetworkClient.active) return;

            Debug.LogFormat("NETWORK PLAYER: EndCurrentTurn [displayName = {0}, playerId = {1}]", playerData.displayName, playerData.playerId);

            if (HasTurn)
            {

                SetChoseDeckOrExtraThisTurn(false);
                CmdEndCurrentTurn(playerData.playerId);
            }           
        }

        [Command]
        public void CmdEndCurrentTurn(string playerId)
        {
            Rpc_LocalPlayerHasEndedTurn(playerId);
        }
    }
}
