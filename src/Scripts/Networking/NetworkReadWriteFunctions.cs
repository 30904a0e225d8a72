using System.Collections.Generic;
using Mirror;
using TerraScape.Configs;
using TerraScape.GameEvents;
using TerraScape.Gameplay;
using TerraScape.Objectives;
using TerraScape.PlayerProfile;
using TerraScape.Utilities;

namespace TerraScape.Networking
{
    public static class NetworkReadWriteFunctions
    {
        public static void WriteHexCoordinates(this NetworkWriter writer, HexCoordinates value)
        {
            writer.WriteInt(value.X);
            writer.WriteInt(value.Z);
        }

        public static HexCoordinates ReadHexCoordinates(this NetworkReader reader)
        {
            int x = reader.ReadInt();
            int z = reader.ReadInt();
            return new HexCoordinates(x, z);
        }

        public static void WriteDeterministics(this NetworkWriter writer, Deterministics value)
        {
            writer.WriteInt(value.enumValue);
            writer.WriteInt(value.count);
        }

        public static Deterministics ReadDeterministics(this NetworkReader reader)
        {
            int enumValue = reader.ReadInt();
            int count = reader.ReadInt();
            return new Deterministics(enumValue, count);
        }

        public static void WriteNetworkPlayerData(this NetworkWriter writer, NetworkPlayer.NetworkPlayerData value)
        {
            writer.WriteString(value.playerId);
            writer.WriteULong(value.steamId);
            writer.WriteString(value.playerName);
            writer.WriteColor(value.playerColor);
            writer.WriteBool(value.isHost);
            writer.WriteInt(value.points);
            writer.WriteBool(value.isCheating);
            writer.WriteString(value.playerTitleID);
            writer.WriteMetaBannerData(value.metaBannerData);
        }

        public static NetworkPlayer.NetworkPlayerData ReadNetworkPlayerData(this NetworkReader reader)
        {
            NetworkPlayer.NetworkPlayerData value = new NetworkPlayer.NetworkPlayerData();
            value.playerId = reader.ReadString();
            value.steamId = reader.ReadULong();
            value.playerName = reader.ReadString();
            value.playerColor = reader.ReadColor();
            value.isHost = reader.ReadBool();
            value.points = reader.ReadInt();
            value.isCheating = reader.ReadBool();
            value.playerTitleID = reader.ReadString();
            value.metaBannerData = reader.ReadMetaBannerData();
            return value;
        }

        public static void WritePlayerGameData(this NetworkWriter writer, NetworkPlayer.PlayerGameData value)
        {
            writer.WriteInt(value.playerLevel);
            writer.WriteInt(value.overallHighestPlayerLevel);
            writer.WriteInt(value.keepLevel);
            writer.WriteInt(value.overallHighestKeepLevel);
            writer.WriteBool(value.choseDeckOrExtraForTurn);
            writer.WriteList(value.unlockedDecks);
            writer.WriteList(value.currentBuildings);
            writer.WriteList(value.currentExtras);
        }

        public static NetworkPlayer.PlayerGameData ReadPlayerGameData(this NetworkReader reader)
        {
            NetworkPlayer.PlayerGameData value = new NetworkPlayer.PlayerGameData();
            value.playerLevel = reader.ReadInt();
            value.overallHighestPlayerLevel = reader.ReadInt();
            value.keepLevel = reader.ReadInt();
            value.overallHighestKeepLevel = reader.ReadInt();
            value.choseDeckOrExtraForTurn = reader.ReadBool();
            value.unlockedDecks = reader.ReadList<DeckType>();
            value.currentBuildings = reader.ReadList<BuildingStack>();
            value.currentExtras = reader.ReadList<CardStack>();
            return value;
        }

        public static void WriteTurnData(this NetworkWriter writer, NetworkPlayer.TurnData value)
        {
            writer.WriteBool(value.hasTurn);
            writer.WriteInt(value.turn);
            writer.WriteInt(value.overallTurn);
            writer.WriteInt(value.lastOverallTurn);
            writer.WriteBool(value.isLastTurn);
            writer.WriteBool(value.checkGameOverStateAtStart);
        }

        public static NetworkPlayer.TurnData ReadTurnData(this NetworkReader reader)
        {
            NetworkPlayer.TurnData value = new NetworkPlayer.TurnData();
            value.hasTurn = reader.ReadBool();
            value.turn = reader.ReadInt();
            value.overallTurn = reader.ReadInt();
            value.lastOverallTurn = reader.ReadInt();
            value.isLastTurn = reader.ReadBool();
            value.checkGameOverStateAtStart = reader.ReadBool();
            return value;
        }

        public static void WriteDeckType(this NetworkWriter writer, DeckType value)
        {
            writer.WriteInt((int)value);
        }

