/*
 * Builds and maintains the decks tab of the glossary. Initialize creates one button for each deck
 * from GetAllDecksExceptKeep, plus an extra entry for buildings without a deck when any exist. It
 * registers the buttons with an optional TabBar and links them for vertical navigation. After the
 * local game's late start, building and deck unlock events mark decks in decksWithNewUnlocks and
 * refresh their buttons and the open view; viewing a deck clears its mark. Buttons are found by
 * GameObject name, so CreateDecksList and GetDeckButton must build the same "DeckButton_" name.
 */
using System;
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Loca;
using TerraScape.Networking;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using UnityEngine.UI.Collections;
using static UnityEngine.UI.GridLayoutGroup;

namespace TerraScape.UI
{
    public class GlossaryDecksPanel : TabPanel
    {
        [SerializeField]
        public string headingLocaId = "ui_decks";
        [SerializeField]
        public string lockedLocaId = "ui_locked_deck";
        [SerializeField]
        [FormerlySerializedAs("headerDeckIcon")]
        private Image deckImage;
        [SerializeField]
        private GameObject deckImageContainer;

        [SerializeField]
        private TMPLocalization deckNameLoca;
        [SerializeField]
        private GameObject deckNameContainer;

        [SerializeField]
        private RectTransform decksListContainer;
        [SerializeField]
        private GlossaryScrollEntry deckButtonPrefab;
        /// <summary>
        /// Separators go between deck buttons and before the deckless entry, never after the last
        /// button.
        /// </summary>
        [SerializeField]
        private bool createSeparators;
        [SerializeField]
        private GameObject listSeperatorPrefab;

        [SerializeField]
        private GlossaryBuildingListItem buildingListItemPrefab;
        [SerializeField]
        private RectTransform buildingListItemsContent;

        /// <summary>
        /// showEntryIcons and showEntryLoca choose which of the button's two setters SetEntryState
        /// calls; both may be on.
        /// </summary>
        [SerializeField]
        private bool showEntryIcons = true;

        /// <summary>
        /// When true, decks and buildings are displayed as unlocked whatever their real state.
        /// </summary>
        [SerializeField]
        private bool alwaysShowDecks;
        [SerializeField]
        private bool alwaysShowBuildings;

        [SerializeField]
        private bool showEntryLoca;

        /// <summary>
        /// Cache of buildings found unlocked. It only grows, so a building stays shown once seen
        /// unlocked.
        /// </summary>
        private List<BuildingType> unlockedBuildings = new List<BuildingType>();
        private List<GlossaryBuildingListItem> buildingListItems = new List<GlossaryBuildingListItem>();
        /// <summary>
        /// All deck buttons in creation order, the deckless entry last; GetFirstSelection returns
        /// the first.
        /// </summary>
        private List<GlossaryScrollEntry> locaTextButtons = new List<GlossaryScrollEntry>();

        /// <summary>
        /// Decks with an unlock the player has not viewed yet, kept free of duplicates.
        /// </summary>
        private List<DeckType> decksWithNewUnlocks = new List<DeckType>();

        /// <summary>
        /// Deck shown last; OnActivate and the unlock handlers use it to redraw the same view.
        /// </summary>
        private DeckType lastDeckType;

        private void Awake()
        {
            // No buttons exist yet at Awake, so SetEntryState finds none and returns; only
            // ShowDeck(lastDeckType) has an effect.
            OnActivate();
        }

        public override void Start()
        {
            base.Start();

            // Makes every later activation refresh the button states and redraw the last deck.
            onActivated += OnActivate;
        }

        protected override void OnDestroy()
        {
            // Pairs with LateInit; removing a handler that was never added has no effect.
            Game.currentGame.onBuildingUnlockedUpdateGlossary -= OnBuildingUnlocked;
            Game.currentGame.onDeckUnlockedUpdateGlossary -= OnDeckUnlocked;

            base.OnDestroy();
        }

        public void Initialize()
        {
            // Removing before adding keeps LateInit from being subscribed twice by repeated
            // Initialize calls.
            Game.currentGame.onLateStartLocalGame -= LateInit;
            Game.currentGame.onLateStartLocalGame += LateInit;

            CreateDecksList();
        }

