using System.Collections.Generic;
using TerraScape.Buildings;
using TerraScape.Configs;
using TerraScape.UI;
using UnityEngine;
using UnityEngine.Rendering.HighDefinition;
using UnityEngine.UI;
using static TerraScape.Host.Scenes;

namespace TerraScape.Host
{
    /// <summary>The game scene's parts for the cards in play: deck and keep progression, special cards, merged buildings, markers.</summary>
    public static partial class GameScene
    {
        /// <summary>The in-game card panels, made under the game menu before it wakes: the deck and keep buttons, the deck tree's choices, the progress of each deck, the history of notifications, the selection, the markers.</summary>
        private static void CreateCardPanels(Transform menu)
        {
            DeckButtonPanel deckButtonPanel = Ui<DeckButtonPanel>(menu);
            Set(deckButtonPanel, "button", PanelButton(deckButtonPanel.transform, "DeckButton", deckButtonPanel, nameof(DeckButtonPanel.SelectButton)));

            KeepButtonPanel keepButtonPanel = Ui<KeepButtonPanel>(menu);
            Set(keepButtonPanel, "button", PanelButton(keepButtonPanel.transform, "KeepButton", keepButtonPanel, nameof(KeepButtonPanel.TriggerDeckTreeChoiceOrToggleDeckTree)));
            Set(keepButtonPanel, "deckTreeButton", PanelButton(keepButtonPanel.transform, "DeckTreeButton", keepButtonPanel, nameof(KeepButtonPanel.ToggleDeckTree)));

            DeckTreePanel deckTree = menu.GetComponentInChildren<DeckTreePanel>(true);
            BackEvent(deckTree, deckTree.ToggleDeckTree);
            Set(deckTree, "uiNavigationReference", Reference("UI/Navigate"));
            // Confirm under the tree, reached by the d-pad once a deck is picked
            Button confirm = PanelButton(Get<RectTransform>(deckTree, "content"), "Confirm", deckTree, nameof(DeckTreePanel.ConfirmDeck));
            confirm.interactable = false;
            Ui<TMPro.TextMeshProUGUI>(confirm.transform, "confirmLabel").text = "Confirm";
            Set(deckTree, "confirmButton", confirm);
            Set(deckTree, "additionalSelectables", new UnityEngine.UI.Selectable[] { confirm });
            foreach (DeckTreeButton treeButton in Get<List<DeckTreeButton>>(deckTree, "deckTreeButtons"))
            {
                Button button = treeButton.TryGetComponent(out Button found) ? found : treeButton.gameObject.AddComponent<Button>();
                Button madeUp = Get<Button>(treeButton, "button");
                if (madeUp != null && madeUp != button)
                {
                    Object.DestroyImmediate(madeUp.gameObject);
                }
                Set(treeButton, "button", button);
                PersistentCall.Add(button, treeButton, nameof(DeckTreeButton.SelectDeck));
            }

            DeckProgressPanel deckProgress = Ui<DeckProgressPanel>(menu);
            Set(deckProgress, "deckProgressPrefab", EngineLoop.CreatePrefab("DeckProgress", typeof(RectTransform), typeof(CanvasGroup), typeof(DeckProgress), typeof(Movable)).GetComponent<DeckProgress>());

            NotificationHistoryPanel notifications = Ui<NotificationHistoryPanel>(menu);
            GameObject entry = EngineLoop.CreatePrefab("NotificationEntry", typeof(RectTransform), typeof(NotificationEntry));
            Set(entry.GetComponent<NotificationEntry>(), "notificationEntryTypes", new NotificationEntry.NotificationEntryType[0]);
            Set(notifications, "listEntryPrefab", entry);

            DeckSelectionPanel deckSelection = HiddenPanel<DeckSelectionPanel>(menu);
            CardCycling(deckSelection);
            BackEvent(deckSelection, deckSelection.ToggleSelectionPanel);
            Set(deckSelection, "decksContainer", Get<RectTransform>(deckSelection, "content"));
            Set(deckSelection, "defaultDeckButton", SelectionPrefab<DeckSelectionButton>("DeckSelectionButton", nameof(DeckSelectionButton.SelectDeck)));
            ExtraSelectionButton extraButton = SelectionPrefab<ExtraSelectionButton>("ExtraSelectionButton", nameof(ExtraSelectionButton.SelectExtra));
            Set(extraButton, "useDefaultLook", true);
            Set(deckSelection, "defaultExtraButton", extraButton);

            MapMarkerPanelVertical markers = menu.GetComponentInChildren<MapMarkerPanelVertical>(true);
            List<MapMarkerButton> markerButtons = new List<MapMarkerButton>();
            foreach (MapMarkerType type in System.Enum.GetValues(typeof(MapMarkerType)))
            {
                if (type != MapMarkerType.None)
                {
                    MapMarkerButton markerButton = Ui<Button>(markers.transform, "Marker" + type).gameObject.AddComponent<MapMarkerButton>();
                    Set(markerButton, "markerType", type);
                    markerButtons.Add(markerButton);
                }
            }
            Set(markers, "mapMarkerButtons", markerButtons.ToArray());
            List<MapMarkerColorButton> colorButtons = new List<MapMarkerColorButton>();
            foreach (MapMarkerColorType type in System.Enum.GetValues(typeof(MapMarkerColorType)))
            {
                MapMarkerColorButton colorButton = Ui<Button>(markers.transform, "MarkerColor" + type).gameObject.AddComponent<MapMarkerColorButton>();
                Set(colorButton, "markerColorType", type);
                colorButtons.Add(colorButton);
            }
            Set(markers, "mapMarkerColorButtons", colorButtons.ToArray());
            CreateMarkerPrefabs();
            CreateMergedBuildingAndExtraPrefabs();
        }

