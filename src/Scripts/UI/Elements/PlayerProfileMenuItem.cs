/*
 * Shows the local player's name and current title in a menu, refreshing on every enable and
 * whenever the title changes. If the game manager does not exist on the first enable, Initialize
 * waits for the manager's completion event. Initialize subscribes to the title-changed event, and
 * OnDisable unsubscribes from it.
 */
using TerraScape.Gameplay;
using TerraScape.Loca;
using UnityEngine;

namespace TerraScape.UI
{
    public class PlayerProfileMenuItem : MonoBehaviour
    {
        [SerializeField] private TMPro.TextMeshProUGUI playerName;
        [SerializeField] private TMPLocalization playerTitleLoca;

        private bool initialized;

        private void OnEnable()
        {
            if (!initialized)
            {
                if (GameManager._gameManager == null)
                {
                    // Returning here means no player data is read before the manager exists.
                    // Initialize, which also refreshes the labels, runs when the completion event
                    // fires.
                    GameManager.onInitializationComplete += (_) => { Initialize(); };
                    return;
                }
                Initialize();
            }
            UpdatePlayerData();
        }

        private void Initialize()
        {
            initialized = true;
            UpdatePlayerData();
            // Without meta player data the labels are still filled, but no title-change listener
            // is attached.
            if (PlayerInfo.MetaPlayerData == null)
            {
                Debug.LogWarning("Player Data Not Loaded");
                return;
            }
            PlayerInfo.MetaPlayerData.OnTitleChanged += UpdatePlayerData;
        }

        private void OnDisable()
        {
            if (PlayerInfo.MetaPlayerData != null)
            {
                PlayerInfo.MetaPlayerData.OnTitleChanged -= UpdatePlayerData;
            }
        }

        private void UpdatePlayerData()
        {
            playerName.text = PlayerInfo.GetName();
            playerTitleLoca.SetLoca(PlayerInfo.GetCurrentTitleLocaID());
        }
    }
}