        private void LateInit()
        {
            // The handlers are attached only at the late local start, so unlocks before it do not
            // touch the glossary.
            Game.currentGame.onBuildingUnlockedUpdateGlossary += OnBuildingUnlocked;
            Game.currentGame.onDeckUnlockedUpdateGlossary += OnDeckUnlocked;
        }

        private void OnActivate()
        {
            UpdateDeckButtons();

            ShowDeck(lastDeckType);
        }

        public void CreateDecksList()
        {
            List<Deck> decks = Configurations._configs.decks.GetAllDecksExceptKeep();
            List<Building> decklessBuildings = Configurations._configs.buildings.GetBuildingsByDeckType(DeckType.None);

            if(decks.Count > 0)
            {
                UnityEngine.UI.Selectable[] listSelectables;
                if(decklessBuildings.Count > 0)
                {
                    // One extra slot for the deckless entry at the last index. Example: 4 decks
                    // plus deckless buildings give 5 slots, decks at 0 to 3 and the deckless entry
                    // at 4.
                    listSelectables = new UnityEngine.UI.Selectable[decks.Count + 1];
                } else
                {
                    listSelectables = new UnityEngine.UI.Selectable[decks.Count];
                }

                TabBar tabBar = decksListContainer.GetComponent<TabBar>();

                for (int i = 0; i < decks.Count; i++)
                {
                    // Declared inside the loop, so each click lambda captures its own deck type.
                    DeckType deckType = decks[i].DeckType;

                    GlossaryScrollEntry entry = Instantiate(deckButtonPrefab, decksListContainer);
                    locaTextButtons.Add(entry);
                    listSelectables[i] = entry.GetComponent<UnityEngine.UI.Selectable>();
                    // This name is the key GetDeckButton searches for, so it must be set before
                    // SetEntryState.
                    entry.name = "DeckButton_" + deckType.ToString();

                    SetEntryState(decks[i], alwaysShowDecks || decks[i].IsUnlocked());

                    entry.onClick += () =>
                    {
                        ShowDeck(deckType);
                    };

                    // add to tabbar
                    if (tabBar != null)
                    {
                        TabButton tabButton = entry.GetComponent<TabButton>();
                        if(tabButton != null)
                        {
                            tabBar.AddTabButton(tabButton);

                            // The first deck's tab starts selected and shown.
                            if(i == 0)
                            {
                                tabButton.SelectAndShow(true);
                            }
                        }
                    }

                    if (createSeparators && i < decks.Count - 1)
                    {
                        Instantiate(listSeperatorPrefab, decksListContainer);
                    }
                }

                if (decklessBuildings.Count > 0)
                {
                    if (createSeparators)
                    {
                        Instantiate(listSeperatorPrefab, decksListContainer);
                    }

                    GlossaryScrollEntry entry = Instantiate(deckButtonPrefab, decksListContainer);
                    locaTextButtons.Add(entry);
                    listSelectables[listSelectables.Length - 1] = entry.GetComponent<UnityEngine.UI.Selectable>();
                    entry.name = "DeckButton_" + DeckType.None.ToString();

                    // The deckless entry is always shown unlocked, with the default deck image.
                    SetEntryState(null, alwaysShowDecks ? true : true);

                    entry.onClick += () =>
                    {
                        ShowDeck(DeckType.None);
                    };

                    // add to tab bar
                    if (tabBar != null)
                    {
                        TabButton tabButton = entry.GetComponent<TabButton>();
                        if (tabButton != null)
                        {
                            tabBar.AddTabButton(tabButton);
                        }
                    }
                }

                GenerateExplicitEntryNavigation(listSelectables);
            }


            // Shows the first deck and records it as lastDeckType.
            ShowDeck(decks[0]);
        }

        private void ShowDeck(DeckType deckType)
        {
            // DeckType.None opens the deckless view; any other type goes through the config
            // lookup, and a null result is ignored by ShowDeck(Deck).
            if(deckType != DeckType.None)
            {
                Deck deck = Configurations._configs.decks.GetDeckByType(deckType);
                ShowDeck(deck);
            } else
            {
                ShowDecklessBuildings();
            }
        }

