// Stand-in for Unity's render pipeline packages (UnityEngine.Rendering core, HDRP camera data and decals) and UnityEngine.VFX's VisualEffect: settings kept, nothing drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum CompareFunction
    {
        Disabled = 0,
        Never = 1,
        Less = 2,
        Equal = 3,
        LessEqual = 4,
        Greater = 5,
        NotEqual = 6,
        GreaterEqual = 7,
        Always = 8
    }

    public class VolumeProfile : ScriptableObject
    {
    }

    public class Volume : MonoBehaviour
    {
        public VolumeProfile sharedProfile;

        public VolumeProfile profile
        {
            get { return sharedProfile; }
            set { sharedProfile = value; }
        }
    }
}

namespace UnityEngine.Rendering.HighDefinition
{
    public class HDAdditionalCameraData : MonoBehaviour
    {
        public enum AntialiasingMode
        {
            None = 0,
            FastApproximateAntialiasing = 1,
            TemporalAntialiasing = 2,
            SubpixelMorphologicalAntiAliasing = 3
        }

        public AntialiasingMode antialiasing = AntialiasingMode.None;
    }

    public class DecalProjector : MonoBehaviour
    {
        public Material material { get; set; }
    }
}

namespace UnityEngine.VFX
{
    public class VisualEffect : Behaviour
    {
        private readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();

        [field: NonSerialized] public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void SetFloat(string name, float f) { m_Floats[Shader.PropertyToID(name)] = f; }
        public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }

        public float GetFloat(int nameID)
        {
            float value;
            return m_Floats.TryGetValue(nameID, out value) ? value : 0f;
        }
    }
}
