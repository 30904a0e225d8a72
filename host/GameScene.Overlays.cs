using System;
using System.Collections.Generic;
using System.Linq;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Map;
using TerraScape.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static TerraScape.Host.Scenes;

namespace TerraScape.Host
{
    /// <summary>The map overlays that the player toggles: grid, cliffs, resources, buildings, the cells' state and the synergies of the selected card.</summary>
    public static partial class GameScene
    {
        /// <summary>
        /// The overlays on the overlay manager's object (it collects them there), each with its type, the canvas and cell
        /// element prefabs it spawns and its toggle button (labelled with the overlay's name). The Toggle* actions toggle
        /// the first overlay of their type; the others of a type by their buttons.
        /// </summary>
        private static void CreateToggleOverlays(GameObject overlays)
        {
            Material terrain = new Material(Shader.Find("HDRP/Lit")) { name = "Terrain" };
            ToggleOverlay<GridOverlay>(overlays, MapOverlayManager.OverlayType.Grid);
            Set(overlays.GetComponent<GridOverlay>(), "sharedMaterials", new[] { terrain });
            ToggleOverlay<CliffOverlay>(overlays, MapOverlayManager.OverlayType.Cliffs);
            Set(overlays.GetComponent<CliffOverlay>(), "gridValueKeyword", "_CliffOverlayWeight");
            Set(overlays.GetComponent<CliffOverlay>(), "sharedMaterials", new[] { terrain });

            // the icon of each resource (the art is a placeholder named after it)
            foreach (MapFeature feature in Configurations().mapFeatures.GetAllMapFeatures())
            {
                if (feature.Image == null)
                {
                    feature.Image = Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), Vector2.zero);
                    feature.Image.name = feature.FeatureType.ToString();
                    feature.BakedImage = feature.BakedImage ?? feature.Image;
                }
            }
            CellOverlay<ResourcesOverlay2D, UIOverlayScreenSpaceElement>(overlays, MapOverlayManager.OverlayType.Resources, MapOverlayManager.UpdateType.OnFeatureUpdate, MapOverlayManager.UpdateType.OnBlockerUpdate);
            CellOverlay<BuildingsOverlay, UIOverlayCanvasGroupElement>(overlays, MapOverlayManager.OverlayType.Buildings, MapOverlayManager.UpdateType.OnBuildingPlacementUpdate);
            CellOverlay<BuildableMultiStateCellOverlay, UIOverlayImageElement>(overlays, MapOverlayManager.OverlayType.BuildingSpots, MapOverlayManager.UpdateType.OnAnyChange);
            CellOverlay<BuildableCellOverlay, UIOverlayImageElement>(overlays, MapOverlayManager.OverlayType.BuildingSpots, MapOverlayManager.UpdateType.OnAnyChange);
            CellOverlay<BuildableShowAllCellOverlay, UIOverlayImageElement>(overlays, MapOverlayManager.OverlayType.BuildingSpots, MapOverlayManager.UpdateType.OnAnyChange);
            CellOverlay<OccupiedCellOverlay, UIOverlayImageElement>(overlays, MapOverlayManager.OverlayType.BuildingSpots, MapOverlayManager.UpdateType.OnAnyChange);

