/*
 * Relays each player's map edits (buildings, merged buildings, extras, markers and pings) from the
 * server to the other connected players. Each server-side Cmd handler logs the action, walks the
 * network manager's connected players and calls the matching Rpc on every player whose id differs
 * from the acting player's id. Most Cmd handlers then record the action through GameNetworking's
 * log for all players. Each Rpc handler acts only on the instance that is this client's local
 * player and whose own id is not the actor's. That instance updates GameData.loadedData and the
 * live Game scene, passing true as the last scene argument. Markers take their own path: the
 * server also stores them itself and forwards them only in cooperative multiplayer.
 */
using System;
using System.Collections.Generic;
using Mirror;
using TerraScape.Configs;
using TerraScape.Gameplay;
using UnityEngine;

namespace TerraScape.Networking
{
    public partial class NetworkPlayer : NetworkBehaviour
    {
        #region Server RPC Functions

        #region Buildings

        #region Place|Remove|Upgrade Building

        /// <summary>
        /// With players A, B and C connected and playerId = A, only B and C get
        /// RpcOnPlayerBuiltBuilding. If playerId is null or empty, the guard fails for every
        /// player, so no Rpc goes out, but the log call below still runs with that id.
        /// </summary>
        private void UserCode_CmdOnPlayerBuiltBuilding__String__BuiltBuilding(string playerId, BuiltBuilding builtBuilding)
        {
            Debug.LogFormat("NETWORK PLAYER: CmdOnPlayerBuiltBuilding {0} at {1} [playerId = {2}]", builtBuilding.buildingType, builtBuilding.coordinates, playerId);
            // The id comparison skips any entry whose GetPlayerId equals playerId, so the builder
            // is never sent its own build back.
            foreach (NetworkPlayer networkPlayer in NetworkManager._networkManager.connectedPlayers)
            {
                // The null-or-empty test comes first so that Equals is never called on a null
                // playerId; it is re-evaluated for each player in the loop.
                if (!string.IsNullOrEmpty(playerId) && !playerId.Equals(networkPlayer.GetPlayerId()))
                {
                    networkPlayer.RpcOnPlayerBuiltBuilding(playerId, builtBuilding);
                }
            }
            // Runs after the loop whether or not any Rpc was sent, so the log entry exists even
            // when the acting player is alone.
            GameNetworking.networking.AddLogForAllPlayers(playerId, builtBuilding);
        }

        /// <summary>
        /// Same fan-out as the build handler; byDemolition is passed unchanged to both the Rpc and
        /// the log, so recipients can tell demolition from other removals.
        /// </summary>
        private void UserCode_CmdOnPlayerRemovedBuilding__String__BuiltBuilding__Boolean(string playerId, BuiltBuilding builtBuilding, bool byDemolition)
        {
            Debug.LogFormat(
                "NETWORK PLAYER: CmdOnPlayerRemovedBuilding {0} at {1} by demolition: {2} [playerId = {3}]", builtBuilding.buildingType, builtBuilding.coordinates, byDemolition, playerId);
            foreach (NetworkPlayer networkPlayer in NetworkManager._networkManager.connectedPlayers)
            {
                if (!string.IsNullOrEmpty(playerId) && !playerId.Equals(networkPlayer.GetPlayerId()))
                {
                    networkPlayer.RpcOnPlayerRemovedBuilding(playerId, builtBuilding, byDemolition);
                }
            }
            GameNetworking.networking.AddLogForAllPlayers(playerId, builtBuilding, byDemolition);
        }

        /// <summary>
        /// Both the old and the new building are forwarded, so each recipient can find the old one
        /// to replace; the log text calls this a replacement.
        /// </summary>
        private void UserCode_CmdOnPlayerUpgradedBuilding__String__BuiltBuilding__BuiltBuilding(string playerId, BuiltBuilding oldBuilding, BuiltBuilding newBuilding)
        {
            Debug.LogFormat("NETWORK PLAYER: CmdOnPlayerReplacedBuilding {0} {1} -> {2} {3} at {4} " +
                            "[playerId = {5}]", oldBuilding.buildingType, oldBuilding.prefabIndex, newBuilding.buildingType, newBuilding.prefabIndex, newBuilding.coordinates, playerId);
            foreach (NetworkPlayer networkPlayer in NetworkManager._networkManager.connectedPlayers)
            {
                if (!string.IsNullOrEmpty(playerId) && !playerId.Equals(networkPlayer.GetPlayerId()))
                {
                    networkPlayer.RpcOnPlayerUpgradedBuilding(playerId, oldBuilding, newBuilding);
                }
            }
            GameNetworking.networking.AddLogForAllPlayers(playerId, oldBuilding, newBuilding);
        }

