/*
 * Resolves a player's banner data and draws it, either onto UI images or onto a renderer's
 * material. The abstract base chooses where the data comes from: an empty ID takes the local
 * profile's banner, and any other ID is looked up among the networked game's players. Subclasses
 * then apply the data one banner category at a time. Initialization can run on its own once the
 * game or the game manager finishes starting up. It can also subscribe to
 * PlayerInfo.MetaPlayerData's OnBannerChanged event so the view redraws whenever the banner
 * changes.
 */
using DG.Tweening;
using MyBox;
using System.Collections.Generic;
using TerraScape.Audio;
using TerraScape.Configs;
using TerraScape.Gameplay;
using TerraScape.Networking;
using TerraScape.Objectives;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static TerraScape.Configs.PlayerConfig;

namespace TerraScape.PlayerProfile
{
    public abstract class PlayerBanner : MonoBehaviour
    {
        /// <summary>
        /// Left empty, this makes Initialize use the local profile's banner instead of a network
        /// lookup.
        /// </summary>
        [SerializeField] private string playerID = string.Empty;
        [SerializeField] private bool autoInit = false;
        [SerializeField] private bool updateOnChange = false;
        /// <summary>
        /// Stays null until Initialize or SetBannerData fills it, which is why ApplyBannerData
        /// checks isInitialized first.
        /// </summary>
        protected MetaBannerData bannerData = null;

        protected bool isInitialized = false;
        /// <summary>
        /// Set only once Initialize has subscribed, so OnEnable does not subscribe a banner that
        /// was never initialized.
        /// </summary>
        private bool listensForChanges = false;

        public abstract void ApplyBannerData();

        private void Start()
        {
            // When a Game exists, this waits for that game's completion event, and otherwise for
            // GameManager's static one. Each handler unsubscribes itself, so initialization runs
            // once.
            if (autoInit)
            {
                if (Game.currentGame != null)
                {
                    Game.currentGame.onGameInitializationComplete += GameInitializationCompleteInit;
                }
                else
                {
                    GameManager.onInitializationComplete += GameManagerInit;
                }
            }
        }
        private void OnEnable()
        {
            if (updateOnChange && listensForChanges && PlayerInfo.MetaPlayerData != null)
            {
                // Removing before adding keeps repeated enables from stacking handlers, which
                // would redraw the banner several times per change.
                PlayerInfo.MetaPlayerData.OnBannerChanged -= OnBannerChanged;
                PlayerInfo.MetaPlayerData.OnBannerChanged += OnBannerChanged;
            }
        }

        private void OnDisable()
        {
            // This unsubscribes even when listensForChanges is false, since removing a handler
            // that was never added does nothing.
            if(updateOnChange && PlayerInfo.MetaPlayerData != null)
            {
                PlayerInfo.MetaPlayerData.OnBannerChanged -= OnBannerChanged;
            }
        }

        private void GameManagerInit(GameManager gameManager)
        {
            // Unsubscribing first stops later raises of this static event from initializing again,
            // and drops the static event's reference to this component.
            GameManager.onInitializationComplete -= GameManagerInit;
            Initialize();
        }

        private void GameInitializationCompleteInit()
        {
            Game.currentGame.onGameInitializationComplete -= GameInitializationCompleteInit;
            Initialize();
        }

        /// <summary>
        /// Uses the serialized playerID. When updateOnChange is set, PlayerInfo.MetaPlayerData must
        /// already exist here.
        /// </summary>
        public void Initialize()
        {
            if (updateOnChange)
            {
                PlayerInfo.MetaPlayerData.OnBannerChanged -= OnBannerChanged;
                PlayerInfo.MetaPlayerData.OnBannerChanged += OnBannerChanged;
                listensForChanges = true;
            }
            Initialize(playerID);
        }

        private void OnBannerChanged()
        {
            ApplyBannerData();
        }

        /// <summary>
        /// An empty ID reads the local profile. Otherwise, with a running Game, the network lookup
        /// must succeed, and without a Game only a warning is logged. isInitialized is set only on
        /// success, so a failed ID leaves ApplyBannerData doing nothing.
        /// </summary>
        public void Initialize(string playerID)
        {
            this.playerID = playerID;
            if (string.IsNullOrEmpty(this.playerID))
            {
                bannerData = MetaProgression.GetPlayerProfileData().BannerData;
            }
            else if (Game.currentGame != null)
            {
                if (!GetNetworkPlayerData(playerID)) return;
            }
            else
            {
                Debug.LogWarning("Cannot Set Player Banner");
                return;
            }

            isInitialized = true;
            ApplyBannerData();
        }

        private bool GetNetworkPlayerData(string playerID)
        {
            // this.playerID equals the parameter here, because Initialize assigns it just before
            // calling. On a miss, bannerData keeps its previous value.
            var playerData = NetworkManager._networkManager.GetPlayerDataById(this.playerID);

            if (playerData != null)
            {
                bannerData = playerData.Value.metaBannerData;
                return true;
            }

            Debug.LogWarning("Cannot Set Player Banner - Player Does Not Exist: " + this.playerID);
            return false;
        }

