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
        /// The radial menu, closed, opened over a cell by a gamepad: its overlays' content holds a toggle for each overlay
        /// type that the Toggle* actions toggle (each finds its overlay when the content first opens).
        /// </summary>
        private static void CreateRadialOverlays(GameMenu gameMenu)
        {
            GameObject radial = new GameObject("RadialPanel", typeof(RectTransform));
            radial.transform.SetParent(gameMenu.transform, false);
            radial.SetActive(false);
            RadialPanel radialPanel = radial.AddComponent<RadialPanel>();
            Set(radialPanel, "content", Ui<RectTransform>(radial.transform, "content"));
            // beside the panel's content, which opens only after the menu's content has looked for its toggles
            RectTransform container = Ui<RectTransform>(radial.transform, "Overlays");
            container.gameObject.SetActive(false);
            foreach (MapOverlayManager.OverlayType type in new[] { MapOverlayManager.OverlayType.Grid, MapOverlayManager.OverlayType.Cliffs, MapOverlayManager.OverlayType.Resources,
                MapOverlayManager.OverlayType.Buildings, MapOverlayManager.OverlayType.BuildingSpots, MapOverlayManager.OverlayType.BuildingMode })
            {
                UiRadialOverlayToggle toggle = Ui<Button>(container, "Radial" + type).gameObject.AddComponent<UiRadialOverlayToggle>();
                Set(toggle, "overlayType", type);
                Set(toggle, "button", toggle.GetComponent<Button>());
                Set(toggle, "image", toggle.gameObject.AddComponent<Image>());
            }
            System.Type contentType = typeof(RadialPanel).GetNestedType("MenuContent", System.Reflection.BindingFlags.NonPublic);
            Array contents = Array.CreateInstance(contentType, 1);
            object overlays = Activator.CreateInstance(contentType);
            Set(overlays, "container", container.gameObject);
            Set(overlays, "type", RadialMenuContentType.Overlays);
            contents.SetValue(overlays, 0);
            Set(radialPanel, "menuContents", contents);
            Set(radialPanel, "deactivateContentAtStart", true);
            radial.SetActive(true);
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