        public static DeckType ReadDeckType(this NetworkReader reader)
        {
            return (DeckType)reader.ReadInt();
        }

        public static void WriteTimestamp(this NetworkWriter writer, Timestamp value)
        {
            if (value == null)
            {
                writer.WriteBool(false);
                return;
            }
            writer.WriteBool(true);
            writer.WriteString(value.dateTimeString);
        }

        public static Timestamp ReadTimestamp(this NetworkReader reader)
        {
            if (!reader.ReadBool())
            {
                return null;
            }
            Timestamp value = new Timestamp();
            value.dateTimeString = reader.ReadString();
            return value;
        }

        public static void WriteBuildingStack(this NetworkWriter writer, BuildingStack value)
        {
            if (value == null)
            {
                writer.WriteBool(false);
                return;
            }
            writer.WriteBool(true);
            writer.WriteInt((int)value.buildingType);
            writer.WriteInt((int)value.legendaryBuildingType);
            writer.WriteInt(value.count);
            writer.WriteBool(value.infinite);
        }

        public static BuildingStack ReadBuildingStack(this NetworkReader reader)
        {
            if (!reader.ReadBool())
            {
                return null;
            }
            BuildingStack value = new BuildingStack();
            value.buildingType = (BuildingType)reader.ReadInt();
            value.legendaryBuildingType = (LegendaryBuildingType)reader.ReadInt();
            value.count = reader.ReadInt();
            value.infinite = reader.ReadBool();
            return value;
        }

        public static void WriteCardStack(this NetworkWriter writer, CardStack value)
        {
            if (value == null)
            {
                writer.WriteBool(false);
                return;
            }
            writer.WriteBool(true);
            writer.WriteInt((int)value.cardType);
            writer.WriteInt(value.count);
            writer.WriteBool(value.infinite);
        }

        public static CardStack ReadCardStack(this NetworkReader reader)
        {
            if (!reader.ReadBool())
            {
                return null;
            }
            CardStack value = new CardStack();
            value.cardType = (ExtraCardType)reader.ReadInt();
            value.count = reader.ReadInt();
            value.infinite = reader.ReadBool();
            return value;
        }

        public static void WriteMetaBannerData(this NetworkWriter writer, MetaBannerData value)
        {
            if (value == null)
            {
                writer.WriteBool(false);
                return;
            }
            writer.WriteBool(true);
            writer.WriteList(value.BannerElements);
        }

        public static MetaBannerData ReadMetaBannerData(this NetworkReader reader)
        {
            if (!reader.ReadBool())
            {
                return null;
            }
            List<MetaBannerElementData> bannerElements = reader.ReadList<MetaBannerElementData>();
            return new MetaBannerData(bannerElements ?? new List<MetaBannerElementData>(), new List<string>());
        }

        public static void WriteMetaBannerElementData(this NetworkWriter writer, MetaBannerElementData value)
        {
            if (value == null)
            {
                writer.WriteBool(false);
                return;
            }
            writer.WriteBool(true);
            writer.WriteInt((int)value.Type);
            writer.WriteString(value.ID);
            writer.WriteColor(value.Color);
        }

        public static MetaBannerElementData ReadMetaBannerElementData(this NetworkReader reader)
        {
            if (!reader.ReadBool())
            {
                return null;
            }
            PlayerConfig.PlayerBannerCategoryType type = (PlayerConfig.PlayerBannerCategoryType)reader.ReadInt();
            string id = reader.ReadString();
            return new MetaBannerElementData(type, id, reader.ReadColor());
        }

        public static void WriteMetaUnlockIDs(this NetworkWriter writer, List<ObjectiveData> value)
        {
            writer.WriteList(value);
        }

        public static List<ObjectiveData> ReadMetaUnlockIDs(this NetworkReader reader)
        {
            return reader.ReadList<ObjectiveData>();
        }

        public static void WriteObjectiveData(this NetworkWriter writer, ObjectiveData value)
        {
            if (value == null)
            {
                writer.WriteBool(false);
                return;
            }
            writer.WriteBool(true);
            writer.WriteString(value.uniqueID);
            writer.WriteInt((int)value.ObjectiveType);
            writer.WriteInt((int)value.state);
            writer.WriteInt(value.progress);
        }

        public static ObjectiveData ReadObjectiveData(this NetworkReader reader)
        {
            if (!reader.ReadBool())
            {
                return null;
            }
            ObjectiveData value = new ObjectiveData(reader.ReadString());
            value.ObjectiveType = (ObjectiveType)reader.ReadInt();
            value.state = (GameEventState)reader.ReadInt();
            value.progress = reader.ReadInt();
            return value;
        }
    }
}
