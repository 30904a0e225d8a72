using System;
using System.Collections.Generic;
using TerraScape.Utilities;
using UnityEngine;

namespace TerraScape.Configs
{
    [Serializable]
    public class LoadingScreens
    {
        [Serializable]
        public class LoadingScreenConfig
        {
            public SceneLoader.Scene scene;
            public string gameModeName;
            public List<Sprite> backgrounds = new List<Sprite>();
            public List<string> descriptionLocaIDs = new List<string>();

            public Sprite GetRandomBackground()
            {
                return backgrounds.Count > 0 ? backgrounds[UnityEngine.Random.Range(0, backgrounds.Count)] : null;
            }

            public string GetRandomDescriptionLocaID()
            {
                return descriptionLocaIDs.Count > 0 ? descriptionLocaIDs[UnityEngine.Random.Range(0, descriptionLocaIDs.Count)] : string.Empty;
            }
        }

        public GameObject loadingScreenPrefab;
        public float MinLifeTime = 1f;
        public Color backgroundColor = Color.white;
        public List<LoadingScreenConfig> loadingScreenConfigs = new List<LoadingScreenConfig>();

        public Color GetBackgroundColor => backgroundColor;

        public LoadingScreenConfig GetLoadingScreenConfig(SceneLoader.Scene scene, string gameModeName)
        {
            LoadingScreenConfig config = loadingScreenConfigs.Find(x => x.scene.Equals(scene) && x.gameModeName == gameModeName);
            if (config == null)
            {
                config = loadingScreenConfigs.Find(x => x.gameModeName == gameModeName);
            }
            if (config == null && loadingScreenConfigs.Count > 0)
            {
                config = loadingScreenConfigs[0];
            }
            return config ?? new LoadingScreenConfig();
        }

        public GameObject CreateLoadingScreen(SceneLoader.Scene scene, string gameModeName, out string description, out Sprite background)
        {
            LoadingScreenConfig config = GetLoadingScreenConfig(scene, gameModeName);
            description = config.GetRandomDescriptionLocaID();
            background = config.GetRandomBackground();
            return UnityEngine.Object.Instantiate(loadingScreenPrefab);
        }
    }
}
