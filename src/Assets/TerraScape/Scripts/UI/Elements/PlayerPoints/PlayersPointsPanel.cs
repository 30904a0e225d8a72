/*
 * Keeps one PlayerPoints row per player on the panel, each one created from a prefab under the
 * panel's content. CreateOrUpdatePlayerPoints finds a row by playerId and either refreshes it or
 * adds a new one. UpdatePlayers destroys every row and rebuilds the list from a full player list.
 * The Set* methods change the rows that match an id. The playerPointsElements list is the only
 * record of the rows, so any row that is not in it is never updated again.
 */
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Networking;
using UnityEngine;

namespace TerraScape.UI
{
    public class PlayersPointsPanel : Panel
    {
        #region Private
        /// <summary>
        /// Rows created by CreatePlayerPoints, in the order they were added. The Set* methods match
        /// rows against this list by playerId, so a row missing from it is never updated.
        /// </summary>
        private List<PlayerPoints> playerPointsElements = new List<PlayerPoints>();
        [SerializeField]
        private GameObject pointsPrefab;
        #endregion;
        #region Public
        /// <summary>
        /// Creates a new player point element or just updates the points of an already existing element of a player
        /// </summary>
        /// <param name="playerData"></param>
        /// <param name="playerGameData"></param>
        public void CreateOrUpdatePlayerPoints(NetworkPlayer.NetworkPlayerData playerData, NetworkPlayer.PlayerGameData playerGameData, bool isLocalPlayer, bool hasLost)
        {
            // Set to true once a row with the same playerId is found. A new row is created only
            // while it stays false.
            bool isNewEntry = false;
            foreach (PlayerPoints el in playerPointsElements)
            {
                if (el.playerId.Equals(playerData.playerId))
                {
                    // An existing row only gets its points, decks and cheating flag refreshed. The
                    // isLocalPlayer and hasLost arguments are used only when a new row is created.
                    el.SetPoints(playerData.points);
                    el.SetDecks(playerGameData.unlockedDecks);
                    el.SetIsCheating(playerData.isCheating);
                    isNewEntry = true;
                    break;
                }
            }

            if (!isNewEntry)
            {
                //create new player point element for new entry
                PlayerPoints newPlayerPointsElement = CreatePlayerPoints(playerData, playerGameData, isLocalPlayer, hasLost);
                playerPointsElements.Add(newPlayerPointsElement);
            }

            // With its default arguments this shows the content, so the panel becomes visible the
            // first time any row is added.
            ActivateContent();
        }

        /// <summary>
        /// Destroys all existing player points and adds new player points for each player
        /// </summary>
        /// <param name="players"></param>
        public void UpdatePlayers(List<NetworkPlayer> players)
        {

            foreach (PlayerPoints el in playerPointsElements)
            {
                // A row whose GameObject was already destroyed elsewhere compares equal to null in
                // Unity, so it is skipped rather than destroyed twice.
                if (el != null)
                    Destroy(el.gameObject);
            }

            playerPointsElements.Clear();

            foreach (NetworkPlayer player in players)
            {
                if (player != null)
                {
                    // A player only counts as lost in MultiplayerVS mode. In any other mode
                    // cannotBuildMultiplayer is ignored and the row is not marked as lost.
                    bool playerHasLost = GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerVS && player.cannotBuildMultiplayer;
                    PlayerPoints newPlayerPointsElement = CreatePlayerPoints(player.playerData, player.playerGameData, player.isLocalPlayer, playerHasLost);
                    // Unlike the update path, a full rebuild also sets the turn highlight, because
                    // the new rows start without one.
                    newPlayerPointsElement.SetTurnHighlight(player.HasTurn);
                    newPlayerPointsElement.SetLost(playerHasLost);
                    newPlayerPointsElement.SetIsCheating(player.playerData.isCheating);
                    playerPointsElements.Add(newPlayerPointsElement);
                }
            }

            ActivateContent();
        }

        private PlayerPoints CreatePlayerPoints(NetworkPlayer.NetworkPlayerData playerData, NetworkPlayer.PlayerGameData playerGameData, bool isLocalPlayer, bool hasLost)
        {
            // The prefab is placed under the panel's content and must carry a PlayerPoints
            // component.
            PlayerPoints newPlayerPointsElement = Instantiate(pointsPrefab, content.transform).GetComponent<PlayerPoints>();
            newPlayerPointsElement.SetData(playerData.playerId, playerData.displayName, playerData.playerTitleID, playerData.metaBannerData, playerData.points, playerGameData.unlockedDecks, isLocalPlayer, playerData.isHost, hasLost, playerData.isCheating);
            // The layout is rebuilt after every row is created, so during UpdatePlayers it runs
            // once per player.
            RebuildLayout();
            return newPlayerPointsElement;
        }

        /// <summary>
        /// Visually marks the player that currently has the turn
        /// </summary>
        /// <param name="playerId"></param>
        public void SetPlayersTurn(string playerId)
        {
            foreach (PlayerPoints el in playerPointsElements)
            {
                // Every row is touched: the row with the matching id gets the highlight and all
                // other rows lose it.
                el.SetTurnHighlight(el.playerId.Equals(playerId));
            }
        }

        public void SetPlayerHasLost(string playerId, bool hasLost)
        {
            foreach (PlayerPoints el in playerPointsElements)
            {
                // There is no break after a match, so every row with this id is updated.
                if (el.playerId.Equals(playerId))
                {
                    el.SetLost(hasLost);
                }
            }
        }

        public void SetPlayerHasWon(string playerId, bool hasWon)
        {
            foreach (PlayerPoints el in playerPointsElements)
            {
                if (el.playerId.Equals(playerId))
                {
                    el.SetWon(hasWon);
                }
            }
        }

        public void SetPlayerDecks(string playerId, List<DeckType> decks)
        {
            foreach (PlayerPoints el in playerPointsElements)
            {
                if (el.playerId.Equals(playerId))
                {
                    el.SetDecks(decks);
                }
            }
        }
        #endregion
    }
}
