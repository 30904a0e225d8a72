/*
 * Plays random animal sounds at its own map position as part of the ambient audio system.
 * Registration is deferred: Start subscribes to the system's initialization-complete event, and
 * Initialize then finds the hex cell under the object and adds the animal to the Animals feature.
 * From then on the feature calls TryPlay with a volume multiplier. OnDestroy removes the animal
 * again only if that registration succeeded.
 */
using TerraScape.Gameplay;
using TerraScape.Map;
using UnityEngine;

namespace TerraScape.Audio
{
    public class AmbientAnimal : MonoBehaviour
    {
        [SerializeField] private float volume = 1f;
        [SerializeField] private Vector2 pitchRange = new Vector2(0.7f, 1f);
        [SerializeField] private float maxDistance = 200f;
        [SerializeField] private float playChance = 0.04f;

        [SerializeField] private AmbientFeatureAnimals.AnimalType animalType;
        [SerializeField] private AudioClip[] audioClips;

        public HexCell Hexcell { get; set; }
        public AmbientFeatureAnimals.AnimalType AnimalType => animalType;
        public bool IsActive { get; set; }
        private bool initialized;

        public Vector3 GetWorldPosition { get; private set; }

        private void Start()
        {
            if (AmbientAudioSystem.Instance)
            {
                // If no ambient audio system exists at Start, the animal is never registered and
                // is never played through the feature.
                AmbientAudioSystem.Instance.onInitializationComplete += Initialize;
            }
        }

        private void Initialize()
        {
            if (Game.currentGame != null)
            {
                Hexcell = Game.currentGame.hexGrid.GetCell(this.transform.position);
                // When no cell lies under the object, nothing is registered and initialized stays
                // false.
                if (Hexcell != null)
                {
                    GetWorldPosition = Hexcell.WorldPosition;
                    var feature = AmbientAudioSystem.Instance.GetAmbientFeatureByType(AmbientFeature.FeatureType.Animals) as AmbientFeatureAnimals;
                    feature.AddAnimal(this);
                    initialized = true;
                }
            }
        }

        private void OnDestroy()
        {
            // initialized keeps removal limited to animals that were actually added to the
            // feature.
            if (Hexcell != null && initialized == true)
            {
                var feature = AmbientAudioSystem.Instance.GetAmbientFeatureByType(AmbientFeature.FeatureType.Animals) as AmbientFeatureAnimals;
                feature.RemoveAnimal(this);
            }
        }

        public bool TryPlay(float volumeMul)
        {
            // Random.value lies in 0 to 1, so a playChance of 0.04 plays on about 4 percent of
            // calls.
            if (Random.value <= playChance)
            {
                PlaySFX(volumeMul);
                return true;
            }

            return false;
        }

        public void PlaySFX(float volumeMul)
        {
            // The integer Random.Range excludes its upper bound, so any index from 0 to Length - 1
            // can be picked.
            AudioClip randomClip = audioClips[Random.Range(0, audioClips.Length)];
            float pitch = Random.Range(pitchRange.x, pitchRange.y);
            var audioSource = AudioSystem.Spawn3DSourceOneShot(transform.position, randomClip,
                volume * volumeMul, AudioChannel.SFX, pitch, true);
            audioSource.maxDistance = maxDistance;
        }
    }
}
