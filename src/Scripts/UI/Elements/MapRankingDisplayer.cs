/*
 * Shows the UI elements for the current map ranking and hides the rest. On enable it applies the
 * ranking MapRankingManager holds and subscribes to its ranking-changed event, then unsubscribes
 * on disable. Each change walks all configured contents, activating the one whose ranking matches
 * and deactivating every other.
 */
using System;
using TerraScape.Configs;
using UnityEngine;

namespace TerraScape.UI
{
    public class MapRankingDisplayer : MonoBehaviour
    {
        /// <summary>
        /// Pairs one ranking with the GameObjects shown for it. The hidden name is rewritten from
        /// the ranking before each serialization, so Inspector array entries are labelled by their
        /// ranking.
        /// </summary>
        [Serializable]
        private class MapRankingContent : ISerializationCallbackReceiver
        {
            [HideInInspector][SerializeField] private string name = string.Empty;

            [SerializeField] private MapRanking mapRanking;
            [SerializeField] private GameObject[] activeElements;

            public bool IsActive(MapRanking current)
            {
                if(current == mapRanking)
                {
                    return true;
                }
                return false;
            }

            public void Activate()
            {
                SetState(true);
            }

            public void Deactivate()
            {
                SetState(false);
            }

            private void SetState(bool state)
            {
                for (int i = 0; i < activeElements.Length; i++)
                {
                    // Only objects whose state differs are toggled, so repeated updates do not
                    // re-trigger activation on objects that are already correct.
                    if (activeElements[i].activeSelf != state)
                    {
                        activeElements[i].SetActive(state);
                    }
                }
            }

            public void OnBeforeSerialize()
            {
                name = mapRanking.ToString();
            }

            public void OnAfterDeserialize()
            { }
        }

        [SerializeField] private MapRankingContent[] mapRankingContents;


        private void OnEnable()
        {
            // If no MapRankingManager instance exists yet, this shows None and the listener is
            // silently not registered, so later ranking changes do not reach this displayer.
            UpdateRankingContent(MapRankingManager.GetCurrentMapRanking());
            MapRankingManager.AddOnRankingReachedListener(UpdateRankingContent);
        }

        private void OnDisable()
        {
            MapRankingManager.RemoveOnRankingReachedListener(UpdateRankingContent);
        }

        private void UpdateRankingContent(MapRanking ranking)
        {
            for (int i = 0; i < mapRankingContents.Length; i++)
            {
                if (mapRankingContents[i].IsActive(ranking))
                {
                    mapRankingContents[i].Activate();
                }
                else
                {
                    mapRankingContents[i].Deactivate();
                }
            }
        }
    }
}