        private void ShowDeck(Deck deck)
        {
            if (deck == null)
                return;

            lastDeckType = deck.DeckType;

            SetHeaderIcon(deck.Image, alwaysShowDecks || deck.IsUnlocked());
            SetText(deck, alwaysShowDecks || deck.IsUnlocked());
            SetDeckBuildings(deck.GetMainDeckBuildings());

            // Viewing a deck counts as seeing its unlock, so its mark and button indicator are
            // cleared.
            if (decksWithNewUnlocks.Contains(deck.DeckType))
            {
                decksWithNewUnlocks.Remove(deck.DeckType);

                GetDeckButton(deck.DeckType).SetIndicatorVisible(false);
            }

            RebuildLayout();
        }

        private void SetDeckBuildings(List<Building> buildings)
        {
            // Items are destroyed and rebuilt on every call. Unity defers Destroy to the end of
            // the frame, but the list is emptied at once.
            for (int i = 0; i < buildingListItems.Count; i++)
            {
                Destroy(buildingListItems[i].gameObject);
            }
            buildingListItems.Clear();

            for (int i = 0; i < buildings.Count; i++)
            {
                GlossaryBuildingListItem item = Instantiate(buildingListItemPrefab, buildingListItemsContent);
                // A building shows as unlocked when alwaysShowBuildings is set or the cached
                // unlock check passes.
                item.SetBuilding(buildings[i], alwaysShowBuildings || BuildingIsUnlocked(buildings[i].BuildingType));
                buildingListItems.Add(item);
            }
        }

        private void ShowDecklessBuildings()
        {
            lastDeckType = DeckType.None;

            // With a null icon, SetHeaderIcon hides the image container; the name is blanked and
            // hidden as well.
            SetHeaderIcon(null, alwaysShowDecks ? true : true);
            deckNameLoca.SetLoca("");
            deckNameContainer.SetActive(false);

            SetDeckBuildings(Configurations._configs.buildings.GetBuildingsByDeckType(DeckType.None));

            RebuildLayout();
        }

        private void UpdateDeckButtons()
        {
            // Only real decks are refreshed; the deckless entry keeps the state set when it was
            // created.
            List<Deck> decks = Configurations._configs.decks.GetAllDecksExceptKeep();

            if(decks.Count > 0)
            {
                for (int i = 0; i < decks.Count; i++)
                {
                    SetEntryState(decks[i], alwaysShowDecks || decks[i].IsUnlocked());
                }
            }
        }

        private void SetHeaderIcon(Sprite icon, bool showInfo)
        {
            // The header icon is optional; with no Image assigned, nothing changes.
            if(deckImage == null)
            {
                return;
            }

            if(showInfo)
            {
                // The container is visible whenever an icon exists. A hidden deck therefore shows
                // the container with the image object turned off, and its old sprite is kept.
                deckImageContainer.SetActive(icon != null);

                if (icon != null)
                {
                    deckImage.sprite = icon;
                }

                SetHeaderIconState(true);
            } else
            {
                deckImageContainer.SetActive(icon != null);

                SetHeaderIconState(false);
            }
        }

        private void SetHeaderIconState(bool state)
        {
            // Calls SetActive only when the state differs.
            if(deckImage.gameObject.activeSelf != state)
            {
                deckImage.gameObject.SetActive(state);
            }
        }

        private void SetText(Deck deck, bool showInfo)
        {
            // Re-shown here because ShowDecklessBuildings hides it.
            deckNameContainer.SetActive(true);

            if (showInfo)
            {
                deckNameLoca.SetLoca(deck.DeckLoca);
            }
            else
            {
                deckNameLoca.SetLoca(lockedLocaId);
            }
        }

        private void SetEntryState(Deck deck, bool showInfo)
        {
            if(deck != null)
            {
                GlossaryScrollEntry button = GetDeckButton(deck.DeckType);
                bool hasNewIndicator = decksWithNewUnlocks.Contains(deck.DeckType);

                // Returns quietly when no button has this name, such as before CreateDecksList has
                // run.
                if (button == null)
                {
                    return;
                }

                if (showEntryIcons)
                {
                    // Hidden decks get a null icon and an empty key here, and lockedLocaId in the
                    // text variant below.
                    button.SetIconAndIndicator(showInfo ? deck.Image : null, showInfo ? deck.DeckLoca : "", showInfo, hasNewIndicator);
                }

                if (showEntryLoca)
                {
                    button.SetLocaAndIndicator(showInfo ? deck.DeckLoca : lockedLocaId, hasNewIndicator);
                }
            } else // no deck (DeckType.None)
            {
                // The deckless entry ignores showInfo and the show flags: it always gets the
                // default image and the "tag_specialcards" key, with no new indicator.
                GlossaryScrollEntry button = GetDeckButton(DeckType.None);

                if (button != null)
                {
                        button.SetIconAndIndicator(Configurations._configs.decks.DefaultImage, "tag_specialcards", true, false);
                }
            }
        }

