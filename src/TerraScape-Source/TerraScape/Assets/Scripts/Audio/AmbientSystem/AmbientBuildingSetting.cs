/*
 * Groups building ambience so that one looping AudioSource serves every nearby hex cell holding
 * the same building sound. AmbientBuildingSetting pairs a clip with its volume.
 * BuildingAmbientPlayer keeps a list of SampleData entries, each a cell plus whether it counts a
 * normal or a merged building. It places its shared source at the average position of those cells.
 * CleanSampleData drops cells whose building is gone or which left the system's sampled area,
 * moves the source if the list changed, and flags the player as empty when no cells remain;
 * Despawn then fades the source out.
 */
using TerraScape.Configs;
using TerraScape.Map;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace TerraScape.Audio
{
    [Serializable]
    public class AmbientBuildingSetting
    {
        public AmbientBuildingSetting(AudioClip audioClip, float volume, int hashCode, AmbientBuildingSettingsType ambientBuildingSettingsType)
        {
            // The clip is a precondition: its name is read here, so a null clip throws.
            name = audioClip.name;
            this.audioClip = audioClip;
            this.volume = volume;
        }

        public AudioClip audioClip;
        public string name = string.Empty;
        public float volume = 1.0f;
    }

    [Serializable]
    public class BuildingAmbientPlayer
    {
        /// <summary>
        /// A plain struct, so List.Remove and the search loops below compare entries by value,
        /// meaning the same cell and the same settings type.
        /// </summary>
        public struct SampleData
        {
            public SampleData(HexCell hexCell, AmbientBuildingSettingsType ambientBuildingSettingsType)
            {
                this.hexCell = hexCell;
                ambientBuildingSettings = ambientBuildingSettingsType;
            }

            public HexCell hexCell;
            public AmbientBuildingSettingsType ambientBuildingSettings;
        }

        public AmbientBuildingSetting buildingSetting;
        public AudioSource audioSource;
        private List<SampleData> sampleDatas = new List<SampleData>();
        public bool IsEmpty { get; private set; }

        public BuildingAmbientPlayer(AmbientBuildingSetting buildingSetting, HexCell hexCell, AmbientBuildingSettingsType ambientBuildingSettingsType, AudioSource audioSource)
        {
            this.buildingSetting = buildingSetting;
            this.audioSource = audioSource;
            AddSampler(hexCell, ambientBuildingSettingsType);
            // Playback starts at once, but AddSampler does not move the source, so it sits where
            // it was created until UpdateAudioSourcePosition runs.
            this.audioSource.Play();
        }

        public void Despawn(float fadeOutTime)
        {
            AudioSystem.FadeOut(audioSource, fadeOutTime, true);
        }

        public void UpdateAudioSourcePosition()
        {
            // With no cells there is nothing to average, and dividing by zero would give an
            // invalid position, so the source stays put.
            if (sampleDatas == null || sampleDatas.Count == 0)
            {
                return;
            }
            Vector3 pos = Vector3.zero;
            for (int i = 0; i < sampleDatas.Count; i++)
            {
                pos += sampleDatas[i].hexCell.WorldPosition;
            }
            // The centroid of all sampled cells, for example cells at x = 0 and x = 4 put the
            // source at x = 2.
            audioSource.transform.position = pos / sampleDatas.Count;
        }

        public void AddSampler(HexCell hexCell, AmbientBuildingSettingsType ambientBuildingSettingsType)
        {
            // No duplicate check is made here; HasSampleData or TryGetSampleData can be used to
            // test first.
            sampleDatas.Add(new SampleData(hexCell, ambientBuildingSettingsType));
        }

        public void RemoveHexCell(SampleData sampleData)
        {
            // Removes only the first entry equal to the given one.
            sampleDatas.Remove(sampleData);
        }

        public bool TryGetSampleData(HexCell hexCell, out SampleData sampleData)
        {
            // When no entry matches, the out value is a default SampleData with a null cell.
            sampleData = new SampleData();
            for (int i = 0; i < sampleDatas.Count; i++)
            {
                if (sampleDatas[i].hexCell == hexCell)
                {
                    sampleData = sampleDatas[i];
                    return true;
                }
            }
            return false;
        }
        public bool HasSampleData(HexCell hexCell)
        {
            for (int i = 0; i < sampleDatas.Count; i++)
            {
                if (sampleDatas[i].hexCell == hexCell)
                {
                    return true;
                }
            }
            return false;
        }

        public void CleanSampleData(AmbientAudioSystem ambientAudioSystem)
        {
            var buidlingsCount = sampleDatas.Count;
            // Walks backwards so that removing an entry does not shift the next one to be checked
            // into an index already passed.
            for (int i = sampleDatas.Count - 1; i >= 0; i--)
            {
                if (!IsValidCell(sampleDatas[i]) || !ambientAudioSystem.IsOnSampledArea(sampleDatas[i].hexCell))
                {
                    RemoveHexCell(sampleDatas[i]);
                }
            }

            // Moves the source only when at least one cell was dropped.
            if(buidlingsCount != sampleDatas.Count)
            {
                UpdateAudioSourcePosition();
            }

            if(sampleDatas.Count == 0)
            {
                // IsEmpty is only ever set here, and nothing in this class sets it back to false.
                IsEmpty = true;
            }
        }

        private bool IsValidCell(SampleData sampleData)
        {
            // A Building entry stays valid while the cell has any BuildingType, and a
            // MergedBuilding entry while it has any MergedBuildingType. Every other combination is
            // invalid.
            if (sampleData.ambientBuildingSettings == AmbientBuildingSettingsType.Building && sampleData.hexCell.BuildingType != BuildingType.None)
            {
                return true;
            }
            else if (sampleData.ambientBuildingSettings == AmbientBuildingSettingsType.MergedBuilding && sampleData.hexCell.MergedBuildingType != MergedBuildingType.None)
            {
                return true;
            }

            return false;
        }
    }
}
