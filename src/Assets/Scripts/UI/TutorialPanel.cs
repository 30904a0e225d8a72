/*
 * Shows, hides or toggles tutorial content by passing a flag to the inherited ActivateContent.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public class TutorialPanel : Panel
    {

        public void ShowTutorial(bool show = true)
        {
            ActivateContent(show);
        }
        
        public void TriggerTutorial()
        {
            // Passes the inverse of the inherited isActive flag.
            ActivateContent(!isActive);
        }

    }
}
