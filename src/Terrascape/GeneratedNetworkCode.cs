/*
 * Pairs every type that crosses the network with a function that appends its fields to a Mirror
 * NetworkWriter and a function that rebuilds it from a NetworkReader in the same order. Composite
 * records such as player, game, map, statistics and log data are written field by field. Nested
 * lists, arrays and enums go to smaller helpers, and a few types go to
 * TerraScape.Networking.NetworkReadWriteFunctions. InitReadWriters runs before the first scene
 * loads and stores these functions in Mirror's static Writer<T>.write and Reader<T>.read slots,
 * which is how WriteList, ReadList, WriteArray and ReadArray find the per-element functions.
 * Nullable records carry a leading presence bool, and enums travel as their underlying integers.
 * Because nothing on the wire names a field, each writer and its reader must keep exactly the same
 * sequence.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Mirror;

namespace Mirror
{
    /// <summary>
    /// Holds only static extension methods and one static initializer, so it keeps no instance
    /// state. The only shared state it touches is the set of static Writer&lt;T&gt;.write and
    /// Reader&lt;T&gt;.read slots. Because every helper extends NetworkWriter or NetworkReader,
    /// composites chain calls such as writer._WriteMapData_INetworkConnection(value). Adding a
    /// field to any record means adding one line to its writer and one to its reader at the same
    /// position in each.
    /// </summary>
    public static class GeneratedNetworkCode
    {
        /// <summary>
        /// Returns a default TimeSnapshotMessage without touching the reader, which is why the
        /// parameter is discarded. The writer below emits no body bytes, so both sides agree on a
        /// body length of zero. If this message ever gains a field, both methods must start
        /// handling it together, or the two sides will disagree on how many bytes the body holds.
        /// </summary>
        public static TimeSnapshotMessage _ReadTimeSnapshotMessage_INetworkConnection(this NetworkReader _)
        {
            return default;
        }

        /// <summary>
        /// Writes an empty body. For a message with no fields, nothing beyond the message's type
        /// needs to reach the receiver, and the reader above consumes zero bytes to stay in step.
        /// </summary>
        public static void _WriteTimeSnapshotMessage_INetworkConnection(this NetworkWriter _, TimeSnapshotMessage value)
        {
        }

        /// <summary>
        /// Same empty-body pattern as TimeSnapshotMessage: no bytes are consumed and a default
        /// ReadyMessage comes back, so receiving it conveys only that it arrived.
        /// </summary>
        public static ReadyMessage _ReadReadyMessage_INetworkConnection(this NetworkReader _)
        {
            return default;
        }

        /// <summary>
        /// Emits nothing, keeping the body length at zero to match the reader above.
        /// </summary>
        public static void _WriteReadyMessage_INetworkConnection(this NetworkWriter _, ReadyMessage value)
        {
        }

        /// <summary>
        /// NotReadyMessage also has an empty body; the default value returned carries no
        /// information beyond its type.
        /// </summary>
        public static NotReadyMessage _ReadNotReadyMessage_INetworkConnection(this NetworkReader _)
        {
            return default;
        }

        /// <summary>
        /// Writes nothing, mirroring the empty reader above.
        /// </summary>
        public static void _WriteNotReadyMessage_INetworkConnection(this NetworkWriter _, NotReadyMessage value)
        {
        }

        /// <summary>
        /// AddPlayerMessage is read as an empty body as well, so nothing about the player being
        /// added is taken from this message's bytes.
        /// </summary>
        public static AddPlayerMessage _ReadAddPlayerMessage_INetworkConnection(this NetworkReader _)
        {
            return default;
        }

        /// <summary>
        /// No fields are written, keeping the layout in step with the reader above.
        /// </summary>
        public static void _WriteAddPlayerMessage_INetworkConnection(this NetworkWriter _, AddPlayerMessage value)
        {
        }

        /// <summary>
        /// Rebuilds a SceneMessage from three values in the order the writer emits them: the scene
        /// name string, the operation as a single byte, then the customHandling bool. C# evaluates
        /// object-initializer assignments top to bottom, so the line order here is the read order.
        /// Swapping sceneOperation and customHandling would make the reader take the operation byte
        /// as a bool and the bool byte as the operation.
        /// </summary>
        public static SceneMessage _ReadSceneMessage_INetworkConnection(this NetworkReader reader)
        {
            return new SceneMessage
            {
                sceneName = reader.ReadString(),
                sceneOperation = reader._ReadSceneOperation_INetworkConnection(),
                customHandling = reader.ReadBool()
            };

        }
        /// <summary>
        /// Reads one byte and casts it to SceneOperation without checking it against the enum's
        /// named members. A byte such as 200 that matches no member still yields a SceneOperation
        /// holding 200, so code that switches on the result needs a default branch.
        /// </summary>
        public static Mirror.SceneOperation _ReadSceneOperation_INetworkConnection(this NetworkReader reader)
        {
            return (Mirror.SceneOperation)reader.ReadByte();
        }

        /// <summary>
        /// Emits the SceneMessage fields in the reader's order. For a scene name "Level", any
        /// operation and customHandling true, the body is the encoded string, then one operation
        /// byte, then one bool.
        /// </summary>
        public static void _WriteSceneMessage_INetworkConnection(this NetworkWriter writer, SceneMessage value)
        {
            writer.WriteString(value.sceneName);
            writer._WriteSceneOperation_INetworkConnection(value.sceneOperation);
            writer.WriteBool(value.customHandling);
        }

        /// <summary>
        /// Narrows the enum to a byte, so only underlying values 0 through 255 survive. The cast
        /// keeps the low eight bits, so an underlying value of 256 would be sent as 0 and read back
        /// as whichever member has value 0.
        /// </summary>
        public static void _WriteSceneOperation_INetworkConnection(this NetworkWriter writer, Mirror.SceneOperation value)
        {
            writer.WriteByte((byte)value);
        }
        /// <summary>
        /// Reads a CommandMessage as netId (uint), componentIndex (byte), functionHash (ushort) and
        /// a size-prefixed payload, in the writer's order. Because componentIndex is a byte,
        /// components on one object can be addressed only as indices 0 through 255, and
        /// functionHash ranges over 0 through 65535.
        /// </summary>
        public static CommandMessage _ReadCommandMessage_INetworkConnection(this NetworkReader reader)
        {
            return new CommandMessage
            {
                netId = reader.ReadUInt(),
                componentIndex = reader.ReadByte(),
                functionHash = reader.ReadUShort(),
                payload = reader.ReadBytesAndSizeSegment()
            };
        }

        /// <summary>
        /// Writes the command header and then the payload. For netId 7, componentIndex 2 and
        /// functionHash 500, the body starts with the uint 7, the byte 2 and the ushort 500,
        /// followed by the payload's size and its bytes.
        /// </summary>
        public static void _WriteCommandMessage_INetworkConnection(this NetworkWriter writer, CommandMessage value)
        {
            writer.WriteUInt(value.netId);
            writer.WriteByte(value.componentIndex);
            writer.WriteUShort(value.functionHash);
            writer.WriteBytesAndSizeSegment(value.payload);
        }
        /// <summary>
        /// RpcMessage uses CommandMessage's layout field for field, so the two differ only in the
        /// message type they are dispatched as. Each has its own pair of methods, so changing one
        /// layout leaves the other untouched.
        /// </summary>
        public static RpcMessage _ReadRpcMessage_INetworkConnection(this NetworkReader reader)
        {
            return new RpcMessage
            {
                netId = reader.ReadUInt(),
                componentIndex = reader.ReadByte(),
                functionHash = reader.ReadUShort(),
                payload = reader.ReadBytesAndSizeSegment()
            };
        }

        /// <summary>
        /// Mirrors the reader above: uint netId, byte componentIndex, ushort functionHash, then the
        /// size-prefixed payload.
        /// </summary>
        public static void _WriteRpcMessage_INetworkConnection(this NetworkWriter writer, RpcMessage value)
        {
            writer.WriteUInt(value.netId);
            writer.WriteByte(value.componentIndex);
            writer.WriteUShort(value.functionHash);
            writer.WriteBytesAndSizeSegment(value.payload);
        }
        /// <summary>
        /// RpcBufferMessage is nothing but a size-prefixed byte segment. Any structure inside the
        /// payload is decided by the code that filled it, not by this method.
        /// </summary>
        public static RpcBufferMessage _ReadRpcBufferMessage_INetworkConnection(this NetworkReader reader)
        {
            return new RpcBufferMessage
            {
                payload = reader.ReadBytesAndSizeSegment()
            };
        }

        /// <summary>
        /// Writes the payload's size and bytes, the counterpart of ReadBytesAndSizeSegment in the
        /// reader above.
        /// </summary>
        public static void _WriteRpcBufferMessage_INetworkConnection(this NetworkWriter writer, RpcBufferMessage value)
        {
            writer.WriteBytesAndSizeSegment(value.payload);
        }
        /// <summary>
        /// Reads nine spawn fields in a fixed order: netId, isLocalPlayer, isOwner, sceneId as a
        /// ulong, assetId as a uint, position, rotation, scale and the payload. The two leading
        /// bools look the same on the wire, so their order here and in the writer is the only thing
        /// that keeps isLocalPlayer and isOwner apart.
        /// </summary>
        public static SpawnMessage _ReadSpawnMessage_INetworkConnection(this NetworkReader reader)
        {
            return new SpawnMessage
            {
                netId = reader.ReadUInt(),
                isLocalPlayer = reader.ReadBool(),
                isOwner = reader.ReadBool(),
                sceneId = reader.ReadULong(),
                assetId = reader.ReadUInt(),
                position = reader.ReadVector3(),
                rotation = reader.ReadQuaternion(),
                scale = reader.ReadVector3(),
                payload = reader.ReadBytesAndSizeSegment()
            };
        }

        /// <summary>
        /// Writes the spawn fields in the reader's order. position and scale both use WriteVector3
        /// and sit on either side of the quaternion, so moving rotation in only one of the two
        /// methods would make the reader take quaternion bytes as vector components.
        /// </summary>
        public static void _WriteSpawnMessage_INetworkConnection(this NetworkWriter writer, SpawnMessage value)
        {
            writer.WriteUInt(value.netId);
            writer.WriteBool(value.isLocalPlayer);
            writer.WriteBool(value.isOwner);
            writer.WriteULong(value.sceneId);
            writer.WriteUInt(value.assetId);
            writer.WriteVector3(value.position);
            writer.WriteQuaternion(value.rotation);
            writer.WriteVector3(value.scale);
            writer.WriteBytesAndSizeSegment(value.payload);
        }
        /// <summary>
        /// Reads netId, then isOwner, then isLocalPlayer. That is the reverse of SpawnMessage,
        /// where isLocalPlayer comes first, so code copied between the two messages must keep each
        /// one's own order.
        /// </summary>
        public static ChangeOwnerMessage _ReadChangeOwnerMessage_INetworkConnection(this NetworkReader reader)
        {
            return new ChangeOwnerMessage
            {
                netId = reader.ReadUInt(),
                isOwner = reader.ReadBool(),
                isLocalPlayer = reader.ReadBool()
            };
        }

        /// <summary>
        /// Writes the same three values in the order the reader above consumes them: uint, owner
        /// bool, local-player bool.
        /// </summary>
        public static void _WriteChangeOwnerMessage_INetworkConnection(this NetworkWriter writer, ChangeOwnerMessage value)
        {
            writer.WriteUInt(value.netId);
            writer.WriteBool(value.isOwner);
            writer.WriteBool(value.isLocalPlayer);
        }

        /// <summary>
        /// ObjectSpawnStartedMessage has an empty body; the default value is returned without
        /// consuming any bytes.
        /// </summary>
        public static ObjectSpawnStartedMessage _ReadObjectSpawnStartedMessage_INetworkConnection(this NetworkReader _)
        {
            return default;
        }

        /// <summary>
        /// Writes nothing, matching the empty reader above.
        /// </summary>
        public static void _WriteObjectSpawnStartedMessage_INetworkConnection(this NetworkWriter _, ObjectSpawnStartedMessage value)
        {
        }

        /// <summary>
        /// Like the started message, the finished message is read as an empty body.
        /// </summary>
        public static ObjectSpawnFinishedMessage _ReadObjectSpawnFinishedMessage_INetworkConnection(this NetworkReader _)
        {
            return default;
        }

        /// <summary>
        /// Emits no bytes; only the arrival of the message matters at this layer.
        /// </summary>
        public static void _WriteObjectSpawnFinishedMessage_INetworkConnection(this NetworkWriter _, ObjectSpawnFinishedMessage value)
        {
        }

        /// <summary>
        /// Reads only the uint netId; the destroy message carries no other data.
        /// </summary>
        public static ObjectDestroyMessage _ReadObjectDestroyMessage_INetworkConnection(this NetworkReader reader)
        {
            return new ObjectDestroyMessage
            {
                netId = reader.ReadUInt()
            };
        }

        /// <summary>
        /// Writes the single netId, so the body is exactly one uint.
        /// </summary>
        public static void _WriteObjectDestroyMessage_INetworkConnection(this NetworkWriter writer, ObjectDestroyMessage value)
        {
            writer.WriteUInt(value.netId);
        }

        /// <summary>
        /// Hide uses the same one-field layout as destroy; only the message type tells them apart.
        /// </summary>
        public static ObjectHideMessage _ReadObjectHideMessage_INetworkConnection(this NetworkReader reader)
        {
            return new ObjectHideMessage
            {
                netId = reader.ReadUInt()
            };
        }

        /// <summary>
        /// Writes the netId the reader above expects.
        /// </summary>
        public static void _WriteObjectHideMessage_INetworkConnection(this NetworkWriter writer, ObjectHideMessage value)
        {
            writer.WriteUInt(value.netId);
        }
        /// <summary>
        /// Reads the object's netId, followed by its state payload as a size-prefixed segment whose
        /// inner structure is not interpreted here.
        /// </summary>
        public static EntityStateMessage _ReadEntityStateMessage_INetworkConnection(this NetworkReader reader)
        {
            return new EntityStateMessage
            {
                netId = reader.ReadUInt(),
                payload = reader.ReadBytesAndSizeSegment()
            };
        }

        /// <summary>
        /// netId goes before the payload. Reversing them in only one of the two methods would make
        /// the reader take the payload's size prefix as the netId.
        /// </summary>
        public static void _WriteEntityStateMessage_INetworkConnection(this NetworkWriter writer, EntityStateMessage value)
        {
            writer.WriteUInt(value.netId);
            writer.WriteBytesAndSizeSegment(value.payload);
        }
        /// <summary>
        /// Reads a single double into clientTime, the only field of the ping message.
        /// </summary>
        public static NetworkPingMessage _ReadNetworkPingMessage_INetworkConnection(this NetworkReader reader)
        {
            return new NetworkPingMessage
            {
                clientTime = reader.ReadDouble()
            };
        }

        /// <summary>
        /// Writes clientTime as one double.
        /// </summary>
        public static void _WriteNetworkPingMessage_INetworkConnection(this NetworkWriter writer, NetworkPingMessage value)
        {
            writer.WriteDouble(value.clientTime);
        }
        /// <summary>
        /// Reads clientTime first and serverTime second. Both are doubles, so their order is the
        /// only thing that tells them apart on the wire.
        /// </summary>
        public static NetworkPongMessage _ReadNetworkPongMessage_INetworkConnection(this NetworkReader reader)
        {
            return new NetworkPongMessage
            {
                clientTime = reader.ReadDouble(),
                serverTime = reader.ReadDouble()
            };
        }

        /// <summary>
        /// Writes the two doubles in the order the reader above expects, clientTime before
        /// serverTime.
        /// </summary>
        public static void _WriteNetworkPongMessage_INetworkConnection(this NetworkWriter writer, NetworkPongMessage value)
        {
            writer.WriteDouble(value.clientTime);
            writer.WriteDouble(value.serverTime);
        }
        /// <summary>
        /// Serializes a PlayerData as a presence bool followed by 34 values in a fixed order.
        /// Scalars are written directly. Each list goes through a wrapper whose elements are
        /// encoded by the function registered for the element type in InitReadWriters. Objectives,
        /// turn data and game data are handed to NetworkReadWriteFunctions.
        /// _ReadPlayerData_INetworkConnection reads the same 34 values in the same order.
        /// </summary>
        public static void _WritePlayerData_INetworkConnection(this NetworkWriter writer, TerraScape.Gameplay.PlayerData value)
        {
            // A null player is encoded as a single false bool and nothing else. The reader checks
            // that same bool and returns null, so a list of players can contain null entries
            // without upsetting the positions of later players.
            if (value == null)
            {
                writer.WriteBool(false);
                return;
            }
            // A true flag tells the reader that every field below follows.
            writer.WriteBool(true);
            writer.WriteString(value.playerId);
            // steamId is written as a ulong between the two strings; the reader takes it from the
            // same position.
            writer.WriteULong(value.steamId);
            writer.WriteString(value.steamName);
            // Six ints follow in a fixed run. Because they share a type, reordering them here
            // without changing the reader would not fail; it would silently exchange their values.
            // Note that the deck thresholds are written previous-then-current, while the keep
            // levels are current-then-previous.
            writer.WriteInt(value.currentPoints);
            writer.WriteInt(value.previousDeckThreshhold);
            writer.WriteInt(value.currentDeckThreshhold);
            writer.WriteInt(value.currentLevel);
            writer.WriteInt(value.currentKeepLevel);
            writer.WriteInt(value.previousKeepLevel);
            // Lists go through Mirror's WriteList, which writes the count and then calls the
            // Writer<T>.write slot for each element. For BuildingStack that slot holds
            // NetworkReadWriteFunctions.WriteBuildingStack, so the element layout is defined there
            // rather than here.
            writer._WriteListBuildingStack_INetworkConnection(value.currentSelectableBuildings);
            // currentSelectableExtraCards and currentSelectableExtraCardStacks are both
            // List<CardStack> written by the same helper. The reader tells them apart only by
            // position: the second and fourth lists in this group.
            writer._WriteListCardStack_INetworkConnection(value.currentSelectableExtraCards);
            // DeckType lists appear three times in PlayerData: selectable, unlocked and newly
            // unlocked. Each element is written by NetworkReadWriteFunctions.WriteDeckType through
            // its registered slot.
            writer._WriteListDeckType_INetworkConnection(value.currentSelectableDecks);
            writer._WriteListCardStack_INetworkConnection(value.currentSelectableExtraCardStacks);
            // The enum goes out as its int value, and the reader turns it back with a plain cast.
            writer._WriteGameOverState_INetworkConnection(value.gameOverState);
            writer.WriteBool(value.hasDeckChoice);
            // Each DeckLevel element is written through _WriteDeckLevel_INetworkConnection via its
            // slot, so every entry carries its own presence bool and a null entry costs one byte.
            writer._WriteListDeckLevel_INetworkConnection(value.deckLevels);
            writer._WriteListDeckType_INetworkConnection(value.unlockedDecks);
            // newlyUnlockedBuildings, allUnlockedBuildings and allPlacedBuildings are all
            // List<BuildingType> with int elements. Swapping any two of these lines without
            // changing the reader would exchange the lists' contents rather than cause an error.
            writer._WriteListBuildingType_INetworkConnection(value.newlyUnlockedBuildings);
            writer._WriteListDeckType_INetworkConnection(value.newlyUnlockedDecks);
            writer._WriteListBuildingType_INetworkConnection(value.allUnlockedBuildings);
            writer._WriteListBuildingType_INetworkConnection(value.allPlacedBuildings);
            // MergedBuildingType elements are written as ints, one per entry after the list's
            // count.
            writer._WriteListMergedBuildingType_INetworkConnection(value.additionalUnlockedMergedBuildings);
            // GameStats has no presence bool at this level. The helper writes its fields straight
            // away, and the reader always constructs a new GameStats.
            writer._WriteGameStats_INetworkConnection(value.gameStats);
            // Each notification entry gets its own presence bool through
            // _WriteNotificationEntryData_INetworkConnection, which the element slot points to.
            writer._WriteListNotificationEntryData_INetworkConnection(value.notificationEntryDatas);
            // Five List<Deterministics> fields are written back to back, and their elements use
            // NetworkReadWriteFunctions.WriteDeterministics. Because all five share a type, only
            // their position keeps the deck, deck budget, building, extra category and extra lists
            // apart.
            writer._WriteListDeterministics_INetworkConnection(value.deckDeterministics);
            writer._WriteListDeterministics_INetworkConnection(value.deckBudgetDeterministics);
            writer._WriteListDeterministics_INetworkConnection(value.buildingDeterministics);
            writer._WriteListDeterministics_INetworkConnection(value.extraCategoryDeterministics);
            writer._WriteListDeterministics_INetworkConnection(value.extraDeterministics);
            // The objectives list is passed straight to WriteMetaUnlockIDs, the same function
            // registered for List<ObjectiveData>, rather than through a local wrapper. The reader
            // calls ReadMetaUnlockIDs at the matching position.
            TerraScape.Networking.NetworkReadWriteFunctions.WriteMetaUnlockIDs(writer, value.objectives);
            // turnData and playerGameData are encoded entirely by NetworkReadWriteFunctions; this
            // method only fixes where they sit in the stream.
            TerraScape.Networking.NetworkReadWriteFunctions.WriteTurnData(writer, value.turnData);
            TerraScape.Networking.NetworkReadWriteFunctions.WritePlayerGameData(writer, value.playerGameData);
            // pteranodon is written as a plain string, second to last.
            writer.WriteString(value.pteranodon);
            // isCheating is the final value, and the reader consumes it last before returning.
            writer.WriteBool(value.isCheating);
        }

        /// <summary>
        /// Each List wrapper exists so that a concrete List&lt;T&gt; type has a method to register
        /// in its Writer slot. It forwards to WriteList, which writes the count and then calls
        /// Writer&lt;BuildingStack&gt;.write for each element.
        /// </summary>
        public static void _WriteListBuildingStack_INetworkConnection(this NetworkWriter writer, System.Collections.Generic.List<TerraScape.Configs.BuildingStack> value) { writer.WriteList<TerraScape.Configs.BuildingStack>(value); }

        /// <summary>
        /// Shared by three call sites: currentSelectableExtraCards,
        /// currentSelectableExtraCardStacks and ChallengeData.extras. Each element is written by
        /// NetworkReadWriteFunctions.WriteCardStack.
        /// </summary>
        public static void _WriteListCardStack_INetworkConnection(this NetworkWriter writer, System.Collections.Generic.List<TerraScape.Configs.CardStack> value) { writer.WriteList<TerraScape.Configs.CardStack>(value); }

        /// <summary>
        /// Serves currentSelectableDecks, unlockedDecks and newlyUnlockedDecks; its elements go
        /// through NetworkReadWriteFunctions.WriteDeckType.
        /// </summary>
        public static void _WriteListDeckType_INetworkConnection(this NetworkWriter writer, System.Collections.Generic.List<TerraScape.Configs.DeckType> value) { writer.WriteList<TerraScape.Configs.DeckType>(value); }
        /// <summary>
        /// Writes the enum's underlying value as an int. The receiver casts it back without
        /// validation, so both sides must agree on the enum's numbering, not just its member names.
        /// </summary>
        public static void _WriteGameOverState_INetworkConnection(this NetworkWriter writer, TerraScape.Gameplay.GameOverState value) { writer.WriteInt((int)value); }

        /// <summary>
        /// DeckLevel elements use _WriteDeckLevel_INetworkConnection through the slot set at
        /// registration, so each element inside the list is prefixed by its own presence bool.
        /// </summary>
        public static void _WriteListDeckLevel_INetworkConnection(this NetworkWriter writer, System.Collections.Generic.List<TerraScape.Configs.DeckLevel> value) { writer.WriteList<TerraScape.Configs.DeckLevel>(value); }

        /// <summary>
        /// Writes a presence bool, then the deck type through
        /// NetworkReadWriteFunctions.WriteDeckType, then the level int. The is null test compares
        /// the reference directly and ignores any overloaded == on DeckLevel. A list of three
        /// levels with one null therefore writes two full entries and one lone false bool.
        /// </summary>
        public static void _WriteDeckLevel_INetworkConnection(this NetworkWriter writer, TerraScape.Configs.DeckLevel value)
        {
            if (value is null)
            {
                writer.WriteBool(false);
                return;
            }
            writer.WriteBool(true);
            TerraScape.Networking.NetworkReadWriteFunctions.WriteDeckType(writer, value.deckType);
            writer.WriteInt(value.level);
        }

        /// <summary>
        /// Used at four call sites: PlayerData's newlyUnlockedBuildings, allUnlockedBuildings and
        /// allPlacedBuildings, and GameData's newlyUnlockedBuildings. Each element is an int via
        /// _WriteBuildingType_INetworkConnection.
        /// </summary>
        public static void _WriteListBuildingType_INetworkConnection(this NetworkWriter writer, System.Collections.Generic.List<TerraScape.Configs.BuildingType> value) { writer.WriteList<TerraScape.Configs.BuildingType>(value); }
        /// <summary>
        /// BuildingType goes out as an int wherever it appears, including in BuildingCount,
        /// DemolishedBuildingCount, LogData, HexCellData and BuiltBuilding.
        /// </summary>
        public static void _WriteBuildingType_INetworkConnection(this NetworkWriter writer, TerraScape.Configs.BuildingType value) { writer.WriteInt((int)value); }

        /// <summary>
        /// Only PlayerData.additionalUnlockedMergedBuildings uses this list writer.
        /// </summary>
        public static void _WriteListMergedBuildingType_INetworkConnection(this NetworkWriter writer, System.Collections.Generic.List<TerraScape.Configs.MergedBuildingType> value) { writer.WriteList<TerraScape.Configs.MergedBuildingType>(value); }
        /// <summary>
        /// MergedBuildingType is written as an int and reused by MergedBuildingCount, LogData,
        /// HexCellData and BuiltMergedBuilding.
        /// </summary>
        public static void _WriteMergedBuildingType_INetworkConnection(this NetworkWriter writer, TerraScape.Configs.MergedBuildingType value) { writer.WriteInt((int)value); }
        /// <summary>
        /// Writes playTime, two ints, then eight lists in a fixed order. There is no presence bool.
        /// Because the reader always constructs a fresh GameStats, a receiver never gets a null
        /// GameStats back from this path.
        /// </summary>
        public static void _WriteGameStats_INetworkConnection(this NetworkWriter writer, TerraScape.Gameplay.GameStats value)
        {
            // playTime is the only float in GameStats; the two ints after it hold the highest
            // building points and the highest medal value.
            writer.WriteFloat(value.playTime);
            writer.WriteInt(value.highestBuildingPoints);
            writer.WriteInt(value.highestMedalValue);
            // The eight lists follow, each with a different element type and its own registered
            // element writer. Misordering them here would make the reader parse one record layout
            // as another, not merely swap values.
            writer._WriteListBuildingCount_INetworkConnection(value.builtBuildings);
            writer._WriteListMergedBuildingCount_INetworkConnection(value.builtMergedBuildings);
            writer._WriteListExtraCount_INetworkConnection(value.builtExtras);
            writer._WriteListDeckCount_INetworkConnection(value.drawnDecks);
            writer._WriteListBuildingQuality_INetworkConnection(value.buildingQualities);
            writer._WriteListDestroyedFeatureCount_INetworkConnection(value.destroyedFeatures);
            writer._WriteListDemolishedBuildingCount_INetworkConnection(value.demolishedBuildings);
            writer._WriteListClickedObjectCount_INetworkConnection(value.clickedObjects);
        }

        /// <summary>
        /// Elements are written by _WriteBuildingCount_INetworkConnection, with no per-element
        /// presence bool.
        /// </summary>
        public static void _WriteListBuildingCount_INetworkConnection(this NetworkWriter writer, System.Collections.Generic.List<TerraScape.Gameplay.BuildingCount> value) { writer.WriteList<TerraScape.Gameplay.BuildingCount>(value); }

        /// <summary>
        /// Writes four values per building count: the BuildingType as an int, then count,
        /// highestPoints and overallPoints. For a count of 3 with highest 12 and overall 30, the
        /// entry is the type int followed by 3, 12 and 30.
        /// </summary>
        public static void _WriteBuildingCount_INetworkConnection(this NetworkWriter writer, TerraScape.Gameplay.BuildingCount value)
        {
            writer._WriteBuildingType_INetworkConnection(value.buildingType);
            writer.WriteInt(value.count);
            writer.WriteInt(value.highestPoints);
            writer.WriteInt(value.overallPoints);
        }

        /// <summary>
        /// Elements go through _WriteMergedBuildingCount_INetworkConnection via the registered
        /// slot.
        /// </summary>
        public static void _WriteListMergedBuildingCount_INetworkConnection(this NetworkWriter writer, System.Collections.Generic.List<TerraScape.Gameplay.MergedBuildingCount> value) { writer.WriteList<TerraScape.Gameplay.MergedBuildingCount>(value); }

        /// <summary>
        /// Two values per merged building: its type as an int, then the count.
        /// </summary>
        public static void _WriteMergedBuildingCount_INetworkConnection(this NetworkWriter writer, TerraScape.Gameplay.MergedBuildingCount value)
        {
            writer._WriteMergedBuildingType_INetworkConnection(value.buildingType);
            writer.WriteInt(value.count);
        }

        /// <summary>
        /// Each entry of builtExtras is written by _WriteExtraCount_INetworkConnection.
        /// </summary>
        public static void _WriteListExtraCount_INetworkConnection(this NetworkWriter writer, System.Collections.Generic.List<TerraScape.Gameplay.ExtraCount> value) { writer.WriteList<TerraScape.Gameplay.ExtraCount>(value); }

        /// <summary>
        /// Writes the extra card type as an int, then the count, so every element of builtExtras
        /// has this two-int shape.
        /// </summary>
        public static void _WriteExtraCount_INetworkConnection(this NetworkWriter writer, TerraScape.Gameplay.ExtraCount value)
        {
            writer._WriteExtraCardType_INetworkConnection(value.extraType);
            writer.WriteInt(value.count);
        }
        /// <summary>
        /// ExtraCardType is written as an int here and reused by LogData, HexCellData and
        /// BuiltExtra.
        /// </summary>
        public static void _WriteExtraCardType_INetworkConnection(this NetworkWriter writer, TerraScape.Configs.ExtraCardType value) { writer.WriteInt((int)value); }

        /// <summary>
        /// Each drawn-deck entry goes through _WriteDeckCount_INetworkConnection.
        /// </summary>
        public static void _WriteListDeckCount_INetworkConnection(this NetworkWriter writer, System.Collections.Generic.List<TerraScape.Gameplay.DeckCount> value) { writer.WriteList<TerraScape.Gameplay.DeckCount>(value); }

        /// <summary>
        /// The deck type's encoding is delegated to NetworkReadWriteFunctions.WriteDeckType, the
        /// same function registered for DeckType, followed by the count and overallPoints ints.
        /// </summary>
        public static void _WriteDeckCount_INetworkConnection(this NetworkWriter writer, TerraScape.Gameplay.DeckCount value)
        {
            TerraScape.Networking.NetworkReadWriteFunctions.WriteDeckType(writer, value.deckType);
            writer.WriteInt(value.count);
            writer.WriteInt(value.overallPoints);
        }

        /// <summary>
        /// Each entry is written by _WriteBuildingQuality_INetworkConnection.
        /// </summary>
        public static void _WriteListBuildingQuality_INetworkConnection(this NetworkWriter writer, System.Collections.Generic.List<TerraScape.Gameplay.BuildingQuality> value) { writer.WriteList<TerraScape.Gameplay.BuildingQuality>(value); }

        /// <summary>
        /// Writes the PointsQuality enum as an int, then its count, one pair per list entry.
        /// </summary>
        public static void _WriteBuildingQuality_INetworkConnection(this NetworkWriter writer, TerraScape.Gameplay.BuildingQuality value)
        {
            writer._WritePointsQuality_INetworkConnection(value.quality);
            writer.WriteInt(value.count);
        }
        /// <summary>
        /// PointsQuality is sent as its int value; the reader casts it back unchecked.
        /// </summary>
        public static void _WritePointsQuality_INetworkConnection(this NetworkWriter writer, TerraScape.Configs.PointsQuality value) { writer.WriteInt((int)value); }

        /// <summary>
        /// Each destroyed-feature entry goes through
        /// _WriteDestroyedFeatureCount_INetworkConnection.
        /// </summary>
        public static void _WriteListDestroyedFeatureCount_INetworkConnection(this NetworkWriter writer, System.Collections.Generic.List<TerraScape.Gameplay.DestroyedFeatureCount> value) { writer.WriteList<TerraScape.Gameplay.DestroyedFeatureCount>(value); }

        /// <summary>
        /// featureType goes through the HexCellFeature int writer, then the count is written.
        /// HexCellData reuses that same writer for three of its fields.
        /// </summary>
        public static void _WriteDestroyedFeatureCount_INetworkConnection(this NetworkWriter writer, TerraScape.Gameplay.DestroyedFeatureCount value)
        {
            writer._WriteHexCellFeature_INetworkConnection(value.featureType);
            writer.WriteInt(value.count);
        }
        /// <summary>
        /// HexCellFeature travels as an int wherever it appears.
        /// </summary>
        public static void _WriteHexCellFeature_INetworkConnection(this NetworkWriter writer, TerraScape.Configs.HexCellFeature value) { writer.WriteInt((int)value); }

        /// <summary>
        /// Each demolished entry is written by _WriteDemolishedBuildingCount_INetworkConnection.
        /// </summary>
        public static void _WriteListDemolishedBuildingCount_INetworkConnection(this NetworkWriter writer, System.Collections.Generic.List<TerraScape.Gameplay.DemolishedBuildingCount> value) { writer.WriteList<TerraScape.Gameplay.DemolishedBuildingCount>(value); }

        /// <summary>
        /// Same two-int shape as MergedBuildingCount, but with a BuildingType.
        /// _ReadDemolishedBuildingCount_INetworkConnection reads it back in this order.
        /// </summary>
        public static void _WriteDemolishedBuildingCount_INetworkConnection(this NetworkWriter writer, TerraScape.Gameplay.DemolishedBuildingCount value)
        {
            writer._WriteBuildingType_INetworkConnection(value.buildingType);
            writer.WriteInt(value.count);
        }

        /// <summary>
        /// Each clicked-object entry goes through _WriteClickedObjectCount_INetworkConnection.
        /// </summary>
        public static void _WriteListClickedObjectCount_INetworkConnection(this NetworkWriter writer, System.Collections.Generic.List<TerraScape.Gameplay.ClickedObjectCount> value) { writer.WriteList<TerraScape.Gameplay.ClickedObjectCount>(value); }

        /// <summary>
        /// objectName is a string followed by the click count. It is the only GameStats entry keyed
        /// by a string rather than an enum.
        /// </summary>
        public static void _WriteClickedObjectCount_INetworkConnection(this NetworkWriter writer, TerraScape.Gameplay.ClickedObjectCount value)
        {
            writer.WriteString(value.objectName);
            writer.WriteInt(value.count);
        }

        /// <summary>
        /// Elements go through _WriteNotificationEntryData_INetworkConnection, so each carries a
        /// presence bool.
        /// </summary>
        public static void _WriteListNotificationEntryData_INetworkConnection(this NetworkWriter writer, System.Collections.Generic.List<TerraScape.Gameplay.NotificationEntryData> value) { writer.WriteList<TerraScape.Gameplay.NotificationEntryData>(value); }

        /// <summary>
        /// Writes a presence bool, then notificationType as an int, the messageLocaID string and
        /// the locaParams array. A null entry in the notification list costs one byte and is read
        /// back as null.
        /// </summary>
        public static void _WriteNotificationEntryData_INetworkConnection(this NetworkWriter writer, TerraScape.Gameplay.NotificationEntryData value)
        {
            if (value == null)
            {
                writer.WriteBool(false);
                return;
            }
            writer.WriteBool(true);
            writer._WriteNotificationType_INetworkConnection(value.notificationType);
            writer.WriteString(value.messageLocaID);
            // locaParams is an array, not a list, so it goes through WriteArray. Its elements are
            // LocaTag values, each with its own presence bool.
            writer._WriteLocaTags_INetworkConnection(value.locaParams);
        }
        /// <summary>
        /// NotificationType is written as its int value.
        /// </summary>
        public static void _WriteNotificationType_INetworkConnection(this NetworkWriter writer, TerraScape.Gameplay.NotificationType value) { writer.WriteInt((int)value); }

        /// <summary>
        /// WriteArray writes the element count and then calls the slot registered for LocaTag,
        /// which is _WriteLocaTag_INetworkConnection.
        /// </summary>
        public static void _WriteLocaTags_INetworkConnection(this NetworkWriter writer, TerraScape.Loca.LocaTag[] value) { writer.WriteArray<TerraScape.Loca.LocaTag>(value); }

        /// <summary>
        /// A LocaTag is a presence bool, the locaID string, the LocaTagType as an int, the
        /// customTag string and a Color. Because two strings sit on either side of the enum,
        /// swapping locaID and customTag would still run but would exchange their contents.
        /// </summary>
        public static void _WriteLocaTag_INetworkConnection(this NetworkWriter writer, TerraScape.Loca.LocaTag value)
        {
            if (value == null)
            {
                writer.WriteBool(false);
                return;
            }
            writer.WriteBool(true);
            writer.WriteString(value.locaID);
            writer._WriteLocaTagType_INetworkConnection(value.locaTagType);
            writer.WriteString(value.customTag);
            // Color uses Mirror's WriteColor; _ReadLocaTag_INetworkConnection reads it back with
            // ReadColor as the last value.
            writer.WriteColor(value.color);
        }
        /// <summary>
        /// LocaTagType is written as its int value.
        /// </summary>
        public static void _WriteLocaTagType_INetworkConnection(this NetworkWriter writer, TerraScape.Configs.LocaTagType value) { writer.WriteInt((int)value); }

        /// <summary>
        /// Deterministics elements use NetworkReadWriteFunctions.WriteDeterministics, the slot set
        /// for that type. This one wrapper serves all five deterministics lists in PlayerData.
        /// </summary>
        public static void _WriteListDeterministics_INetworkConnection(this NetworkWriter writer, System.Collections.Generic.List<TerraScape.Gameplay.Deterministics> value) { writer.WriteList<TerraScape.Gameplay.Deterministics>(value); }
        /// <summary>
        /// Reverses _WritePlayerData_INetworkConnection. A false presence bool yields null;
        /// otherwise a new PlayerData is filled by 34 reads in the writer's exact order. Each list
        /// read takes its element reader from Reader&lt;T&gt;.read, so the element layouts are
        /// defined by the functions InitReadWriters registered.
        /// </summary>
        public static TerraScape.Gameplay.PlayerData _ReadPlayerData_INetworkConnection(this NetworkReader reader)
        {
            // When the writer saw null, only the presence bool is consumed, leaving the reader at
            // the next value so an enclosing list can keep going.
            if (!reader.ReadBool())
                return null;
            // Fields are assigned one statement at a time, so the read order is the order of these
            // lines.
            var playerData = new TerraScape.Gameplay.PlayerData();
            playerData.playerId = reader.ReadString();
            // steamId is read as a ulong between the two strings, matching the writer.
            playerData.steamId = reader.ReadULong();
            playerData.steamName = reader.ReadString();
            // The six ints arrive in the writer's order: points, previous then current deck
            // threshold, level, then current then previous keep level. Each line must match its
            // writer counterpart, because a mismatch exchanges values without any error.
            playerData.currentPoints = reader.ReadInt();
            playerData.previousDeckThreshhold = reader.ReadInt();
            playerData.currentDeckThreshhold = reader.ReadInt();
            playerData.currentLevel = reader.ReadInt();
            playerData.currentKeepLevel = reader.ReadInt();
            playerData.previousKeepLevel = reader.ReadInt();
            // ReadList reads the count and then calls Reader<BuildingStack>.read for each element;
            // that slot holds NetworkReadWriteFunctions.ReadBuildingStack.
            playerData.currentSelectableBuildings = reader._ReadListBuildingStack_INetworkConnection();
            playerData.currentSelectableExtraCards = reader._ReadListCardStack_INetworkConnection();
            playerData.currentSelectableDecks = reader._ReadListDeckType_INetworkConnection();
            // The second List<CardStack> read. It becomes currentSelectableExtraCardStacks only
            // because it comes after the decks list.
            playerData.currentSelectableExtraCardStacks = reader._ReadListCardStack_INetworkConnection();
            // The int is cast to GameOverState with no range check.
            playerData.gameOverState = reader._ReadGameOverState_INetworkConnection();
            playerData.hasDeckChoice = reader.ReadBool();
            // Each DeckLevel element is read through _ReadDeckLevel_INetworkConnection and comes
            // back null when its presence bool is false.
            playerData.deckLevels = reader._ReadListDeckLevel_INetworkConnection();
            playerData.unlockedDecks = reader._ReadListDeckType_INetworkConnection();
            // BuildingType and DeckType lists interleave here in the writer's order: newly
            // unlocked buildings, newly unlocked decks, all unlocked buildings, then all placed
            // buildings.
            playerData.newlyUnlockedBuildings = reader._ReadListBuildingType_INetworkConnection();
            playerData.newlyUnlockedDecks = reader._ReadListDeckType_INetworkConnection();
            playerData.allUnlockedBuildings = reader._ReadListBuildingType_INetworkConnection();
            playerData.allPlacedBuildings = reader._ReadListBuildingType_INetworkConnection();
            playerData.additionalUnlockedMergedBuildings = reader._ReadListMergedBuildingType_INetworkConnection();
            // GameStats is read without a presence bool, matching the writer, and is always a new
            // instance.
            playerData.gameStats = reader._ReadGameStats_INetworkConnection();
            playerData.notificationEntryDatas = reader._ReadListNotificationEntryData_INetworkConnection();
            // The five deterministics lists are told apart only by their order, which must match
            // the writer's deck, deck budget, building, extra category, extra sequence.
            playerData.deckDeterministics = reader._ReadListDeterministics_INetworkConnection();
            playerData.deckBudgetDeterministics = reader._ReadListDeterministics_INetworkConnection();
            playerData.buildingDeterministics = reader._ReadListDeterministics_INetworkConnection();
            playerData.extraCategoryDeterministics = reader._ReadListDeterministics_INetworkConnection();
            playerData.extraDeterministics = reader._ReadListDeterministics_INetworkConnection();
            // Objectives, turnData and playerGameData are decoded by NetworkReadWriteFunctions at
            // the same positions the writer used.
            playerData.objectives = TerraScape.Networking.NetworkReadWriteFunctions.ReadMetaUnlockIDs(reader);
            playerData.turnData = TerraScape.Networking.NetworkReadWriteFunctions.ReadTurnData(reader);
            playerData.playerGameData = TerraScape.Networking.NetworkReadWriteFunctions.ReadPlayerGameData(reader);
            playerData.pteranodon = reader.ReadString();
            // isCheating is the last value consumed; whatever follows in the buffer belongs to the
            // next item.
            playerData.isCheating = reader.ReadBool();
            return playerData;
        }

        /// <summary>
        /// ReadList fills each element through Reader&lt;BuildingStack&gt;.read, which holds
        /// NetworkReadWriteFunctions.ReadBuildingStack.
        /// </summary>
        public static System.Collections.Generic.List<TerraScape.Configs.BuildingStack> _ReadListBuildingStack_INetworkConnection(this NetworkReader reader) { return reader.ReadList<TerraScape.Configs.BuildingStack>(); }

        /// <summary>
        /// Elements come from NetworkReadWriteFunctions.ReadCardStack through the CardStack slot.
        /// </summary>
        public static System.Collections.Generic.List<TerraScape.Configs.CardStack> _ReadListCardStack_INetworkConnection(this NetworkReader reader) { return reader.ReadList<TerraScape.Configs.CardStack>(); }

        /// <summary>
        /// Elements come from NetworkReadWriteFunctions.ReadDeckType through the DeckType slot.
        /// </summary>
        public static System.Collections.Generic.List<TerraScape.Configs.DeckType> _ReadListDeckType_INetworkConnection(this NetworkReader reader) { return reader.ReadList<TerraScape.Configs.DeckType>(); }
        /// <summary>
        /// Casts the int directly, so a value with no named GameOverState member still arrives as
        /// that number.
        /// </summary>
        public static TerraScape.Gameplay.GameOverState _ReadGameOverState_INetworkConnection(this NetworkReader reader) { return (TerraScape.Gameplay.GameOverState)reader.ReadInt(); }

        /// <summary>
        /// Elements come from _ReadDeckLevel_INetworkConnection and may be null.
        /// </summary>
        public static System.Collections.Generic.List<TerraScape.Configs.DeckLevel> _ReadListDeckLevel_INetworkConnection(this NetworkReader reader) { return reader.ReadList<TerraScape.Configs.DeckLevel>(); }

        /// <summary>
        /// Returns null when the presence bool is false. Otherwise it reads the deck type via
        /// NetworkReadWriteFunctions.ReadDeckType and then the level int, matching
        /// _WriteDeckLevel_INetworkConnection.
        /// </summary>
        public static TerraScape.Configs.DeckLevel _ReadDeckLevel_INetworkConnection(this NetworkReader reader)
        {
            if (!reader.ReadBool())
                return null;
            var DeckLevel = new TerraScape.Configs.DeckLevel();
            DeckLevel.deckType = TerraScape.Networking.NetworkReadWriteFunctions.ReadDeckType(reader);
            DeckLevel.level = reader.ReadInt();
            return DeckLevel;
        }

        /// <summary>
        /// Elements are ints cast to BuildingType by the reader on the next line.
        /// </summary>
        public static System.Collections.Generic.List<TerraScape.Configs.BuildingType> _ReadListBuildingType_INetworkConnection(this NetworkReader reader) { return reader.ReadList<TerraScape.Configs.BuildingType>(); }
        /// <summary>
        /// BuildingType is cast from an int without checking that it names a defined member.
        /// </summary>
        public static TerraScape.Configs.BuildingType _ReadBuildingType_INetworkConnection(this NetworkReader reader) { return (TerraScape.Configs.BuildingType)reader.ReadInt(); }

        public static System.Collections.Generic.List<TerraScape.Configs.MergedBuildingType> _ReadListMergedBuildingType_INetworkConnection(this NetworkReader reader) { return reader.ReadList<TerraScape.Configs.MergedBuildingType>(); }
        /// <summary>
        /// MergedBuildingType is cast from an int, unchecked.
        /// </summary>
        public static TerraScape.Configs.MergedBuildingType _ReadMergedBuildingType_INetworkConnection(this NetworkReader reader) { return (TerraScape.Configs.MergedBuildingType)reader.ReadInt(); }
        /// <summary>
        /// Builds a fresh GameStats from a float, two ints and eight lists. The object initializer
        /// evaluates its assignments top to bottom, so the line order here is the read order and
        /// must match _WriteGameStats_INetworkConnection.
        /// </summary>
        public static TerraScape.Gameplay.GameStats _ReadGameStats_INetworkConnection(this NetworkReader reader)
        {
            return new TerraScape.Gameplay.GameStats
            {
                playTime = reader.ReadFloat(),
                highestBuildingPoints = reader.ReadInt(),
                highestMedalValue = reader.ReadInt(),
                builtBuildings = reader._ReadListBuildingCount_INetworkConnection(),
                builtMergedBuildings = reader._ReadListMergedBuildingCount_INetworkConnection(),
                builtExtras = reader._ReadListExtraCount_INetworkConnection(),
                drawnDecks = reader._ReadListDeckCount_INetworkConnection(),
                buildingQualities = reader._ReadListBuildingQuality_INetworkConnection(),
                destroyedFeatures = reader._ReadListDestroyedFeatureCount_INetworkConnection(),
                demolishedBuildings = reader._ReadListDemolishedBuildingCount_INetworkConnection(),
                clickedObjects = reader._ReadListClickedObjectCount_INetworkConnection()
            };
        }

        /// <summary>
        /// Elements come from _ReadBuildingCount_INetworkConnection through the registered slot.
        /// </summary>
        public static System.Collections.Generic.List<TerraScape.Gameplay.BuildingCount> _ReadListBuildingCount_INetworkConnection(this NetworkReader reader) { return reader.ReadList<TerraScape.Gameplay.BuildingCount>(); }

        /// <summary>
        /// Reads the four values of a building count in the writer's order. With no presence bool,
        /// an entry is always constructed.
        /// </summary>
        public static TerraScape.Gameplay.BuildingCount _ReadBuildingCount_INetworkConnection(this NetworkReader reader)
        {
            return new TerraScape.Gameplay.BuildingCount
            {
                buildingType = reader._ReadBuildingType_INetworkConnection(),
                count = reader.ReadInt(),
                highestPoints = reader.ReadInt(),
                overallPoints = reader.ReadInt()
            };
        }

        /// <summary>
        /// Elements come from _ReadMergedBuildingCount_INetworkConnection.
        /// </summary>
        public static System.Collections.Generic.List<TerraScape.Gameplay.MergedBuildingCount> _ReadListMergedBuildingCount_INetworkConnection(this NetworkReader reader) { return reader.ReadList<TerraScape.Gameplay.MergedBuildingCount>(); }

        /// <summary>
        /// Reads the merged type as an int, then the count, in the same order as its writer.
        /// </summary>
        public static TerraScape.Gameplay.MergedBuildingCount _ReadMergedBuildingCount_INetworkConnection(this NetworkReader reader)
        {
            return new TerraScape.Gameplay.MergedBuildingCount
            {
                buildingType = reader._ReadMergedBuildingType_INetworkConnection(),
                count = reader.ReadInt()
            };
        }

        /// <summary>
        /// Elements come from _ReadExtraCount_INetworkConnection.
        /// </summary>
        public static System.Collections.Generic.List<TerraScape.Gameplay.ExtraCount> _ReadListExtraCount_INetworkConnection(this NetworkReader reader) { return reader.ReadList<TerraScape.Gameplay.ExtraCount>(); }

        /// <summary>
        /// Reads the extra type, then its count, as two ints.
        /// </summary>
        public static TerraScape.Gameplay.ExtraCount _ReadExtraCount_INetworkConnection(this NetworkReader reader)
        {
            return new TerraScape.Gameplay.ExtraCount
            {
                extraType = reader._ReadExtraCardType_INetworkConnection(),
                count = reader.ReadInt()
            };
        }
        /// <summary>
        /// ExtraCardType is cast from an int with no validation.
        /// </summary>
        public static TerraScape.Configs.ExtraCardType _ReadExtraCardType_INetworkConnection(this NetworkReader reader) { return (TerraScape.Configs.ExtraCardType)reader.ReadInt(); }

        /// <summary>
        /// Elements come from _ReadDeckCount_INetworkConnection.
        /// </summary>
        public static System.Collections.Generic.List<TerraScape.Gameplay.DeckCount> _ReadListDeckCount_INetworkConnection(this NetworkReader reader) { return reader.ReadList<TerraScape.Gameplay.DeckCount>(); }

        /// <summary>
        /// The deck type comes first via NetworkReadWriteFunctions.ReadDeckType, followed by count
        /// and overallPoints.
        /// </summary>
        public static TerraScape.Gameplay.DeckCount _ReadDeckCount_INetworkConnection(this NetworkReader reader)
        {
            return new TerraScape.Gameplay.DeckCount
            {
                deckType = TerraScape.Networking.NetworkReadWriteFunctions.ReadDeckType(reader),
                count = reader.ReadInt(),
                overallPoints = reader.ReadInt()
            };
        }

        /// <summary>
        /// Elements come from _ReadBuildingQuality_INetworkConnection.
        /// </summary>
        public static System.Collections.Generic.List<TerraScape.Gameplay.BuildingQuality> _ReadListBuildingQuality_INetworkConnection(this NetworkReader reader) { return reader.ReadList<TerraScape.Gameplay.BuildingQuality>(); }

        /// <summary>
        /// Reads the quality enum, then its count.
        /// </summary>
        public static TerraScape.Gameplay.BuildingQuality _ReadBuildingQuality_INetworkConnection(this NetworkReader reader)
        {
            return new TerraScape.Gameplay.BuildingQuality
            {
                quality = reader._ReadPointsQuality_INetworkConnection(),
                count = reader.ReadInt()
            };
        }
        /// <summary>
        /// PointsQuality is cast from an int, unchecked.
        /// </summary>
        public static TerraScape.Configs.PointsQuality _ReadPointsQuality_INetworkConnection(this NetworkReader reader) { return (TerraScape.Configs.PointsQuality)reader.ReadInt(); }

        /// <summary>
        /// Elements come from _ReadDestroyedFeatureCount_INetworkConnection.
        /// </summary>
        public static System.Collections.Generic.List<TerraScape.Gameplay.DestroyedFeatureCount> _ReadListDestroyedFeatureCount_INetworkConnection(this NetworkReader reader) { return reader.ReadList<TerraScape.Gameplay.DestroyedFeatureCount>(); }

        /// <summary>
        /// Reads the feature type, then its count.
        /// </summary>
        public static TerraScape.Gameplay.DestroyedFeatureCount _ReadDestroyedFeatureCount_INetworkConnection(this NetworkReader reader)
        {
            return new TerraScape.Gameplay.DestroyedFeatureCount
            {
                featureType = reader._ReadHexCellFeature_INetworkConnection(),
                count = reader.ReadInt()
            };
        }
        /// <summary>
        /// HexCellFeature is cast from an int. The same reader serves DestroyedFeatureCount,
        /// LogData and three HexCellData fields.
        /// </summary>
        public static TerraScape.Configs.HexCellFeature _ReadHexCellFeature_INetworkConnection(this NetworkReader reader) { return (TerraScape.Configs.HexCellFeature)reader.ReadInt(); }

        /// <summary>
        /// Elements come from _ReadDemolishedBuildingCount_INetworkConnection.
        /// </summary>
        public static System.Collections.Generic.List<TerraScape.Gameplay.DemolishedBuildingCount> _ReadListDemolishedBuildingCount_INetworkConnection(this NetworkReader reader) { return reader.ReadList<TerraScape.Gameplay.DemolishedBuildingCount>(); }

        /// <summary>
        /// Reads the building type, then its count, mirroring the writer.
        /// </summary>
        public static TerraScape.Gameplay.DemolishedBuildingCount _ReadDemolishedBuildingCount_INetworkConnection(this NetworkReader reader)
        {
            return new TerraScape.Gameplay.DemolishedBuildingCount
            {
                buildingType = reader._ReadBuildingType_INetworkConnection(),
                count = reader.ReadInt()
            };
        }

        /// <summary>
        /// Elements come from _ReadClickedObjectCount_INetworkConnection.
        /// </summary>
        public static System.Collections.Generic.List<TerraScape.Gameplay.ClickedObjectCount> _ReadListClickedObjectCount_INetworkConnection(this NetworkReader reader) { return reader.ReadList<TerraScape.Gameplay.ClickedObjectCount>(); }

        /// <summary>
        /// Reads the object name string, then the click count.
        /// </summary>
        public static TerraScape.Gameplay.ClickedObjectCount _ReadClickedObjectCount_INetworkConnection(this NetworkReader reader)
        {
            return new TerraScape.Gameplay.ClickedObjectCount
            {
                objectName = reader.ReadString(),
                count = reader.ReadInt()
            };
        }

        /// <summary>
        /// Elements come from _ReadNotificationEntryData_INetworkConnection and may be null.
        /// </summary>
        public static System.Collections.Generic.List<TerraScape.Gameplay.NotificationEntryData> _ReadListNotificationEntryData_INetworkConnection(this NetworkReader reader) { return reader.ReadList<TerraScape.Gameplay.NotificationEntryData>(); }

        /// <summary>
        /// Returns null when the presence bool is false. Otherwise it reads the type, messageLocaID
        /// and the LocaTag array in the writer's order.
        /// </summary>
        public static TerraScape.Gameplay.NotificationEntryData _ReadNotificationEntryData_INetworkConnection(this NetworkReader reader)
        {
            if (!reader.ReadBool())
                return null;
            var NotificationEntryData = new TerraScape.Gameplay.NotificationEntryData();
            NotificationEntryData.notificationType = reader._ReadNotificationType_INetworkConnection();
            NotificationEntryData.messageLocaID = reader.ReadString();
            NotificationEntryData.locaParams = reader._ReadLocaTags_INetworkConnection();
            return NotificationEntryData;
        }
        /// <summary>
        /// NotificationType is cast from an int, unchecked.
        /// </summary>
        public static TerraScape.Gameplay.NotificationType _ReadNotificationType_INetworkConnection(this NetworkReader reader) { return (TerraScape.Gameplay.NotificationType)reader.ReadInt(); }

        /// <summary>
        /// ReadArray reads the count and then calls Reader&lt;LocaTag&gt;.read for each slot, which
        /// is _ReadLocaTag_INetworkConnection, so individual array entries can be null.
        /// </summary>
        public static TerraScape.Loca.LocaTag[] _ReadLocaTags_INetworkConnection(this NetworkReader reader) { return reader.ReadArray<TerraScape.Loca.LocaTag>(); }

        /// <summary>
        /// Reads a presence bool and, if it is set, locaID, locaTagType, customTag and the Color in
        /// the writer's order.
        /// </summary>
        public static TerraScape.Loca.LocaTag _ReadLocaTag_INetworkConnection(this NetworkReader reader)
        {
            if (!reader.ReadBool())
                return null;
            var LocaTag = new TerraScape.Loca.LocaTag();
            LocaTag.locaID = reader.ReadString();
            LocaTag.locaTagType = reader._ReadLocaTagType_INetworkConnection();
            LocaTag.customTag = reader.ReadString();
            LocaTag.color = reader.ReadColor();
            return LocaTag;
        }
        /// <summary>
        /// LocaTagType is cast from an int, unchecked.
        /// </summary>
        public static TerraScape.Configs.LocaTagType _ReadLocaTagType_INetworkConnection(this NetworkReader reader) { return (TerraScape.Configs.LocaTagType)reader.ReadInt(); }

        /// <summary>
        /// Each element comes from NetworkReadWriteFunctions.ReadDeterministics through its
        /// registered slot.
        /// </summary>
        public static System.Collections.Generic.List<TerraScape.Gameplay.Deterministics> _ReadListDeterministics_INetworkConnection(this NetworkReader reader) { return reader.ReadList<TerraScape.Gameplay.Deterministics>(); }
        /// <summary>
        /// Six enum writers, each sending the underlying value as an int. GameMode, MapSize,
        /// MapShape and LandscapeType are used inside GameData and MapData. The two multiplayer
        /// setting types are only registered in InitReadWriters, for use through
        /// Writer&lt;T&gt;.write.
        /// </summary>
        public static void _WriteMapSize_INetworkConnection(this NetworkWriter writer, TerraScape.Configs.MapSize value) { writer.WriteInt((int)value); }
        public static void _WriteMapShape_INetworkConnection(this NetworkWriter writer, TerraScape.Configs.MapShape value) { writer.WriteInt((int)value); }
        public static void _WriteLandscapeType_INetworkConnection(this NetworkWriter writer, TerraScape.Configs.LandscapeType value) { writer.WriteInt((int)value); }
        public static void _WriteGameMode_INetworkConnection(this NetworkWriter writer, TerraScape.Gameplay.GameMode value) { writer.WriteInt((int)value); }
        public static void _WriteMultiplayerTargetScoreType_INetworkConnection(this NetworkWriter writer, TerraScape.Configs.MultiplayerTargetScoreType value) { writer.WriteInt((int)value); }
        public static void _WriteMultiplayerGameSpeedType_INetworkConnection(this NetworkWriter writer, TerraScape.Settings.MultiplayerGameSpeedType value) { writer.WriteInt((int)value); }

        /// <summary>
        /// Writes the count, then each BasicPlayerData through
        /// _WriteBasicPlayerData_INetworkConnection.
        /// </summary>
        public static void _WriteListBasicPlayerData_INetworkConnection(this NetworkWriter writer, System.Collections.Generic.List<TerraScape.Networking.BasicPlayerData> value) { writer.WriteList<TerraScape.Networking.BasicPlayerData>(value); }

        /// <summary>
        /// Writes id and then name as two strings, with no presence bool. The reader takes them in
        /// the same order, so swapping these two lines in only one method would exchange id and
        /// name on the receiver.
        /// </summary>
        public static void _WriteBasicPlayerData_INetworkConnection(this NetworkWriter writer, TerraScape.Networking.BasicPlayerData value)
        {
            writer.WriteString(value.id);
            writer.WriteString(value.name);
        }
        /// <summary>
        /// Each of these six readers casts an int back to its enum without checking that it is a
        /// defined member.
        /// </summary>
        public static TerraScape.Configs.MapSize _ReadMapSize_INetworkConnection(this NetworkReader reader) { return (TerraScape.Configs.MapSize)reader.ReadInt(); }
        public static TerraScape.Configs.MapShape _ReadMapShape_INetworkConnection(this NetworkReader reader) { return (TerraScape.Configs.MapShape)reader.ReadInt(); }
        public static TerraScape.Configs.LandscapeType _ReadLandscapeType_INetworkConnection(this NetworkReader reader) { return (TerraScape.Configs.LandscapeType)reader.ReadInt(); }
        public static TerraScape.Gameplay.GameMode _ReadGameMode_INetworkConnection(this NetworkReader reader) { return (TerraScape.Gameplay.GameMode)reader.ReadInt(); }
        public static TerraScape.Configs.MultiplayerTargetScoreType _ReadMultiplayerTargetScoreType_INetworkConnection(this NetworkReader reader) { return (TerraScape.Configs.MultiplayerTargetScoreType)reader.ReadInt(); }
        public static TerraScape.Settings.MultiplayerGameSpeedType _ReadMultiplayerGameSpeedType_INetworkConnection(this NetworkReader reader) { return (TerraScape.Settings.MultiplayerGameSpeedType)reader.ReadInt(); }

        /// <summary>
        /// Elements come from _ReadBasicPlayerData_INetworkConnection.
        /// </summary>
        public static System.Collections.Generic.List<TerraScape.Networking.BasicPlayerData> _ReadListBasicPlayerData_INetworkConnection(this NetworkReader reader) { return reader.ReadList<TerraScape.Networking.BasicPlayerData>(); }

        /// <summary>
        /// Always returns a new BasicPlayerData, because the writer has no null encoding for this
        /// type.
        /// </summary>
        public static TerraScape.Networking.BasicPlayerData _ReadBasicPlayerData_INetworkConnection(this NetworkReader reader)
        {
            return new TerraScape.Networking.BasicPlayerData
            {
                id = reader.ReadString(),
                name = reader.ReadString()
            };
        }

        /// <summary>
        /// Encodes a whole GameData as a presence bool followed by 19 values: name, timestamp,
        /// version, mode, legendaries flag, speed multiplier, game-over state, the player list, two
        /// ints, logs, map, four placement lists, newly unlocked buildings and two challenge
        /// references. Nested objects that can be null write their own presence bools, so a null
        /// mapData or challengeData costs one byte and later fields stay aligned.
        /// </summary>
        public static void _WriteGameData_INetworkConnection(this NetworkWriter writer, TerraScape.Gameplay.GameData value)
        {
            if (value == null)
            {
                writer.WriteBool(false);
                return;
            }
            writer.WriteBool(true);
            writer.WriteString(value.name);
            // The timestamp is encoded by NetworkReadWriteFunctions.WriteTimestamp, which LogData,
            // MapData and ChallengeData also use.
            TerraScape.Networking.NetworkReadWriteFunctions.WriteTimestamp(writer, value.timestamp);
            writer.WriteString(value.version);
            // gameMode comes before the legendariesEnabled bool and the gameSpeedPointsMultiplier
            // float.
            writer._WriteGameMode_INetworkConnection(value.gameMode);
            writer.WriteBool(value.legendariesEnabled);
            writer.WriteFloat(value.gameSpeedPointsMultiplier);
            writer._WriteGameOverState_INetworkConnection(value.gameOverState);
            // Each PlayerData in the list is written through its registered slot, so every player
            // carries its own presence bool and can be null individually.
            writer._WriteListPlayerData_INetworkConnection(value.players);
            // playerCount and customMPMapGoal are plain ints written after the player list;
            // playerCount is taken from the field and not computed from the list here.
            writer.WriteInt(value.playerCount);
            writer.WriteInt(value.customMPMapGoal);
            // Log entries use _WriteLogData_INetworkConnection, which writes no per-entry presence
            // bool.
            writer._WriteListLogData_INetworkConnection(value.logs);
            // mapData writes its own presence bool, so the rest of GameData stays aligned whether
            // or not a map is attached.
            writer._WriteMapData_INetworkConnection(value.mapData);
            // Four placement lists follow in a fixed order: buildings, merged buildings, extras,
            // then markers.
            writer._WriteListBuiltBuilding_INetworkConnection(value.builtBuildings);
            writer._WriteListBuiltMergedBuilding_INetworkConnection(value.builtMergedBuildings);
            writer._WriteListBuiltExtra_INetworkConnection(value.builtExtras);
            writer._WriteListPlacedMapMarker_INetworkConnection(value.placedMarkers);
            writer._WriteListBuildingType_INetworkConnection(value.newlyUnlockedBuildings);
            // The two challenge references come last. PeriodicChallengeReference contributes only
            // its presence bool.
            writer._WriteChallengeData_INetworkConnection(value.challengeData);
            writer._WritePeriodicChallengeReference_INetworkConnection(value.periodicChallengeData);
        }

        /// <summary>
        /// Elements go through _WritePlayerData_INetworkConnection via the PlayerData slot.
        /// </summary>
        public static void _WriteListPlayerData_INetworkConnection(this NetworkWriter writer, System.Collections.Generic.List<TerraScape.Gameplay.PlayerData> value) { writer.WriteList<TerraScape.Gameplay.PlayerData>(value); }

        /// <summary>
        /// Elements go through _WriteLogData_INetworkConnection via the LogData slot.
        /// </summary>
        public static void _WriteListLogData_INetworkConnection(this NetworkWriter writer, System.Collections.Generic.List<TerraScape.Gameplay.LogData> value) { writer.WriteList<TerraScape.Gameplay.LogData>(value); }

        /// <summary>
        /// Writes 14 values per log entry: timestamp, log type, player name and colour, the
        /// customLoca string, then the deck, building, merged building, extra, legendary and
        /// feature types, points, level and hex coordinates. The same set of fields is written for
        /// every log type.
        /// </summary>
        public static void _WriteLogData_INetworkConnection(this NetworkWriter writer, TerraScape.Gameplay.LogData value)
        {
            TerraScape.Networking.NetworkReadWriteFunctions.WriteTimestamp(writer, value.timestamp);
            writer._WriteLogType_INetworkConnection(value.logType);
            writer.WriteString(value.playerName);
            writer.WriteColor(value.playerColor);
            writer.WriteString(value.customLoca);
            // The deck type goes through NetworkReadWriteFunctions.WriteDeckType, while the other
            // type fields around it are plain ints.
            TerraScape.Networking.NetworkReadWriteFunctions.WriteDeckType(writer, value.deckType);
            writer._WriteBuildingType_INetworkConnection(value.buildingType);
            writer._WriteMergedBuildingType_INetworkConnection(value.mergedBuildingType);
            writer._WriteExtraCardType_INetworkConnection(value.extraType);
            writer._WriteLegendaryBuildingType_INetworkConnection(value.legendaryBuildingType);
            writer._WriteHexCellFeature_INetworkConnection(value.featureType);
            writer.WriteInt(value.points);
            writer.WriteInt(value.level);
            // Coordinates come last and are encoded by
            // NetworkReadWriteFunctions.WriteHexCoordinates.
            TerraScape.Networking.NetworkReadWriteFunctions.WriteHexCoordinates(writer, value.coordinates);
        }
        /// <summary>
        /// LogType is written as its int value.
        /// </summary>
        public static void _WriteLogType_INetworkConnection(this NetworkWriter writer, TerraScape.Gameplay.LogType value) { writer.WriteInt((int)value); }
        /// <summary>
        /// LegendaryBuildingType is an int, shared by LogData and BuiltBuilding.
        /// </summary>
        public static void _WriteLegendaryBuildingType_INetworkConnection(this NetworkWriter writer, TerraScape.Configs.LegendaryBuildingType value) { writer.WriteInt((int)value); }

        /// <summary>
        /// A map is a presence bool, then the timestamp, the mapId and seed strings, size, shape
        /// and landscape as ints, elevationOffset, the two normalized curve offsets as floats, and
        /// two HexCellData lists.
        /// </summary>
        public static void _WriteMapData_INetworkConnection(this NetworkWriter writer, TerraScape.Gameplay.MapData value)
        {
            if (value == null)
            {
                writer.WriteBool(false);
                return;
            }
            writer.WriteBool(true);
            TerraScape.Networking.NetworkReadWriteFunctions.WriteTimestamp(writer, value.timestamp);
            writer.WriteString(value.mapId);
            // seed is written as a string, and the two strings go out in mapId-then-seed order.
            writer.WriteString(value.seed);
            writer._WriteMapSize_INetworkConnection(value.mapSize);
            writer._WriteMapShape_INetworkConnection(value.mapShape);
            writer._WriteLandscapeType_INetworkConnection(value.landscape);
            writer.WriteInt(value.elevationOffset);
            // The X offset precedes the Y offset. Both are floats, so they are told apart only by
            // position.
            writer.WriteFloat(value.normalizedCurveOffsetX);
            writer.WriteFloat(value.normalizedCurveOffsetY);
            // allCellDatas, then modifiedCellDatas. Each cell goes through
            // _WriteHexCellData_INetworkConnection via its slot and so carries its own presence
            // bool.
            writer._WriteListHexCellData_INetworkConnection(value.allCellDatas);
            writer._WriteListHexCellData_INetworkConnection(value.modifiedCellDatas);
        }

        /// <summary>
        /// Elements go through the HexCellData slot, which holds
        /// _WriteHexCellData_INetworkConnection.
        /// </summary>
        public static void _WriteListHexCellData_INetworkConnection(this NetworkWriter writer, System.Collections.Generic.List<TerraScape.Configs.HexCellData> value) { writer.WriteList<TerraScape.Configs.HexCellData>(value); }

        /// <summary>
        /// Writes one hex cell as a presence bool followed by 25 values: three ints for cell
        /// number, chunk number and uOffset, then coordinates, elevation and water level, four
        /// bools, two river directions, a vertex colour, three biomes, building, merged building
        /// and extra types, three features, the ridge bool, a transition array and a marker type.
        /// </summary>
        public static void _WriteHexCellData_INetworkConnection(this NetworkWriter writer, TerraScape.Configs.HexCellData value)
        {
            if (value is null)
            {
                writer.WriteBool(false);
                return;
            }
            writer.WriteBool(true);
            writer.WriteInt(value.cellNumber);
            writer.WriteInt(value.chunkNumber);
            writer.WriteInt(value.uOffset);
            TerraScape.Networking.NetworkReadWriteFunctions.WriteHexCoordinates(writer, value.coordinates);
            writer.WriteInt(value.elevation);
            writer.WriteInt(value.waterLevel);
            // The four bools are purely positional: isGhostCell, isHalfOrThirdCell,
            // hasIncomingRiver, hasOutgoingRiver.
            writer.WriteBool(value.isGhostCell);
            writer.WriteBool(value.isHalfOrThirdCell);
            writer.WriteBool(value.hasIncomingRiver);
            writer.WriteBool(value.hasOutgoingRiver);
            // Both river directions are written whatever the hasIncomingRiver and hasOutgoingRiver
            // flags say, so the reader can consume them unconditionally.
            writer._WriteHexDirection_INetworkConnection(value.incomingRiver);
            writer._WriteHexDirection_INetworkConnection(value.outgoingRiver);
            writer.WriteColor(value.vertexColor);
            // biome, currentBiome and previewBiome share one int encoding and are told apart only
            // by order.
            writer._WriteHexCellBiome_INetworkConnection(value.biome);
            writer._WriteHexCellBiome_INetworkConnection(value.currentBiome);
            writer._WriteHexCellBiome_INetworkConnection(value.previewBiome);
            writer._WriteBuildingType_INetworkConnection(value.buildingType);
            writer._WriteMergedBuildingType_INetworkConnection(value.mergedBuildingType);
            writer._WriteExtraCardType_INetworkConnection(value.extraType);
            // featureType, currentFeatureType and blockerType all use the HexCellFeature int
            // writer, so order alone separates them.
            writer._WriteHexCellFeature_INetworkConnection(value.featureType);
            writer._WriteHexCellFeature_INetworkConnection(value.currentFeatureType);
            writer._WriteHexCellFeature_INetworkConnection(value.blockerType);
            writer.WriteBool(value.hasMountainRidge);
            // transitionTypes is an array of HexCellTransition values, each written as an int
            // after WriteArray's count.
            writer._WriteHexCellTransitions_INetworkConnection(value.transitionTypes);
            writer._WriteMapMarkerType_INetworkConnection(value.mapMarkerType);
        }
        /// <summary>
        /// HexDirection is written as an int; HexCellData and BuiltMergedBuilding use it.
        /// </summary>
        public static void _WriteHexDirection_INetworkConnection(this NetworkWriter writer, TerraScape.Configs.HexDirection value) { writer.WriteInt((int)value); }
        /// <summary>
        /// HexCellBiome is written as an int, three times per cell.
        /// </summary>
        public static void _WriteHexCellBiome_INetworkConnection(this NetworkWriter writer, TerraScape.Configs.HexCellBiome value) { writer.WriteInt((int)value); }

        /// <summary>
        /// WriteArray calls Writer&lt;HexCellTransition&gt;.write for each element, which is
        /// _WriteHexCellTransition_INetworkConnection.
        /// </summary>
        public static void _WriteHexCellTransitions_INetworkConnection(this NetworkWriter writer, TerraScape.Configs.HexCellTransition[] value) { writer.WriteArray<TerraScape.Configs.HexCellTransition>(value); }
        public static void _WriteHexCellTransition_INetworkConnection(this NetworkWriter writer, TerraScape.Configs.HexCellTransition value) { writer.WriteInt((int)value); }
        /// <summary>
        /// MapMarkerType is written as an int, shared by HexCellData and PlacedMapMarker.
        /// </summary>
        public static void _WriteMapMarkerType_INetworkConnection(this NetworkWriter writer, TerraScape.Configs.MapMarkerType value) { writer.WriteInt((int)value); }

        /// <summary>
        /// Elements go through _WriteBuiltBuilding_INetworkConnection via the registered slot.
        /// </summary>
        public static void _WriteListBuiltBuilding_INetworkConnection(this NetworkWriter writer, System.Collections.Generic.List<TerraScape.Gameplay.BuiltBuilding> value) { writer.WriteList<TerraScape.Gameplay.BuiltBuilding>(value); }

        /// <summary>
        /// Nine values per placed building: the playerId and buildingId strings, type, prefabIndex,
        /// rotation, coordinates, points, upgradeLevel and legendary type. There is no presence
        /// bool, and the reader always constructs each entry.
        /// </summary>
        public static void _WriteBuiltBuilding_INetworkConnection(this NetworkWriter writer, TerraScape.Gameplay.BuiltBuilding value)
        {
            writer.WriteString(value.playerId);
            writer.WriteString(value.buildingId);
            writer._WriteBuildingType_INetworkConnection(value.buildingType);
            writer.WriteInt(value.prefabIndex);
            writer._WriteRotation_INetworkConnection(value.rotation);
            TerraScape.Networking.NetworkReadWriteFunctions.WriteHexCoordinates(writer, value.coordinates);
            writer.WriteInt(value.points);
            writer.WriteInt(value.upgradeLevel);
            writer._WriteLegendaryBuildingType_INetworkConnection(value.legendaryBuildingType);
        }
        /// <summary>
        /// Rotation is written as an int; BuiltBuilding and BuiltExtra both use it.
        /// </summary>
        public static void _WriteRotation_INetworkConnection(this NetworkWriter writer, TerraScape.Configs.Rotation value) { writer.WriteInt((int)value); }

        /// <summary>
        /// Elements go through _WriteBuiltMergedBuilding_INetworkConnection.
        /// </summary>
        public static void _WriteListBuiltMergedBuilding_INetworkConnection(this NetworkWriter writer, System.Collections.Generic.List<TerraScape.Gameplay.BuiltMergedBuilding> value) { writer.WriteList<TerraScape.Gameplay.BuiltMergedBuilding>(value); }

        /// <summary>
        /// Six values per merged building. Unlike BuiltBuilding, the orientation is a HexDirection,
        /// the coordinates come before the prefab index, and prefabIndex is last.
        /// </summary>
        public static void _WriteBuiltMergedBuilding_INetworkConnection(this NetworkWriter writer, TerraScape.Gameplay.BuiltMergedBuilding value)
        {
            writer.WriteString(value.playerId);
            writer.WriteString(value.mergedBuildingId);
            writer._WriteMergedBuildingType_INetworkConnection(value.buildingType);
            writer._WriteHexDirection_INetworkConnection(value.directionRotation);
            TerraScape.Networking.NetworkReadWriteFunctions.WriteHexCoordinates(writer, value.centerCoordinates);
            writer.WriteInt(value.prefabIndex);
        }

        /// <summary>
        /// Elements go through _WriteBuiltExtra_INetworkConnection.
        /// </summary>
        public static void _WriteListBuiltExtra_INetworkConnection(this NetworkWriter writer, System.Collections.Generic.List<TerraScape.Gameplay.BuiltExtra> value) { writer.WriteList<TerraScape.Gameplay.BuiltExtra>(value); }

        /// <summary>
        /// Six values per extra. Here points come before rotation, while BuiltBuilding writes
        /// rotation first, so each reader must follow its own writer.
        /// </summary>
        public static void _WriteBuiltExtra_INetworkConnection(this NetworkWriter writer, TerraScape.Gameplay.BuiltExtra value)
        {
            writer.WriteString(value.playerId);
            writer.WriteString(value.extraId);
            writer._WriteExtraCardType_INetworkConnection(value.extraType);
            writer.WriteInt(value.points);
            writer._WriteRotation_INetworkConnection(value.rotation);
            TerraScape.Networking.NetworkReadWriteFunctions.WriteHexCoordinates(writer, value.coordinates);
        }

        /// <summary>
        /// Elements go through _WritePlacedMapMarker_INetworkConnection.
        /// </summary>
        public static void _WriteListPlacedMapMarker_INetworkConnection(this NetworkWriter writer, System.Collections.Generic.List<TerraScape.Gameplay.PlacedMapMarker> value) { writer.WriteList<TerraScape.Gameplay.PlacedMapMarker>(value); }

        /// <summary>
        /// Writes two strings, the marker type, the colour type and the coordinates, with playerId
        /// before markerId.
        /// </summary>
        public static void _WritePlacedMapMarker_INetworkConnection(this NetworkWriter writer, TerraScape.Gameplay.PlacedMapMarker value)
        {
            writer.WriteString(value.playerId);
            writer.WriteString(value.markerId);
            writer._WriteMapMarkerType_INetworkConnection(value.markerType);
            writer._WriteMapMarkerColorType_INetworkConnection(value.markerColorType);
            TerraScape.Networking.NetworkReadWriteFunctions.WriteHexCoordinates(writer, value.coordinates);
        }
        /// <summary>
        /// MapMarkerColorType is written as an int.
        /// </summary>
        public static void _WriteMapMarkerColorType_INetworkConnection(this NetworkWriter writer, TerraScape.Configs.MapMarkerColorType value) { writer.WriteInt((int)value); }
        /// <summary>
        /// Writes a presence bool, the timestamp and challengeId, then the building and extra
        /// stacks through the same list wrappers PlayerData uses, and finally the rankings.
        /// </summary>
        public static void _WriteChallengeData_INetworkConnection(this NetworkWriter writer, TerraScape.Gameplay.ChallengeData value)
        {
            if (value == null)
            {
                writer.WriteBool(false);
                return;
            }
            writer.WriteBool(true);
            TerraScape.Networking.NetworkReadWriteFunctions.WriteTimestamp(writer, value.timestamp);
            writer.WriteString(value.challengeId);
            writer._WriteListBuildingStack_INetworkConnection(value.buildings);
            writer._WriteListCardStack_INetworkConnection(value.extras);
            writer._WriteListChallengeRanking_INetworkConnection(value.rankings);
        }

        /// <summary>
        /// Elements go through _WriteChallengeRanking_INetworkConnection.
        /// </summary>
        public static void _WriteListChallengeRanking_INetworkConnection(this NetworkWriter writer, System.Collections.Generic.List<TerraScape.Gameplay.ChallengeRanking> value) { writer.WriteList<TerraScape.Gameplay.ChallengeRanking>(value); }

        /// <summary>
        /// Each ranking is the MapRanking enum as an int, followed by the points int.
        /// </summary>
        public static void _WriteChallengeRanking_INetworkConnection(this NetworkWriter writer, TerraScape.Gameplay.ChallengeRanking value)
        {
            writer._WriteMapRanking_INetworkConnection(value.mapRanking);
            writer.WriteInt(value.points);
        }
        /// <summary>
        /// MapRanking is written as its int value.
        /// </summary>
        public static void _WriteMapRanking_INetworkConnection(this NetworkWriter writer, TerraScape.Configs.MapRanking value) { writer.WriteInt((int)value); }
        /// <summary>
        /// Writes only whether a PeriodicChallengeReference exists: one bool and no fields. The
        /// reader answers a true bool with a newly constructed instance, so the receiver's object
        /// holds whatever its parameterless constructor sets.
        /// </summary>
        public static void _WritePeriodicChallengeReference_INetworkConnection(this NetworkWriter writer, TerraScape.Gameplay.PeriodicChallengeReference value)
        {
            if (value == null)
            {
                writer.WriteBool(false);
                return;
            }
            writer.WriteBool(true);
        }
        /// <summary>
        /// Reads a GameData in the writer's order and returns null on a false presence bool. Nested
        /// readers such as _ReadMapData_INetworkConnection and
        /// _ReadChallengeData_INetworkConnection consume their own presence bools, so a null nested
        /// object takes up one byte and the following fields stay aligned.
        /// </summary>
        public static TerraScape.Gameplay.GameData _ReadGameData_INetworkConnection(this NetworkReader reader)
        {
            if (!reader.ReadBool())
                return null;
            // Object-initializer assignments run top to bottom, so each line below is consumed in
            // the order shown. players must be read before playerCount, just as the writer emits
            // them.
            return new TerraScape.Gameplay.GameData
            {
                name = reader.ReadString(),
                timestamp = TerraScape.Networking.NetworkReadWriteFunctions.ReadTimestamp(reader),
                version = reader.ReadString(),
                gameMode = reader._ReadGameMode_INetworkConnection(),
                legendariesEnabled = reader.ReadBool(),
                gameSpeedPointsMultiplier = reader.ReadFloat(),
                gameOverState = reader._ReadGameOverState_INetworkConnection(),
                players = reader._ReadListPlayerData_INetworkConnection(),
                playerCount = reader.ReadInt(),
                customMPMapGoal = reader.ReadInt(),
                logs = reader._ReadListLogData_INetworkConnection(),
                mapData = reader._ReadMapData_INetworkConnection(),
                builtBuildings = reader._ReadListBuiltBuilding_INetworkConnection(),
                builtMergedBuildings = reader._ReadListBuiltMergedBuilding_INetworkConnection(),
                builtExtras = reader._ReadListBuiltExtra_INetworkConnection(),
                placedMarkers = reader._ReadListPlacedMapMarker_INetworkConnection(),
                newlyUnlockedBuildings = reader._ReadListBuildingType_INetworkConnection(),
                challengeData = reader._ReadChallengeData_INetworkConnection(),
                periodicChallengeData = reader._ReadPeriodicChallengeReference_INetworkConnection()
            };
        }

        /// <summary>
        /// Each element goes through Reader&lt;PlayerData&gt;.read, which holds
        /// _ReadPlayerData_INetworkConnection, so null players survive the round trip.
        /// </summary>
        public static System.Collections.Generic.List<TerraScape.Gameplay.PlayerData> _ReadListPlayerData_INetworkConnection(this NetworkReader reader) { return reader.ReadList<TerraScape.Gameplay.PlayerData>(); }

        /// <summary>
        /// Each entry goes through _ReadLogData_INetworkConnection, which has no presence check.
        /// </summary>
        public static System.Collections.Generic.List<TerraScape.Gameplay.LogData> _ReadListLogData_INetworkConnection(this NetworkReader reader) { return reader.ReadList<TerraScape.Gameplay.LogData>(); }

        /// <summary>
        /// Reads the 14 log values in the writer's order, decoding the timestamp, deck type and
        /// coordinates through NetworkReadWriteFunctions.
        /// </summary>
        public static TerraScape.Gameplay.LogData _ReadLogData_INetworkConnection(this NetworkReader reader)
        {
            return new TerraScape.Gameplay.LogData
            {
                timestamp = TerraScape.Networking.NetworkReadWriteFunctions.ReadTimestamp(reader),
                logType = reader._ReadLogType_INetworkConnection(),
                playerName = reader.ReadString(),
                playerColor = reader.ReadColor(),
                customLoca = reader.ReadString(),
                deckType = TerraScape.Networking.NetworkReadWriteFunctions.ReadDeckType(reader),
                buildingType = reader._ReadBuildingType_INetworkConnection(),
                mergedBuildingType = reader._ReadMergedBuildingType_INetworkConnection(),
                extraType = reader._ReadExtraCardType_INetworkConnection(),
                legendaryBuildingType = reader._ReadLegendaryBuildingType_INetworkConnection(),
                featureType = reader._ReadHexCellFeature_INetworkConnection(),
                points = reader.ReadInt(),
                level = reader.ReadInt(),
                coordinates = TerraScape.Networking.NetworkReadWriteFunctions.ReadHexCoordinates(reader)
            };
        }
        /// <summary>
        /// LogType is cast from an int, unchecked.
        /// </summary>
        public static TerraScape.Gameplay.LogType _ReadLogType_INetworkConnection(this NetworkReader reader) { return (TerraScape.Gameplay.LogType)reader.ReadInt(); }
        /// <summary>
        /// LegendaryBuildingType is cast from an int, unchecked.
        /// </summary>
        public static TerraScape.Configs.LegendaryBuildingType _ReadLegendaryBuildingType_INetworkConnection(this NetworkReader reader) { return (TerraScape.Configs.LegendaryBuildingType)reader.ReadInt(); }

        /// <summary>
        /// Returns null on a false presence bool. Otherwise it fills every MapData field in the
        /// writer's order, ending with the full and then the modified cell lists.
        /// </summary>
        public static TerraScape.Gameplay.MapData _ReadMapData_INetworkConnection(this NetworkReader reader)
        {
            if (!reader.ReadBool())
                return null;
            return new TerraScape.Gameplay.MapData
            {
                timestamp = TerraScape.Networking.NetworkReadWriteFunctions.ReadTimestamp(reader),
                mapId = reader.ReadString(),
                seed = reader.ReadString(),
                mapSize = reader._ReadMapSize_INetworkConnection(),
                mapShape = reader._ReadMapShape_INetworkConnection(),
                landscape = reader._ReadLandscapeType_INetworkConnection(),
                elevationOffset = reader.ReadInt(),
                normalizedCurveOffsetX = reader.ReadFloat(),
                normalizedCurveOffsetY = reader.ReadFloat(),
                allCellDatas = reader._ReadListHexCellData_INetworkConnection(),
                modifiedCellDatas = reader._ReadListHexCellData_INetworkConnection()
            };
        }

        /// <summary>
        /// Each element goes through _ReadHexCellData_INetworkConnection and may be null.
        /// </summary>
        public static System.Collections.Generic.List<TerraScape.Configs.HexCellData> _ReadListHexCellData_INetworkConnection(this NetworkReader reader) { return reader.ReadList<TerraScape.Configs.HexCellData>(); }

        /// <summary>
        /// After the presence bool, reads a cell's 25 values in the exact order of
        /// _WriteHexCellData_INetworkConnection. Both river directions are read even when the
        /// matching flags are false, because the writer always sends them.
        /// </summary>
        public static TerraScape.Configs.HexCellData _ReadHexCellData_INetworkConnection(this NetworkReader reader)
        {
            if (!reader.ReadBool())
                return null;
            return new TerraScape.Configs.HexCellData
            {
                cellNumber = reader.ReadInt(),
                chunkNumber = reader.ReadInt(),
                uOffset = reader.ReadInt(),
                coordinates = TerraScape.Networking.NetworkReadWriteFunctions.ReadHexCoordinates(reader),
                elevation = reader.ReadInt(),
                waterLevel = reader.ReadInt(),
                isGhostCell = reader.ReadBool(),
                isHalfOrThirdCell = reader.ReadBool(),
                hasIncomingRiver = reader.ReadBool(),
                hasOutgoingRiver = reader.ReadBool(),
                incomingRiver = reader._ReadHexDirection_INetworkConnection(),
                outgoingRiver = reader._ReadHexDirection_INetworkConnection(),
                vertexColor = reader.ReadColor(),
                biome = reader._ReadHexCellBiome_INetworkConnection(),
                currentBiome = reader._ReadHexCellBiome_INetworkConnection(),
                previewBiome = reader._ReadHexCellBiome_INetworkConnection(),
                buildingType = reader._ReadBuildingType_INetworkConnection(),
                mergedBuildingType = reader._ReadMergedBuildingType_INetworkConnection(),
                extraType = reader._ReadExtraCardType_INetworkConnection(),
                featureType = reader._ReadHexCellFeature_INetworkConnection(),
                currentFeatureType = reader._ReadHexCellFeature_INetworkConnection(),
                blockerType = reader._ReadHexCellFeature_INetworkConnection(),
                hasMountainRidge = reader.ReadBool(),
                transitionTypes = reader._ReadHexCellTransitions_INetworkConnection(),
                mapMarkerType = reader._ReadMapMarkerType_INetworkConnection()
            };
        }
        /// <summary>
        /// HexDirection is cast from an int, unchecked.
        /// </summary>
        public static TerraScape.Configs.HexDirection _ReadHexDirection_INetworkConnection(this NetworkReader reader) { return (TerraScape.Configs.HexDirection)reader.ReadInt(); }
        /// <summary>
        /// HexCellBiome is cast from an int, unchecked.
        /// </summary>
        public static TerraScape.Configs.HexCellBiome _ReadHexCellBiome_INetworkConnection(this NetworkReader reader) { return (TerraScape.Configs.HexCellBiome)reader.ReadInt(); }

        /// <summary>
        /// ReadArray fills each slot through _ReadHexCellTransition_INetworkConnection via the
        /// registered reader.
        /// </summary>
        public static TerraScape.Configs.HexCellTransition[] _ReadHexCellTransitions_INetworkConnection(this NetworkReader reader) { return reader.ReadArray<TerraScape.Configs.HexCellTransition>(); }
        /// <summary>
        /// HexCellTransition is cast from an int, unchecked.
        /// </summary>
        public static TerraScape.Configs.HexCellTransition _ReadHexCellTransition_INetworkConnection(this NetworkReader reader) { return (TerraScape.Configs.HexCellTransition)reader.ReadInt(); }
        /// <summary>
        /// MapMarkerType is cast from an int, unchecked.
        /// </summary>
        public static TerraScape.Configs.MapMarkerType _ReadMapMarkerType_INetworkConnection(this NetworkReader reader) { return (TerraScape.Configs.MapMarkerType)reader.ReadInt(); }

        /// <summary>
        /// Each element goes through _ReadBuiltBuilding_INetworkConnection.
        /// </summary>
        public static System.Collections.Generic.List<TerraScape.Gameplay.BuiltBuilding> _ReadListBuiltBuilding_INetworkConnection(this NetworkReader reader) { return reader.ReadList<TerraScape.Gameplay.BuiltBuilding>(); }

        /// <summary>
        /// Constructs a BuiltBuilding from nine values in the writer's order, with rotation read
        /// before coordinates and points.
        /// </summary>
        public static TerraScape.Gameplay.BuiltBuilding _ReadBuiltBuilding_INetworkConnection(this NetworkReader reader)
        {
            return new TerraScape.Gameplay.BuiltBuilding
            {
                playerId = reader.ReadString(),
                buildingId = reader.ReadString(),
                buildingType = reader._ReadBuildingType_INetworkConnection(),
                prefabIndex = reader.ReadInt(),
                rotation = reader._ReadRotation_INetworkConnection(),
                coordinates = TerraScape.Networking.NetworkReadWriteFunctions.ReadHexCoordinates(reader),
                points = reader.ReadInt(),
                upgradeLevel = reader.ReadInt(),
                legendaryBuildingType = reader._ReadLegendaryBuildingType_INetworkConnection()
            };
        }
        /// <summary>
        /// Rotation is cast from an int, unchecked.
        /// </summary>
        public static TerraScape.Configs.Rotation _ReadRotation_INetworkConnection(this NetworkReader reader) { return (TerraScape.Configs.Rotation)reader.ReadInt(); }

        /// <summary>
        /// Each element goes through _ReadBuiltMergedBuilding_INetworkConnection.
        /// </summary>
        public static System.Collections.Generic.List<TerraScape.Gameplay.BuiltMergedBuilding> _ReadListBuiltMergedBuilding_INetworkConnection(this NetworkReader reader) { return reader.ReadList<TerraScape.Gameplay.BuiltMergedBuilding>(); }

        /// <summary>
        /// Reads the direction before the center coordinates and leaves prefabIndex for last,
        /// matching its writer.
        /// </summary>
        public static TerraScape.Gameplay.BuiltMergedBuilding _ReadBuiltMergedBuilding_INetworkConnection(this NetworkReader reader)
        {
            return new TerraScape.Gameplay.BuiltMergedBuilding
            {
                playerId = reader.ReadString(),
                mergedBuildingId = reader.ReadString(),
                buildingType = reader._ReadMergedBuildingType_INetworkConnection(),
                directionRotation = reader._ReadHexDirection_INetworkConnection(),
                centerCoordinates = TerraScape.Networking.NetworkReadWriteFunctions.ReadHexCoordinates(reader),
                prefabIndex = reader.ReadInt()
            };
        }

        /// <summary>
        /// Each element goes through _ReadBuiltExtra_INetworkConnection.
        /// </summary>
        public static System.Collections.Generic.List<TerraScape.Gameplay.BuiltExtra> _ReadListBuiltExtra_INetworkConnection(this NetworkReader reader) { return reader.ReadList<TerraScape.Gameplay.BuiltExtra>(); }

        /// <summary>
        /// Reads points before rotation, the reverse of BuiltBuilding, matching
        /// _WriteBuiltExtra_INetworkConnection.
        /// </summary>
        public static TerraScape.Gameplay.BuiltExtra _ReadBuiltExtra_INetworkConnection(this NetworkReader reader)
        {
            return new TerraScape.Gameplay.BuiltExtra
            {
                playerId = reader.ReadString(),
                extraId = reader.ReadString(),
                extraType = reader._ReadExtraCardType_INetworkConnection(),
                points = reader.ReadInt(),
                rotation = reader._ReadRotation_INetworkConnection(),
                coordinates = TerraScape.Networking.NetworkReadWriteFunctions.ReadHexCoordinates(reader)
            };
        }

        /// <summary>
        /// Each element goes through _ReadPlacedMapMarker_INetworkConnection.
        /// </summary>
        public static System.Collections.Generic.List<TerraScape.Gameplay.PlacedMapMarker> _ReadListPlacedMapMarker_INetworkConnection(this NetworkReader reader) { return reader.ReadList<TerraScape.Gameplay.PlacedMapMarker>(); }

        /// <summary>
        /// Reads two strings, the two marker enums and the coordinates in the writer's order.
        /// </summary>
        public static TerraScape.Gameplay.PlacedMapMarker _ReadPlacedMapMarker_INetworkConnection(this NetworkReader reader)
        {
            return new TerraScape.Gameplay.PlacedMapMarker
            {
                playerId = reader.ReadString(),
                markerId = reader.ReadString(),
                markerType = reader._ReadMapMarkerType_INetworkConnection(),
                markerColorType = reader._ReadMapMarkerColorType_INetworkConnection(),
                coordinates = TerraScape.Networking.NetworkReadWriteFunctions.ReadHexCoordinates(reader)
            };
        }
        /// <summary>
        /// MapMarkerColorType is cast from an int, unchecked.
        /// </summary>
        public static TerraScape.Configs.MapMarkerColorType _ReadMapMarkerColorType_INetworkConnection(this NetworkReader reader) { return (TerraScape.Configs.MapMarkerColorType)reader.ReadInt(); }
        /// <summary>
        /// Returns null on a false presence bool. Otherwise it reads the timestamp, challengeId,
        /// the two stack lists decoded by the same element readers PlayerData uses, and the
        /// rankings.
        /// </summary>
        public static TerraScape.Gameplay.ChallengeData _ReadChallengeData_INetworkConnection(this NetworkReader reader)
        {
            if (!reader.ReadBool())
                return null;
            return new TerraScape.Gameplay.ChallengeData
            {
                timestamp = TerraScape.Networking.NetworkReadWriteFunctions.ReadTimestamp(reader),
                challengeId = reader.ReadString(),
                buildings = reader._ReadListBuildingStack_INetworkConnection(),
                extras = reader._ReadListCardStack_INetworkConnection(),
                rankings = reader._ReadListChallengeRanking_INetworkConnection()
            };
        }

        /// <summary>
        /// Each element goes through _ReadChallengeRanking_INetworkConnection.
        /// </summary>
        public static System.Collections.Generic.List<TerraScape.Gameplay.ChallengeRanking> _ReadListChallengeRanking_INetworkConnection(this NetworkReader reader) { return reader.ReadList<TerraScape.Gameplay.ChallengeRanking>(); }

        /// <summary>
        /// Reads the ranking enum, then the points.
        /// </summary>
        public static TerraScape.Gameplay.ChallengeRanking _ReadChallengeRanking_INetworkConnection(this NetworkReader reader)
        {
            return new TerraScape.Gameplay.ChallengeRanking
            {
                mapRanking = reader._ReadMapRanking_INetworkConnection(),
                points = reader.ReadInt()
            };
        }
        /// <summary>
        /// MapRanking is cast from an int, unchecked.
        /// </summary>
        public static TerraScape.Configs.MapRanking _ReadMapRanking_INetworkConnection(this NetworkReader reader) { return (TerraScape.Configs.MapRanking)reader.ReadInt(); }
        /// <summary>
        /// Consumes only the presence bool. A true bool yields a new PeriodicChallengeReference
        /// with constructor defaults.
        /// </summary>
        public static TerraScape.Gameplay.PeriodicChallengeReference _ReadPeriodicChallengeReference_INetworkConnection(this NetworkReader reader)
        {
            if (!reader.ReadBool())
                return null;
            return new TerraScape.Gameplay.PeriodicChallengeReference();
        }
        /// <summary>
        /// SceneLoader.Scene values travel as ints. The reader casts them back without validation,
        /// so sender and receiver must share the enum's numbering.
        /// </summary>
        public static void _WriteSceneName_INetworkConnection(this NetworkWriter writer, TerraScape.Utilities.SceneLoader.Scene value) { writer.WriteInt((int)value); }
        public static TerraScape.Utilities.SceneLoader.Scene _ReadSceneName_INetworkConnection(this NetworkReader reader) { return (TerraScape.Utilities.SceneLoader.Scene)reader.ReadInt(); }

        /// <summary>
        /// Elements use the slot registered for NetworkPlayer, which is Mirror's
        /// WriteNetworkBehaviour, so the list carries references to networked components rather
        /// than their field values.
        /// </summary>
        public static void _WriteListNetworkPlayer_INetworkConnection(this NetworkWriter writer, System.Collections.Generic.List<TerraScape.Networking.NetworkPlayer> value) { writer.WriteList<TerraScape.Networking.NetworkPlayer>(value); }

        /// <summary>
        /// Elements come from the NetworkPlayer reader slot, which returns each reference typed as
        /// NetworkPlayer.
        /// </summary>
        public static System.Collections.Generic.List<TerraScape.Networking.NetworkPlayer> _ReadListNetworkPlayer_INetworkConnection(this NetworkReader reader) { return reader.ReadList<TerraScape.Networking.NetworkPlayer>(); }
        /// <summary>
        /// Unity runs this before the first scene loads, so every Writer&lt;T&gt;.write and
        /// Reader&lt;T&gt;.read slot below is filled before any scene object sends or receives.
        /// Each assignment replaces whatever delegate the slot held, so if other code assigns a
        /// slot for the same type, whichever assignment runs later is the one used.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        public static void InitReadWriters()
        {
            // Primitive and nullable primitive types map to Mirror's built-in extension methods.
            // WriteList and WriteArray rely on these slots whenever their element type is one of
            // them.
            Writer<byte>.write = NetworkWriterExtensions.WriteByte;
            Writer<byte?>.write = NetworkWriterExtensions.WriteByteNullable;
            Writer<sbyte>.write = NetworkWriterExtensions.WriteSByte;
            Writer<sbyte?>.write = NetworkWriterExtensions.WriteSByteNullable;
            Writer<char>.write = NetworkWriterExtensions.WriteChar;
            Writer<char?>.write = NetworkWriterExtensions.WriteCharNullable;
            Writer<bool>.write = NetworkWriterExtensions.WriteBool;
            Writer<bool?>.write = NetworkWriterExtensions.WriteBoolNullable;
            Writer<short>.write = NetworkWriterExtensions.WriteShort;
            Writer<short?>.write = NetworkWriterExtensions.WriteShortNullable;
            Writer<ushort>.write = NetworkWriterExtensions.WriteUShort;
            Writer<ushort?>.write = NetworkWriterExtensions.WriteUShortNullable;
            Writer<int>.write = NetworkWriterExtensions.WriteInt;
            Writer<int?>.write = NetworkWriterExtensions.WriteIntNullable;
            Writer<uint>.write = NetworkWriterExtensions.WriteUInt;
            Writer<uint?>.write = NetworkWriterExtensions.WriteUIntNullable;
            Writer<long>.write = NetworkWriterExtensions.WriteLong;
            Writer<long?>.write = NetworkWriterExtensions.WriteLongNullable;
            Writer<ulong>.write = NetworkWriterExtensions.WriteULong;
            Writer<ulong?>.write = NetworkWriterExtensions.WriteULongNullable;
            Writer<float>.write = NetworkWriterExtensions.WriteFloat;
            Writer<float?>.write = NetworkWriterExtensions.WriteFloatNullable;
            Writer<double>.write = NetworkWriterExtensions.WriteDouble;
            Writer<double?>.write = NetworkWriterExtensions.WriteDoubleNullable;
            Writer<decimal>.write = NetworkWriterExtensions.WriteDecimal;
            Writer<decimal?>.write = NetworkWriterExtensions.WriteDecimalNullable;
            // Strings use Mirror's WriteString, which the composite writers above also call
            // directly.
            Writer<string>.write = NetworkWriterExtensions.WriteString;
            // Both byte containers get a slot. The messages in this class use the ArraySegment
            // form for their payloads.
            Writer<System.ArraySegment<byte>>.write = NetworkWriterExtensions.WriteBytesAndSizeSegment;
            Writer<byte[]>.write = NetworkWriterExtensions.WriteBytesAndSize;
            Writer<UnityEngine.Vector2>.write = NetworkWriterExtensions.WriteVector2;
            Writer<UnityEngine.Vector2?>.write = NetworkWriterExtensions.WriteVector2Nullable;
            Writer<UnityEngine.Vector3>.write = NetworkWriterExtensions.WriteVector3;
            Writer<UnityEngine.Vector3?>.write = NetworkWriterExtensions.WriteVector3Nullable;
            Writer<UnityEngine.Vector4>.write = NetworkWriterExtensions.WriteVector4;
            Writer<UnityEngine.Vector4?>.write = NetworkWriterExtensions.WriteVector4Nullable;
            Writer<UnityEngine.Vector2Int>.write = NetworkWriterExtensions.WriteVector2Int;
            Writer<UnityEngine.Vector2Int?>.write = NetworkWriterExtensions.WriteVector2IntNullable;
            Writer<UnityEngine.Vector3Int>.write = NetworkWriterExtensions.WriteVector3Int;
            Writer<UnityEngine.Vector3Int?>.write = NetworkWriterExtensions.WriteVector3IntNullable;
            // Color is registered here; LocaTag, LogData and HexCellData call WriteColor directly.
            Writer<UnityEngine.Color>.write = NetworkWriterExtensions.WriteColor;
            Writer<UnityEngine.Color?>.write = NetworkWriterExtensions.WriteColorNullable;
            Writer<UnityEngine.Color32>.write = NetworkWriterExtensions.WriteColor32;
            Writer<UnityEngine.Color32?>.write = NetworkWriterExtensions.WriteColor32Nullable;
            Writer<UnityEngine.Quaternion>.write = NetworkWriterExtensions.WriteQuaternion;
            Writer<UnityEngine.Quaternion?>.write = NetworkWriterExtensions.WriteQuaternionNullable;
            Writer<UnityEngine.Rect>.write = NetworkWriterExtensions.WriteRect;
            Writer<UnityEngine.Rect?>.write = NetworkWriterExtensions.WriteRectNullable;
            Writer<UnityEngine.Plane>.write = NetworkWriterExtensions.WritePlane;
            Writer<UnityEngine.Plane?>.write = NetworkWriterExtensions.WritePlaneNullable;
            Writer<UnityEngine.Ray>.write = NetworkWriterExtensions.WriteRay;
            Writer<UnityEngine.Ray?>.write = NetworkWriterExtensions.WriteRayNullable;
            Writer<UnityEngine.Matrix4x4>.write = NetworkWriterExtensions.WriteMatrix4x4;
            Writer<UnityEngine.Matrix4x4?>.write = NetworkWriterExtensions.WriteMatrix4x4Nullable;
            Writer<System.Guid>.write = NetworkWriterExtensions.WriteGuid;
            Writer<System.Guid?>.write = NetworkWriterExtensions.WriteGuidNullable;
            // Engine and network object references map to Mirror's reference writers.
            // NetworkPlayer is registered further down to the same WriteNetworkBehaviour.
            Writer<NetworkIdentity>.write = NetworkWriterExtensions.WriteNetworkIdentity;
            Writer<NetworkBehaviour>.write = NetworkWriterExtensions.WriteNetworkBehaviour;
            Writer<Transform>.write = NetworkWriterExtensions.WriteTransform;
            Writer<GameObject>.write = NetworkWriterExtensions.WriteGameObject;
            Writer<System.Uri>.write = NetworkWriterExtensions.WriteUri;
            Writer<UnityEngine.Texture2D>.write = NetworkWriterExtensions.WriteTexture2D;
            Writer<UnityEngine.Sprite>.write = NetworkWriterExtensions.WriteSprite;
            // Each built-in message type maps to its writer at the top of this class, including
            // the empty-body ones.
            Writer<Mirror.TimeSnapshotMessage>.write = _WriteTimeSnapshotMessage_INetworkConnection;
            Writer<Mirror.ReadyMessage>.write = _WriteReadyMessage_INetworkConnection;
            Writer<Mirror.NotReadyMessage>.write = _WriteNotReadyMessage_INetworkConnection;
            Writer<Mirror.AddPlayerMessage>.write = _WriteAddPlayerMessage_INetworkConnection;
            Writer<Mirror.SceneMessage>.write = _WriteSceneMessage_INetworkConnection;
            Writer<Mirror.SceneOperation>.write = _WriteSceneOperation_INetworkConnection;
            Writer<Mirror.CommandMessage>.write = _WriteCommandMessage_INetworkConnection;
            Writer<Mirror.RpcMessage>.write = _WriteRpcMessage_INetworkConnection;
            Writer<Mirror.RpcBufferMessage>.write = _WriteRpcBufferMessage_INetworkConnection;
            Writer<Mirror.SpawnMessage>.write = _WriteSpawnMessage_INetworkConnection;
            Writer<Mirror.ChangeOwnerMessage>.write = _WriteChangeOwnerMessage_INetworkConnection;
            Writer<Mirror.ObjectSpawnStartedMessage>.write = _WriteObjectSpawnStartedMessage_INetworkConnection;
            Writer<Mirror.ObjectSpawnFinishedMessage>.write = _WriteObjectSpawnFinishedMessage_INetworkConnection;
            Writer<Mirror.ObjectDestroyMessage>.write = _WriteObjectDestroyMessage_INetworkConnection;
            Writer<Mirror.ObjectHideMessage>.write = _WriteObjectHideMessage_INetworkConnection;
            Writer<Mirror.EntityStateMessage>.write = _WriteEntityStateMessage_INetworkConnection;
            Writer<Mirror.NetworkPingMessage>.write = _WriteNetworkPingMessage_INetworkConnection;
            Writer<Mirror.NetworkPongMessage>.write = _WriteNetworkPongMessage_INetworkConnection;
            // These TerraScape types are encoded by NetworkReadWriteFunctions, so their layouts
            // are defined outside this class, even where the composites here call those functions
            // directly.
            Writer<TerraScape.Configs.HexCoordinates>.write = TerraScape.Networking.NetworkReadWriteFunctions.WriteHexCoordinates;
            Writer<TerraScape.Gameplay.Deterministics>.write = TerraScape.Networking.NetworkReadWriteFunctions.WriteDeterministics;
            Writer<TerraScape.Networking.NetworkPlayer.NetworkPlayerData>.write = TerraScape.Networking.NetworkReadWriteFunctions.WriteNetworkPlayerData;
            Writer<TerraScape.Networking.NetworkPlayer.PlayerGameData>.write = TerraScape.Networking.NetworkReadWriteFunctions.WritePlayerGameData;
            Writer<TerraScape.Configs.DeckType>.write = TerraScape.Networking.NetworkReadWriteFunctions.WriteDeckType;
            Writer<TerraScape.Utilities.Timestamp>.write = TerraScape.Networking.NetworkReadWriteFunctions.WriteTimestamp;
            Writer<TerraScape.Configs.BuildingStack>.write = TerraScape.Networking.NetworkReadWriteFunctions.WriteBuildingStack;
            Writer<TerraScape.Configs.CardStack>.write = TerraScape.Networking.NetworkReadWriteFunctions.WriteCardStack;
            Writer<TerraScape.Networking.NetworkPlayer.TurnData>.write = TerraScape.Networking.NetworkReadWriteFunctions.WriteTurnData;
            Writer<TerraScape.PlayerProfile.MetaBannerData>.write = TerraScape.Networking.NetworkReadWriteFunctions.WriteMetaBannerData;
            Writer<TerraScape.PlayerProfile.MetaBannerElementData>.write = TerraScape.Networking.NetworkReadWriteFunctions.WriteMetaBannerElementData;
            // List<ObjectiveData> is registered directly to WriteMetaUnlockIDs, the same function
            // _WritePlayerData_INetworkConnection calls for objectives.
            Writer<List<TerraScape.Objectives.ObjectiveData>>.write = TerraScape.Networking.NetworkReadWriteFunctions.WriteMetaUnlockIDs;
            Writer<TerraScape.Objectives.ObjectiveData>.write = TerraScape.Networking.NetworkReadWriteFunctions.WriteObjectiveData;
            // From here on, each TerraScape composite, list and enum maps to its helper above.
            // List slots make a whole list writable as one value, and element slots are what
            // WriteList calls inside it.
            Writer<TerraScape.Gameplay.PlayerData>.write = _WritePlayerData_INetworkConnection;
            Writer<System.Collections.Generic.List<TerraScape.Configs.BuildingStack>>.write = _WriteListBuildingStack_INetworkConnection;
            Writer<System.Collections.Generic.List<TerraScape.Configs.CardStack>>.write = _WriteListCardStack_INetworkConnection;
            Writer<System.Collections.Generic.List<TerraScape.Configs.DeckType>>.write = _WriteListDeckType_INetworkConnection;
            Writer<TerraScape.Gameplay.GameOverState>.write = _WriteGameOverState_INetworkConnection;
            Writer<System.Collections.Generic.List<TerraScape.Configs.DeckLevel>>.write = _WriteListDeckLevel_INetworkConnection;
            // This element slot is what gives every DeckLevel inside a list its own presence bool.
            Writer<TerraScape.Configs.DeckLevel>.write = _WriteDeckLevel_INetworkConnection;
            Writer<System.Collections.Generic.List<TerraScape.Configs.BuildingType>>.write = _WriteListBuildingType_INetworkConnection;
            Writer<TerraScape.Configs.BuildingType>.write = _WriteBuildingType_INetworkConnection;
            Writer<System.Collections.Generic.List<TerraScape.Configs.MergedBuildingType>>.write = _WriteListMergedBuildingType_INetworkConnection;
            Writer<TerraScape.Configs.MergedBuildingType>.write = _WriteMergedBuildingType_INetworkConnection;
            Writer<TerraScape.Gameplay.GameStats>.write = _WriteGameStats_INetworkConnection;
            Writer<System.Collections.Generic.List<TerraScape.Gameplay.BuildingCount>>.write = _WriteListBuildingCount_INetworkConnection;
            Writer<TerraScape.Gameplay.BuildingCount>.write = _WriteBuildingCount_INetworkConnection;
            Writer<System.Collections.Generic.List<TerraScape.Gameplay.MergedBuildingCount>>.write = _WriteListMergedBuildingCount_INetworkConnection;
            Writer<TerraScape.Gameplay.MergedBuildingCount>.write = _WriteMergedBuildingCount_INetworkConnection;
            Writer<System.Collections.Generic.List<TerraScape.Gameplay.ExtraCount>>.write = _WriteListExtraCount_INetworkConnection;
            Writer<TerraScape.Gameplay.ExtraCount>.write = _WriteExtraCount_INetworkConnection;
            Writer<TerraScape.Configs.ExtraCardType>.write = _WriteExtraCardType_INetworkConnection;
            Writer<System.Collections.Generic.List<TerraScape.Gameplay.DeckCount>>.write = _WriteListDeckCount_INetworkConnection;
            Writer<TerraScape.Gameplay.DeckCount>.write = _WriteDeckCount_INetworkConnection;
            Writer<System.Collections.Generic.List<TerraScape.Gameplay.BuildingQuality>>.write = _WriteListBuildingQuality_INetworkConnection;
            Writer<TerraScape.Gameplay.BuildingQuality>.write = _WriteBuildingQuality_INetworkConnection;
            Writer<TerraScape.Configs.PointsQuality>.write = _WritePointsQuality_INetworkConnection;
            Writer<System.Collections.Generic.List<TerraScape.Gameplay.DestroyedFeatureCount>>.write = _WriteListDestroyedFeatureCount_INetworkConnection;
            Writer<TerraScape.Gameplay.DestroyedFeatureCount>.write = _WriteDestroyedFeatureCount_INetworkConnection;
            Writer<TerraScape.Configs.HexCellFeature>.write = _WriteHexCellFeature_INetworkConnection;
            Writer<System.Collections.Generic.List<TerraScape.Gameplay.DemolishedBuildingCount>>.write = _WriteListDemolishedBuildingCount_INetworkConnection;
            Writer<TerraScape.Gameplay.DemolishedBuildingCount>.write = _WriteDemolishedBuildingCount_INetworkConnection;
            Writer<System.Collections.Generic.List<TerraScape.Gameplay.ClickedObjectCount>>.write = _WriteListClickedObjectCount_INetworkConnection;
            Writer<TerraScape.Gameplay.ClickedObjectCount>.write = _WriteClickedObjectCount_INetworkConnection;
            Writer<System.Collections.Generic.List<TerraScape.Gameplay.NotificationEntryData>>.write = _WriteListNotificationEntryData_INetworkConnection;
            Writer<TerraScape.Gameplay.NotificationEntryData>.write = _WriteNotificationEntryData_INetworkConnection;
            Writer<TerraScape.Gameplay.NotificationType>.write = _WriteNotificationType_INetworkConnection;
            Writer<TerraScape.Loca.LocaTag[]>.write = _WriteLocaTags_INetworkConnection;
            // The LocaTag element slot gives each array entry its presence bool inside WriteArray.
            Writer<TerraScape.Loca.LocaTag>.write = _WriteLocaTag_INetworkConnection;
            Writer<TerraScape.Configs.LocaTagType>.write = _WriteLocaTagType_INetworkConnection;
            Writer<System.Collections.Generic.List<TerraScape.Gameplay.Deterministics>>.write = _WriteListDeterministics_INetworkConnection;
            // NetworkPlayer is written as a NetworkBehaviour reference via Mirror's
            // WriteNetworkBehaviour. The matching reader slot uses the generic
            // ReadNetworkBehaviour<NetworkPlayer>.
            Writer<TerraScape.Networking.NetworkPlayer>.write = NetworkWriterExtensions.WriteNetworkBehaviour;
            Writer<TerraScape.Configs.MapSize>.write = _WriteMapSize_INetworkConnection;
            Writer<TerraScape.Configs.MapShape>.write = _WriteMapShape_INetworkConnection;
            Writer<TerraScape.Configs.LandscapeType>.write = _WriteLandscapeType_INetworkConnection;
            Writer<TerraScape.Gameplay.GameMode>.write = _WriteGameMode_INetworkConnection;
            Writer<TerraScape.Configs.MultiplayerTargetScoreType>.write = _WriteMultiplayerTargetScoreType_INetworkConnection;
            Writer<TerraScape.Settings.MultiplayerGameSpeedType>.write = _WriteMultiplayerGameSpeedType_INetworkConnection;
            Writer<System.Collections.Generic.List<TerraScape.Networking.BasicPlayerData>>.write = _WriteListBasicPlayerData_INetworkConnection;
            Writer<TerraScape.Networking.BasicPlayerData>.write = _WriteBasicPlayerData_INetworkConnection;
            Writer<TerraScape.Gameplay.GameData>.write = _WriteGameData_INetworkConnection;
            Writer<System.Collections.Generic.List<TerraScape.Gameplay.PlayerData>>.write = _WriteListPlayerData_INetworkConnection;
            Writer<System.Collections.Generic.List<TerraScape.Gameplay.LogData>>.write = _WriteListLogData_INetworkConnection;
            Writer<TerraScape.Gameplay.LogData>.write = _WriteLogData_INetworkConnection;
            Writer<TerraScape.Gameplay.LogType>.write = _WriteLogType_INetworkConnection;
            Writer<TerraScape.Configs.LegendaryBuildingType>.write = _WriteLegendaryBuildingType_INetworkConnection;
            Writer<TerraScape.Gameplay.MapData>.write = _WriteMapData_INetworkConnection;
            Writer<System.Collections.Generic.List<TerraScape.Configs.HexCellData>>.write = _WriteListHexCellData_INetworkConnection;
            // Per-cell presence bools in both MapData cell lists come from this slot.
            Writer<TerraScape.Configs.HexCellData>.write = _WriteHexCellData_INetworkConnection;
            Writer<TerraScape.Configs.HexDirection>.write = _WriteHexDirection_INetworkConnection;
            Writer<TerraScape.Configs.HexCellBiome>.write = _WriteHexCellBiome_INetworkConnection;
            Writer<TerraScape.Configs.HexCellTransition[]>.write = _WriteHexCellTransitions_INetworkConnection;
            Writer<TerraScape.Configs.HexCellTransition>.write = _WriteHexCellTransition_INetworkConnection;
            Writer<TerraScape.Configs.MapMarkerType>.write = _WriteMapMarkerType_INetworkConnection;
            Writer<System.Collections.Generic.List<TerraScape.Gameplay.BuiltBuilding>>.write = _WriteListBuiltBuilding_INetworkConnection;
            Writer<TerraScape.Gameplay.BuiltBuilding>.write = _WriteBuiltBuilding_INetworkConnection;
            Writer<TerraScape.Configs.Rotation>.write = _WriteRotation_INetworkConnection;
            Writer<System.Collections.Generic.List<TerraScape.Gameplay.BuiltMergedBuilding>>.write = _WriteListBuiltMergedBuilding_INetworkConnection;
            Writer<TerraScape.Gameplay.BuiltMergedBuilding>.write = _WriteBuiltMergedBuilding_INetworkConnection;
            Writer<System.Collections.Generic.List<TerraScape.Gameplay.BuiltExtra>>.write = _WriteListBuiltExtra_INetworkConnection;
            Writer<TerraScape.Gameplay.BuiltExtra>.write = _WriteBuiltExtra_INetworkConnection;
            Writer<System.Collections.Generic.List<TerraScape.Gameplay.PlacedMapMarker>>.write = _WriteListPlacedMapMarker_INetworkConnection;
            Writer<TerraScape.Gameplay.PlacedMapMarker>.write = _WritePlacedMapMarker_INetworkConnection;
            Writer<TerraScape.Configs.MapMarkerColorType>.write = _WriteMapMarkerColorType_INetworkConnection;
            Writer<TerraScape.Gameplay.ChallengeData>.write = _WriteChallengeData_INetworkConnection;
            Writer<System.Collections.Generic.List<TerraScape.Gameplay.ChallengeRanking>>.write = _WriteListChallengeRanking_INetworkConnection;
            Writer<TerraScape.Gameplay.ChallengeRanking>.write = _WriteChallengeRanking_INetworkConnection;
            Writer<TerraScape.Configs.MapRanking>.write = _WriteMapRanking_INetworkConnection;
            Writer<TerraScape.Gameplay.PeriodicChallengeReference>.write = _WritePeriodicChallengeReference_INetworkConnection;
            // SceneLoader.Scene maps to the methods named _WriteSceneName_INetworkConnection.
            Writer<TerraScape.Utilities.SceneLoader.Scene>.write = _WriteSceneName_INetworkConnection;
            Writer<System.Collections.Generic.List<TerraScape.Networking.NetworkPlayer>>.write = _WriteListNetworkPlayer_INetworkConnection;
            // Reader slots mirror the writer slots. For every type, both halves must describe the
            // same layout, or values read back will not match what was written.
            Reader<byte>.read = NetworkReaderExtensions.ReadByte;
            Reader<byte?>.read = NetworkReaderExtensions.ReadByteNullable;
            Reader<sbyte>.read = NetworkReaderExtensions.ReadSByte;
            Reader<sbyte?>.read = NetworkReaderExtensions.ReadSByteNullable;
            Reader<char>.read = NetworkReaderExtensions.ReadChar;
            Reader<char?>.read = NetworkReaderExtensions.ReadCharNullable;
            Reader<bool>.read = NetworkReaderExtensions.ReadBool;
            Reader<bool?>.read = NetworkReaderExtensions.ReadBoolNullable;
            Reader<short>.read = NetworkReaderExtensions.ReadShort;
            Reader<short?>.read = NetworkReaderExtensions.ReadShortNullable;
            Reader<ushort>.read = NetworkReaderExtensions.ReadUShort;
            Reader<ushort?>.read = NetworkReaderExtensions.ReadUShortNullable;
            Reader<int>.read = NetworkReaderExtensions.ReadInt;
            Reader<int?>.read = NetworkReaderExtensions.ReadIntNullable;
            Reader<uint>.read = NetworkReaderExtensions.ReadUInt;
            Reader<uint?>.read = NetworkReaderExtensions.ReadUIntNullable;
            Reader<long>.read = NetworkReaderExtensions.ReadLong;
            Reader<long?>.read = NetworkReaderExtensions.ReadLongNullable;
            Reader<ulong>.read = NetworkReaderExtensions.ReadULong;
            Reader<ulong?>.read = NetworkReaderExtensions.ReadULongNullable;
            Reader<float>.read = NetworkReaderExtensions.ReadFloat;
            Reader<float?>.read = NetworkReaderExtensions.ReadFloatNullable;
            Reader<double>.read = NetworkReaderExtensions.ReadDouble;
            Reader<double?>.read = NetworkReaderExtensions.ReadDoubleNullable;
            Reader<decimal>.read = NetworkReaderExtensions.ReadDecimal;
            Reader<decimal?>.read = NetworkReaderExtensions.ReadDecimalNullable;
            Reader<string>.read = NetworkReaderExtensions.ReadString;
            // Both byte containers are readable, matching the two writer slots above.
            Reader<byte[]>.read = NetworkReaderExtensions.ReadBytesAndSize;
            Reader<System.ArraySegment<byte>>.read = NetworkReaderExtensions.ReadBytesAndSizeSegment;
            Reader<UnityEngine.Vector2>.read = NetworkReaderExtensions.ReadVector2;
            Reader<UnityEngine.Vector2?>.read = NetworkReaderExtensions.ReadVector2Nullable;
            Reader<UnityEngine.Vector3>.read = NetworkReaderExtensions.ReadVector3;
            Reader<UnityEngine.Vector3?>.read = NetworkReaderExtensions.ReadVector3Nullable;
            Reader<UnityEngine.Vector4>.read = NetworkReaderExtensions.ReadVector4;
            Reader<UnityEngine.Vector4?>.read = NetworkReaderExtensions.ReadVector4Nullable;
            Reader<UnityEngine.Vector2Int>.read = NetworkReaderExtensions.ReadVector2Int;
            Reader<UnityEngine.Vector2Int?>.read = NetworkReaderExtensions.ReadVector2IntNullable;
            Reader<UnityEngine.Vector3Int>.read = NetworkReaderExtensions.ReadVector3Int;
            Reader<UnityEngine.Vector3Int?>.read = NetworkReaderExtensions.ReadVector3IntNullable;
            Reader<UnityEngine.Color>.read = NetworkReaderExtensions.ReadColor;
            Reader<UnityEngine.Color?>.read = NetworkReaderExtensions.ReadColorNullable;
            Reader<UnityEngine.Color32>.read = NetworkReaderExtensions.ReadColor32;
            Reader<UnityEngine.Color32?>.read = NetworkReaderExtensions.ReadColor32Nullable;
            Reader<UnityEngine.Quaternion>.read = NetworkReaderExtensions.ReadQuaternion;
            Reader<UnityEngine.Quaternion?>.read = NetworkReaderExtensions.ReadQuaternionNullable;
            Reader<UnityEngine.Rect>.read = NetworkReaderExtensions.ReadRect;
            Reader<UnityEngine.Rect?>.read = NetworkReaderExtensions.ReadRectNullable;
            Reader<UnityEngine.Plane>.read = NetworkReaderExtensions.ReadPlane;
            Reader<UnityEngine.Plane?>.read = NetworkReaderExtensions.ReadPlaneNullable;
            Reader<UnityEngine.Ray>.read = NetworkReaderExtensions.ReadRay;
            Reader<UnityEngine.Ray?>.read = NetworkReaderExtensions.ReadRayNullable;
            Reader<UnityEngine.Matrix4x4>.read = NetworkReaderExtensions.ReadMatrix4x4;
            Reader<UnityEngine.Matrix4x4?>.read = NetworkReaderExtensions.ReadMatrix4x4Nullable;
            Reader<System.Guid>.read = NetworkReaderExtensions.ReadGuid;
            Reader<System.Guid?>.read = NetworkReaderExtensions.ReadGuidNullable;
            Reader<NetworkIdentity>.read = NetworkReaderExtensions.ReadNetworkIdentity;
            Reader<NetworkBehaviour>.read = NetworkReaderExtensions.ReadNetworkBehaviour;
            Reader<NetworkBehaviourSyncVar>.read = NetworkReaderExtensions.ReadNetworkBehaviourSyncVar;
            Reader<Transform>.read = NetworkReaderExtensions.ReadTransform;
            Reader<GameObject>.read = NetworkReaderExtensions.ReadGameObject;
            Reader<System.Uri>.read = NetworkReaderExtensions.ReadUri;
            Reader<UnityEngine.Texture2D>.read = NetworkReaderExtensions.ReadTexture2D;
            Reader<UnityEngine.Sprite>.read = NetworkReaderExtensions.ReadSprite;
            // Empty-body messages return default values without consuming bytes.
            Reader<Mirror.TimeSnapshotMessage>.read = _ReadTimeSnapshotMessage_INetworkConnection;
            Reader<Mirror.ReadyMessage>.read = _ReadReadyMessage_INetworkConnection;
            Reader<Mirror.NotReadyMessage>.read = _ReadNotReadyMessage_INetworkConnection;
            Reader<Mirror.AddPlayerMessage>.read = _ReadAddPlayerMessage_INetworkConnection;
            Reader<Mirror.SceneMessage>.read = _ReadSceneMessage_INetworkConnection;
            Reader<Mirror.SceneOperation>.read = _ReadSceneOperation_INetworkConnection;
            Reader<Mirror.CommandMessage>.read = _ReadCommandMessage_INetworkConnection;
            Reader<Mirror.RpcMessage>.read = _ReadRpcMessage_INetworkConnection;
            Reader<Mirror.RpcBufferMessage>.read = _ReadRpcBufferMessage_INetworkConnection;
            Reader<Mirror.SpawnMessage>.read = _ReadSpawnMessage_INetworkConnection;
            Reader<Mirror.ChangeOwnerMessage>.read = _ReadChangeOwnerMessage_INetworkConnection;
            Reader<Mirror.ObjectSpawnStartedMessage>.read = _ReadObjectSpawnStartedMessage_INetworkConnection;
            Reader<Mirror.ObjectSpawnFinishedMessage>.read = _ReadObjectSpawnFinishedMessage_INetworkConnection;
            Reader<Mirror.ObjectDestroyMessage>.read = _ReadObjectDestroyMessage_INetworkConnection;
            Reader<Mirror.ObjectHideMessage>.read = _ReadObjectHideMessage_INetworkConnection;
            Reader<Mirror.EntityStateMessage>.read = _ReadEntityStateMessage_INetworkConnection;
            Reader<Mirror.NetworkPingMessage>.read = _ReadNetworkPingMessage_INetworkConnection;
            Reader<Mirror.NetworkPongMessage>.read = _ReadNetworkPongMessage_INetworkConnection;
            // TerraScape types encoded outside this class are decoded by the matching
            // NetworkReadWriteFunctions readers.
            Reader<TerraScape.Configs.HexCoordinates>.read = TerraScape.Networking.NetworkReadWriteFunctions.ReadHexCoordinates;
            Reader<TerraScape.Gameplay.Deterministics>.read = TerraScape.Networking.NetworkReadWriteFunctions.ReadDeterministics;
            Reader<TerraScape.Networking.NetworkPlayer.NetworkPlayerData>.read = TerraScape.Networking.NetworkReadWriteFunctions.ReadNetworkPlayerData;
            Reader<TerraScape.Networking.NetworkPlayer.PlayerGameData>.read = TerraScape.Networking.NetworkReadWriteFunctions.ReadPlayerGameData;
            Reader<TerraScape.Configs.DeckType>.read = TerraScape.Networking.NetworkReadWriteFunctions.ReadDeckType;
            Reader<TerraScape.Utilities.Timestamp>.read = TerraScape.Networking.NetworkReadWriteFunctions.ReadTimestamp;
            Reader<TerraScape.Configs.BuildingStack>.read = TerraScape.Networking.NetworkReadWriteFunctions.ReadBuildingStack;
            Reader<TerraScape.Configs.CardStack>.read = TerraScape.Networking.NetworkReadWriteFunctions.ReadCardStack;
            Reader<TerraScape.Networking.NetworkPlayer.TurnData>.read = TerraScape.Networking.NetworkReadWriteFunctions.ReadTurnData;
            Reader<TerraScape.PlayerProfile.MetaBannerData>.read = TerraScape.Networking.NetworkReadWriteFunctions.ReadMetaBannerData;
            Reader<TerraScape.PlayerProfile.MetaBannerElementData>.read = TerraScape.Networking.NetworkReadWriteFunctions.ReadMetaBannerElementData;
            Reader<List<TerraScape.Objectives.ObjectiveData>>.read = TerraScape.Networking.NetworkReadWriteFunctions.ReadMetaUnlockIDs;
            Reader<TerraScape.Objectives.ObjectiveData>.read = TerraScape.Networking.NetworkReadWriteFunctions.ReadObjectiveData;
            // PlayerData's reader and every list and element reader it relies on are installed
            // from here on. ReadList finds each list field's element reader through these slots.
            Reader<TerraScape.Gameplay.PlayerData>.read = _ReadPlayerData_INetworkConnection;
            Reader<System.Collections.Generic.List<TerraScape.Configs.BuildingStack>>.read = _ReadListBuildingStack_INetworkConnection;
            Reader<System.Collections.Generic.List<TerraScape.Configs.CardStack>>.read = _ReadListCardStack_INetworkConnection;
            Reader<System.Collections.Generic.List<TerraScape.Configs.DeckType>>.read = _ReadListDeckType_INetworkConnection;
            Reader<TerraScape.Gameplay.GameOverState>.read = _ReadGameOverState_INetworkConnection;
            Reader<System.Collections.Generic.List<TerraScape.Configs.DeckLevel>>.read = _ReadListDeckLevel_INetworkConnection;
            Reader<TerraScape.Configs.DeckLevel>.read = _ReadDeckLevel_INetworkConnection;
            Reader<System.Collections.Generic.List<TerraScape.Configs.BuildingType>>.read = _ReadListBuildingType_INetworkConnection;
            Reader<TerraScape.Configs.BuildingType>.read = _ReadBuildingType_INetworkConnection;
            Reader<System.Collections.Generic.List<TerraScape.Configs.MergedBuildingType>>.read = _ReadListMergedBuildingType_INetworkConnection;
            Reader<TerraScape.Configs.MergedBuildingType>.read = _ReadMergedBuildingType_INetworkConnection;
            Reader<TerraScape.Gameplay.GameStats>.read = _ReadGameStats_INetworkConnection;
            Reader<System.Collections.Generic.List<TerraScape.Gameplay.BuildingCount>>.read = _ReadListBuildingCount_INetworkConnection;
            Reader<TerraScape.Gameplay.BuildingCount>.read = _ReadBuildingCount_INetworkConnection;
            Reader<System.Collections.Generic.List<TerraScape.Gameplay.MergedBuildingCount>>.read = _ReadListMergedBuildingCount_INetworkConnection;
            Reader<TerraScape.Gameplay.MergedBuildingCount>.read = _ReadMergedBuildingCount_INetworkConnection;
            Reader<System.Collections.Generic.List<TerraScape.Gameplay.ExtraCount>>.read = _ReadListExtraCount_INetworkConnection;
            Reader<TerraScape.Gameplay.ExtraCount>.read = _ReadExtraCount_INetworkConnection;
            Reader<TerraScape.Configs.ExtraCardType>.read = _ReadExtraCardType_INetworkConnection;
            Reader<System.Collections.Generic.List<TerraScape.Gameplay.DeckCount>>.read = _ReadListDeckCount_INetworkConnection;
            Reader<TerraScape.Gameplay.DeckCount>.read = _ReadDeckCount_INetworkConnection;
            Reader<System.Collections.Generic.List<TerraScape.Gameplay.BuildingQuality>>.read = _ReadListBuildingQuality_INetworkConnection;
            Reader<TerraScape.Gameplay.BuildingQuality>.read = _ReadBuildingQuality_INetworkConnection;
            Reader<TerraScape.Configs.PointsQuality>.read = _ReadPointsQuality_INetworkConnection;
            Reader<System.Collections.Generic.List<TerraScape.Gameplay.DestroyedFeatureCount>>.read = _ReadListDestroyedFeatureCount_INetworkConnection;
            Reader<TerraScape.Gameplay.DestroyedFeatureCount>.read = _ReadDestroyedFeatureCount_INetworkConnection;
            Reader<TerraScape.Configs.HexCellFeature>.read = _ReadHexCellFeature_INetworkConnection;
            Reader<System.Collections.Generic.List<TerraScape.Gameplay.DemolishedBuildingCount>>.read = _ReadListDemolishedBuildingCount_INetworkConnection;
            Reader<TerraScape.Gameplay.DemolishedBuildingCount>.read = _ReadDemolishedBuildingCount_INetworkConnection;
            Reader<System.Collections.Generic.List<TerraScape.Gameplay.ClickedObjectCount>>.read = _ReadListClickedObjectCount_INetworkConnection;
            Reader<TerraScape.Gameplay.ClickedObjectCount>.read = _ReadClickedObjectCount_INetworkConnection;
            Reader<System.Collections.Generic.List<TerraScape.Gameplay.NotificationEntryData>>.read = _ReadListNotificationEntryData_INetworkConnection;
            Reader<TerraScape.Gameplay.NotificationEntryData>.read = _ReadNotificationEntryData_INetworkConnection;
            Reader<TerraScape.Gameplay.NotificationType>.read = _ReadNotificationType_INetworkConnection;
            Reader<TerraScape.Loca.LocaTag[]>.read = _ReadLocaTags_INetworkConnection;
            Reader<TerraScape.Loca.LocaTag>.read = _ReadLocaTag_INetworkConnection;
            Reader<TerraScape.Configs.LocaTagType>.read = _ReadLocaTagType_INetworkConnection;
            Reader<System.Collections.Generic.List<TerraScape.Gameplay.Deterministics>>.read = _ReadListDeterministics_INetworkConnection;
            // The generic ReadNetworkBehaviour<NetworkPlayer> returns the reference typed as
            // NetworkPlayer rather than as a plain NetworkBehaviour.
            Reader<TerraScape.Networking.NetworkPlayer>.read = NetworkReaderExtensions.ReadNetworkBehaviour<TerraScape.Networking.NetworkPlayer>;
            Reader<TerraScape.Configs.MapSize>.read = _ReadMapSize_INetworkConnection;
            Reader<TerraScape.Configs.MapShape>.read = _ReadMapShape_INetworkConnection;
            Reader<TerraScape.Configs.LandscapeType>.read = _ReadLandscapeType_INetworkConnection;
            Reader<TerraScape.Gameplay.GameMode>.read = _ReadGameMode_INetworkConnection;
            Reader<TerraScape.Configs.MultiplayerTargetScoreType>.read = _ReadMultiplayerTargetScoreType_INetworkConnection;
            Reader<TerraScape.Settings.MultiplayerGameSpeedType>.read = _ReadMultiplayerGameSpeedType_INetworkConnection;
            Reader<System.Collections.Generic.List<TerraScape.Networking.BasicPlayerData>>.read = _ReadListBasicPlayerData_INetworkConnection;
            Reader<TerraScape.Networking.BasicPlayerData>.read = _ReadBasicPlayerData_INetworkConnection;
            Reader<TerraScape.Gameplay.GameData>.read = _ReadGameData_INetworkConnection;
            Reader<System.Collections.Generic.List<TerraScape.Gameplay.PlayerData>>.read = _ReadListPlayerData_INetworkConnection;
            Reader<System.Collections.Generic.List<TerraScape.Gameplay.LogData>>.read = _ReadListLogData_INetworkConnection;
            Reader<TerraScape.Gameplay.LogData>.read = _ReadLogData_INetworkConnection;
            Reader<TerraScape.Gameplay.LogType>.read = _ReadLogType_INetworkConnection;
            Reader<TerraScape.Configs.LegendaryBuildingType>.read = _ReadLegendaryBuildingType_INetworkConnection;
            Reader<TerraScape.Gameplay.MapData>.read = _ReadMapData_INetworkConnection;
            Reader<System.Collections.Generic.List<TerraScape.Configs.HexCellData>>.read = _ReadListHexCellData_INetworkConnection;
            // Per-cell null handling on the reading side depends on this slot pointing at
            // _ReadHexCellData_INetworkConnection.
            Reader<TerraScape.Configs.HexCellData>.read = _ReadHexCellData_INetworkConnection;
            Reader<TerraScape.Configs.HexDirection>.read = _ReadHexDirection_INetworkConnection;
            Reader<TerraScape.Configs.HexCellBiome>.read = _ReadHexCellBiome_INetworkConnection;
            Reader<TerraScape.Configs.HexCellTransition[]>.read = _ReadHexCellTransitions_INetworkConnection;
            Reader<TerraScape.Configs.HexCellTransition>.read = _ReadHexCellTransition_INetworkConnection;
            Reader<TerraScape.Configs.MapMarkerType>.read = _ReadMapMarkerType_INetworkConnection;
            Reader<System.Collections.Generic.List<TerraScape.Gameplay.BuiltBuilding>>.read = _ReadListBuiltBuilding_INetworkConnection;
            Reader<TerraScape.Gameplay.BuiltBuilding>.read = _ReadBuiltBuilding_INetworkConnection;
            Reader<TerraScape.Configs.Rotation>.read = _ReadRotation_INetworkConnection;
            Reader<System.Collections.Generic.List<TerraScape.Gameplay.BuiltMergedBuilding>>.read = _ReadListBuiltMergedBuilding_INetworkConnection;
            Reader<TerraScape.Gameplay.BuiltMergedBuilding>.read = _ReadBuiltMergedBuilding_INetworkConnection;
            Reader<System.Collections.Generic.List<TerraScape.Gameplay.BuiltExtra>>.read = _ReadListBuiltExtra_INetworkConnection;
            Reader<TerraScape.Gameplay.BuiltExtra>.read = _ReadBuiltExtra_INetworkConnection;
            Reader<System.Collections.Generic.List<TerraScape.Gameplay.PlacedMapMarker>>.read = _ReadListPlacedMapMarker_INetworkConnection;
            Reader<TerraScape.Gameplay.PlacedMapMarker>.read = _ReadPlacedMapMarker_INetworkConnection;
            Reader<TerraScape.Configs.MapMarkerColorType>.read = _ReadMapMarkerColorType_INetworkConnection;
            Reader<TerraScape.Gameplay.ChallengeData>.read = _ReadChallengeData_INetworkConnection;
            Reader<System.Collections.Generic.List<TerraScape.Gameplay.ChallengeRanking>>.read = _ReadListChallengeRanking_INetworkConnection;
            Reader<TerraScape.Gameplay.ChallengeRanking>.read = _ReadChallengeRanking_INetworkConnection;
            Reader<TerraScape.Configs.MapRanking>.read = _ReadMapRanking_INetworkConnection;
            Reader<TerraScape.Gameplay.PeriodicChallengeReference>.read = _ReadPeriodicChallengeReference_INetworkConnection;
            Reader<TerraScape.Utilities.SceneLoader.Scene>.read = _ReadSceneName_INetworkConnection;
            // The final slot lets List<NetworkPlayer> be read, with each element resolved through
            // the NetworkPlayer slot set above.
            Reader<System.Collections.Generic.List<TerraScape.Networking.NetworkPlayer>>.read = _ReadListNetworkPlayer_INetworkConnection;
        }
    }
}
