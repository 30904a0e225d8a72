using System;
using TerraScape.PlayerProfile;
using UnityEngine;

namespace TerraScape.Networking
{
    public partial class NetworkPlayer
    {
        [Serializable]
        public struct NetworkPlayerData
        {
            public string playerId;
            public ulong steamId;
            public string playerName;
            public Color playerColor;
            public bool isHost;
            public int points;
            public bool isCheating;
            public string playerTitleID;
            public MetaBannerData metaBannerData;

            public string displayName
            {
                get
                {
                    return playerName;
                }
            }
        }
    }
}
