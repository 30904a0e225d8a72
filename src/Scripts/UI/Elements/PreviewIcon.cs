/*
 * Sets up a building preview icon. The building sprite is shown, the background is optionally
 * tinted, and when quality frames are enabled only the frame matching the building value is
 * active. The tooltip's loca id can be overridden, and a serialized event is raised on request for
 * newly unlocked buildings.
 */
using System.Collections.Generic;
using TerraScape.Configs;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace TerraScape.UI
{
    public class PreviewIcon : MonoBehaviour
    {
        /// <summary>
        /// FormerlySerializedAs lets data serialized under the field name image load into this
        /// field.
        /// </summary>
        [SerializeField] [FormerlySerializedAs("image")] private Image buildingImage;
        [SerializeField] private Image buildingBackground;
        /// <summary>
        /// When false, the background's color and active state are left as they are.
        /// </summary>
        [SerializeField] private bool adjustBackGroundColor = true;
        [SerializeField] private TooltipTrigger tooltipTrigger;
        [SerializeField] private bool showQualityFrames = false;
        [SerializeField] private List<QualityElement> qualityFrames = new List<QualityElement>();
        [SerializeField] private UnityEvent onNewlyUnlockedEvent;

        public void SetTooltipLoca(string locaId)
        {
            tooltipTrigger.OverrideLocaId(locaId);
        }

        public void SetImageAndBackgroundColor(Sprite sprite, Color color, BuildingValue buildingValue)
        {
            buildingImage.sprite = sprite;
            buildingImage.gameObject.SetActive(true);

            if (adjustBackGroundColor)
            {
                buildingBackground.color = color;
                buildingBackground.gameObject.SetActive(true);
            }

            if (showQualityFrames)
            {
                foreach (var frame in qualityFrames)
                {
                    // Every frame is set on each call, so a new value turns off the previous
                    // frame. A value with no matching frame leaves all frames off.
                    frame.frame.SetActive(frame.buildingValue == buildingValue);
                }
            }
        }

        public void TriggerNewlyUnlockedEvent()
        {
            onNewlyUnlockedEvent?.Invoke();
        }
    }
}
