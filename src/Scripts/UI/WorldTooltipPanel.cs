/*
 * Shows a tooltip built from several configured rows, each holding a localized text and an
 * optional icon, and places it beside a screen position. ShowTooltip matches each incoming
 * instance to a row by tooltip type, fills in that row, then positions the panel and turns on its
 * content. SetAnchor flips the pivot horizontally near the right side of the screen and vertically
 * near the bottom. gameMenuRectTransform is only assigned in Start, so positioning depends on
 * Start having run first. HideTooltip, which Start and OnBack both call, resets every row's loca
 * id and deactivates its container.
 */
using System;
using System.Collections.Generic;
using TerraScape.Loca;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using TerraScape.Utilities;
using TerraScape.Audio;
using DG.Tweening;
using TerraScape.Configs;
using TerraScape.Gameplay;

namespace TerraScape.UI
{
    public class WorldTooltipPanel : Panel
    {
        [Header("Base")]
        [SerializeField] private RectTransform tooltipRectTransform;
        [SerializeField] private RectTransform positionRectTransform;
        [SerializeField] private RectTransform textRectTransform;
        [SerializeField, Range(0f, 0.2f), Tooltip("Distance from mouse")] private float offset_X;
        [SerializeField, Range(0f, 1f), Tooltip("Pivot Alignment: Bottom == 1; Center == 0.5; Top == 0")] private float offset_Y;

        private RectTransform gameMenuRectTransform;

        [Header("Localization")]
        [SerializeField] private List<TooltipSetting> tooltipSettings = new List<TooltipSetting>();
        [SerializeField, Range(0f, 1f)] private float leftFromMouseScreenRatio = 0.7f;
        [SerializeField, Range(0f, 1f)] private float bottomMouseScreenRatio = 0.2f;

        [Serializable]
        private class TooltipSetting
        {
            public GameObject container;
            public string nameID = "";
            public WorldTooltipSystem.TooltipType tooltipType = WorldTooltipSystem.TooltipType.NONE; 
            public TMPLocalization localization; 
            public Image icon;
        }

        public override void Start()
        {
            base.Start();
            gameMenuRectTransform = Game.currentGame.gameMenu.GetComponent<RectTransform>();

            HideTooltip();
        }

        public void ShowTooltip(List<WorldTooltipSystem.TooltipInstance> tooltipInstances, Vector2 position)
        {
            if (!CanOpen()) return;

            // Rows turned on by an earlier call are not switched off here; only HideTooltip
            // deactivates them.
            for (int i = 0; i < tooltipInstances.Count; i++)
            {
                // If two instances share a type, both resolve to the same first matching row, so
                // the later instance overwrites the earlier one.
                TooltipSetting setting = GetTooltipSetting(tooltipInstances[i].tooltipType);
                if(setting is null) continue;
                // Instances with no configured row or an empty loca id are skipped, leaving their
                // row unchanged.
                if (string.IsNullOrEmpty(tooltipInstances[i].locaID)) continue;


                setting.container.SetActive(true);
                setting.localization.SetLoca(tooltipInstances[i].locaID);

                ActivateIcon(setting.icon, tooltipInstances[i].sprite);
            }


            ActivatePanel(position);
        }

        private TooltipSetting GetTooltipSetting(WorldTooltipSystem.TooltipType tooltipType)
        {
            // Linear search that returns the first setting with the requested type, or null if no
            // setting has it.
            for (int i = 0; i < tooltipSettings.Count; i++)
            {
                if (tooltipSettings[i].tooltipType == tooltipType)
                {
                    return tooltipSettings[i];
                }
            }

            return null;
        }

        private void ActivateIcon(Image icon, Sprite sprite)
        {
            // A row without an icon slot ignores the sprite; a null sprite hides an existing icon.
            if (icon == null) return;

            if (sprite == null)
            {
                icon.gameObject.SetActive(false);
            }
            else
            {
                if (!icon.gameObject.activeSelf)
                {
                    icon.gameObject.SetActive(true);
                }

                icon.sprite = sprite;
            }
        }

        private void ActivatePanel(Vector2 position)
        {
            UpdateTooltipPosition(position);
            ActivateContent();
        }

        public void UpdateTooltipPosition(Vector2 position)
        {
            tooltipRectTransform.position = position;
            // The root is moved to the position, and the inner rect's anchor and pivot then decide
            // on which side of that point the content appears.
            SetAnchor(position);
        }

        private void SetAnchor(Vector2 position)
        {
            // Only the x threshold is scaled by the canvas scale factor. Example: width 1920,
            // ratio 0.7 and scale 1 give a threshold of 1344, so x = 1500 counts as left.
            bool left = position.x > gameMenuRectTransform.sizeDelta.x * leftFromMouseScreenRatio * Game.currentGame.gameMenu.GetCanvasScaleFactor;
            bool bottom = position.y > gameMenuRectTransform.sizeDelta.y * bottomMouseScreenRatio;

            float pivotIntensity = left ? 1f : 0f;
            float offset_X_Dir = left ? offset_X : -offset_X;
            // With left true and offset_X 0.1, the x pivot is 1.1, which places the content left
            // of the point with a gap; otherwise it is -0.1. With offset_Y 0.8, the y pivot is 0.8
            // above the bottom band and 0.2 inside it.
            float offset_Y_Dir = bottom ? offset_Y : 1 - offset_Y;

            positionRectTransform.anchorMin = new Vector2(pivotIntensity + offset_X_Dir, offset_Y_Dir);
            positionRectTransform.anchorMax = new Vector2(pivotIntensity + offset_X_Dir, offset_Y_Dir);
            positionRectTransform.pivot = new Vector2(pivotIntensity + offset_X_Dir, offset_Y_Dir);
        }

        public void HideTooltip()
        {
            ActivateContent(false);
           
            for (int i = 0; i < tooltipSettings.Count; i++)
            {
                // Each row's loca id is reset even when the row is already hidden.
                tooltipSettings[i].localization.SetLoca((string)null);

                if (tooltipSettings[i].container.activeSelf)
                {
                    tooltipSettings[i].container.SetActive(false);
                }
            }
        }

        public override void OnBack()
        {
            HideTooltip();
        }
    }
}
