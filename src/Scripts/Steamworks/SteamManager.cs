using Steamworks;
using UnityEngine;

namespace Terrascape.Steamworks
{
    /// <summary>
    /// Starts the Steam API once, keeps it alive across scenes and pumps its callbacks every frame.
    /// </summary>
    public class SteamManager : MonoBehaviour
    {
        [SerializeField] private bool isSteamProject = true;

        private static SteamManager instance;

        private bool initialized;

        private static SteamManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<SteamManager>();
                }
                if (instance == null)
                {
                    instance = new GameObject(nameof(SteamManager)).AddComponent<SteamManager>();
                }
                return instance;
            }
        }

        public static bool Initialized => Instance.initialized;

        public static bool IsSteamProject => Instance.isSteamProject;

        private void Awake()
        {
            if (instance != null && instance != this)
            {
                Destroy(gameObject);
                return;
            }

            instance = this;
            DontDestroyOnLoad(gameObject);

            if (!isSteamProject)
            {
                return;
            }

            initialized = SteamAPI.Init();
            if (!initialized)
            {
                Debug.LogError("[Steamworks.NET] SteamAPI.Init() failed.", this);
            }
        }

        private void OnDestroy()
        {
            if (instance != this)
            {
                return;
            }

            instance = null;

            if (initialized)
            {
                SteamAPI.Shutdown();
                initialized = false;
            }
        }

        private void Update()
        {
            if (initialized)
            {
                SteamAPI.RunCallbacks();
            }
        }
    }
}
