/*
 * Keeps one SteamFunctionsManager alive across scene loads. The first instance to wake registers
 * itself and survives scene changes, and later ones destroy their own object.
 */
using UnityEngine;

namespace Terrascape.Steamworks {
    public class SteamFunctionsManager : MonoBehaviour {

        protected static SteamFunctionsManager s_instance;

        protected static SteamFunctionsManager Instance {
            get {
                if (s_instance == null) {
                    // AddComponent runs the new component's Awake immediately, which stores it in
                    // s_instance, so the next access returns that same instance.
                    return new GameObject("Steam Functions Manager").AddComponent<SteamFunctionsManager>();
                }
                else {
                    return s_instance;
                }
            }
        }

        void Awake() {
            if (s_instance != null) {
                Debug.Log("Destroy existing SteamFunction Manager instance");
                Destroy(gameObject);
                return;
            }
            else {
                s_instance = this;
            }

            DontDestroyOnLoad(gameObject);
        }
    }
}
