/*
 * Builds a grid of selectable map preset entries from the configured free kingdom and scenario map
 * lists, grouped under localized separators and laid out in rows of a fixed column count.
 * CreatePresets instantiates every entry, wires it into one toggle group, applies the unlock state
 * and records the first entry created as the default selection. The selection methods and
 * coroutines then switch every toggle off and switch on either that default or the entries
 * matching given map data. OnEnable can trigger the default selection automatically, but only once
 * CreatePresets has produced at least one entry.
 */
using System.Collections;
using System.Collections.Generic;
using TerraScape.Gameplay;
using TerraScape.Loca;
using TerraScape.Utilities;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public class MapPresetPanel : Panel
    {
        /// <summary>
        /// Passed to each entry's highscore-aware Initialize; scenario terra entries are
        /// initialized without it.
        /// </summary>
        [SerializeField] private bool showMapScore = true;

        [SerializeField] private MapPreset presetPrefab = default;
        [SerializeField] private ToggleGroup toggleGroup = default;
        [SerializeField] private Transform rowDummy = default;
        /// <summary>
        /// Number of entries per row; the row count is derived from it, so it must be positive for
        /// the grid to be built.
        /// </summary>
        [SerializeField] private int columCount = 3;
        /// <summary>
        /// Template cloned once per shown category as its heading; the clone is activated, so the
        /// template itself can stay inactive.
        /// </summary>
        [SerializeField] private SimpleTextAndImage seperatorDummy = default;

        [Header("Loca")]
        [SerializeField] private string categoryFreeLocaId = "ui_presets_category_free";
        [SerializeField] private string categoryTerraLocaId = "ui_presets_category_terra";

        /// <summary>
        /// Read only in OnEnable to start the deferred default selection.
        /// </summary>
        [SerializeField] private bool autoSelectFirstMapOnEnable = default;

        /// <summary>
        /// Every created entry in creation order, free maps first, then terra maps;
        /// defaultSelectedIndex indexes into it.
        /// </summary>
        List<MapPreset> mapPresets = new List<MapPreset>();
        /// <summary>
        /// Entries whose unlock check failed, whether or not their toggle was left interactable.
        /// </summary>
        List<MapPreset> lockedPresets = new List<MapPreset>();
        /// <summary>
        /// Set to the first entry created and never replaced afterwards, because later entries only
        /// take it while it is null.
        /// </summary>
        MapPreset defaultSelectedMapPreset = null;
        int defaultSelectedIndex = 0;

        /// <summary>
        /// All builds the free section followed by the terra section; Free or Terra builds only
        /// that section.
        /// </summary>
        public enum PresetDisplayMode { All, Free, Terra }

        /// <summary>
        /// Entries are appended to the existing lists, so the default stays the first entry ever
        /// created on this panel.
        /// </summary>
        public void CreatePresets(System.Action<Configs.Map> onPresetSelected,
                                    PresetDisplayMode mode = PresetDisplayMode.All,
                                    bool allowSelectLockedPresets = true)
        {
            Configs.Map[] freePresets = Configs.Configurations._configs.mapInfos.GetOrderedFreeKingdomPresets();
            Configs.Map[] suryPresets = Configs.Configurations._configs.mapInfos.GetOrderedScenarioPresets();

            HighscoreData highscoreData = GameManager.highscores;

            // Free maps
            if(mode == PresetDisplayMode.All || mode == PresetDisplayMode.Free)
            {
                // The heading is added even when the preset array is null or empty, leaving the
                // category visible with no entries.
                SimpleTextAndImage sepFree = Instantiate(seperatorDummy, toggleGroup.transform);
                sepFree.SetLoca(categoryFreeLocaId);
                sepFree.gameObject.SetActive(true);

                if(freePresets != null && freePresets.Length > 0)
                {
                    // Example: 7 presets with 3 columns gives ceil(7 / 3.0) = 3 rows; the last row
                    // holds only index 6, because the i < Length check skips columns 1 and 2.
                    int rows = (int)System.Math.Ceiling((float)freePresets.Length / columCount);
                    for(int row = 0; row < rows; row++)
                    {
                        Transform rowTransform = Instantiate(rowDummy, toggleGroup.transform);
                        rowTransform.gameObject.SetActive(true);
                        // Each row's RectTransform is recorded in forcedRebuildTransforms, which
                        // this class fills but does not read.
                        forcedRebuildTransforms.Add(rowTransform.GetComponent<RectTransform>());
                        for(int colm = 0; colm < columCount; colm++)
                        {
                            int i = row * columCount + colm;

                            if(i < freePresets.Length)
                            {
                                Configs.Map map = freePresets[i];
                                MapPreset currentPreset = Instantiate(presetPrefab, rowTransform);

                                // Highscores are looked up by map size and shape, so presets
                                // sharing both values get the same tier data.
                                TierHighscoreEntryData tierHighscoreData = highscoreData.GetTierHighscoreDataForMap(map.MapSize, map.MapShape);

                                currentPreset.Initialize(map, tierHighscoreData, showMapScore, onPresetSelected);

                                // The entry answers its own unlock check from the map's UnlockID,
                                // and SetUnlocked then shows that result on the entry.
                                bool isUnlocked = currentPreset.IsUnlocked(map.UnlockID);
                                currentPreset.SetUnlocked(isUnlocked, map.UnlockID);
                                if(!isUnlocked)
                                {
                                    lockedPresets.Add(currentPreset);
                                }

                                currentPreset.Toggle.group = toggleGroup;
                                // With allowSelectLockedPresets false, locked entries stay visible
                                // but cannot be toggled by the player.
                                currentPreset.Toggle.interactable = allowSelectLockedPresets || isUnlocked;

                                if(defaultSelectedMapPreset == null)
                                {
                                    defaultSelectedMapPreset = currentPreset;
                                    // Count is read before the Add below, so it equals the new
                                    // entry's index, which is 0 on the first call.
                                    defaultSelectedIndex = mapPresets.Count;
                                }

                                mapPresets.Add(currentPreset);
                            }
                        }
                    }
                }
            }

            // Terra maps
            if(mode == PresetDisplayMode.All || mode == PresetDisplayMode.Terra)
            {
                SimpleTextAndImage sepTerra = Instantiate(seperatorDummy, toggleGroup.transform);
                sepTerra.SetLoca(categoryTerraLocaId);
                sepTerra.gameObject.SetActive(true);

                if(suryPresets != null && suryPresets.Length > 0)
                {
                    int rows = (int)System.Math.Ceiling((float)suryPresets.Length / columCount);
                    for(int row = 0; row < rows; row++)
                    {
                        Transform rowTransform = Instantiate(rowDummy, toggleGroup.transform);
                        rowTransform.gameObject.SetActive(true);
                        forcedRebuildTransforms.Add(rowTransform.GetComponent<RectTransform>());
                        for(int colm = 0; colm < columCount; colm++)
                        {
                            int i = row * columCount + colm;

                            if(i < suryPresets.Length)
                            {
                                Configs.Map map = suryPresets[i];
                                MapPreset currentPreset = Instantiate(presetPrefab, rowTransform);

                                // Scenario terra maps are initialized without highscore data;
                                // kingdom terra maps get tier highscores exactly like free maps.
                                if(map.IsScenarioTerra)
                                {
                                    currentPreset.Initialize(map, onPresetSelected);
                                }
                                else if(map.IsKingdomTerra)
                                {
                                    TierHighscoreEntryData tierHighscoreData = highscoreData.GetTierHighscoreDataForMap(map.MapSize, map.MapShape);
                                    currentPreset.Initialize(map, tierHighscoreData, showMapScore, onPresetSelected);
                                }

                                bool isUnlocked = currentPreset.IsUnlocked(map.UnlockID);
                                currentPreset.SetUnlocked(isUnlocked, map.UnlockID);
                                if(!isUnlocked)
                                {
                                    lockedPresets.Add(currentPreset);
                                }

                                currentPreset.Toggle.group = toggleGroup;
                                currentPreset.Toggle.interactable = allowSelectLockedPresets || isUnlocked;

                                if(defaultSelectedMapPreset == null)
                                {
                                    defaultSelectedMapPreset = currentPreset;
                                    defaultSelectedIndex = mapPresets.Count;
                                }

                                mapPresets.Add(currentPreset);
                            }
                        }
                    }
                }
            }

            // Forcing every toggle off before switching on the default leaves exactly one entry
            // on, whatever state the prefab started in.
            if(mapPresets.Count > 0)
            {
                for(int i = 0; i < mapPresets.Count; i++)
                {
                    mapPresets[i].Toggle.isOn = false;
                }

                mapPresets[defaultSelectedIndex].Toggle.isOn = true;
            }
        }

        #region selection

        /// <summary>
        /// Wraps the coroutine because StartCoroutine needs a running MonoBehaviour, and this
        /// component must be active for it to work.
        /// </summary>
        public void SelectFirstMapEntry()
        {
            StartCoroutine(SelectFirstMapEntryCoroutine());
        }

        public IEnumerator SelectFirstMapEntryCoroutine()
        {
            // required to wait for the initial frame, else OnEnable of this entry might not have run yet
            yield return new WaitForEndOfFrame();
            // After the end-of-frame wait, this extra yield resumes on the next frame, giving
            // newly enabled entries another full update first.
            yield return null;

            if(mapPresets.Count > 0)
            {
                for(int i = 0; i < mapPresets.Count; i++)
                {
                    mapPresets[i].Toggle.isOn = false;
                }

                // Guards the index against a list that holds fewer entries than when the default
                // index was recorded.
                if(mapPresets.Count > defaultSelectedIndex)
                {
                    mapPresets[defaultSelectedIndex].Toggle.isOn = true;
                }
            }

            // Also gives the default entry UI focus, in addition to switching its toggle on.
            defaultSelectedMapPreset.Select();
        }

        /// <summary>
        /// Runs immediately, unlike the coroutine below; if no entry matches mapData, every toggle
        /// is left off.
        /// </summary>
        public void SelectMapEntry(MapData mapData)
        {
            if(mapPresets.Count > 0)
            {
                for(int i = 0; i < mapPresets.Count; i++)
                {
                    mapPresets[i].Toggle.isOn = false;
                }

                for(int i = 0; i < mapPresets.Count; i++)
                {
                    // Every matching entry is switched on and selected in turn, so with several
                    // matches the last one processed ends up focused.
                    if(mapPresets[i].MapConfigEquals(mapData))
                    {
                        mapPresets[i].Toggle.isOn = true;
                        mapPresets[i].Select();
                    }
                }
            }
        }

        /// <summary>
        /// Has no StartCoroutine wrapper, so callers must start it themselves; it performs the same
        /// matching as SelectMapEntry after the same two-frame delay.
        /// </summary>
        public IEnumerator SelectMapEntryCoroutine(MapData mapData)
        {
            // required to wait for one frame, else OnEnable of this entry might not have run yet
            yield return new WaitForEndOfFrame();
            yield return null;

            if(mapPresets.Count > 0)
            {
                for(int i = 0; i < mapPresets.Count; i++)
                {
                    mapPresets[i].Toggle.isOn = false;
                }

                for(int i = 0; i < mapPresets.Count; i++)
                {
                    if(mapPresets[i].MapConfigEquals(mapData))
                    {
                        mapPresets[i].Toggle.isOn = true;
                        mapPresets[i].Select();
                    }
                }
            }
        }
        #endregion

        private void OnEnable()
        {
            // The null check skips the auto-selection when CreatePresets has not produced an entry
            // yet, for example on the first enable before the presets are built.
            if(autoSelectFirstMapOnEnable && defaultSelectedMapPreset != null)
            {
                SelectFirstMapEntry();
            }
        }
    }
}
