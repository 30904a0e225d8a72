/*
 * Client-side half of a networked player's building, extra, map-marker, ping, card-recycling and
 * turn-ending actions. Most client methods share one path: return early unless NetworkClient is
 * active, log the action, update the local GameData.loadedData, then send a Cmd tagged with
 * playerData.playerId. Pings and recycles skip the local data update and only send the Cmd. The
 * recycle and end-turn handlers pass their arguments straight on to an Rpc. The Rpc recycle
 * handlers replay the recycle only on instances that are not the local player.
 */
using TerraScape.Gameplay;
using UnityEngine;
using Mirror;
using TerraScape.Configs;

namespace TerraScape.Networking
{
    public partial class NetworkPlayer : NetworkBehaviour
    {
        /// <summary>
        /// Stats for the new building are recorded first, from its buildingType and points, before
        /// the swap in OnPlayerUpgradedBuilding. The old building's stats are not touched here.
        /// </summary>
        [Client]
        public void UpgradeBuilding(BuiltBuilding oldBuilding, BuiltBuilding newBuilding)
        {
            if (!NetworkClient.active) return;
            
            AddGameStats(newBuilding.buildingType, newBuilding.points);

            OnPlayerUpgradedBuilding(oldBuilding, newBuilding);
        }

        /// <summary>
        /// The old building is removed from loadedData before the new one is added, and only then
        /// is the upgrade sent to the server. So the local copy is already updated when the Cmd
        /// goes out.
        /// </summary>
        [Client]
        public void OnPlayerUpgradedBuilding(BuiltBuilding oldBuilding, BuiltBuilding newBuilding)
        {
            if (!NetworkClient.active) return;

            Debug.LogFormat("NETWORK PLAYER: OnPlayerReplacedBuilding {0} {1} -> {2} {3} [playerName = {4}, playerId = {5}]", oldBuilding.buildingType, oldBuilding.prefabIndex, newBuilding.buildingType, newBuilding.prefabIndex, playerData.displayName, playerData.playerId);

            GameData.loadedData.RemoveBuiltBuilding(oldBuilding);
            GameData.loadedData.AddBuiltBuilding(newBuilding);

            CmdOnPlayerUpgradedBuilding(playerData.playerId, oldBuilding, newBuilding);
        }

        #region Merged Buildings
        /// <summary>
        /// Adds the merged building to the local data and then forwards it to the server. Nothing
        /// here checks whether it is already present.
        /// </summary>
        [Client]
        public void OnPlayerBuiltMergedBuilding(BuiltMergedBuilding builtMergedBuilding)
        {
            if (!NetworkClient.active) return;

            Debug.LogFormat("NETWORK PLAYER: OnPlayerBuiltMergedBuilding {0} [displayName = {1}, playerId = {2}]", builtMergedBuilding.buildingType, playerData.displayName, playerData.playerId);
            GameData.loadedData.AddBuiltMergedBuilding(builtMergedBuilding);


            CmdOnPlayerBuiltMergedBuilding(playerData.playerId, builtMergedBuilding);
        }

        /// <summary>
        /// The byDemolition flag is not read here. It is only passed on, to the log and to the Cmd.
        /// </summary>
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

        #endregion

