/*
 * Empty MonoBehaviour component with no fields, methods or Unity callbacks.
 */
using TerraScape.Settings;
using TerraScape.Map;
using TerraScape.TickSystem;
using UnityEngine;
using TerraScape.Gameplay;


namespace TerraScape.Dev
{
    public class DevTools : MonoBehaviour
    {
    }
}