        /// <summary>
        /// The Rpc arrives on each recipient NetworkPlayer object. isLocalPlayer limits the work to
        /// the object this client controls, and the id check drops echoes of this client's own
        /// action. The data store is updated before the scene placement.
        /// </summary>
        private void UserCode_RpcOnPlayerBuiltBuilding__String__BuiltBuilding(string builtPlayerId, BuiltBuilding builtBuilding)
        {
            if (isLocalPlayer && !playerData.playerId.Equals(builtPlayerId))
            {
                Debug.LogFormat("NETWORK PLAYER: RpcOnPlayerBuiltBuilding {0} at {1} [playerId = {2}]", builtBuilding.buildingType, builtBuilding.coordinates, builtPlayerId);
                // Recording in loadedData first means the saved state holds the building even
                // before the scene places it.
                GameData.loadedData.AddBuiltBuilding(builtBuilding);
                List<HexCellData> placedCells = new List<HexCellData>();
                // PlaceBuilding is handed the same BuiltBuilding that was just added to
                // loadedData, with flags true, false.
                Game.currentGame.PlaceBuilding(builtBuilding, out placedCells, true, false);
            }
        }

        /// <summary>
        /// Mirror of the build Rpc: the same local-player and actor-id filter, then loadedData
        /// first and the scene second.
        /// </summary>
        private void UserCode_RpcOnPlayerRemovedBuilding__String__BuiltBuilding__Boolean(string builtPlayerId, BuiltBuilding builtBuilding, bool byDemolition)
        {
            if (isLocalPlayer && !playerData.playerId.Equals(builtPlayerId))
            {
                Debug.LogFormat(
                    "NETWORK PLAYER: RpcOnPlayerRemovedBuilding {0} at {1} by demolition: {2} [playerId = {3}]", builtBuilding.buildingType, builtBuilding.coordinates, byDemolition, builtPlayerId);
                GameData.loadedData.RemoveBuiltBuilding(builtBuilding);
                Game.currentGame.RemoveBuiltBuilding(builtBuilding, byDemolition, true);
            }
        }

        private void UserCode_RpcOnPlayerUpgradedBuilding__String__BuiltBuilding__BuiltBuilding(string builtPlayerId, BuiltBuilding oldBuilding, BuiltBuilding newBuilding)
        {
            if (isLocalPlayer && !playerData.playerId.Equals(builtPlayerId))
            {
                Debug.LogFormat("NETWORK PLAYER: CmdOnPlayerReplacedBuilding {0} {1} -> {2} {3} at {4} " +
                                "[playerId = {5}]", oldBuilding.buildingType, oldBuilding.prefabIndex, newBuilding.buildingType, newBuilding.prefabIndex, newBuilding.coordinates, builtPlayerId);
                // Unlike build and remove, the scene is updated first, using oldBuilding to locate
                // what to replace. The store then swaps old for new; removing before adding leaves
                // loadedData with only the new building.
                Game.currentGame.UpgradeBuiltBuilding(oldBuilding, newBuilding, true);
                GameData.loadedData.RemoveBuiltBuilding(oldBuilding);
                GameData.loadedData.AddBuiltBuilding(newBuilding);
            }
        }

        #endregion

        #region Place|Remove Merged Building

        /// <summary>
        /// Merged buildings are identified by centerCoordinates rather than coordinates, both in
        /// the log and presumably in the payload the recipients use.
        /// </summary>
        private void UserCode_CmdOnPlayerBuiltMergedBuilding__String__BuiltMergedBuilding(string playerId, BuiltMergedBuilding builtMergedBuilding)
        {
            Debug.LogFormat("NETWORK PLAYER: CmdOnPlayerBuiltMergedBuilding {0} at {1} " +
                            "[playerId = {2}]", builtMergedBuilding.buildingType, builtMergedBuilding.centerCoordinates, playerId);
            foreach (NetworkPlayer networkPlayer in NetworkManager._networkManager.connectedPlayers)
            {
                if (!string.IsNullOrEmpty(playerId) && !playerId.Equals(networkPlayer.GetPlayerId()))
                {
                    networkPlayer.RpcOnPlayerBuiltMergedBuilding(playerId, builtMergedBuilding);
                }
            }
            GameNetworking.networking.AddLogForAllPlayers(playerId, builtMergedBuilding);
        }