        #region Extras
        /// <summary>
        /// The three type parameters default to None and are not used locally. They travel only
        /// with the Cmd, so callers can leave unset any that do not apply.
        /// </summary>
        [Client]
        public void OnPlayerBuiltExtra(BuiltExtra builtExtra, BuildingType buildingType = BuildingType.None, MergedBuildingType mergedBuildingType = MergedBuildingType.None, HexCellFeature featureType = HexCellFeature.None)
        {
            if (!NetworkClient.active) return;

            Debug.LogFormat("NETWORK PLAYER: OnPlayerBuiltExtra {0} at {1} [displayName = {2}, playerId = {3}]", builtExtra.extraType, builtExtra.coordinates, playerData.displayName, playerData.playerId);

            GameData.loadedData.AddBuiltExtra(builtExtra);

            CmdOnPlayerBuiltExtra(playerData.playerId, builtExtra, buildingType, mergedBuildingType, featureType);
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

        #endregion
     
        #region PLACED MARKERS
        /// <summary>
        /// A marker whose type is None is ignored entirely: no log, no local change and no Cmd.
        /// </summary>
        [Client]
        public void OnPlayerPlacedMarker(PlacedMapMarker placedMarker)
        {
            if (!NetworkClient.active) return;

            if(placedMarker.markerType != MapMarkerType.None)
            {
                Debug.LogFormat("NETWORK PLAYER: OnPlayerPlacedMarker {0} at {1} [displayName = {2}, playerId = {3}]", placedMarker.markerType, placedMarker.coordinates, playerData.displayName, playerData.playerId);

                // A Delete marker is a request, not a marker to store. It removes whatever
                // non-None marker sits at the same coordinates, and does nothing if the lookup
                // returns null.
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

                // The Cmd is sent for both placed and Delete markers, so the server sees the same
                // request that was applied locally.
                CmdOnPlayerPlacedMarker(playerData.playerId, placedMarker);
            } 
        }

        [Client]
        public void OnPlayerRemovedPlacedMarker(PlacedMapMarker placedMarker)
        {
            if (!NetworkClient.active) return;

            if (placedMarker.markerType != MapMarkerType.None)
            {
                Debug.LogFormat("NETWORK PLAYER: OnPlayerRemovedPlacedMarker {0} at {1} [displayName = {2}, playerId = {3}]", placedMarker.markerType, placedMarker.coordinates, playerData.displayName, playerData.playerId);

                // Delete markers are never added to loadedData by OnPlayerPlacedMarker, so there
                // is nothing to remove for them. They still reach the mode check below.
                if (placedMarker.markerType != MapMarkerType.Delete)
                {
                    GameData.loadedData.RemovePlacedMarker(placedMarker);
                }

                // The removal is sent to the server only in MultiplayerCoop mode. In any other
                // mode it stays local.
                if (GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop)
                {
                    CmdOnPlayerRemovedPlacedMarker(playerData.playerId, placedMarker);
                }
            } 
        }

        #endregion

        #region PLAYER PING
        /// <summary>
        /// Pings change no local data. They are only logged and sent with the player's id.
        /// </summary>
        [Client]
        public void OnPlayerPinged(HexCoordinates coordinates)
        {
            if (!NetworkClient.active) return;

            Debug.LogFormat("NETWORK PLAYER: OnPlayerPinged at {0} [displayName = {1}, playerId = {2}]", coordinates, playerData.displayName, playerData.playerId);

            CmdOnPlayerPinged(playerData.playerId, coordinates);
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

        /// <summary>
        /// Passes the recycle on unchanged to RpcOnPlayerRecycledBuilding. The playerId argument
        /// becomes that method's builtPlayerId.
        /// </summary>
        public void UserCode_CmdOnPlayerRecycledBuilding__String__BuildingType__LegendaryBuildingType__Int32(string playerId, BuildingType buildingType, LegendaryBuildingType legendaryBuildingType, int count)
        {
            RpcOnPlayerRecycledBuilding(playerId, buildingType, legendaryBuildingType, count);
        }

        public void UserCode_RpcOnPlayerRecycledBuilding__String__BuildingType__LegendaryBuildingType__Int32(string builtPlayerId, BuildingType buildingType, LegendaryBuildingType legendaryBuildingType, int count)
        {
            // The instance where isLocalPlayer is true skips this, and every other instance
            // applies the recycle. The playerId argument is not read, and the true flag is passed
            // through to RecycleBuilding as-is.
            if (!isLocalPlayer)
            {
                Game.currentGame.RecycleBuilding(buildingType, legendaryBuildingType, count, true);
            }
        }

        [Client]
        public void OnPlayerRecycledExtra(ExtraCardType extraType, int count)
        {
            if (!NetworkClient.active) return;

            Debug.LogFormat("NETWORK PLAYER: OnPlayerRecycledExtra {0} [playerName = {1}, playerId = {2}]", extraType, playerData.displayName, playerData.playerId);

            CmdOnPlayerRecycledExtra(playerData.playerId, extraType, count);
        }

        /// <summary>
        /// Passes the recycled extra on unchanged to RpcOnPlayerRecycledExtra, the same way the
        /// building recycle is relayed.
        /// </summary>
        public void UserCode_CmdOnPlayerRecycledExtra__String__ExtraCardType__Int32(string playerId, ExtraCardType extraType, int count)
        {
            RpcOnPlayerRecycledExtra(playerId, extraType, count);
        }

        public void UserCode_RpcOnPlayerRecycledExtra__String__ExtraCardType__Int32(string builtPlayerId, ExtraCardType extraType, int count)
        {
            // Like the building version, only non-local-player instances call RecycleExtra, with
            // the true flag.
            if (!isLocalPlayer)
            {
                Game.currentGame.RecycleExtra(extraType, count, true);
            }
        }
        #endregion

        [Client]
        public void EndCurrentTurn()
        {
            if (!NetworkClient.active) return;

            Debug.LogFormat("NETWORK PLAYER: EndCurrentTurn [displayName = {0}, playerId = {1}]", playerData.displayName, playerData.playerId);

            // If the player does not have the turn, the call only logs and sends nothing. This
            // means repeated calls cannot end someone else's turn from this client.
            if (HasTurn)
            {

                // The per-turn deck-or-extra choice flag is cleared before the Cmd is sent, so it
                // starts false for this player's next turn.
                SetChoseDeckOrExtraThisTurn(false);
                CmdEndCurrentTurn(playerData.playerId);
            }           
        }

        /// <summary>
        /// Passes the ending player's id on to Rpc_LocalPlayerHasEndedTurn.
        /// </summary>
        public void UserCode_CmdEndCurrentTurn__String(string playerId)
        {
            Rpc_LocalPlayerHasEndedTurn(playerId);
        }
    }
}
