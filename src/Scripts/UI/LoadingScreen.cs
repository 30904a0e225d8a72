/*
 * Shows a single loading screen that stays alive across scene loads, with a localized progress
 * line, a localized description and a background image. A screen is configured either by Create or
 * by its own Awake, and both paths go through Set, which registers the static instance. Callers
 * then change the progress text through UpdateProgress and request removal through DestroyScreen.
 * Update removes the screen only after that request and once the minimum lifetime has passed,
 * invoking onComplete just before the object is destroyed.
 */
using System;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Loca;
using TerraScape.Utilities;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public class LoadingScreen : MonoBehaviour
    {
        [SerializeField] private TMPLocalization progressLoca;
        [SerializeField] private TMPLocalization descriptionLoca;
        [SerializeField] private Image background;

        /// <summary>
        /// Invoked when the screen is removed and then cleared, so subscribers must register again
        /// for each new loading screen.
        /// </summary>
        public static Action onComplete;

        /// <summary>
        /// The single live screen; the static helpers other than Create return without effect while
        /// it is null.
        /// </summary>
        private static LoadingScreen instance;
        private float timer;
        private float lifeTime;
        /// <summary>
        /// Set only by DestroyScreen; until then the screen stays up no matter how long the timer
        /// runs.
        /// </summary>
        private bool destroyAfterTimer;
        private bool initialized;

        /// <summary>
        /// Relies on Unity's object-to-bool conversion, so an instance whose object was destroyed
        /// also reads as absent.
        /// </summary>
        public static bool Exists => instance;

        public enum ProgressDescriptionType
        {
            LoadScene,
            GenerateMap,
            PlantTrees,
            PlaceSeaStar,
            DealCards,
        }

        private void Awake()
        {
            // A second copy removes itself, so only the first registered screen remains.
            if (instance != null)
            {
                Destroy(gameObject);
                return;
            }

            if (initialized) return;

            LoadingScreens loadingScreens = Configurations._configs.loadingScreens;
            lifeTime = loadingScreens.MinLifeTime;

            // Awake has no scene or mode arguments, so it uses the Game scene config for the
            // current game mode and picks a random description and background from it.
            LoadingScreens.LoadingScreenConfig loadingScreenConfig = loadingScreens.GetLoadingScreenConfig(SceneLoader.Scene.Game, GameData.loadedData.GetCurrentGameMode().ToString());

            Set(Helper.ToLocaId(ProgressDescriptionType.LoadScene),
                loadingScreenConfig.GetRandomDescriptionLocaID(),
                loadingScreenConfig.GetRandomBackground(),
                loadingScreens.GetBackgroundColor
                );

            initialized = true;
        }

        // Update is called once per frame
        void Update()
        {
            timer += Time.deltaTime;
            // Example: with MinLifeTime 2 and DestroyScreen called after 0.5 s, removal happens on
            // the first frame where timer reaches 2; if it is called after 3 s, removal happens on
            // the next frame.
            if (timer >= lifeTime && destroyAfterTimer)
            {
                Destroy();
            }
        }

        private void Set(string progressLocaID, string descriptionLocaID, Sprite background, Color backgroundColor)
        {
            instance = this;

            // Keeps the screen alive through the scene load it is covering.
            DontDestroyOnLoad(gameObject);

            if(background != null)
                this.background.sprite = background;

            // When there is no sprite the configured color is ignored and the image shows plain
            // black.
            this.background.color = background != null ? backgroundColor : Color.black;

            progressLoca.SetLoca(progressLocaID);
            descriptionLoca.SetLoca(descriptionLocaID);
        }

        public static LoadingScreen Create(SceneLoader.Scene scene, string gameModeName)
        {
            // Returns null instead of creating a second screen while one exists.
            if (instance != null) return null;

            instance = Configurations._configs.loadingScreens.CreateLoadingScreen(scene, gameModeName, out string description, out Sprite background).GetComponent<LoadingScreen>();

            instance.Set(Helper.ToLocaId(ProgressDescriptionType.LoadScene),
                description,
                background,
                Configurations._configs.loadingScreens.GetBackgroundColor
                );

            instance.initialized = true;

            return instance;
        }

        public static void UpdateProgress(ProgressDescriptionType progressDescriptionType)
        {
            if (instance == null) return;
            instance.progressLoca.SetLoca(Helper.ToLocaId(progressDescriptionType));
        }

        public static bool IsActive() => instance == null ? false : true;

        public static void DestroyScreen()
        {
            if (instance == null) return;

            // Only records the request; Update performs the removal once lifeTime has elapsed.
            instance.destroyAfterTimer = true;
        }

        private void Destroy()
        {
            if (onComplete != null)
            {
                onComplete();
            }

            // Cleared after the call so each subscriber runs once per screen.
            onComplete = null;
            gameObject.SetActive(false);
            Destroy(instance.gameObject);

            // Clearing the static reference lets the next Create succeed.
            instance = null;
        }
    }
}