        /// <summary>
        /// Same fan-out and log pattern as single-building removal, with byDemolition carried
        /// through to recipients and the log.
        /// </summary>
        private void UserCode_CmdOnPlayerRemovedMergedBuilding__String__BuiltMergedBuilding__Boolean(string playerId, BuiltMergedBuilding builtMergedBuilding, bool byDemolition)
        {
            Debug.LogFormat(
                "NETWORK PLAYER: CmdOnPlayerRemovedBuilding {0} at {1} by demolition {2} " +
                "[playerId = {3}]", builtMergedBuilding.buildingType, builtMergedBuilding.centerCoordinates, byDemolition, playerId);
            foreach (NetworkPlayer networkPlayer in NetworkManager._networkManager.connectedPlayers)
            {
                if (!string.IsNullOrEmpty(playerId) && !playerId.Equals(networkPlayer.GetPlayerId()))
                {
                    networkPlayer.RpcOnPlayerRemovedMergedBuilding(playerId, builtMergedBuilding, byDemolition);
                }
            }
            GameNetworking.networking.AddLogForAllPlayers(playerId, builtMergedBuilding, byDemolition);
        }

        /// <summary>
        /// Adds the merged building to loadedData, then places it in the scene, which returns the
        /// placed buildings and cells through out parameters.
        /// </summary>
        private void UserCode_RpcOnPlayerBuiltMergedBuilding__String__BuiltMergedBuilding(string builtPlayerId, BuiltMergedBuilding builtMergedBuilding)
        {
            if (isLocalPlayer && !playerData.playerId.Equals(builtPlayerId))
            {
                Debug.LogFormat("NETWORK PLAYER: RpcOnPlayerBuiltMergedBuilding {0} at {1} " +
                                "[playerId = {2}]", builtMergedBuilding.buildingType, builtMergedBuilding.centerCoordinates, builtPlayerId);
                GameData.loadedData.AddBuiltMergedBuilding(builtMergedBuilding);
                List <BuiltBuilding> placedBuildings= new List<BuiltBuilding>();
                List<HexCellData> placedCells = new List<HexCellData>();
                // Both flags are true here, whereas PlaceBuilding for a single building gets true,
                // false.
                Game.currentGame.PlaceMergedBuilding(builtMergedBuilding, out placedBuildings, out placedCells, true, true);
            }
        }

        /// <summary>
        /// Removes from loadedData first and then from the scene, with byDemolition forwarded to
        /// the scene call.
        /// </summary>
        private void UserCode_RpcOnPlayerRemovedMergedBuilding__String__BuiltMergedBuilding__Boolean(string builtPlayerId, BuiltMergedBuilding builtMergedBuilding, bool byDemolition)
        {
            if (isLocalPlayer && !playerData.playerId.Equals(builtPlayerId))
            {
                Debug.LogFormat(
                    "NETWORK PLAYER: RpcOnPlayerRemovedBuilding {0} at {1} by demolition: {2} [playerId = {3}]", builtMergedBuilding.buildingType, builtMergedBuilding.centerCoordinates, byDemolition, builtPlayerId);
                GameData.loadedData.RemoveBuiltMergedBuilding(builtMergedBuilding);
                Game.currentGame.RemoveBuiltMergedBuilding(builtMergedBuilding, byDemolition, true);
            }
        }

        #endregion

        #endregion

        #region Extras

        /// <summary>
        /// buildingType, mergedBuildingType and featureType are only passed to the log call; the
        /// Rpc carries builtExtra alone.
        /// </summary>
        private void UserCode_CmdOnPlayerBuiltExtra__String__BuiltExtra__BuildingType__MergedBuildingType__HexCellFeature(string playerId, BuiltExtra builtExtra, BuildingType buildingType, MergedBuildingType mergedBuildingType, HexCellFeature featureType)
        {
            Debug.LogFormat("NETWORK PLAYER: CmdOnPlayerBuiltExtra {0} at {1} [playerId = {2}]", builtExtra.extraType, builtExtra.coordinates, playerId);
            foreach (NetworkPlayer networkPlayer in NetworkManager._networkManager.connectedPlayers)
            {
                if (!string.IsNullOrEmpty(playerId) && !playerId.Equals(networkPlayer.GetPlayerId()))
                {
                    networkPlayer.RpcOnPlayerBuiltExtra(playerId, builtExtra);
                }
            }
            GameNetworking.networking.AddLogForAllPlayers(playerId, builtExtra, buildingType, mergedBuildingType, featureType);
        }

