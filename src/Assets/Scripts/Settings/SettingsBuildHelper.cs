/*
 * A component whose only content is a serialized GraphicQualities asset reference.
 */
using UnityEngine;

namespace TerraScape.Settings
{
    public class SettingsBuildHelper : MonoBehaviour
    {
        [SerializeField] GraphicQualities graphicQualitySettings;
    }
}
