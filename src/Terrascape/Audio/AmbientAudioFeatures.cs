/*
 * Drives per-frame ambient sound for the hex map through five AmbientFeature subclasses. Each one
 * gets the shared AmbientAudioSystem in Initialize and builds its lookup tables from the
 * configuration there, so Initialize must run before OnUpdate. On each OnUpdate a feature either
 * stops its sounds, when it is disabled or not playing, or matches its live audio sources against
 * the system's sampled cells or centre cell. Buildings and hex features merge every sampled cell
 * that shares a setting into one source. Transitions keep one source per setting, each river gets
 * one source that follows the listener, and each waterfall gets a fixed source that switches on
 * and off by range. Rivers and waterfalls scan the whole grid once, at Initialize.
 */
using MyBox;
using System;
using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Map;
using UnityEngine;

namespace TerraScape.Audio
{
    /// <summary>
    /// Plays looping ambience for sampled cells that hold a building or merged building. It also
    /// switches each placed building's animation sound on for current cells and off for cells that
    /// were only in the previous sample.
    /// </summary>
    [Serializable]
    public class AmbientFeatureBuildings : AmbientFeature
    {
        /// <summary>
        /// Passed to CreateAudioSource when a building player is first created.
        /// </summary>
        [SerializeField] private float fadeInTime;
        [SerializeField] private float fadeOutTime = 1;
        /// <summary>
        /// Delay handed to SetAnimationSfxState when a previous cell's animation sound is turned
        /// off.
        /// </summary>
        [SerializeField] private float stopDelay = 0.05f;
        [SerializeField][Tooltip("True means sounds are always played with the animation. False means they are only played while the area is sampled.")] 
        private bool alwaysPlayAnimationAudio;

        /// <summary>
        /// Maps a key built from the type's hash code plus the settings-type value to its setting.
        /// Keys whose configs share an AudioClip point at the same setting object, so they also
        /// share one player.
        /// </summary>
        private Dictionary<int, AmbientBuildingSetting> buildingSettings = new();
        /// <summary>
        /// Holds at most one player per distinct setting object, because StartSound reuses an
        /// existing player before it creates a new one.
        /// </summary>
        private List<BuildingAmbientPlayer> currentBuildingCells = new();

        public override void Initialize(AmbientAudioSystem ambientAudioSystem)
        {
            // The system must be stored before the settings are built, because later updates read
            // it for cells and cleanup.
            featureType = FeatureType.Buildings;
            this.ambientAudioSystem = ambientAudioSystem;
            InitializeBuildings();
            InitializeMergedBuildings();
        }

        private void InitializeBuildings()
        {
            // Only buildings with an AmbientClip get an entry. Cells of any other building type
            // find no setting and stay silent.
            Building[] buildings = Configurations._configs.buildings.GetAllBuildings();
            for (int i = 0; i < buildings.Length; i++)
            {
                if (buildings[i].AmbientClip != null)
                {
                    AddSetting(buildings[i].AmbientClip, buildings[i].AmbientVolume, buildings[i].BuildingType.GetHashCode(),
                        AmbientBuildingSettingsType.Building);
                }
            }
        }

        private void InitializeMergedBuildings()
        {
            List<MergedBuilding> mergedBuildings = Configurations._configs.mergedBuildings.GetAllMergedBuildings();
            for (int i = 0; i < mergedBuildings.Count; i++)
            {
                if (mergedBuildings[i].AmbientClip != null)
                {
                    AddSetting(mergedBuildings[i].AmbientClip, mergedBuildings[i].AmbientVolume, mergedBuildings[i].MergedBuildingType.GetHashCode(),
                        AmbientBuildingSettingsType.MergedBuilding);
                }
            }
        }

        /// <summary>
        /// Dictionary.Add throws if two configs produce the same key. When a setting already uses
        /// this clip, the new key reuses it, so the first config's volume wins over this one.
        /// </summary>
        private void AddSetting(AudioClip audioClip, float volume, int hashCode, AmbientBuildingSettingsType ambientBuildingSettingsType)
        {
            AmbientBuildingSetting sameFile = GetSettingByAudioClip(audioClip);
            if (sameFile != null)
            {
                buildingSettings.Add(hashCode + (int)ambientBuildingSettingsType, sameFile);
                return;
            }
            buildingSettings.Add(hashCode + (int)ambientBuildingSettingsType, new AmbientBuildingSetting(audioClip, volume, hashCode, ambientBuildingSettingsType));
        }