        /// <summary>
        /// The log call receives true as its third argument, in the slot the other removal handlers
        /// fill with byDemolition.
        /// </summary>
        private void UserCode_CmdOnPlayerRemovedExtra__String__BuiltExtra(string playerId, BuiltExtra builtExtra)
        {
            Debug.LogFormat("NETWORK PLAYER: CmdOnPlayerRemovedExtra {0} at {1} [playerId = {2}]", builtExtra.extraType, builtExtra.coordinates, playerId);
            foreach (NetworkPlayer networkPlayer in NetworkManager._networkManager.connectedPlayers)
            {
                if (!string.IsNullOrEmpty(playerId) && !playerId.Equals(networkPlayer.GetPlayerId()))
                {
                    networkPlayer.RpcOnPlayerRemovedExtra(playerId, builtExtra);
                }
            }
            // Logging runs after the loop, as in the other Cmd handlers, whether or not any
            // recipient matched.
            GameNetworking.networking.AddLogForAllPlayers(playerId, builtExtra, true);
        }

        /// <summary>
        /// Stores the extra in loadedData, then places it in the scene.
        /// </summary>
        private void UserCode_RpcOnPlayerBuiltExtra__String__BuiltExtra(string builtPlayerId, BuiltExtra builtExtra)
        {
            if (isLocalPlayer && !playerData.playerId.Equals(builtPlayerId))
            {
                Debug.LogFormat("NETWORK PLAYER: RpcOnPlayerBuiltExtra {0} at {1} [playerId = {2}]", builtExtra.extraType, builtExtra.coordinates, builtPlayerId);
                GameData.loadedData.AddBuiltExtra(builtExtra);
                Game.currentGame.PlaceExtra(builtExtra, true);
            }
        }
        
        /// <summary>
        /// The log line comes before the local-player check, so unlike most Rpc handlers here it is
        /// written on every instance that receives the call.
        /// </summary>
        private void UserCode_RpcOnPlayerRemovedExtra__String__BuiltExtra(string builtPlayerId, BuiltExtra builtExtra)
        {
            Debug.LogFormat("NETWORK PLAYER: RpcOnPlayerRemovedExtra {0} at {1} [playerId = {2}]", builtExtra.extraType, builtExtra.coordinates, builtPlayerId);
            if (isLocalPlayer && !playerData.playerId.Equals(builtPlayerId))
            {
                GameData.loadedData.RemoveBuiltExtra(builtExtra);
                Game.currentGame.RemoveBuiltExtra(builtExtra, true);
            }
        }

        #endregion

        #region Markers