        private NetworkPlayer GetNetworkPlayer(string playerID)
        {
            // Scans every NetworkPlayer in the scene and returns the first with a matching ID, or
            // null if none matches.
            NetworkPlayer[] netPlayers = FindObjectsOfType<NetworkPlayer>();

            for (int i = 0; i < netPlayers.Length; i++)
            {
                if (netPlayers[i].playerData.playerId == playerID)
                {
                    return netPlayers[i];
                }
            }
            return null;
        }

        private bool SetBannerDataByPlayer(string playerID)
        {
            NetworkPlayer player = GetNetworkPlayer(playerID);
            if (player != null)
            {
                bannerData = player.GetMetaBannerData();
                return true;
            }
            Debug.LogWarning("Cannot Set Player Banner - Player Does Not Exist: " + this.playerID);
            return false;
        }
    }

    //Put this on the screen gameobject
    public class PlayerBanner2D : PlayerBanner
    {
        [SerializeField] private List<BannerElementContainer> bannerElements = new List<BannerElementContainer>();

        /// <summary>
        /// Pairs one banner category with the Image that shows it.
        /// </summary>
        [System.Serializable]
        private class BannerElementContainer
        {
            [SerializeField] private PlayerBannerCategoryType bannerCategoryType;
            [SerializeField] private Image image = null;
            public Image Image => image;
            public PlayerBannerCategoryType Type => bannerCategoryType;

            public void SetElement(MetaBannerData bannerData)
            {
                Color bannerColor = bannerData.GetCurrentBannerColor(Type);
                // The sprite comes from the profile's banner config, keyed by the category's
                // current ID, while the tint comes from the banner data itself.
                Sprite bannerSprite = MetaProgression.GetPlayerProfileData().GetPlayerBannerConfig(
                                bannerData.GetCurrentBannderID(Type), Type).Image;

                image.sprite = bannerSprite;
                image.color = bannerColor;
            }

            /// <summary>
            /// Every entry with this category is applied in turn, so the last match wins, and with
            /// no match the image is left unchanged.
            /// </summary>
            public void SetElement(List<MetaBannerElementData> bannerElementDatas)
            {
                for(int i = 0; i < bannerElementDatas.Count; i++)
                {
                    if (Type == bannerElementDatas[i].Type)
                    {
                        Color bannerColor = bannerElementDatas[i].Color;
                        Sprite bannerSprite = MetaProgression.GetPlayerProfileData().GetPlayerBannerConfig(
                                        bannerElementDatas[i].ID, Type).Image;

                        image.sprite = bannerSprite;
                        image.color = bannerColor;
                    }
                }
                
            }
        }

        /// <summary>
        /// Null is ignored. Marking the banner initialized lets ApplyBannerData draw without going
        /// through Initialize.
        /// </summary>
        public void SetBannerData(MetaBannerData bannerData)
        {
            if (bannerData != null)
            {
                isInitialized = true;
                this.bannerData = bannerData;
                ApplyBannerData();
            }
        }

        /// <summary>
        /// Writes the images directly without storing bannerData or setting isInitialized. A later
        /// ApplyBannerData, for example from OnBannerChanged, redraws from the stored data. A null
        /// or empty list changes nothing.
        /// </summary>
        public void SetBannerData(List<MetaBannerElementData> bannerElementDatas)
        {
            if (bannerElementDatas != null && bannerElementDatas.Count > 0)
            {
                for (int i = 0; i < bannerElements.Count; i++)
                {
                    bannerElements[i].SetElement(bannerElementDatas);
                }
            }
        }

        public override void ApplyBannerData()
        {
            if (!isInitialized) return;

            for (int i = 0; i < bannerElements.Count; i++)
            {
                bannerElements[i].SetElement(bannerData);
            }
        }
    }

    //Put this on the renderer of the gameobject
    public class PlayerBanner3D : PlayerBanner
    {
        [SerializeField] private Renderer bannerRenderer = null;
        [SerializeField] private List<BannerElementContainer> bannerElements = new List<BannerElementContainer>();
        /// <summary>
        /// Names the shader properties that receive this category's texture and color.
        /// </summary>
        [System.Serializable]
        private class BannerElementContainer
        {
            [SerializeField] private PlayerBannerCategoryType bannerCategoryType;
            [SerializeField] private string propertyTextureName;
            [SerializeField] private string propertyColorName;
            public string TextureName => propertyTextureName;
            public string ColorName => propertyColorName;
            public PlayerBannerCategoryType Type => bannerCategoryType;

            public void SetElement(MetaBannerData bannerData, Material material)
            {
                Color bannerColor = bannerData.GetCurrentBannerColor(Type);
                Texture2D bannerTexture = MetaProgression.GetPlayerProfileData().GetPlayerBannerConfig(
                                bannerData.GetCurrentBannderID(Type), Type).Texture;

                material.SetTexture(TextureName, bannerTexture);
                material.SetColor(ColorName, bannerColor);
            }
        }

        public override void ApplyBannerData()
        {
            if (!isInitialized) return;

            for (int i = 0; i < bannerElements.Count; i++)
            {
                // Renderer.material gives this renderer its own material instance, so other
                // objects sharing the original material keep their look.
                bannerElements[i].SetElement(bannerData, bannerRenderer.material);
            }
        }
    }
}