        /// <summary>
        /// While disabled, StopAllSounds runs only if players remain, because it empties the list
        /// and later frames skip it. When enabled, the disable pass runs before BuildingUpdate, so
        /// a cell in both the previous and current lists ends with its animation sound on.
        /// </summary>
        public override void OnUpdate()
        {
            if (!Enabled || !IsPlaying)
            {
                if (currentBuildingCells.Count > 0)
                {
                    StopAllSounds();
                }
                return;
            }
            AnimatedBuildingDisableUpdate();
            BuildingUpdate();
        }

        /// <summary>
        /// Null cells are skipped here, because StartSound and ValidCell read the cell without a
        /// null check. ClearCurrentBuildingCells runs last so that players whose cells all left the
        /// sample fade out in the same frame.
        /// </summary>
        private void BuildingUpdate()
        {
            List<HexCell> currentCells = ambientAudioSystem.CurrentCells;
            for (int i = 0; i < currentCells.Count; i++)
            {
                if (currentCells[i] != null)
                {
                    if (currentCells[i].placedBuilding != null)
                    {
                        currentCells[i].placedBuilding.SetAnimationSfxState(true, 0);
                    }
                    StartSound(currentCells[i]);
                }
            }
            ClearCurrentBuildingCells();
        }

        /// <summary>
        /// With alwaysPlayAnimationAudio set, animation sounds are never turned off here, so they
        /// keep playing after the cell leaves the sample.
        /// </summary>
        private void AnimatedBuildingDisableUpdate()
        {
            if (alwaysPlayAnimationAudio)
                return;

            List<HexCell> previousCells = ambientAudioSystem.PreviousCells;
            for (int i = 0; i < previousCells.Count; i++)
            {
                AnimatedBuildingState(previousCells[i], false, stopDelay);
            }
        }

        /// <summary>
        /// Does nothing for a null cell or for a cell with no placed building, so callers can pass
        /// sampled entries without checking them.
        /// </summary>
        private void AnimatedBuildingState(HexCell hexCell, bool state, float stopDelay = 0)
        {
            if (hexCell != null)
            {
                if (hexCell.placedBuilding != null)
                {
                    hexCell.placedBuilding.SetAnimationSfxState(state, stopDelay);
                }
            }
        }

        /// <summary>
        /// When a player already exists for the setting, the cell joins it as another sampler and
        /// the source is moved again, so nearby buildings of one kind make one sound. Only the
        /// first cell of a setting creates a source, and its range comes from the building config's
        /// AnimationAudioDistance.
        /// </summary>
        public override void StartSound(HexCell hexCell)
        {
            if (!ValidCell(hexCell) || !TryGetSettingByHexCell(hexCell, out AmbientBuildingSetting buildingSetting))
            {
                return;
            }
            if (TryGetCurrentAmbientInstance(buildingSetting, out BuildingAmbientPlayer buildingInstance))
            {
                if (!buildingInstance.HasSampleData(hexCell))
                {
                    buildingInstance.AddSampler(hexCell, GetAmbientBuildingSettingsType(hexCell));
                    buildingInstance.UpdateAudioSourcePosition();
                }
                return;
            }

            AudioSource audioSource = CreateAudioSource(hexCell, buildingSetting.audioClip, buildingSetting.volume, fadeInTime);
            audioSource.maxDistance = Configurations._configs.buildings.AnimationAudioDistance;
            BuildingAmbientPlayer buildingAmbientPlayer = new BuildingAmbientPlayer(buildingSetting, hexCell, GetAmbientBuildingSettingsType(hexCell),
                audioSource);
            currentBuildingCells.Add(buildingAmbientPlayer);
        }

        /// <summary>
        /// A building type takes precedence over a merged building type. A cell with neither
        /// returns None, though ValidCell already keeps such cells out of StartSound.
        /// </summary>
        private AmbientBuildingSettingsType GetAmbientBuildingSettingsType(HexCell hexCell)
        {
            if (hexCell.BuildingType != BuildingType.None)
                return AmbientBuildingSettingsType.Building;
            else if (hexCell.MergedBuildingType != MergedBuildingType.None)
                return AmbientBuildingSettingsType.MergedBuilding;
            return AmbientBuildingSettingsType.None;
        }