        /// <summary>
        /// The whole body, log aside, runs only in a multiplayer mode. The server applies the
        /// marker to its own loadedData, then forwards it only when the mode is MultiplayerCoop. In
        /// any other multiplayer mode the marker is stored but not sent on. No log-for-all call is
        /// made for markers.
        /// </summary>
        private void UserCode_CmdOnPlayerPlacedMarker__String__PlacedMapMarker(string playerId, PlacedMapMarker placedMarker)
        {
            Debug.LogFormat("NETWORK PLAYER: CmdOnPlayerPlacedMarker {0} at {1} [playerId = {2}]", placedMarker.markerType, placedMarker.coordinates, playerId);
            if (GameData.loadedData.IsCurrentGameModeMultiplayer())
            {
                // The store step is skipped when this NetworkPlayer is the local player on the
                // server side.
                if (!isLocalPlayer)
                {
                    // A Delete marker is a removal request: it deletes whatever marker sits at its
                    // coordinates rather than being stored itself.
                    if (placedMarker.markerType == MapMarkerType.Delete)
                    {
                        // The lookup returns a nullable marker; if nothing is found, nothing is
                        // removed.
                        var fetchedMarker = GameData.loadedData.placedMarkers.GetByHexCellCoordinates(placedMarker.coordinates, false);
                        if (fetchedMarker.HasValue)
                        {
                            // A found marker of type None is left untouched.
                            if (fetchedMarker.Value.markerType != MapMarkerType.None)
                            {
                                GameData.loadedData.RemovePlacedMarker(fetchedMarker.Value);
                            }
                        }
                    }
                    else
                    {
                        GameData.loadedData.AddPlacedMarker(placedMarker);
                    }
                }
                // In cooperative multiplayer the usual fan-out applies, skipping the sender and
                // any empty playerId.
                if (GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop)
                {
                    foreach (NetworkPlayer networkPlayer in NetworkManager._networkManager.connectedPlayers)
                    {
                        if (!string.IsNullOrEmpty(playerId) && !playerId.Equals(networkPlayer.GetPlayerId()))
                        {
                            networkPlayer.RpcOnPlayerPlacedMarker(playerId, placedMarker);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unlike placement, this handler forwards without checking the game mode and without
        /// touching the server's loadedData or the log.
        /// </summary>
        private void UserCode_CmdOnPlayerRemovedPlacedMarker__String__PlacedMapMarker(string playerId, PlacedMapMarker placedMarker)
        {
            Debug.LogFormat("NETWORK PLAYER: CmdOnPlayerRemovedPlacedMarker {0} at {1} [playerId = {2}]", placedMarker.markerType, placedMarker.coordinates, playerId);
            foreach (NetworkPlayer networkPlayer in NetworkManager._networkManager.connectedPlayers)
            {
                if (!string.IsNullOrEmpty(playerId) && !playerId.Equals(networkPlayer.GetPlayerId()))
                {
                    networkPlayer.RpcOnPlayerRemovedPlacedMarker(playerId, placedMarker);
                }
            }
        }

        /// <summary>
        /// Markers of type None are ignored outright. A Delete marker removes whatever marker lies
        /// at its coordinates from loadedData, and any other type is added.
        /// </summary>
        private void UserCode_RpcOnPlayerPlacedMarker__String__PlacedMapMarker(string builtPlayerId, PlacedMapMarker placedMarker)
        {
            if (isLocalPlayer && !playerData.playerId.Equals(builtPlayerId) && placedMarker.markerType != MapMarkerType.None)
            {
                Debug.LogFormat("NETWORK PLAYER: RpcOnPlayerPlacedMarker {0} at {1} [playerId = {2}]", placedMarker.markerType, placedMarker.coordinates, builtPlayerId);
                if (placedMarker.markerType == MapMarkerType.Delete)
                {
                    var fetchedMarker = GameData.loadedData.placedMarkers.GetByHexCellCoordinates(placedMarker.coordinates, false);
                    if (fetchedMarker.HasValue)
                    {
                        if (fetchedMarker.Value.markerType != MapMarkerType.None)
                        {
                            GameData.loadedData.RemovePlacedMarker(fetchedMarker.Value);
                        }
                    }
                }
                else
                {
                    GameData.loadedData.AddPlacedMarker(placedMarker);
                }
                // PlaceMarker is called with the incoming marker for both branches, including
                // Delete markers.
                Game.currentGame.PlaceMarker(placedMarker, true);
            }
        }

        /// <summary>
        /// Applies only on the local player, for other players' markers, and never for type None.
        /// </summary>
        private void UserCode_RpcOnPlayerRemovedPlacedMarker__String__PlacedMapMarker(string builtPlayerId, PlacedMapMarker placedMarker)
        {
            if (isLocalPlayer && !playerData.playerId.Equals(builtPlayerId) && placedMarker.markerType != MapMarkerType.None)
            {
                Debug.LogFormat("NETWORK PLAYER: RpcOnPlayerRemovedPlacedMarker {0} at {1} [playerId = {2}]", placedMarker.markerType, placedMarker.coordinates, builtPlayerId);
                // A Delete marker has no stored entry of its own, so only non-Delete markers are
                // removed from loadedData; the scene removal below runs either way.
                if (placedMarker.markerType != MapMarkerType.Delete)
                {
                    GameData.loadedData.RemovePlacedMarker(placedMarker);
                }
                Game.currentGame.RemoveMarker(placedMarker, true);
            }
        }

        #endregion 
        
        #region Pings
        
        /// <summary>
        /// The log line prints this object's own playerData rather than the playerId argument.
        /// Pings are only relayed: nothing is stored and nothing is logged for all players.
        /// </summary>
        private void UserCode_CmdOnPlayerPinged__String__HexCoordinates(string playerId, HexCoordinates coordinates)
        {
            Debug.LogFormat("NETWORK PLAYER: CmdOnPlayerPinged at {0} [displayName = {1}, playerId = {2}]", coordinates, playerData.displayName, playerData.playerId);
            foreach (NetworkPlayer networkPlayer in NetworkManager._networkManager.connectedPlayers)
            {
                if (!string.IsNullOrEmpty(playerId) && !playerId.Equals(networkPlayer.GetPlayerId()))
                {
                    networkPlayer.RpcOnPlayerPinged(playerId, coordinates);
                }
            }
        }
        
        /// <summary>
        /// The log line runs before the check, so every instance receiving the call logs it. Only
        /// the local player whose id differs from the pinger's places the ping in the scene.
        /// </summary>
        private void UserCode_RpcOnPlayerPinged__String__HexCoordinates(string playerId, HexCoordinates coordinates)
        {
            Debug.LogFormat("NETWORK PLAYER: RpcOnPlayerPinged at {0} [displayName = {1}, playerId = {2}]", coordinates, playerData.displayName, playerData.playerId);
            if (isLocalPlayer && !playerData.playerId.Equals(playerId))
            {
                Game.currentGame.PlacePing(coordinates, true);
            }
        }

        #endregion
        
        #endregion
    }
}
