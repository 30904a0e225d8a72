/*
 * Shows, on start, a configured localization key as the version type and the running application's
 * version as the version number, each only when its toggle is on.
 */
using MyBox;
using TerraScape.Loca;
using UnityEngine;

namespace TerraScape.UI
{
    public class VersionPanel : MonoBehaviour
    {
        [SerializeField] private string versionTypeLoca = "";

        // configuration
        [SerializeField] private bool showVersionType;
        [SerializeField] private bool showVersionNumber;
        
        // references
        [SerializeField] private TMPLocalization versionType;
        [SerializeField] private TMPLocalization versionNumber;
        
        private void Start()
        {
            if (showVersionType)
            {
                versionType.SetLoca(versionTypeLoca);
            }
            
            if (showVersionNumber)
            {
                // The application version string is passed in the place where the other call
                // passes a localization key.
                versionNumber.SetLoca(Application.version.ToString());
            }
        }
    }
}
