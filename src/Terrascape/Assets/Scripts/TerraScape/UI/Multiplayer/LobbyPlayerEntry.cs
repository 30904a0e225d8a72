/*
 * Fills one row of a lobby player list and shows or hides its controls by role. SetData binds a
 * real player and a kick callback. SetDummyData binds a placeholder known only by id and name, and
 * SetToDummy turns an existing row into one. Each path sets the active state of the four
 * GameObject lists, and the kick button passes the stored playerId to the callback given to
 * SetData.
 */
using LumenWorks.Framework.IO.Csv;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Terrascape.Steamworks;
using TerraScape.Networking;

namespace TerraScape.UI
{
    public class LobbyPlayerEntry : MonoBehaviour
    {
        [SerializeField] TextMeshProUGUI nameText;
        [SerializeField] Image colorImage;

        [SerializeField] List<GameObject> hideIfClient = new List<GameObject>();
        [SerializeField] List<GameObject> hideIfSelf = new List<GameObject>();
        [Tooltip("Dummy eg when loaded a save game with other players that have not yet joined")]
        [SerializeField] List<GameObject> hideIfDummy = new List<GameObject>();
        [Tooltip("Dummy eg when loaded a save game with other players that have not yet joined")]
        [SerializeField] List<GameObject> showIfDummy = new List<GameObject>();

        /// <summary>
        /// Set only by SetData. SetToDummy and OnDestroy clear it, so kicking then does nothing.
        /// </summary>
        Action<string> onKickUser;

        public string playerId { get; private set; }

        /// <summary>
        /// Only SetDummyData sets this; SetToDummy leaves it unchanged.
        /// </summary>
        public bool hasBeenCreatedAsDummy { get; private set; }

        private void OnDestroy()
        {
            onKickUser = null;
        }

        public void SetData(NetworkPlayer.NetworkPlayerData playerData, bool isHost, bool isSelf, Action<string> onKickUser)
        {
            // A player without an id is ignored, so the row keeps its previous data and callback.
            if (string.IsNullOrEmpty(playerData.playerId)) return;

            this.onKickUser = onKickUser;
            playerId = playerData.playerId;

            if (!string.IsNullOrEmpty(playerData.displayName))
            {
                nameText.text = playerData.displayName;
            }

            // Fully transparent black counts as "no color", and the image keeps its current color.
            if (playerData.playerColor != new Color(0, 0, 0, 0))
            {
                colorImage.color = playerData.playerColor;
            }

            gameObject.name = $"LobbyPlayerEntry {playerData.displayName} {playerData.playerId}";

            // Everything is made visible first, so a reused row drops state from an earlier call.
            // The checks below then hide hideIfClient for a client (isHost false) and hideIfSelf
            // on the local player's own row; if a GameObject sits in several lists, the last loop
            // to touch it wins.
            foreach (var go in hideIfDummy) go.SetActive(true);
            foreach (var go in showIfDummy) go.SetActive(false);
            foreach (GameObject go in hideIfClient) go.SetActive(true);
            foreach (GameObject go in hideIfSelf) go.SetActive(true);

            if (!isHost)
            {
                foreach (GameObject go in hideIfClient)
                {
                    go.SetActive(false);
                }
            }
            if (isSelf)
            {
                foreach (GameObject go in hideIfSelf)
                {
                    go.SetActive(false);
                }
            }
        }

        public void SetDummyData(string playerId, string steamName)
        {
            // Both values are required; otherwise the row stays unchanged.
            if (string.IsNullOrEmpty(playerId) || string.IsNullOrEmpty(steamName)) return;

            this.playerId = playerId;
            nameText.text = steamName;
            hasBeenCreatedAsDummy = true;

            gameObject.name = $"LobbyPlayerEntry Dummy {steamName} {playerId}";

            foreach (GameObject go in hideIfClient)
            {
                go.SetActive(false);
            }
            foreach (GameObject go in hideIfSelf)
            {
                go.SetActive(false);
            }
            foreach (var go in hideIfDummy) go.SetActive(false);
            foreach (var go in showIfDummy) go.SetActive(true);
        }

        public void SetToDummy()
        {
            foreach (GameObject go in hideIfClient)
            {
                go.SetActive(false);
            }
            foreach (GameObject go in hideIfSelf)
            {
                go.SetActive(false);
            }
            foreach (var go in hideIfDummy) go.SetActive(false);
            foreach (var go in showIfDummy) go.SetActive(true);

            // Dropping the callback makes OnKickUserClicked do nothing for this row.
            onKickUser = null;
        }

        public void OnKickUserClicked()
        {
            onKickUser?.Invoke(playerId);
        }
    }
}