        /// <summary>
        /// Walks backwards so that RemoveAt does not shift entries that have not been visited yet.
        /// A player is despawned only after CleanSampleData has left it with no samplers.
        /// </summary>
        private void ClearCurrentBuildingCells()
        {
            for (int i = currentBuildingCells.Count - 1; i >= 0; i--)
            {
                currentBuildingCells[i].CleanSampleData(ambientAudioSystem);
                if (currentBuildingCells[i].IsEmpty)
                {
                    currentBuildingCells[i].Despawn(fadeOutTime);
                    currentBuildingCells.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Turns off the animation sound of current cells immediately, with no stop delay. It then
        /// despawns every player and empties the list, so the next enabled frame starts from
        /// nothing.
        /// </summary>
        public override void StopAllSounds()
        {
            List<HexCell> currentCells = ambientAudioSystem.CurrentCells;
            for (int i = 0; i < currentCells.Count; i++)
            {
                AnimatedBuildingState(currentCells[i], false, 0);
            }
            for (int i = 0; i < currentBuildingCells.Count; i++)
            {
                currentBuildingCells[i].Despawn(fadeInTime);
            }
            currentBuildingCells.Clear();
        }

        /// <summary>
        /// A cell counts as valid when it has a building type, a merged building type, or both.
        /// </summary>
        private bool ValidCell(HexCell hexCell)
        {
            if (hexCell.BuildingType == BuildingType.None && hexCell.MergedBuildingType == MergedBuildingType.None)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds the lookup key as building hash plus 1000, plus merged hash plus 2000 when
        /// present. For example, a building hash of 3 with no merged type gives 1003. A cell with
        /// both types uses the sum of both terms.
        /// </summary>
        private bool TryGetSettingByHexCell(HexCell hexCell, out AmbientBuildingSetting ambientBuildingSetting)
        {
            int level = (hexCell.BuildingType != BuildingType.None) ? hexCell.BuildingType.GetHashCode() + 1000 : 0;
            level += (hexCell.MergedBuildingType != MergedBuildingType.None) ? hexCell.MergedBuildingType.GetHashCode() + 2000 : 0;
            return buildingSettings.TryGetValue(level, out ambientBuildingSetting);
        }

        /// <summary>
        /// A linear scan over the settings that returns the first setting whose clip is the same
        /// clip, or null when there is none.
        /// </summary>
        private AmbientBuildingSetting GetSettingByAudioClip(AudioClip audioClip)
        {
            foreach (KeyValuePair<int, AmbientBuildingSetting> setting in buildingSettings)
            {
                if (setting.Value.audioClip == audioClip)
                {
                    return setting.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Matches players by setting reference, so keys that share a setting object resolve to the
        /// same player.
        /// </summary>
        private bool TryGetCurrentAmbientInstance(AmbientBuildingSetting buildingSetting, out BuildingAmbientPlayer buildingInstance)
        {
            buildingInstance = null;
            for (int i = 0; i < currentBuildingCells.Count; i++)
            {
                if (currentBuildingCells[i].buildingSetting == buildingSetting)
                {
                    buildingInstance = currentBuildingCells[i];
                    return true;
                }
            }
            return false;
        }

    }

    /// <summary>
    /// Gives each river one looping source, placed at the river cell closest to the centre cell,
    /// and moves that source as the centre moves.
    /// </summary>
    public class AmbientFeatureRiver : AmbientFeature
    {
        [SerializeField] private float fadeInTime = 1;
        [SerializeField] private float fadeOutTime = 1;
        /// <summary>
        /// Passed through GetSampleDistance before it is used as the search radius.
        /// </summary>
        [SerializeField] private float maxSampleDistance = 18;

        /// <summary>
        /// One river chain, built from its cells and an optional live audio instance.
        /// </summary>
        [Serializable]
        private class AmbientRiver
        {
            public List<HexCell> cells = new();
            public AmbientAudioInstance ambienceInstance;

            /// <summary>
            /// Returns the nearest cell within the given distance, or null. With distance 18 and
            /// cells 5 and 12 away, it returns the 5 one. The starting value of 1000 also rules out
            /// any cell 1000 or more away.
            /// </summary>
            public HexCell GetClosestCell(HexCell center, float distance)
            {
                int index = -1;
                float closestDistance = 1000;
                for (int i = 0; i < cells.Count; i++)
                {
                    float d = Vector3.Distance(center.WorldPosition, cells[i].WorldPosition);

                    if (d <= distance)
                    {
                        if (d < closestDistance)
                        {
                            closestDistance = d;
                            index = i;
                        }
                    }
                }
                if (index == -1)
                {
                    return null;
                }
                return cells[index];
            }

            public void CreateAmbientInstance(AudioSource audioSource)
            {
                ambienceInstance = new AmbientAudioInstance(audioSource);
            }

            /// <summary>
            /// The caller must only use this while ambienceInstance is set, because the instance's
            /// source is read without a check.
            /// </summary>
            public void UpdateAudioPosition(HexCell hexCell)
            {
                ambienceInstance.audioSource.transform.position = hexCell.WorldPosition;
            }

            /// <summary>
            /// Safe to call repeatedly, because the instance is cleared after it is despawned. A
            /// later frame can then create a new one.
            /// </summary>
            public void StopAmbient(float fadeOutTime)
            {
                if (ambienceInstance != null)
                {
                    ambienceInstance.Despawn(fadeOutTime);
                    ambienceInstance = null;
                }
            }
        }

        private MapTransition riverSettings;
        private List<AmbientRiver> rivers = new();

        public override void Initialize(AmbientAudioSystem ambientAudioSystem)
        {
            this.ambientAudioSystem = ambientAudioSystem;
            this.featureType = FeatureType.River;
            // All rivers share the RiverBank transition's clip and volume.
            riverSettings = Configurations._configs.mapTransitions.GetCellTransitionByType(HexCellTransition.RiverBank);
            SetRivers();
        }

        /// <summary>
        /// Scans every grid cell once. For each river cell not yet assigned, it starts a new chain,
        /// then follows incoming links upstream and outgoing links downstream from that cell. The
        /// temp list records assigned cells, so later cells of the same river are skipped instead
        /// of starting duplicate chains.
        /// </summary>
        private void SetRivers()
        {
            HexCell[] cells = Game.currentGame.hexGrid.cells;
            List<HexCell> temp = new();

            for (int i = 0; i < cells.Length; i++)
            {
                if (cells[i].HasRiver && !temp.Contains(cells[i]))
                {
                    AmbientRiver ambientRiver = new AmbientRiver();
                    ambientRiver.cells.Add(cells[i]);
                    temp.Add(cells[i]);
                    rivers.Add(ambientRiver);
                    if (cells[i].HasIncomingRiver)
                    {
                        GetAllRiverCellsInDirection(cells[i], ref ambientRiver.cells, ref temp, false);
                    }
                    if (cells[i].HasOutgoingRiver)
                    {
                        GetAllRiverCellsInDirection(cells[i], ref ambientRiver.cells, ref temp, true);
                    }
                }
            }
        }

        /// <summary>
        /// Recursively appends the neighbour in the chosen direction and continues from there. It
        /// stops at the first cell that has no further link in that direction, so each call follows
        /// one direction only.
        /// </summary>
        private void GetAllRiverCellsInDirection(HexCell riverCell, ref List<HexCell> river, ref List<HexCell> temp, bool outgoing)
        {
            bool valid = false;
            HexCell neighbor = null;
            if (outgoing)
            {
                if (riverCell.HasOutgoingRiver)
                {
                    neighbor = riverCell.GetNeighbor(riverCell.OutgoingRiver);
                    valid = true;
                }
            }
            else
            {
                if (riverCell.HasIncomingRiver)
                {
                    neighbor = riverCell.GetNeighbor(riverCell.IncomingRiver);
                    valid = true;
                }
            }
            if (valid)
            {
                river.Add(neighbor);
                temp.Add(neighbor);
                GetAllRiverCellsInDirection(neighbor, ref river, ref temp, outgoing);
            }
        }

        /// <summary>
        /// StopAllSounds runs on every disabled frame while rivers exist. StopAmbient's null check
        /// makes the repeats harmless.
        /// </summary>
        public override void OnUpdate()
        {
            if (!Enabled || !IsPlaying)
            {
                if (rivers.Count > 0)
                {
                    StopAllSounds();
                }
                return;
            }
            UpdateRivers();
        }

        /// <summary>
        /// When a river is in range, it creates its source on first contact and otherwise moves the
        /// existing one to the current closest cell. Out of range, the source fades out, so each
        /// river has at most one source at a time.
        /// </summary>
        private void UpdateRivers()
        {
            HexCell center = ambientAudioSystem.GetCurrentCenterCell;

            for (int i = 0; i < rivers.Count; i++)
            {
                AmbientRiver river = rivers[i];
                HexCell closestCell = river.GetClosestCell(center, GetSampleDistance(maxSampleDistance));
                if (closestCell != null)
                {
                    if (river.ambienceInstance == null)
                    {
                        AudioSource audioSource = CreateAudioSource(closestCell, riverSettings.AmbientClip, riverSettings.Volume, fadeInTime);
                        river.CreateAmbientInstance(audioSource);
                    }
                    else
                    {
                        river.UpdateAudioPosition(closestCell);
                    }
                }
                else
                {
                    river.StopAmbient(fadeOutTime);
                }
            }
        }

        /// <summary>
        /// Left empty because river sound is driven by distance in UpdateRivers, not by individual
        /// sampled cells.
        /// </summary>
        public override void StartSound(HexCell hexCell)
        {

        }

        public override void StopAllSounds()
        {
            for (int i = 0; i < rivers.Count; i++)
            {
                rivers[i].StopAmbient(fadeOutTime);
            }
        }

        /// <summary>
        /// Draws a sphere of radius 1 on every river cell only in the system's debug mode, with a
        /// fresh random colour per river on each draw. It puts back the previous Gizmos colour
        /// afterwards.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            if (ambientAudioSystem != null && ambientAudioSystem.DebugMode)
            {
                Color tempColor = Gizmos.color;
                for (int i = 0; i < rivers.Count; i++)
                {
                    Gizmos.color = UnityEngine.Random.ColorHSV();
                    for (int j = 0; j < rivers[i].cells.Count; j++)
                    {
                        Gizmos.DrawSphere(rivers[i].cells[j].WorldPosition, 1);
                    }
                }
                Gizmos.color = tempColor;
            }
        }

    }

    /// <summary>
    /// Plays a looping sound for each map transition type found among the current cells, with at
    /// most one source per transition setting at a time.
    /// </summary>
    [Serializable]
    public class AmbientFeatureTransitions : AmbientFeature
    {
        [SerializeField] private float transitionFadeInTime = 0.5f;
        [SerializeField] private float transitionFadeOutTime = 1;

        private List<TransitionInstance> currentTransitions = new List<TransitionInstance>();
        private List<AmbientTransitionSetting> settings = new List<AmbientTransitionSetting>();

        /// <summary>
        /// Only transitions with an AmbientClip become settings. Their list order matters, because
        /// GetTransitionSetting returns the first match.
        /// </summary>
        public override void Initialize(AmbientAudioSystem ambientAudioSystem)
        {
            featureType = FeatureType.Transitions;
            this.ambientAudioSystem = ambientAudioSystem;
            List<MapTransition> mapTransitionSettings = Configurations._configs.mapTransitions.GetAllMapTransitions();
            for (int i = 0; i < mapTransitionSettings.Count; i++)
            {
                if (mapTransitionSettings[i].AmbientClip != null)
                {
                    settings.Add(new AmbientTransitionSetting(mapTransitionSettings[i]));
                }
            }
        }

        /// <summary>
        /// Starts sounds for current cells that do not already own an instance, then despawns
        /// instances whose owning cell left the current cells.
        /// </summary>
        public override void OnUpdate()
        {
            if (!Enabled || !IsPlaying)
            {
                if (currentTransitions.Count > 0)
                {
                    StopAllSounds();
                }
                return;
            }
            foreach (HexCell hexCell in ambientAudioSystem.CurrentCells)
            {
                if (hexCell != null && !HasTransitionCell(hexCell))
                {
                    StartSound(hexCell);
                }
            }
            ClearCurrentTransitionCells();
        }

        /// <summary>
        /// If another cell already plays this setting, nothing is added, and the existing source
        /// stays at that first cell's position. The source is looped, given linear rolloff,
        /// started, and then faded in.
        /// </summary>
        public override void StartSound(HexCell hexCell)
        {
            AmbientTransitionSetting transitionSetting = GetTransitionSetting(hexCell);
            if (transitionSetting != null)
            {
                if (!HasTransitionSettings(transitionSetting))
                {
                    AudioSource audioSource = AudioSystem.Spawn3DSource(hexCell.WorldPosition, transitionSetting.audioClip, transitionSetting.volume, false);
                    audioSource.loop = true;
                    audioSource.rolloffMode = AudioRolloffMode.Linear;
                    audioSource.Play();
                    AudioSystem.FadeIn(audioSource, transitionFadeInTime);
                    currentTransitions.Add(new TransitionInstance(transitionSetting, hexCell, audioSource));
                }
            }
        }

        /// <summary>
        /// Despawns every instance with the fade-out time and empties the list. The disabled-frame
        /// check in OnUpdate therefore skips later calls.
        /// </summary>
        public override void StopAllSounds()
        {
            currentTransitions.ForEach(x => x.Despawn(transitionFadeOutTime));
            currentTransitions.Clear();
        }

        /// <summary>
        /// Walks backwards because of RemoveAt. Once the owning cell leaves, its sound stops, and
        /// another current cell with the same setting starts its own source next frame.
        /// </summary>
        private void ClearCurrentTransitionCells()
        {
            for (int i = currentTransitions.Count - 1; i >= 0; i--)
            {
                if (!ambientAudioSystem.CurrentCells.Contains(currentTransitions[i].hexCell))
                {
                    currentTransitions[i].Despawn(transitionFadeOutTime);
                    currentTransitions.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// A river cell can only resolve to the RiverBank setting and returns null if none exists.
        /// Any other cell gets the first setting whose IsTransitionType accepts its
        /// TransitionTypes.
        /// </summary>
        private AmbientTransitionSetting GetTransitionSetting(HexCell hexCell)
        {
            for (int h = 0; h < settings.Count; h++)
            {
                if (hexCell.HasRiver)
                {
                    if (settings[h].transitionType == HexCellTransition.RiverBank)
                    {
                        return settings[h];
                    }
                }
                else if (settings[h].IsTransitionType(hexCell.TransitionTypes))
                {
                    return settings[h];
                }
            }
            return null;
        }

        private bool HasTransitionCell(HexCell hexCell)
        {
            for (int i = 0; i < currentTransitions.Count; i++)
            {
                if (currentTransitions[i].hexCell == hexCell)
                {
                    return true;
                }
            }
            return false;
        }

        private bool HasTransitionSettings(AmbientTransitionSetting transitionSetting)
        {
            for (int i = 0; i < currentTransitions.Count; i++)
            {
                if (currentTransitions[i].transitionSetting == transitionSetting)
                {
                    return true;
                }
            }
            return false;
        }

    }

    /// <summary>
    /// Gives each waterfall cell its own fixed looping source, which starts when the cell comes
    /// within range of the centre cell and fades out when it leaves.
    /// </summary>
    public class AmbientFeatureWaterfall : AmbientFeature
    {

        [Serializable]
        private class AmbientWaterfall
        {
            public HexCell hexCell;
            public AudioClip audioClip;
            public float volume = 1;
            public AmbientAudioInstance ambienceInstance;

            /// <summary>
            /// A parameterless constructor that leaves the cell and clip unset and the volume at 1.
            /// </summary>
            public AmbientWaterfall()
            {

            }

            public AmbientWaterfall(HexCell hexCell, AudioClip audioClip, float volume)
            {
                this.hexCell = hexCell;
                this.audioClip = audioClip;
                this.volume = volume;
            }

            public void CreateAmbientInstance(AudioSource audioSource)
            {
                ambienceInstance = new AmbientAudioInstance(audioSource);
            }

            public void StopAmbient(float fadeOutTime)
            {
                if (ambienceInstance != null)
                {
                    ambienceInstance.Despawn(fadeOutTime);
                    ambienceInstance = null;
                }
            }
        }


        [SerializeField] private float fadeInTime = 1;
        [SerializeField] private float fadeOutTime = 1;
        /// <summary>
        /// Passed unchanged to InRange as the distance from the centre cell.
        /// </summary>
        [SerializeField] private float baseSampleDistance = 18;

        private List<AmbientWaterfall> waterfalls = new List<AmbientWaterfall>();

        public override void Initialize(AmbientAudioSystem ambientAudioSystem)
        {
            featureType = FeatureType.Waterfall;
            this.ambientAudioSystem = ambientAudioSystem;
            SetWaterfalls();
        }

        /// <summary>
        /// Scans every grid cell once and takes the first big or small waterfall transition found
        /// on it. The break means a cell with both gets only one entry. The clip and volume come
        /// from the first config entry whose Transition matches.
        /// </summary>
        private void SetWaterfalls()
        {
            List<MapTransition> mapTransitions = Configurations._configs.mapTransitions.GetAllMapTransitions();
            HexCellTransition bigWaterfall = HexCellTransition.BigWaterfall;
            HexCellTransition smallWaterfall = HexCellTransition.SmallWaterfall;

            HexCell[] cells = Game.currentGame.hexGrid.cells;
            for (int i = 0; i < cells.Length; i++)
            {
                for (int j = 0; j < cells[i].TransitionTypes.Length; j++)
                {
                    if (cells[i].TransitionTypes[j] == bigWaterfall)
                    {
                        MapTransition waterfall = mapTransitions.Find(x => x.Transition == bigWaterfall);
                        waterfalls.Add(new AmbientWaterfall(cells[i], waterfall.AmbientClip, waterfall.Volume));
                        break;
                    }
                    else if (cells[i].TransitionTypes[j] == smallWaterfall)
                    {
                        MapTransition waterfall = mapTransitions.Find(x => x.Transition == smallWaterfall);
                        waterfalls.Add(new AmbientWaterfall(cells[i], waterfall.AmbientClip, waterfall.Volume));
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Repeated StopAllSounds calls while disabled are no-ops, because StopAmbient clears each
        /// instance.
        /// </summary>
        public override void OnUpdate()
        {
            if (!Enabled || !IsPlaying)
            {
                if (waterfalls.Count > 0)
                {
                    StopAllSounds();
                }
                return;
            }
            UpdateWaterfalls();
        }

        /// <summary>
        /// Acts only when a waterfall's range state differs from whether it has an instance, so a
        /// source is created once on entry and despawned once on exit.
        /// </summary>
        private void UpdateWaterfalls()
        {
            HexCell center = ambientAudioSystem.GetCurrentCenterCell;
            for (int i = 0; i < waterfalls.Count; i++)
            {
                bool inRange = InRange(center, waterfalls[i].hexCell, baseSampleDistance);
                if (inRange && waterfalls[i].ambienceInstance == null)
                {
                    waterfalls[i].CreateAmbientInstance(CreateAudioSource(waterfalls[i].hexCell, waterfalls[i].audioClip, waterfalls[i].volume, fadeInTime));
                }
                else if (!inRange && waterfalls[i].ambienceInstance != null)
                {
                    waterfalls[i].StopAmbient(fadeOutTime);
                }
            }
        }

        /// <summary>
        /// Left empty because waterfalls are switched by range in UpdateWaterfalls.
        /// </summary>
        public override void StartSound(HexCell hexCell)
        {

        }

        public override void StopAllSounds()
        {
            for (int i = 0; i < waterfalls.Count; i++)
            {
                waterfalls[i].StopAmbient(fadeOutTime);
            }
        }
    }

    /// <summary>
    /// Plays one looping sound per map feature type. All sampled cells of that type feed a single
    /// source placed at their average position.
    /// </summary>
    public class AmbientHexFeature : AmbientFeature
    {
        [SerializeField] private float fadeTime = 2;

        /// <summary>
        /// Owns the source for one feature type and the sampled cells that currently show that
        /// feature or blocker.
        /// </summary>
        private class AmbientHexFeaturePlayer
        {
            private HexCellFeature type;
            private AudioClip audioClip;
            private AmbientAudioSystem ambientAudioSystem;

            private AudioSource source;
            private float volume = 1;
            private float fadeTime = 1;
            private List<HexCell> cells = new List<HexCell>();

            public AmbientHexFeaturePlayer(AmbientAudioSystem ambientAudioSystem, HexCellFeature type, AudioClip audioClip, float volume, float fadeTime)
            {
                this.ambientAudioSystem = ambientAudioSystem;
                this.type = type;
                this.audioClip = audioClip;
                this.volume = volume;
                this.fadeTime = fadeTime;
            }

            public AmbientHexFeaturePlayer(AmbientAudioSystem ambientAudioSystem, MapFeature feature, float fadeTime)
            {
                this.ambientAudioSystem = ambientAudioSystem;
                this.type = feature.FeatureType;
                this.audioClip = feature.AmbientClip;
                this.volume = feature.AmbientVolume;
                this.fadeTime = fadeTime;
            }

            /// <summary>
            /// Starts playback at a random point in the clip, so sources created at the same moment
            /// do not play in step. The starting position is a placeholder until
            /// UpdateAudioSourcePosition moves it.
            /// </summary>
            public void CreateSource()
            {
                source = AudioSystem.Spawn3DSource(Vector3.zero, audioClip, volume, AudioChannel.Ambient, false);
                source.time = UnityEngine.Random.value * audioClip.length;
                source.loop = true;
                source.rolloffMode = AudioRolloffMode.Linear;
            }

            public bool IsFeatureType(HexCellFeature type)
            {
                return type == this.type;
            }

            /// <summary>
            /// Does nothing if there is no source or it is not playing. Otherwise it fades out,
            /// drops the reference and forgets all cells, so the next AddCell creates a fresh
            /// source.
            /// </summary>
            public void StopSound()
            {
                if (source != null && source.isPlaying)
                {
                    AudioSystem.FadeOut(source, fadeTime, true);
                    source = null;
                    cells.Clear();
                }
            }

            public void PlaySound()
            {
                if (source != null && source.isPlaying == false)
                {
                    source.Play();
                }
            }

            /// <summary>
            /// Callers check HasCell first, because this method adds duplicates. The first cell
            /// creates, starts and fades in the source, and every call moves the source to the new
            /// centroid.
            /// </summary>
            public void AddCell(HexCell cell)
            {
                cells.Add(cell);
                if(cells.Count == 1)
                {
                    CreateSource();
                    source.Play();
                    AudioSystem.FadeIn(source, fadeTime);
                }
                UpdateAudioSourcePosition();
            }

            /// <summary>
            /// Removing the last cell stops the sound. Otherwise the source moves to the centroid
            /// of the remaining cells.
            /// </summary>
            public void RemoveCell(HexCell cell)
            {
                cells.Remove(cell);
                if (cells.Count == 0)
                {
                    StopSound();
                    return;
                }
                UpdateAudioSourcePosition();
            }

            /// <summary>
            /// Walks backwards because RemoveCell shrinks the list. A cell is dropped when its
            /// current feature, or its blocker if it has no feature, no longer matches this type,
            /// or when it has left the sampled area.
            /// </summary>
            public void Clean()
            {
                for (int i = cells.Count - 1; i >= 0 ; i--)
                {
                    HexCellFeature hexCellFeature = (cells[i].CurrentFeatureType != HexCellFeature.None) ? cells[i].CurrentFeatureType: cells[i].BlockerType;
                    if (!IsFeatureType(hexCellFeature) || !ambientAudioSystem.IsOnSampledArea(cells[i]))
                    {
                        RemoveCell(cells[i]);
                    }
                }
            }

            /// <summary>
            /// Averages the cell positions. For example, cells at (0,0,0) and (10,0,4) put the
            /// source at (5,0,2). An empty cell list leaves the source where it is.
            /// </summary>
            public void UpdateAudioSourcePosition()
            {
                if (cells == null || cells.Count == 0)
                {
                    return;
                }
                Vector3 pos = Vector3.zero;
                for (int i = 0; i < cells.Count; i++)
                {
                    pos += cells[i].WorldPosition;
                }
                source.transform.position = pos / cells.Count;
            }

            public bool HasCell(HexCell hexCell)
            {
                for (int i = 0; i < cells.Count; i++)
                {
                    if(cells[i] == hexCell)
                    {
                        return true;
                    }
                }
                return false;
            }
        }


        /// <summary>
        /// Keyed by the feature type's integer value. Dictionary.Add in Initialize throws if two
        /// map features share a type.
        /// </summary>
        private Dictionary<int, AmbientHexFeaturePlayer> player = new Dictionary<int, AmbientHexFeaturePlayer>();

        public override void Initialize(AmbientAudioSystem ambientAudioSystem)
        {
            featureType = FeatureType.HexFeature;
            this.ambientAudioSystem = ambientAudioSystem;
            List<MapFeature> mapFeatures = Configurations._configs.mapFeatures.GetAllMapFeatures();
            for (int i = 0; i < mapFeatures.Count; i++)
            {
                if (mapFeatures[i].AmbientClip != null)
                {
                    player.Add((int)mapFeatures[i].FeatureType, new AmbientHexFeaturePlayer(this.ambientAudioSystem, mapFeatures[i], fadeTime));
                }
            }
        }

        /// <summary>
        /// Unlike the other features, this one calls StopAllSounds on every disabled frame.
        /// StopSound's playing check makes the repeats harmless. Clean runs before sampling so that
        /// stale cells are dropped before current ones are added.
        /// </summary>
        public override void OnUpdate()
        {
            if (!Enabled || !IsPlaying)
            {
                StopAllSounds();
                return;
            }

            CleanSettings();
            UpdateSampleArea();
        }

        private void CleanSettings()
        {
            foreach (KeyValuePair<int, AmbientHexFeaturePlayer> setting in player)
            {
                setting.Value.Clean();
            }
        }

        /// <summary>
        /// Skips null and ghost cells and passes on only cells that have a feature or a blocker.
        /// </summary>
        private void UpdateSampleArea()
        {
            List<HexCell> currentCells = ambientAudioSystem.CurrentCells;
            for (int i = 0; i < currentCells.Count; i++)
            {
                if (currentCells[i] == null || currentCells[i].IsGhostCell)
                    continue;
                if (currentCells[i].CurrentFeatureType != HexCellFeature.None || currentCells[i].BlockerType != HexCellFeature.None)
                {
                    StartSound(currentCells[i]);
                }
            }
        }

        /// <summary>
        /// Looks up the player by the cell's current feature type alone, without the blocker
        /// fallback that StartSound uses. It does nothing when no player exists for that type.
        /// </summary>
        private void TryRemoveCell(HexCell cell)
        {
            AmbientHexFeaturePlayer setting = GetAmbientHexFeatureSetting(cell.CurrentFeatureType);
            if (setting == null) return;
            setting.RemoveCell(cell);
        }

        private AmbientHexFeaturePlayer GetAmbientHexFeatureSetting(HexCellFeature type)
        {
            AmbientHexFeaturePlayer featuresetting;
            if (player.TryGetValue((int)type, out featuresetting))
            {
                return featuresetting;
            }
            return null;
        }

        /// <summary>
        /// The current feature takes precedence over the blocker. Cells whose type has no
        /// configured clip have no player and are ignored.
        /// </summary>
        public override void StartSound(HexCell cell)
        {
            HexCellFeature currentFeature = (cell.CurrentFeatureType != HexCellFeature.None)? cell.CurrentFeatureType : cell.BlockerType;
            AmbientHexFeaturePlayer setting = GetAmbientHexFeatureSetting(currentFeature);
            if (setting != null)
            {
                if (!setting.HasCell(cell))
                {
                    setting.AddCell(cell);
                }
            }
        }

        /// <summary>
        /// Every player's StopSound checks for a live source, so this is safe to call when nothing
        /// is playing.
        /// </summary>
        public override void StopAllSounds()
        {
            foreach (KeyValuePair<int, AmbientHexFeaturePlayer> setting in player)
            {
                setting.Value.StopSound();
            }
        }

    }

}
