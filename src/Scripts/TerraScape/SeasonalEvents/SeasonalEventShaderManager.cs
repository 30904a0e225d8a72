/*
 * Applies per-event shader values to materials and puts them back when the seasonal event or the
 * user's shader setting changes. Intitalize picks the configured entry for the active event,
 * records the original values of the user-controlled properties, then writes the event values. It
 * then subscribes UpdateSeasonalShaders to two settings events. On each change, the saved
 * originals are restored and the matching entry is applied again. The savedPrevValues flag and the
 * prevMaterialAdjustments list link saving to restoring: originals are recorded at most once until
 * a reset clears them.
 */
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Settings;
using UnityEngine;

namespace TerraScape.SeasonalEvents
{
    public class SeasonalEventShaderManager : MonoBehaviour
    {

        /// <summary>
        /// InitializeShaderAdjustments stops at the first entry whose type matches, so any later
        /// entry for the same event type is ignored.
        /// </summary>
        [Header("This supports ONLY ONE shader config PER EVENT TYPE!")]
        [SerializeField]
        [ArrayElementTitle("seasonalEventType")]
        SpecialEventShaderAdjustments[] specialEventShaderAdjustments;

        /// <summary>
        /// Mirrors the user setting; SetMaterialAdjustments uses it to decide which entries to
        /// write, and UpdateSeasonalShaders compares against it to detect a change.
        /// </summary>
        bool seasonalEventShadersToggled = true;
        /// <summary>
        /// Stays null until an entry matching the current event type is found; a later search that
        /// finds no match leaves the previous entry here.
        /// </summary>
        SpecialEventShaderAdjustments? currentSpecialEventShaderAdjustments = null;
        SeasonalEventType currentSeasonalEventType;
        /// <summary>
        /// Stops SavePreviousShaderValues from running twice without a reset, which would record
        /// the event values as if they were the originals.
        /// </summary>
        bool savedPrevValues = false;
        List<MaterialAdjustments> prevMaterialAdjustments = new List<MaterialAdjustments>();

        /// <summary>
        /// Has to be called from outside, since nothing in this class runs it on its own. The
        /// toggle is read before the adjustments are applied because SetMaterialAdjustments checks
        /// it, and the handlers are subscribed only after the first application.
        /// </summary>
        public void Intitalize()
        {
            currentSeasonalEventType = SeasonalEventManager.Instance != null ?
                SeasonalEventManager.Instance.CurrentSeasonalEventType : SeasonalEventType.None;

            seasonalEventShadersToggled = CurrentSettings.ReadSeasonalEventShadersToggledAsBoolean();

            InitializeShaderAdjustments();

            CurrentSettings.currentSeasonalEventsChangeEvent += UpdateSeasonalShaders;
            CurrentSettings.currentSeasonalEventShadersChangeEvent += UpdateSeasonalShaders;
        }

        /// <summary>
        /// The events are reached through the type name, so they outlive this component. Removing
        /// the handlers stops them from calling into a destroyed object.
        /// </summary>
        private void OnDestroy()
        {
            CurrentSettings.currentSeasonalEventsChangeEvent -= UpdateSeasonalShaders;
            CurrentSettings.currentSeasonalEventShadersChangeEvent -= UpdateSeasonalShaders;
        }

        void InitializeShaderAdjustments() 
        {
            for (int i = 0; i < specialEventShaderAdjustments.Length; i++)
            {
                if (specialEventShaderAdjustments[i].seasonalEventType == currentSeasonalEventType)
                {
                    currentSpecialEventShaderAdjustments = specialEventShaderAdjustments[i];
                    SetMaterialAdjustments();
                    break;
                }
            }
        }

        /// <summary>
        /// Example: the event stays the same and the toggle goes from true to false. The values
        /// differ, so the new state is stored, the originals are restored and the method returns.
        /// When the toggle goes back to true, the reset does nothing because nothing is saved, and
        /// the search records the originals and applies the event values again.
        /// </summary>
        void UpdateSeasonalShaders() 
        {
            SeasonalEventType newSeasonalEventType = SeasonalEventManager.Instance != null ?
                     SeasonalEventManager.Instance.CurrentSeasonalEventType : SeasonalEventType.None;

            // This local shadows the field, so the field is reached through this below.
            bool seasonalEventShadersToggled = CurrentSettings.ReadSeasonalEventShadersToggledAsBoolean();

            if (newSeasonalEventType != currentSeasonalEventType || seasonalEventShadersToggled != this.seasonalEventShadersToggled)
            {
                currentSeasonalEventType = newSeasonalEventType;
                this.seasonalEventShadersToggled = seasonalEventShadersToggled;

                if(newSeasonalEventType == SeasonalEventType.None || !seasonalEventShadersToggled) 
                {    
                    ResetMaterialAdjustments();
                    return;
                }
                // Restoring before re-applying means the save in the next call records the true
                // originals, not the outgoing event's values.
                ResetMaterialAdjustments();
                InitializeShaderAdjustments();
            }
        }

