/*
 * Collects map-generation choices (seed, size, shape, landscape, two curve offsets and an
 * elevation offset) and hands them to a caller as a MapData. Initialize must run first: it stores
 * the dialog panel and callbacks, fills the three dropdowns from their enum values, and attaches
 * listeners that tidy the text fields and enable or disable the generate button. SelectGenerate
 * closes the panel, reads every control again and passes the result to onGenerate.
 */
using System;
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Loca;
using TerraScape.Settings;
using TerraScape.UI;
using TerraScape.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TerraScape.Map.Editor
{
    public class GenerateMapPanel : Panel
    {
        [SerializeField] private TMP_InputField customSeedInput;
        [SerializeField] private LocalizedDropdown mapSizeDropdown;
        [SerializeField] private LocalizedDropdown mapShapeDropdown;
        [SerializeField] private LocalizedDropdown landscapeDropdown;
        [SerializeField] private TMP_InputField xOffsetInput;
        [SerializeField] private TMP_InputField yOffsetInput;
        [SerializeField] private TMP_InputField elevationOffsetInput;
        [SerializeField] private Button generateButton;

        /// <summary>
        /// SelectGenerate always passes null as the second argument of this callback.
        /// </summary>
        public Action<MapData, Action> onGenerate;
        private Action onOpen;
        private DialogPanel dialogPanel;

        /// <summary>
        /// These fields only pick the preselected dropdown entries in Initialize; SelectGenerate
        /// reads the dropdowns, not these fields. mapShape holds the enum's zero value.
        /// </summary>
        private MapSize mapSize = MapSize.Small;
        private MapShape mapShape;
        private LandscapeType landscape = LandscapeType.Temperate;

        /// <summary>
        /// Keyboard actions stay disabled for as long as the panel is shown and come back when it
        /// closes; onOpen fires only when opening.
        /// </summary>
        public void ActivateContent(bool activate)
        {
            ActivateContent(activate, tryUseHook: false);

            if (activate)
            {
                onOpen?.Invoke();
            }

            TerraScape.Settings.CurrentSettings.keyboardActionsDisabled = activate;
        }

        public void Initialize(DialogPanel dialogPanel, Action<MapData, Action> onGenerate = null, Action onOpen = null)
        {
            this.dialogPanel = dialogPanel;
            this.onGenerate = onGenerate;
            this.onOpen = onOpen;

            Array sizes = Enum.GetValues(typeof(MapSize));
            List<string> localizedSizes = new List<string>();
            // Stays -1 if no enum member equals the default field. The counter follows
            // Enum.GetValues order, which must line up with the index casts in CheckValid and
            // SelectGenerate.
            int sizeIndex = -1;
            int counter = 0;
            foreach (MapSize size in sizes)
            {
                if (size == mapSize)
                {
                    sizeIndex = counter;
                }
                localizedSizes.Add(Helper.ToLocaId(size));
                counter++;
            }
            mapSizeDropdown.Init(localizedSizes, sizeIndex);
            // Only size and shape are checked for validity, so the landscape dropdown gets no
            // validation listener.
            mapSizeDropdown.onValueChanged.AddListener(ValidateGenerateButton);

            Array shapes = Enum.GetValues(typeof(MapShape));
            List<string> localizedShapes = new List<string>();
            int shapeIndex = -1;
            counter = 0;
            foreach (MapShape shape in shapes)
            {
                if (shape == mapShape)
                {
                    shapeIndex = counter;
                }
                localizedShapes.Add(Helper.ToLocaId(shape));
                counter++;
            }
            mapShapeDropdown.Init(localizedShapes, shapeIndex);
            mapShapeDropdown.onValueChanged.AddListener(ValidateGenerateButton);

            Array landscapes = System.Enum.GetValues(typeof(LandscapeType));
            List<string> localizedLandScapes = new List<string>();
            int landscapeIndex = -1;
            counter = 0;
            foreach (LandscapeType landscape in landscapes)
            {
                if (landscape == this.landscape)
                {
                    landscapeIndex = counter;
                }
                localizedLandScapes.Add(Helper.ToLocaId(landscape));
                counter++;
            }
            landscapeDropdown.Init(localizedLandScapes, landscapeIndex);

            // TryParse leaves 0 on failure, so "abc" becomes 0 and "2.5" is clamped to 1; the
            // cleaned value is written back into the field.
            xOffsetInput.onEndEdit.AddListener((string value) =>
            {
                float xOffsetInt = 0f;
                float.TryParse(value, out xOffsetInt);
                xOffsetInt = Mathf.Clamp(xOffsetInt, -1f, 1f);
                xOffsetInput.text = xOffsetInt.ToString();
            });

            yOffsetInput.onEndEdit.AddListener((string value) =>
            {
                float yOffsetInt = 0f;
                float.TryParse(value, out yOffsetInt);
                yOffsetInt = Mathf.Clamp(yOffsetInt, -1f, 1f);
                yOffsetInput.text = yOffsetInt.ToString();
            });

            // Only a lower bound is applied: "-3" becomes 0, and large values pass unchanged.
            elevationOffsetInput.onEndEdit.AddListener((string value) =>
            {
                int elevationOffsetInt = 0;
                int.TryParse(value, out elevationOffsetInt);
                elevationOffsetInt = Mathf.Max(elevationOffsetInt, 0);
                elevationOffsetInput.text = elevationOffsetInt.ToString();
            });
        }

        private void ValidateGenerateButton(int value)
        {
            generateButton.interactable = CheckValid();
        }

        /// <summary>
        /// The choice is valid only when the configs hold both a map for this size and shape and
        /// chunk sizes for this size. The dropdown index is cast straight to the enum.
        /// </summary>
        private bool CheckValid()
        {
            MapSize checkSize = (MapSize)mapSizeDropdown.value;
            int shapeValue = mapShapeDropdown.value;
            MapShape checkShape = (MapShape)shapeValue;
            TerraScape.Configs.Map map = Configurations._configs.mapInfos.GetMapBySizeAndShape(checkSize, checkShape);

            MapChunkSize? chunkSizes = Configurations._configs.mapInfos.GetMapChunkSizesBySize(checkSize);
            return (map != null && chunkSizes != null);
        }

        public void SelectGenerate()
        {
            // Closing first re-enables keyboard actions; onOpen is not called.
            ActivateContent(false);

            MapSize mapSizeTemp = (MapSize)mapSizeDropdown.value;
            int shapeValue = mapShapeDropdown.value;
            MapShape mapShapeTemp = (MapShape)shapeValue;
            LandscapeType landscapeType = (LandscapeType)landscapeDropdown.value;
            // The offsets are parsed and clamped again here, apart from the end-edit listeners.
            // Elevation gets its floor of zero only from its listener.
            int elevationOffsetInt = 0;
            int.TryParse(elevationOffsetInput.text, out elevationOffsetInt);
            float xOffsetInt = 0f;
            float.TryParse(xOffsetInput.text, out xOffsetInt);
            float yOffsetInt = 0f;
            float.TryParse(yOffsetInput.text, out yOffsetInt);
            Vector2 normalizedCurveOffset = new Vector2(Mathf.Clamp(xOffsetInt, -1f, 1f), Mathf.Clamp(yOffsetInt, -1f, 1f));

            // An empty seed field is sent as a null seed.
            onGenerate?.Invoke(new MapData(customSeedInput.text.Length > 0 ? customSeedInput.text : null, mapSizeTemp, mapShapeTemp, landscapeType, elevationOffsetInt, normalizedCurveOffset), null);
        }
    }
}
