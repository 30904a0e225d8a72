// Stand-in for Addressables' SceneInstance (Unity Addressables): a scene loaded through Addressables.
using UnityEngine.SceneManagement;

namespace UnityEngine.ResourceManagement.ResourceProviders
{
    public struct SceneInstance
    {
        private readonly AsyncOperation m_Operation;

        internal SceneInstance(Scene scene, AsyncOperation operation)
        {
            Scene = scene;
            m_Operation = operation;
        }

        public Scene Scene { get; }

        public AsyncOperation ActivateAsync()
        {
            if (m_Operation != null)
            {
                m_Operation.allowSceneActivation = true;
            }
            return m_Operation;
        }
    }
}
