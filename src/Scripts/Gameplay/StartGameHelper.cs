/*
 * On Start, loads the Game scene at once through SceneLoader's addressable scene loading.
 */
using TerraScape.Utilities;
using UnityEngine;

namespace TerraScape.Gameplay
{
    public class StartGameHelper : MonoBehaviour
    {
        void Start()
        {
            SceneLoader.LoadAddressableSceneStatic(SceneLoader.Scene.Game);
        }
    }
}
