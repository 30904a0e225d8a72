using UnityEngine;

namespace TerraScape.Utilities
{
    public class DontDestroy : MonoBehaviour
    {
        public static bool disclaimerRead;

        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }
    }
}