        /// <summary>
        /// Writes straight onto each entry's referenced material, so every object using that
        /// material changes. An entry is written when the toggle is on, or when it isn't controlled
        /// by user settings, so such entries apply even with the setting off.
        /// </summary>
        void SetMaterialAdjustments() 
        {
            if (currentSpecialEventShaderAdjustments.HasValue) 
            {
                // Runs before any write so the values read back are the ones present before this
                // event.
                SavePreviousShaderValues();

                for (int i = 0; i < currentSpecialEventShaderAdjustments.Value.materialAdjustments.Length; i++) 
                {
                    if (seasonalEventShadersToggled || !currentSpecialEventShaderAdjustments.Value.materialAdjustments[i].controlByUserSettings) 
                    {
                        switch (currentSpecialEventShaderAdjustments.Value.materialAdjustments[i].shaderAdjustmentType) 
                        {
                            case ShaderAdjustmentType.Int:
                                currentSpecialEventShaderAdjustments.Value.materialAdjustments[i].sharedMaterial.
                                    SetInt(currentSpecialEventShaderAdjustments.Value.materialAdjustments[i].shaderVariableName, currentSpecialEventShaderAdjustments.Value.materialAdjustments[i].shaderIntValue);
                                break;
                            case ShaderAdjustmentType.Float:
                                currentSpecialEventShaderAdjustments.Value.materialAdjustments[i].sharedMaterial.
                                    SetFloat(currentSpecialEventShaderAdjustments.Value.materialAdjustments[i].shaderVariableName, currentSpecialEventShaderAdjustments.Value.materialAdjustments[i].shaderFloatValue);
                                break;
                            case ShaderAdjustmentType.Color:
                                currentSpecialEventShaderAdjustments.Value.materialAdjustments[i].sharedMaterial.
                                    SetColor(currentSpecialEventShaderAdjustments.Value.materialAdjustments[i].shaderVariableName, currentSpecialEventShaderAdjustments.Value.materialAdjustments[i].shaderColorValue);
                                break;
                        }

                    }
                }

            }
        }

        /// <summary>
        /// Records only entries marked controlByUserSettings, reading each property's current value
        /// from its material by the stored type. Entries not marked are never recorded, so a reset
        /// leaves their event values in place.
        /// </summary>
        void SavePreviousShaderValues() 
        {
            if (!savedPrevValues) 
            {
                for (int i = 0; i < currentSpecialEventShaderAdjustments.Value.materialAdjustments.Length; i++)
                {
                    if (currentSpecialEventShaderAdjustments.Value.materialAdjustments[i].controlByUserSettings)
                    {
                        MaterialAdjustments prevAdjustments = new MaterialAdjustments()
                        {
                            sharedMaterial = currentSpecialEventShaderAdjustments.Value.materialAdjustments[i].sharedMaterial,
                            shaderVariableName = currentSpecialEventShaderAdjustments.Value.materialAdjustments[i].shaderVariableName,
                            shaderAdjustmentType = currentSpecialEventShaderAdjustments.Value.materialAdjustments[i].shaderAdjustmentType,
                            controlByUserSettings = currentSpecialEventShaderAdjustments.Value.materialAdjustments[i].controlByUserSettings
                        };

                        switch (currentSpecialEventShaderAdjustments.Value.materialAdjustments[i].shaderAdjustmentType)
                        {
                            case ShaderAdjustmentType.Int:
                                prevAdjustments.shaderIntValue = currentSpecialEventShaderAdjustments.Value.materialAdjustments[i].sharedMaterial.
                                    GetInt(currentSpecialEventShaderAdjustments.Value.materialAdjustments[i].shaderVariableName);
                                break;
                            case ShaderAdjustmentType.Float:
                                prevAdjustments.shaderFloatValue = currentSpecialEventShaderAdjustments.Value.materialAdjustments[i].sharedMaterial.
                                    GetFloat(currentSpecialEventShaderAdjustments.Value.materialAdjustments[i].shaderVariableName);
                                break;
                            case ShaderAdjustmentType.Color:
                                prevAdjustments.shaderColorValue = currentSpecialEventShaderAdjustments.Value.materialAdjustments[i].sharedMaterial.
                                    GetColor(currentSpecialEventShaderAdjustments.Value.materialAdjustments[i].shaderVariableName);
                                break;

                        }
                        prevMaterialAdjustments.Add(prevAdjustments);
                    }

                }
                savedPrevValues = true;
                
            }

        }

        /// <summary>
        /// Does nothing unless values were saved. Otherwise it writes each recorded value back to
        /// its material, then empties the list and clears the flag so the next application can
        /// record afresh.
        /// </summary>
        void ResetMaterialAdjustments(bool forceResetAll = false) 
        {
            if (savedPrevValues) 
            {
                for (int i = 0; i < prevMaterialAdjustments.Count; i++)
                {
                    if (forceResetAll || prevMaterialAdjustments[i].controlByUserSettings)
                    {
                        switch (prevMaterialAdjustments[i].shaderAdjustmentType)
                        {
                            case ShaderAdjustmentType.Int:
                                prevMaterialAdjustments[i].sharedMaterial.
                                    SetInt(prevMaterialAdjustments[i].shaderVariableName, prevMaterialAdjustments[i].shaderIntValue);
                                break;
                            case ShaderAdjustmentType.Float:
                                prevMaterialAdjustments[i].sharedMaterial.
                                    SetFloat(prevMaterialAdjustments[i].shaderVariableName, prevMaterialAdjustments[i].shaderFloatValue);
                                break;
                            case ShaderAdjustmentType.Color:
                                prevMaterialAdjustments[i].sharedMaterial.
                                    SetColor(prevMaterialAdjustments[i].shaderVariableName, prevMaterialAdjustments[i].shaderColorValue);
                                break;
                        }
                    }
                }
                // Clearing here, together with the flag, keeps the list from growing with
                // duplicates across event changes.
                prevMaterialAdjustments.Clear();
                savedPrevValues = false;

            }
        }


    }
}
