/*
 * A button that can sit in a radial menu, exposing its Button, icon and hitbox, set up with a
 * select callback and refreshed from a hex cell.
 */
using System;
using TerraScape.Configs;
using TerraScape.Map;
using UnityEngine;
using UnityEngine.UI;

public interface IRadialMenuButton
{
    Button Button { get; }
    Image Icon { get; }
    Image Hitbox { get; }
    bool IsInteractable { get; }
    bool IsRadialButton { get; set; }

    void InitializeAsRadial(Action onSelect);

    void UpdateButtons(HexCell cell);

    void SetInteractable(bool interactable);
}
