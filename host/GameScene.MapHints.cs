using System.Collections.Generic;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Loca;
using TerraScape.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static TerraScape.Host.Scenes;

namespace TerraScape.Host
{
    /// <summary>The game scene's hints over the map: the hovered cell's tooltip and the arrows towards pings off the screen.</summary>
    public static partial class GameScene
    {
        /// <summary>
        /// The map's hover tooltip: the panel with a line for each kind of thing on a cell (its biome, feature, blocker,
        /// building, merged building), the system that shows it once the pointer rests on a cell, started once the game
        /// is initialized (no script of the game starts it).
        /// </summary>
        private static void CreateWorldTooltip(GameMenu gameMenu)
        {
            foreach (string madeUp in new[] { "worldTooltipPanel", "worldTooltipSystem" })
            {
                Component component = Get<Component>(gameMenu, madeUp);
                if (component != null)
                {
                    Object.DestroyImmediate(component.gameObject);
                }
            }
            WorldTooltipPanel panel = HiddenPanel<WorldTooltipPanel>(gameMenu.transform);
            RectTransform content = Get<RectTransform>(panel, "content");
            Set(panel, "tooltipRectTransform", content);
            Set(panel, "positionRectTransform", content);
            System.Type settingType = typeof(WorldTooltipPanel).GetNestedType("TooltipSetting", System.Reflection.BindingFlags.NonPublic);
            System.Collections.IList settings = (System.Collections.IList)System.Activator.CreateInstance(typeof(List<>).MakeGenericType(settingType));
            foreach (WorldTooltipSystem.TooltipType type in new[] { WorldTooltipSystem.TooltipType.Biome, WorldTooltipSystem.TooltipType.Feature, WorldTooltipSystem.TooltipType.Blocker,
                WorldTooltipSystem.TooltipType.Building, WorldTooltipSystem.TooltipType.MergedBuilding })
            {
                RectTransform container = Ui<RectTransform>(content, "tooltip" + type);
                container.gameObject.SetActive(false);
                object setting = System.Activator.CreateInstance(settingType);
                Set(setting, "container", container.gameObject);
                Set(setting, "nameID", type.ToString());
                Set(setting, "tooltipType", type);
                Set(setting, "localization", Ui<TMPLocalization>(container, "tooltip" + type + "Name"));
                Set(setting, "icon", Ui<Image>(container, "tooltip" + type + "Icon"));
                settings.Add(setting);
            }
            Set(panel, "tooltipSettings", settings);
            Set(gameMenu, "worldTooltipPanel", panel);

            WorldTooltipSystem system = new GameObject("WorldTooltipSystem").AddComponent<WorldTooltipSystem>();
            Set(system, "worldTooltipPanel", panel);
            Set(gameMenu, "worldTooltipSystem", system);
            TerraScape.Gameplay.Game.currentGame.onGameInitializationComplete += system.Initialize;
        }

        /// <summary>
        /// The arrows towards pings off the screen: the panel (over the whole screen) that keeps an arrow for each ping
        /// and turns it towards it as the camera moves; the ping's prefab asks for its arrow once it is placed and
        /// removes it when it goes. An arrow shows the ping's label and focuses the camera on the ping when clicked.
        /// </summary>
        private static void CreatePositionHints(GameMenu gameMenu)
        {
            GameObject hints = new GameObject("PositionHints", typeof(RectTransform));
            hints.transform.SetParent(gameMenu.transform, false);
            GameObject panelObject = new GameObject("PositionHintPanel", typeof(RectTransform));
            panelObject.transform.SetParent(hints.transform, false);
            panelObject.SetActive(false);
            PositionHintPanel panel = panelObject.AddComponent<PositionHintPanel>();
            Set(panel, "content", Ui<RectTransform>(panelObject.transform, "content"));
            Canvas canvas = Ui<Canvas>(panelObject.transform, "PositionHintCanvas");
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
            Set(panel, "canvas", canvas);

            GameObject arrow = EngineLoop.CreatePrefab("PingHint", typeof(RectTransform), typeof(Button), typeof(PositionHint));
            RectTransform arrowContent = Ui<RectTransform>(arrow.transform, "content");
            Set(arrow.GetComponent<PositionHint>(), "content", arrowContent.gameObject);
            Set(arrow.GetComponent<PositionHint>(), "rotatingGameObject", Ui<Image>(arrowContent, "arrow").gameObject);
            Ui<TextMeshProUGUI>(arrowContent, "pingHint").text = "Ping";
            PersistentCall.Add(arrow.GetComponent<Button>(), arrow.GetComponent<PositionHint>(), nameof(PositionHint.FocusCell));
            Set(panel, "pingIconPrefab", arrow.GetComponent<PositionHint>());
            panelObject.SetActive(true);

            GameObject ping = Configurations().markers.MapPing.Prefab;
            if (ping.GetComponent<PositionHintTrigger>() == null)
            {
                PositionHintTrigger trigger = ping.AddComponent<PositionHintTrigger>();
                PersistentCall.Add(ping.GetComponent<TerraScape.Buildings.PlacedBuilding>(), "onBuilt", trigger, nameof(PositionHintTrigger.CreatePositionHint));
                PersistentCall.Add(ping.GetComponent<TerraScape.Buildings.PlacedBuilding>(), "onBuiltByOtherPlayer", trigger, nameof(PositionHintTrigger.CreatePositionHint));
            }
        }
    }
}