        /// <summary>The prefabs that the configuration points at for each merged building's variants and each special card (its preview and what it places).</summary>
        private static void CreateMergedBuildingAndExtraPrefabs()
        {
            foreach (MergedBuilding mergedBuilding in Configurations().mergedBuildings.mergedBuildings)
            {
                for (int i = 0; i < mergedBuilding.WeightedPrefabs.Count; i++)
                {
                    WeightedMBPrefab weightedPrefab = mergedBuilding.WeightedPrefabs[i];
                    if (weightedPrefab.prefab == null)
                    {
                        weightedPrefab.prefab = PlacedPrefab(mergedBuilding.MergedBuildingType + "_" + weightedPrefab.id);
                        mergedBuilding.WeightedPrefabs[i] = weightedPrefab;
                    }
                }
            }
            foreach (ExtraCard extra in Configurations().extraCards.extraCards)
            {
                if (extra.Prefab == null)
                {
                    extra.Prefab = PlacedPrefab("Extra" + extra.CardType);
                    extra.PreviewPrefab = extra.Prefab;
                }
            }
        }

        /// <summary>The prefabs that the markers' configuration points at: each marker and the ping, shown as the preview and placed on the map, tinted in the marker's colour.</summary>
        private static void CreateMarkerPrefabs()
        {
            foreach (MapMarker marker in Configurations().markers.markers)
            {
                if (marker.Prefab == null)
                {
                    marker.Prefab = PlacedPrefab("MapMarker" + marker.MarkerType);
                }
            }
            MapPing ping = Configurations().markers.MapPing;
            if (ping.Prefab == null)
            {
                ping.Prefab = PlacedPrefab("Ping");
                ping.PreviewPrefab = PlacedPrefab("PingPreview");
            }
        }

        /// <summary>An object that shows as the preview and stands placed on the map, tinted by its colour changer.</summary>
        private static GameObject PlacedPrefab(string name)
        {
            GameObject prefab = EngineLoop.CreatePrefab(name, typeof(BuildingPreview), typeof(PlacedBuilding), typeof(TerraScape.Utilities.ColorChanger));
            Get<DecalProjector>(prefab.GetComponent<PlacedBuilding>(), "highlightDecalProjector").material = new Material(Shader.Find("HDRP/Decal"));
            return prefab;
        }

        /// <summary>A button of a panel, named so that a click finds it, whose click calls the method on the panel.</summary>
        private static Button PanelButton(Transform parent, string name, Component target, string method)
        {
            Button button = Ui<Button>(parent, name);
            PersistentCall.Add(button, target, method);
            return button;
        }

        /// <summary>A card to choose in the selection: a button on the card's own object whose click chooses it; its label names the deck or card.</summary>
        private static T SelectionPrefab<T>(string name, string select) where T : SelectionButton
        {
            GameObject card = EngineLoop.CreatePrefab(name, typeof(RectTransform), typeof(Button), typeof(T));
            T selection = card.GetComponent<T>();
            Button button = card.GetComponent<Button>();
            Button madeUp = Get<Button>(selection, "button");
            if (madeUp != null && madeUp != button)
            {
                Object.DestroyImmediate(madeUp.gameObject);
            }
            Set(selection, "button", button);
            PersistentCall.Add(button, selection, select);
            return selection;
        }
    }
}
