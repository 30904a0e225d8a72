/*
 * Drives what a building on the hex map does once it is placed, built, merged or upgraded:
 * one-shot sounds, UnityEvent callbacks, biome tinting of its meshes, the working animation and a
 * highlight decal. The build entry points (OnBuiltBuilding, OnBuiltMergedBuilding, OnBuiltExtra,
 * OnPlacedMarker, OnPlacedPing) play a sound and then call DoCallbacks, which fires onBuilt or
 * onBuiltByOtherPlayer. OnPlaced reads the hex cell under the transform to pick the biome tint and
 * decal, then starts the working animation. The initializedDecal flag is shared state: the first
 * of OnBuiltBuilding, OnBuiltMergedBuilding, OnPlaced or OnUpgraded that finds a decal projector
 * sets up its material, later calls skip that step, and SetHighlightDecalState does nothing until
 * then. For actions by other players, sounds and effects play only when the matching GameSettings
 * flag is on.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MyBox;
using TerraScape.Animations;
using TerraScape.Audio;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Map;
using TerraScape.Settings;
using TerraScape.Utilities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering.HighDefinition;
using UnityEngine.Serialization;

namespace TerraScape.Buildings
{
    /// <summary>
    /// Requires hierarchy setup: Building -> (hit box, model, vfx (optional)).
    /// </summary>
    public class PlacedBuilding : MonoBehaviour
    {
        /// <summary>
        /// Every sound path checks this for null, so a building without an audio component stays
        /// silent instead of failing.
        /// </summary>
        [SerializeField] private BuildingAudio buildingAudio;
        
        [Header("Biome Meshes & HAS HOLE !!")]
        [SerializeField, Tooltip("This is tinted according to the current cell's biome")]
        private MeshRenderer[] biomeMeshes;
        /// <summary>
        /// Shader float that receives the red channel of the biome vertex colour in SetCellBiome.
        /// </summary>
        [SerializeField] private string biomeShaderFloatName = "_BaseColor";

        [Header("Placed")]
        [SerializeField, Tooltip("These elements will only activated when placed")]
        private List<GameObject> activateWhenPlaced = new List<GameObject>();
    
        [Header("Working")]
        [SerializeField] private Animator animator;
        [SerializeField, Tooltip("Animator Manager which can handle randomization.")]
        private AnimatorTriggerManager animatorTriggerManager;
        /// <summary>
        /// Used both as the animator bool parameter name and as the id passed to the trigger
        /// manager.
        /// </summary>
        [SerializeField] private string animationId = "isWorking";
        /// <summary>
        /// Set to the play flag on every PlayWorkingAnimation call, whether or not there is an
        /// animator.
        /// </summary>
        [SerializeField] private List<GameObject> activateWhileWorking = new List<GameObject>();
        [SerializeField, Tooltip("If you want animations to play sound by the managed system. Means when the player is actually viewing them.")]
        private TriggerAmbientAnimationAudio animationAudioTrigger;

        /// <summary>
        /// Fired by OnPlaced before the placed elements are switched on.
        /// </summary>
        [SerializeField] private UnityEvent onPlaced;
        /// <summary>
        /// Fired by DoCallbacks for the local player, so markers, pings and extras raise it as well
        /// as buildings.
        /// </summary>
        [SerializeField] private UnityEvent onBuilt;
        [SerializeField] private UnityEvent onBuiltByOtherPlayer;
        
        /// <summary>
        /// Raised only by OnUpgraded, and only when the cell holds a plain building type.
        /// </summary>
        [SerializeField] private UnityEvent onUpgraded;
        [SerializeField] private UnityEvent onUpgradedByOtherPlayer;
        
        [Header("Effects")]
        [SerializeField, FormerlySerializedAs("decalProjector")] private DecalProjector highlightDecalProjector;
        /// <summary>
        /// True once InitializeHighlightDecal has given the projector its own material; guards
        /// against setting it up twice.
        /// </summary>
        private bool initializedDecal;
        /// <summary>
        /// Tracks the projector's active state so SetHighlightDecalState only calls SetActive on a
        /// change.
        /// </summary>
        private bool decalIsActive;
        /// <summary>
        /// Reports whether the decal was set up, not whether it is currently visible.
        /// </summary>
        public bool HasDecalHighlight => initializedDecal;


        /// <summary>
        /// Local builds always play the build sound if there is audio, while another player's build
        /// plays sound and effect only when the matching setting is enabled. The decal is set up
        /// here if no earlier call did so, and the callbacks run last.
        /// </summary>
        public void OnBuiltBuilding(BuildingType buildingType, bool byOtherPlayer = false)
        {
            if (byOtherPlayer)
            {
                if (GameSettings.gameSettings.playOthersBuildSfxInMultiplayer && buildingAudio != null)
                {
                    buildingAudio.PlayOneShotSfx(
                        Configurations._configs.buildings.BuildSfx,
                        Configurations._configs.buildings.BuildSfxVolumeScale);                
                }

                if (GameSettings.gameSettings.playOthersBuildVfxInMultiplayer)
                {
                    // The effect is parented to this building, so it follows and is destroyed with
                    // it.
                    Instantiate(Configurations._configs.buildings.OtherPlayerBuildVfx, transform);
                }
            }
            else
            {
                if (buildingAudio != null)
                {
                    buildingAudio.PlayOneShotSfx(
                        Configurations._configs.buildings.BuildSfx,
                        Configurations._configs.buildings.BuildSfxVolumeScale);
                }
            }

            // Only the first initialising call sets the decal texture and colour; a building
            // placed first and then built keeps the decal set by OnPlaced.
            if (!initializedDecal && highlightDecalProjector != null)
            {
                Building building = Configurations._configs.buildings.GetBuildingByType(buildingType);
                
                InitializeHighlightDecal(building.DecalHighlightTexture, building.DecalHighlightColor);
            }

            DoCallbacks(byOtherPlayer);
        }
        
        /// <summary>
        /// Unlike OnBuiltBuilding there is no effect for other players, and the null checks on clip
        /// and audio live in PlayMergeSfx.
        /// </summary>
        public void OnBuiltMergedBuilding(MergedBuildingType mergedBuildingType, bool byOtherPlayer = false)
        {
            if (byOtherPlayer)
            {
                if (GameSettings.gameSettings.playOthersBuildSfxInMultiplayer)
                    PlayMergeSfx(mergedBuildingType);
            }
            else
            {
                PlayMergeSfx(mergedBuildingType);
            }

            if (!initializedDecal && highlightDecalProjector != null)
            {
                MergedBuilding building = Configurations._configs.mergedBuildings.GetMergedBuildingByType(mergedBuildingType);
                
                InitializeHighlightDecal(building.DecalHighlightTexture, building.DecalHighlightColor);
            }
            
            DoCallbacks(byOtherPlayer);
        }

        /// <summary>
        /// The local sound needs playPlaceMarkerSfx and another player's needs
        /// playOthersPlaceMarkerSfxInMultiplayer. Either way DoCallbacks then fires the built
        /// events, even though no building was made.
        /// </summary>
        public void OnPlacedMarker(bool byOtherPlayer = false)
        {
            if (byOtherPlayer)
            {
                if(GameSettings.gameSettings.playOthersPlaceMarkerSfxInMultiplayer
                   && buildingAudio != null)
                {
                    buildingAudio.PlayOneShotSfx(
                        Configurations._configs.markers.PlaceSfx,
                        Configurations._configs.markers.PlaceSfxVolumeScale);
                }
            }
            else if(GameSettings.gameSettings.playPlaceMarkerSfx && buildingAudio != null)
            {
                buildingAudio.PlayOneShotSfx(
                    Configurations._configs.markers.PlaceSfx,
                    Configurations._configs.markers.PlaceSfxVolumeScale);
            }
            
            DoCallbacks(byOtherPlayer);
        }
        
        /// <summary>
        /// The ping sound plays for local and other players alike, with no settings check; only the
        /// callbacks depend on byOtherPlayer.
        /// </summary>
        public void OnPlacedPing(bool byOtherPlayer = false)
        {
            if (buildingAudio != null)
            {
                buildingAudio.PlayOneShotSfx(
                    Configurations._configs.markers.MapPing.PingSfx,
                    Configurations._configs.markers.MapPing.PlaceSfxVolumeScale);
            }
            
            DoCallbacks(byOtherPlayer);
        }

        /// <summary>
        /// The clip comes from the merged building's own config, but the volume scale is shared by
        /// all merged buildings; nothing plays when that type has no clip.
        /// </summary>
        private void PlayMergeSfx(MergedBuildingType mergedBuildingType)
        {
            AudioClip clip = Configurations._configs.mergedBuildings.GetMergedBuildingByType(mergedBuildingType).MergeClip;
            float volumeScale = Configurations._configs.mergedBuildings.MergeSfxVolumeScale;
            if (clip != null && buildingAudio != null)
            {
                buildingAudio.PlayOneShotSfx(clip, volumeScale);
            }
        }

        /// <summary>
        /// Sound and volume come from the extra card's own config rather than the buildings config,
        /// and this path neither spawns an effect nor sets up the decal.
        /// </summary>
        public void OnBuiltExtra(ExtraCardType extraType, bool byOtherPlayer = false)
        {
            ExtraCard extraCard = Configurations._configs.extraCards.GetExtraByType(extraType);
            
            if (byOtherPlayer)
            {
                if (GameSettings.gameSettings.playOthersBuildSfxInMultiplayer && buildingAudio != null)
                {
                    buildingAudio.PlayOneShotSfx(
                        extraCard.BuildSfx,
                        extraCard.BuildSfxVolumeScale);                
                }
            }
            else
            {
                if (buildingAudio != null)
                {
                    buildingAudio.PlayOneShotSfx(
                        extraCard.BuildSfx,
                        extraCard.BuildSfxVolumeScale);
                }
            }
            
            DoCallbacks(byOtherPlayer);
        }
        
        /// <summary>
        /// Exactly one of the two events fires per call.
        /// </summary>
        public void DoCallbacks(bool byOtherPlayer = false)
        {
            if (byOtherPlayer)
            {
                onBuiltByOtherPlayer?.Invoke();
            }
            else
            {
                onBuilt?.Invoke();
            }
        }
        
        /// <summary>
        /// The order is: fire onPlaced, activate the placed elements, tint from the cell under this
        /// transform, set up the decal, then start the working animation.
        /// </summary>
        public void OnPlaced()
        {
            onPlaced?.Invoke();
            
            foreach (GameObject g in activateWhenPlaced)
            {
                g.SetActive(true);
            }
            
            // The cell is found from this object's world position, so the building must already
            // sit on its grid position when this runs.
            HexCell cell = Game.currentGame.hexGrid.GetCell(this.transform.position);
            // A plain building type is checked before a merged one, so a cell with both uses the
            // plain building's config. A cell with neither gets no tint and no decal, but still
            // starts the animation.
            if (cell.BuildingType != BuildingType.None)
            {
                Building building = Configurations._configs.buildings.GetBuildingByType(cell.BuildingType);
                // None and Silent both mean the building leaves the biome unchanged, so the cell's
                // current biome is used. For example, a building whose ChangedMapBiome is Silent
                // on a cell whose current biome differs from its original is tinted with
                // (original, current).
                if (building.ChangedMapBiome != HexCellBiome.None && building.ChangedMapBiome != HexCellBiome.Silent)
                {
                    SetCellBiome(cell.OriginalBiome, building.ChangedMapBiome);
                }
                else
                {
                    SetCellBiome(cell.OriginalBiome, cell.CurrentBiome);
                }
                
                if (!initializedDecal && highlightDecalProjector != null)
                {
                    InitializeHighlightDecal(building.DecalHighlightTexture, building.DecalHighlightColor);
                }
            }
            else if (cell.MergedBuildingType != MergedBuildingType.None)
            {
                MergedBuilding building = Configurations._configs.mergedBuildings.GetMergedBuildingByType(cell.MergedBuildingType);

                if (building.ChangedMapBiome != HexCellBiome.None && building.ChangedMapBiome != HexCellBiome.Silent)
                {
                    SetCellBiome(cell.OriginalBiome, building.ChangedMapBiome);
                }
                else
                {
                    SetCellBiome(cell.OriginalBiome, cell.CurrentBiome);
                }
                
                if (!initializedDecal && highlightDecalProjector != null)
                {
                    InitializeHighlightDecal(building.DecalHighlightTexture, building.DecalHighlightColor);
                }
            }
            
            // Called with play = true, so the working objects are switched on and the animator
            // bool is set true after the random delay.
            PlayWorkingAnimation();
        }
        
        /// <summary>
        /// The config maps the pair (original, current biome) to a vertex colour, and only its red
        /// channel is written. Reading Renderer.material gives each renderer its own material
        /// instance, so the tint does not change the shared asset.
        /// </summary>
        public void SetCellBiome(HexCellBiome biome, HexCellBiome currentBiome)
        {
            for (int m = 0; m < biomeMeshes.Length; m++)
            {
                if (biomeMeshes[m] != null)
                {
                    biomeMeshes[m].material.SetFloat(
                        biomeShaderFloatName,
                        Configurations._configs.mapBiomes.GetBiomeVertexColor(biome, currentBiome).r);
                }
            }
        }

        /// <summary>
        /// Only objects whose activeSelf differs from state are toggled, which avoids repeat
        /// SetActive calls.
        /// </summary>
        public void SetPlacedElementsState(bool state)
        {
            for (int i = 0; i < activateWhenPlaced.Count; i++)
            {
                if (activateWhenPlaced[i].activeSelf != state)
                {
                    activateWhenPlaced[i].SetActive(state);
                }
            }
        }

        /// <summary>
        /// Only a cell with a plain building type reacts. For merged or empty cells nothing happens
        /// at all: no event, no sound and no decal. The event fires before the sound.
        /// </summary>
        public void OnUpgraded(HexCell cell, bool byOtherPlayer = false)
        {
            if (cell.BuildingType != BuildingType.None)
            {
                if (byOtherPlayer)
                {
                    onUpgradedByOtherPlayer?.Invoke();
                    
                    if (GameSettings.gameSettings.playOthersBuildSfxInMultiplayer && buildingAudio != null)
                    {
                        buildingAudio.PlayOneShotSfx(
                            Configurations._configs.buildings.UpgradeSfx, 
                            Configurations._configs.buildings.UpgradeSfxVolumeScale);
                    }
                }
                else
                {
                    onUpgraded?.Invoke();
                    
                    if (buildingAudio != null)
                    {
                        buildingAudio.PlayOneShotSfx(
                            Configurations._configs.buildings.UpgradeSfx, 
                            Configurations._configs.buildings.UpgradeSfxVolumeScale);
                    }
                }

                if (!initializedDecal && highlightDecalProjector != null)
                {
                    Building building = Configurations._configs.buildings.GetBuildingByType(cell.BuildingType);

                    InitializeHighlightDecal(building.DecalHighlightTexture, building.DecalHighlightColor);
                }
            }
        }
        
        /// <summary>
        /// true makes the trigger active and not stopping. false makes it inactive and stopping,
        /// and if audio is playing it is stopped at once when stopDelay is exactly 0, or after
        /// stopDelay seconds otherwise.
        /// </summary>
        public void SetAnimationSfxState(bool state, float stopDelay = 0f)
        {
            if (animationAudioTrigger == null)
                return;
            
            animationAudioTrigger.IsActive = state;
            
            // IsStoping is always the inverse of state.
            animationAudioTrigger.IsStoping = state ? false : true;

            if (animationAudioTrigger.IsPlaying && !state)
            {
                if (stopDelay == 0f)
                {
                    animationAudioTrigger.StopSFX();
                }
                else
                {
                    animationAudioTrigger.StopSFXDelayed(stopDelay);
                }
            }
        }

        /// <summary>
        /// Returns early while the trigger is active and not marked as stopping. Otherwise, after
        /// PrepareAnimationSfxStop or SetAnimationSfxState(false), it deactivates the trigger and
        /// stops any playing sound immediately, ignoring a pending delay.
        /// </summary>
        public void StopAnimationSfxWhenBeforeStopped()
        {
            if(animationAudioTrigger == null
               || (animationAudioTrigger.IsActive && !animationAudioTrigger.IsStoping))
                return;
            
            animationAudioTrigger.IsActive = false;
            if (animationAudioTrigger.IsPlaying)
            {
                animationAudioTrigger.StopSFX();
            }
        }

        /// <summary>
        /// Only marks the trigger as stopping. IsActive and any playing audio stay as they are
        /// until StopAnimationSfxWhenBeforeStopped or SetAnimationSfxState acts.
        /// </summary>
        public void PrepareAnimationSfxStop()
        {
            if(animationAudioTrigger == null
               || animationAudioTrigger.IsStoping)
                return;
            
            animationAudioTrigger.IsStoping = true;
        }
        
        /// <summary>
        /// Each call draws a new start delay between the x and y of the configured range. For
        /// example, with a range of (0.2, 1.5) one building may start after 0.4 s and the next
        /// after 1.1 s. With a trigger manager assigned, the play flag is not passed on; it only
        /// reaches the animator on the fallback path and always sets the working objects.
        /// </summary>
        public void PlayWorkingAnimation(bool play = true)
        {
            if (animator != null)
            {
                Vector2 delayRange = Configurations._configs.buildings.AnimationStartDelay;
                float delay = Helper.RandomRange(delayRange.x, delayRange.y);
                
                if (animatorTriggerManager)
                {
                    animatorTriggerManager.StartAnimator(animationId, delay);
                }
                else
                {
                    // Started without awaiting, so this method returns at once and the animator
                    // bool is set later.
                    InitialWaitTime(delay, play);
                }
            }

            foreach (GameObject g in activateWhileWorking)
            {
                g.SetActive(play);
            }
        }
       
        /// <summary>
        /// Waits the delay through TaskHelper, then writes the play flag to the animator bool named
        /// by animationId.
        /// </summary>
        private async Task InitialWaitTime(float delay, bool play)
        {
            await TaskHelper.WaitOrCancel(TaskHelper.DelayTask(delay));
            animator.SetBool(animationId, play);
        }
        
        /// <summary>
        /// Does nothing when no audio component is assigned.
        /// </summary>
        public void PlayOneShotUi(AudioClip clip, float volumeScale = 1f, float pitch = 1f)
        {
            if (buildingAudio != null)
            {
                buildingAudio.PlayOneShotUi(clip, volumeScale, pitch);
            }
        }

        /// <summary>
        /// Same silent no-op as PlayOneShotUi when there is no audio component.
        /// </summary>
        public void PlayOneShotSfx(AudioClip clip, float volumeScale = 1f)
        {
            if (buildingAudio != null)
            {
                buildingAudio.PlayOneShotSfx(clip, volumeScale);
            }
        }

        /// <summary>
        /// Listeners are added at runtime alongside any set in the inspector; OnPlaced fires them.
        /// </summary>
        public void AddPlacedCallback(UnityAction action)
        {
            onPlaced.AddListener(action);
        }
        
        /// <summary>
        /// Fired by DoCallbacks on every local build, marker, ping or extra.
        /// </summary>
        public void AddOnBuiltCallback(UnityAction action)
        {
            onBuilt.AddListener(action);
        }

        public void AddOnBuiltByOtherPlayerCallback(UnityAction action)
        {
            onBuiltByOtherPlayer.AddListener(action);
        }

        /// <summary>
        /// Calls are ignored until the decal is set up, and SetActive runs only when the requested
        /// state differs from the stored one.
        /// </summary>
        public void SetHighlightDecalState(bool state)
        {
            if (!initializedDecal)
                return;
            
            if (decalIsActive != state)
            {
                decalIsActive = state;
                highlightDecalProjector.gameObject.SetActive(state);
            }
        }

        /// <summary>
        /// The decal always starts hidden. Copying the projector's material before setting _Color
        /// and _DecalMask keeps the change on this building, so other projectors sharing the
        /// material keep their look. The flag is set last, after the material is assigned.
        /// </summary>
        private void InitializeHighlightDecal(Texture2D texture, Color color)
        {
            decalIsActive = false;
            highlightDecalProjector.gameObject.SetActive(decalIsActive);
            
            Material material = new Material(highlightDecalProjector.material);
            material.SetColor("_Color", color);
            material.SetTexture("_DecalMask", texture);
            highlightDecalProjector.material = material;
            
            initializedDecal = true;
        }
    }
}