            // the synergies of the selected card: a layer each for the cells it gains from, loses from, and gains most from
            BuildModeOverlay buildMode = ToggleOverlay<BuildModeOverlay>(overlays, MapOverlayManager.OverlayType.BuildingMode, MapOverlayManager.UpdateType.OnAnyChange);
            Set(buildMode, "canvasPrefab", OverlayCanvasPrefab());
            Set(buildMode, "elementPrefabs", new[] { "Positive", "Negative", "HighlightPositive" }.Select(n => CellElementPrefab<UIOverlayImageElement>("BuildMode" + n + "Element")).ToArray());
            Type mappingType = typeof(BuildModeOverlay).GetNestedType("HighlightMapping", System.Reflection.BindingFlags.NonPublic);
            Array mappings = Array.CreateInstance(mappingType, 3);
            for (int i = 0; i < mappings.Length; i++)
            {
                object mapping = Activator.CreateInstance(mappingType);
                Set(mapping, "highlightType", Enum.ToObject(mappingType.DeclaringType.GetNestedType("HighlightType", System.Reflection.BindingFlags.NonPublic), i));
                Set(mapping, "elementIndex", i);
                mappings.SetValue(mapping, i);
            }
            Set(buildMode, "highlightMappings", mappings);
            CellOverlay<BuildModeBuildingOverlay, UIOverlayImageElement>(overlays, MapOverlayManager.OverlayType.BuildingMode, MapOverlayManager.UpdateType.OnBuildingPlacementUpdate);
            CellOverlay<BuildModeMbOverlay, UIOverlayImageElement>(overlays, MapOverlayManager.OverlayType.BuildingMode, MapOverlayManager.UpdateType.OnBuildingPlacementUpdate);
        }

        /// <summary>
        /// The radial menu, closed, opened over a cell by the gamepad (its right stick selects a button around it and neither tilts
        /// nor turns the camera meanwhile, Back closes it): its markers' content (the left stick's button) with a button for each marker,
        /// a marker's colours, and its overlays' content (the select button) with a toggle for each overlay type that the
        /// Toggle* actions toggle (each finds its overlay when the content first opens) and the game functions' buttons
        /// (focus the keep, sort the cards by deck, by value). A content's buttons stand in a circle around it.
        /// </summary>
        private static void CreateRadialOverlays(GameMenu gameMenu)
        {
            GameObject radial = new GameObject("RadialPanel", typeof(RectTransform));
            radial.transform.SetParent(gameMenu.transform, false);
            radial.SetActive(false);
            RadialPanel radialPanel = radial.AddComponent<RadialPanel>();
            Set(radialPanel, "content", Ui<RectTransform>(radial.transform, "content"));
            FirstSelected(radialPanel, Get<RectTransform>(radialPanel, "content").gameObject);
            RectTransform markers = RadialContent(radial, "Markers", Enum.GetValues(typeof(MapMarkerType)).Cast<MapMarkerType>().Where(t => t != MapMarkerType.None)
                .Select(t => RadialButton<MapMarkerButton>("RadialMarker" + t, "markerType", t)));
            RectTransform colors = RadialContent(radial, "MarkerColors", Enum.GetValues(typeof(MapMarkerColorType)).Cast<MapMarkerColorType>()
                .Select(t => RadialButton<MapMarkerColorButton>("RadialMarkerColor" + t, "markerColorType", t)));
            Type functionType = typeof(UiRadialGameFunctionsToggle).GetNestedType("GameFunctionType", System.Reflection.BindingFlags.NonPublic);
            RectTransform overlays = RadialContent(radial, "Overlays", new[] { MapOverlayManager.OverlayType.Grid, MapOverlayManager.OverlayType.Cliffs, MapOverlayManager.OverlayType.Resources,
                MapOverlayManager.OverlayType.Buildings, MapOverlayManager.OverlayType.BuildingSpots, MapOverlayManager.OverlayType.BuildingMode }
                .Select(t => RadialButton<UiRadialOverlayToggle>("Radial" + t, "overlayType", t))
                .Concat(new[] { "FocusKeep", "SortCardsDecks", "SortCardsValue" }.Select(f => RadialButton<UiRadialGameFunctionsToggle>("Radial" + f, "gameFunctionType", Enum.Parse(functionType, f)))));
            Type contentType = typeof(RadialPanel).GetNestedType("MenuContent", System.Reflection.BindingFlags.NonPublic);
            Array contents = Array.CreateInstance(contentType, 3);
            foreach ((RectTransform container, RadialMenuContentType type, int index) in new[] { (markers, RadialMenuContentType.Marker, 0), (colors, RadialMenuContentType.MarkerColors, 1), (overlays, RadialMenuContentType.Overlays, 2) })
            {
                object content = Activator.CreateInstance(contentType);
                Set(content, "container", container.gameObject);
                Set(content, "type", type);
                contents.SetValue(content, index);
            }
            Set(radialPanel, "menuContents", contents);
            Set(radialPanel, "cameraLockMask", (CameraLockMask)(2 + 4));
            Set(radialPanel, "deactivateContentAtStart", true);
            BackEvent(radialPanel, radialPanel.Close);
            radial.SetActive(true);
        }

        /// <summary>
        /// A content of the radial menu beside the panel's content (which opens only after the menu's content has looked for
        /// its buttons), its buttons laid out in a circle.
        /// </summary>
        private static RectTransform RadialContent(GameObject radial, string name, IEnumerable<Component> buttons)
        {
            RectTransform container = Ui<RectTransform>(radial.transform, name);
            container.gameObject.SetActive(false);
            List<Component> list = buttons.ToList();
            foreach (Component button in list)
            {
                button.transform.SetParent(container, false);
            }
            RadialLayout layout = Unfilled<RadialLayout>(container.gameObject);
            Set(layout, "radialDistance", 100f);
            Set(layout, "maxAngleOffset", 180f);
            Set(layout, "maxElementDistanceAngle", 360f / list.Count);
            return container;
        }

        /// <summary>A button of the radial menu: the part of its kind, set to its marker, colour, overlay or game function, on the button and icon that it reads.</summary>
        private static Component RadialButton<T>(string name, string field, object value) where T : Component
        {
            GameObject button = new GameObject(name, typeof(RectTransform), typeof(Button), typeof(Image));
            T part = button.AddComponent<T>();
            Set(part, field, value);
            foreach (string own in new[] { "button", "image" })
            {
                Component madeUp = Get<Component>(part, own);
                if (madeUp != null)
                {
                    UnityEngine.Object.DestroyImmediate(madeUp.gameObject);
                    Set(part, own, own == "button" ? (Component)button.GetComponent<Button>() : button.GetComponent<Image>());
                }
            }
            return part;
        }

        /// <summary>An overlay of a cell element each, with its canvas and element prefabs.</summary>
        private static T CellOverlay<T, TElement>(GameObject overlays, MapOverlayManager.OverlayType type, params MapOverlayManager.UpdateType[] updates) where T : MapOverlay where TElement : UIOverlayCellElement
        {
            T overlay = ToggleOverlay<T>(overlays, type, updates);
            Set(overlay, "canvasPrefab", OverlayCanvasPrefab());
            Set(overlay, "elementPrefab", CellElementPrefab<TElement>(typeof(T).Name + "Element"));
            return overlay;
        }

        /// <summary>An overlay of the type, updated on the cells' changes, with its toggle button: the button's click toggles it.</summary>
        private static T ToggleOverlay<T>(GameObject overlays, MapOverlayManager.OverlayType type, params MapOverlayManager.UpdateType[] updates) where T : MapOverlay
        {
            T overlay = overlays.AddComponent<T>();
            Set(overlay, "overlayType", type);
            Set(overlay, "updateTypes", updates.ToList());
            GameObject button = EngineLoop.CreatePrefab(typeof(T).Name + "Button", typeof(RectTransform), typeof(Button), typeof(Image), typeof(UIOverlayToggle));
            UIOverlayToggle toggle = button.GetComponent<UIOverlayToggle>();
            foreach (string field in new[] { "button", "image" })
            {
                Component madeUp = Get<Component>(toggle, field);
                if (madeUp != null && madeUp.gameObject != button)
                {
                    UnityEngine.Object.DestroyImmediate(madeUp.gameObject);
                }
            }
            Set(toggle, "button", button.GetComponent<Button>());
            Set(toggle, "image", button.GetComponent<Image>());
            Ui<TextMeshProUGUI>(button.transform, "label").text = typeof(T).Name;
            PersistentCall.Add(button.GetComponent<Button>(), toggle, nameof(UIOverlayToggle.OnToggle));
            Set(overlay, "overlayButtonPrefab", button);
            return overlay;
        }

        private static GameObject OverlayCanvasPrefab()
        {
            return EngineLoop.CreatePrefab("OverlayCanvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasGroup));
        }

        /// <summary>A cell element: its icon image, coloured or switched by the overlay.</summary>
        private static GameObject CellElementPrefab<T>(string name) where T : UIOverlayCellElement
        {
            GameObject element = OverlayElementPrefab<T>(name);
            Set(element.GetComponent<T>(), "images", new[] { Ui<Image>(element.transform, "Icon") });
            return element;
        }

        /// <summary>
        /// For `show`: each overlay that is on, by its type and name, and what it marks: the cells (offset coordinates)
        /// whose element shows, or the strength of a material overlay on the terrain.
        /// </summary>
        public static IEnumerable<string> DescribeOverlays()
        {
            MapOverlayManager manager = UnityEngine.Object.FindObjectOfType<MapOverlayManager>();
            if (manager == null)
            {
                yield break;
            }
            foreach (MapOverlay overlay in manager.GetComponents<MapOverlay>().Where(o => o.IsActive))
            {
                string line = "overlay: " + overlay.GetOverlayName + " (" + overlay.GetType().Name + ")";
                if (overlay is MaterialOverlay)
                {
                    string keyword = Get<string>(overlay, "gridValueKeyword");
                    yield return line + " on the terrain: " + keyword + " " + Get<Material[]>(overlay, "sharedMaterials")[0].GetFloat(keyword).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
                    continue;
                }
                System.Collections.IDictionary elements = Get<System.Collections.IDictionary>(overlay, "elements");
                if (elements == null)
                {
                    yield return line;
                    continue;
                }
                List<string> cells = new List<string>();
                foreach (System.Collections.DictionaryEntry entry in elements)
                {
                    IEnumerable<IOverlayElement> shown = (entry.Value as IOverlayElement[] ?? new[] { (IOverlayElement)entry.Value }).Where(IsShown);
                    if (shown.Any())
                    {
                        HexCoordinates coordinates = ((HexCell)entry.Key).Coordinates;
                        Sprite icon = Get<Image[]>(shown.First(), "images")[shown.First().GetChildIndex()].sprite;
                        cells.Add((coordinates.X + coordinates.Z / 2) + " " + coordinates.Z + (icon != null ? " " + icon.name : string.Empty));
                    }
                }
                yield return line + " marks " + cells.Count + " cells: " + string.Join(", ", cells);
            }
        }

        private static bool IsShown(IOverlayElement element)
        {
            // an image element shows by its colour's alpha, the others by their state
            Image[] images = Get<Image[]>(element, "images");
            return element.GetGameObject().activeInHierarchy && (element is UIOverlayImageElement ? images[element.GetChildIndex()].color.a > 0f : element.IsActive);
        }
    }
}