        private GlossaryScrollEntry GetDeckButton(DeckType deckType)
        {
            // Linear search by the name CreateDecksList gave the button; returns null when none
            // matches.
            string tmpName = "DeckButton_" + deckType.ToString();
            for (int i = 0; i < locaTextButtons.Count; i++)
            {
                if (locaTextButtons[i].name == tmpName)
                {
                    return locaTextButtons[i];
                }
            }

            return null;
        }

        private void OnDeckUnlocked(DeckType deckType)
        {
            // The mark is kept even while the panel is closed, so the indicator appears when
            // UpdateDeckButtons runs on the next activation.
            if (!decksWithNewUnlocks.Contains(deckType))
            {
                decksWithNewUnlocks.Add(deckType);
            }

            if (isActive)
            {
                Deck deck = Configurations._configs.decks.GetDeckByType(deckType);

                bool showInfo = alwaysShowDecks || deck.IsUnlocked();
                SetEntryState(deck, showInfo);

                if (lastDeckType == deck.DeckType)
                {
                    ShowDeck(deck);
                }
            }

            GlossaryScrollEntry tmpButton = GetDeckButton(deckType);
            if (tmpButton != null)
            {
                // The highlight is set whether or not the panel is open.
                tmpButton.SetHighlightVisible(true);
            }

            if (isActive && lastDeckType == DeckType.None)
            {
                ShowDecklessBuildings();
            }
        }

        private void OnBuildingUnlocked(BuildingType buildingType)
        {
            // Checking the cache before BuildingIsUnlocked matters, because that call adds
            // unlocked buildings to the cache. The block therefore runs at most once per building.
            if (buildingType != BuildingType.None && !unlockedBuildings.Contains(buildingType) && BuildingIsUnlocked(buildingType))
            {
                List<Deck> decks = Configurations._configs.decks.GetAllDecksExceptKeep();

                for (int i = 0; i < decks.Count; i++)
                {
                    // A building can belong to several decks; each matching deck is marked.
                    if (decks[i].GetMainDeckBuildingTypes().Contains(buildingType))
                    {
                        if (!decksWithNewUnlocks.Contains(decks[i].DeckType))
                        {
                            decksWithNewUnlocks.Add(decks[i].DeckType);
                        }

                        if (isActive)
                        {
                            bool showInfo = alwaysShowDecks || decks[i].IsUnlocked();
                            SetEntryState(decks[i], showInfo);

                            if (lastDeckType == decks[i].DeckType)
                            {
                                ShowDeck(decks[i]);
                            }
                        }
                    }
                }

                if (isActive && lastDeckType == DeckType.None)
                {
                    ShowDecklessBuildings();
                }
            }
        }

        private bool BuildingIsUnlocked(BuildingType buildingType)
        {
            if (unlockedBuildings.Contains(buildingType))
            {
                return true;
            }

            // Only positive results are cached, so a still-locked building is checked again on
            // each call.
            bool isUnlocked = buildingType.IsUnlocked(false);
            
            if (isUnlocked)
            {
                unlockedBuildings.Add(buildingType);
            }

            return isUnlocked;
        }

        private void GenerateExplicitEntryNavigation(UnityEngine.UI.Selectable[] selectables)
        {
            // Uses the default validators, unlike the escape menu, which passes its own.
            NavigationCreator.GenerateVerticalNavigationValidated(ref selectables);
        }

        public bool IsSelected(GameObject selection)
        {
            bool isSelected = false;
            for (int i = 0; i < locaTextButtons.Count; i++)
            {
                if(locaTextButtons[i].gameObject == selection)
                {
                    isSelected = true;
                    break;
                }
            }
            return isSelected;
        }

        /// <summary>
        /// Before any deck button exists, the current selection is kept.
        /// </summary>
        public override GameObject GetFirstSelection()
        {
            if (locaTextButtons == null || locaTextButtons.Count == 0)
            {
                return SelectionManager.Selection;
            }
            else
            {
                return locaTextButtons[0].gameObject;
            }
        }
    }
}
