/*
 * Keeps one DeckProgress element per deck type, but only in the Free, MultiplayerVS and
 * MultiplayerCoop modes. In other modes the add methods return null and updates do nothing. Each
 * element is created from a prefab under the container and gets unlock thresholds from the deck
 * config, scaled by the game speed points multiplier. UpdatePosition is passed in as the element's
 * callback. When progress changes, UpdatePosition sorts the elements by descending progress and
 * sets each one's sibling index, so the display stays ranked. Clear destroys every element and
 * empties the list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Settings;
using TerraScape.Utilities;
using RangeAttribute = UnityEngine.RangeAttribute;

namespace TerraScape.UI
{
    public class DeckProgressPanel : Panel
    {
        [SerializeField] private RectTransform deckProgresContainer;
        [SerializeField] private RectTransform deckProgresDummyContainer;
        [SerializeField] private DeckProgress deckProgressPrefab;
        /// <summary>
        /// This fraction between 0 and 1 is passed to each element's Initialize.
        /// </summary>
        [SerializeField, Range(0,1)] private float showProgressLimit = 0.5f;

        /// <summary>
        /// The list is in creation order; the order on screen comes from the sibling indices that
        /// UpdatePosition sets.
        /// </summary>
        private List<DeckProgress> deckProgressElements = new List<DeckProgress>();

        
        /// <summary>
        /// Creates an element for a deck with no progress yet: level 0, previous unlock 0, and the
        /// deck's first unlock level as its target. DeckType.None yields null.
        /// </summary>
        private DeckProgress AddDeckProgress(DeckType deckType, bool withAnimation = true)
        {
            if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free || GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerVS || GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop)
            {
                if (deckType != DeckType.None)
                {
                    Deck deck = Configurations._configs.decks.GetDeckByType(deckType);
                    int firstUnlock = deck.GetFirstDeckUnlockLevel(GameData.loadedData.gameSpeedPointsMultiplier);
                    DeckProgress deckProgressElement = Instantiate(deckProgressPrefab, deckProgresContainer);
                    deckProgressElements.Add(deckProgressElement);
                    deckProgressElement.Initialize(deckType, 0, firstUnlock, 0, deckProgresDummyContainer, showProgressLimit, UpdatePosition);

                    return deckProgressElement;
                }
            }
            return null;
        }

        public DeckProgress AddDeckProgress(DeckLevel deckLevel)
        {
            if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free || GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerVS || GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop)
            {
                if (deckLevel.deckType != DeckType.None)
                {
                    Deck deck = Configurations._configs.decks.GetDeckByType(deckLevel.deckType);
                    int level = deckLevel.level;

                    // The previous and next unlock levels around the current level give the
                    // element the range it fills between.
                    int previousUnlock = deck.GetPreviousDeckUnlockLevel(level, GameData.loadedData.gameSpeedPointsMultiplier);
                    int nextUnlock = deck.GetNextDeckUnlockLevel(level, GameData.loadedData.gameSpeedPointsMultiplier);

                    DeckProgress deckProgressElement = Instantiate(deckProgressPrefab, deckProgresContainer);
                    deckProgressElements.Add(deckProgressElement);
                    deckProgressElement.Initialize(deckLevel.deckType, level, nextUnlock, previousUnlock, deckProgresDummyContainer, showProgressLimit, UpdatePosition);

                    return deckProgressElement;
                }
            }
            return null;
        }

        public void UpdateDeckProgress(DeckLevel deckLevel, bool withAnimation)
        {
            if (GameData.loadedData.GetCurrentGameMode() == GameMode.Free || GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerVS || GameData.loadedData.GetCurrentGameMode() == GameMode.MultiplayerCoop)
            {
                DeckType deckType = deckLevel.deckType;
                // The container layout is rebuilt before the element is looked up or created.
                TerraScape.Utilities.Helper.ForceRebuildLayout(deckProgresContainer);

                var progress = GetDeckProgressByType(deckType);
                if (progress == null)
                {
                    progress = AddDeckProgress(deckType);
                }
                if (progress != null)
                {
                    // Each progress callback re-sorts all elements and passes this element, so
                    // this element jumps to its slot while the others animate.
                    progress.SetProgress(deckLevel, withAnimation, (value) => UpdatePosition(progress));
                }
            }
        }
        public DeckProgress GetDeckProgressByType(DeckType deckType)
        {
            // When the same type appears more than once, the first match wins. A missing type
            // falls through to AddDeckProgress, so this getter can create an element.
            int index = deckProgressElements.FindIndex(x => x.deckType == deckType);
            if (index > -1)
            {
                return deckProgressElements[index];
            }
            return AddDeckProgress(deckType);
        }

        public DeckProgress GetActiveDeckProgressByType(DeckType deckType)
        {
            // Unlike GetDeckProgressByType, this never creates an element; it returns null when no
            // element has the type.
            return deckProgressElements.FirstOrDefault(x => x.deckType == deckType);
        }
        public List<DeckProgress> GetActiveDeckProgresses()
        {
            // This returns the live list itself, so callers see later additions and clears.
            return deckProgressElements;
        }
        
        private void UpdatePosition(DeckProgress progress)
        {
            // Example: progress values 0.2, 0.8 and 0.5 are ordered 0.8, 0.5, 0.2 and get sibling
            // indices 0, 1 and 2. OrderByDescending is stable, so ties keep their list order.
            List<DeckProgress> ordered = deckProgressElements.OrderByDescending(x => x.progress).ToList();

            for (int i = 0; i < ordered.Count; i++)
            {
                bool hasTranslateAnimation = progress != ordered[i];
                ordered[i].MoveToSiblingIndex(i, hasTranslateAnimation);
            }
        }

        public void Clear()
        {
            foreach (var deckProgress in deckProgressElements)
            {
                // Unity defers Destroy until later in the frame, so the list is cleared separately
                // to drop the references at once.
                Destroy(deckProgress.gameObject);
            }
            deckProgressElements.Clear();
        }
        public bool HasDeckProgress()
        {
            if (deckProgressElements != null && deckProgressElements.Count > 0)
                return true;
            return false;
        }
    }
}
