/*
 * On Start, sets the hardware cursor to the Main icon from the loaded configurations.
 */
using TerraScape.Configs;
using UnityEngine;

namespace TerraScape.Gameplay
{
    public class SetDefaultCursorIconAtStart : MonoBehaviour
    {
        void Start()
        {
            Configurations._configs.gameCursorIcons.SetHardwareCursor(GameCursorIcons.CursorType.Main);
        }
    }
}
