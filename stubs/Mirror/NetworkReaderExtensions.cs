// Stand-in for Mirror's NetworkReaderExtensions (Mirror networking): the readers matching NetworkWriterExtensions, and lookups of spawned objects by netId.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace Mirror
{
    public static class NetworkReaderExtensions
    {
        private static readonly UTF8Encoding encoding = new UTF8Encoding(false, true);

        private static T? ReadNullable<T>(NetworkReader reader, Func<NetworkReader, T> read) where T : struct
        {
            return reader.ReadBool() ? read(reader) : (T?)null;
        }

        public static byte ReadByte(this NetworkReader reader) { return reader.Take(1)[0]; }
        public static sbyte ReadSByte(this NetworkReader reader) { return (sbyte)reader.Take(1)[0]; }
        public static bool ReadBool(this NetworkReader reader) { return reader.Take(1)[0] != 0; }
        public static char ReadChar(this NetworkReader reader) { return (char)reader.ReadUShort(); }
        public static short ReadShort(this NetworkReader reader) { return BinaryPrimitives.ReadInt16LittleEndian(reader.Take(2)); }
        public static ushort ReadUShort(this NetworkReader reader) { return BinaryPrimitives.ReadUInt16LittleEndian(reader.Take(2)); }
        public static int ReadInt(this NetworkReader reader) { return BinaryPrimitives.ReadInt32LittleEndian(reader.Take(4)); }
        public static uint ReadUInt(this NetworkReader reader) { return BinaryPrimitives.ReadUInt32LittleEndian(reader.Take(4)); }
        public static long ReadLong(this NetworkReader reader) { return BinaryPrimitives.ReadInt64LittleEndian(reader.Take(8)); }
        public static ulong ReadULong(this NetworkReader reader) { return BinaryPrimitives.ReadUInt64LittleEndian(reader.Take(8)); }
        public static float ReadFloat(this NetworkReader reader) { return BitConverter.Int32BitsToSingle(reader.ReadInt()); }
        public static double ReadDouble(this NetworkReader reader) { return BitConverter.Int64BitsToDouble(reader.ReadLong()); }

        public static decimal ReadDecimal(this NetworkReader reader)
        {
            return new decimal(new[] { reader.ReadInt(), reader.ReadInt(), reader.ReadInt(), reader.ReadInt() });
        }

        public static byte? ReadByteNullable(this NetworkReader reader) { return ReadNullable(reader, ReadByte); }
        public static sbyte? ReadSByteNullable(this NetworkReader reader) { return ReadNullable(reader, ReadSByte); }
        public static bool? ReadBoolNullable(this NetworkReader reader) { return ReadNullable(reader, ReadBool); }
        public static char? ReadCharNullable(this NetworkReader reader) { return ReadNullable(reader, ReadChar); }
        public static short? ReadShortNullable(this NetworkReader reader) { return ReadNullable(reader, ReadShort); }
        public static ushort? ReadUShortNullable(this NetworkReader reader) { return ReadNullable(reader, ReadUShort); }
        public static int? ReadIntNullable(this NetworkReader reader) { return ReadNullable(reader, ReadInt); }
        public static uint? ReadUIntNullable(this NetworkReader reader) { return ReadNullable(reader, ReadUInt); }
        public static long? ReadLongNullable(this NetworkReader reader) { return ReadNullable(reader, ReadLong); }
        public static ulong? ReadULongNullable(this NetworkReader reader) { return ReadNullable(reader, ReadULong); }
        public static float? ReadFloatNullable(this NetworkReader reader) { return ReadNullable(reader, ReadFloat); }
        public static double? ReadDoubleNullable(this NetworkReader reader) { return ReadNullable(reader, ReadDouble); }
        public static decimal? ReadDecimalNullable(this NetworkReader reader) { return ReadNullable(reader, ReadDecimal); }

        public static string ReadString(this NetworkReader reader)
        {
            ushort size = reader.ReadUShort();
            if (size == 0)
            {
                return null;
            }
            ArraySegment<byte> data = reader.ReadBytesSegment(size - 1);
            return encoding.GetString(data.Array, data.Offset, data.Count);
        }

        public static byte[] ReadBytesAndSize(this NetworkReader reader)
        {
            uint count = reader.ReadUInt();
            return count == 0 ? null : reader.ReadBytes(checked((int)(count - 1u)));
        }

        public static ArraySegment<byte> ReadBytesAndSizeSegment(this NetworkReader reader)
        {
            uint count = reader.ReadUInt();
            return count == 0 ? default : reader.ReadBytesSegment(checked((int)(count - 1u)));
        }

        private static int ReadCount(NetworkReader reader)
        {
            int length = reader.ReadInt();
            if (length > reader.Remaining)
            {
                throw new EndOfStreamException($"Received a collection of {length} items but only {reader.Remaining} bytes are left. {reader}");
            }
            return length;
        }

        public static T[] ReadArray<T>(this NetworkReader reader)
        {
            int length = ReadCount(reader);
            if (length < 0)
            {
                return null;
            }
            T[] result = new T[length];
            for (int i = 0; i < length; i++)
            {
                result[i] = reader.Read<T>();
            }
            return result;
        }

        public static List<T> ReadList<T>(this NetworkReader reader)
        {
            int length = ReadCount(reader);
            if (length < 0)
            {
                return null;
            }
            List<T> result = new List<T>(length);
            for (int i = 0; i < length; i++)
            {
                result.Add(reader.Read<T>());
            }
            return result;
        }

        public static Vector2 ReadVector2(this NetworkReader reader) { return new Vector2(reader.ReadFloat(), reader.ReadFloat()); }
        public static Vector3 ReadVector3(this NetworkReader reader) { return new Vector3(reader.ReadFloat(), reader.ReadFloat(), reader.ReadFloat()); }
        public static Vector4 ReadVector4(this NetworkReader reader) { return new Vector4(reader.ReadFloat(), reader.ReadFloat(), reader.ReadFloat(), reader.ReadFloat()); }
        public static Vector2Int ReadVector2Int(this NetworkReader reader) { return new Vector2Int(reader.ReadInt(), reader.ReadInt()); }
        public static Vector3Int ReadVector3Int(this NetworkReader reader) { return new Vector3Int(reader.ReadInt(), reader.ReadInt(), reader.ReadInt()); }
        public static Color ReadColor(this NetworkReader reader) { return new Color(reader.ReadFloat(), reader.ReadFloat(), reader.ReadFloat(), reader.ReadFloat()); }
        public static Color32 ReadColor32(this NetworkReader reader) { return new Color32(reader.ReadByte(), reader.ReadByte(), reader.ReadByte(), reader.ReadByte()); }
        public static Quaternion ReadQuaternion(this NetworkReader reader) { return new Quaternion(reader.ReadFloat(), reader.ReadFloat(), reader.ReadFloat(), reader.ReadFloat()); }
        public static Rect ReadRect(this NetworkReader reader) { return new Rect(reader.ReadFloat(), reader.ReadFloat(), reader.ReadFloat(), reader.ReadFloat()); }
        public static Plane ReadPlane(this NetworkReader reader) { return new Plane(reader.ReadVector3(), reader.ReadFloat()); }
        public static Ray ReadRay(this NetworkReader reader) { return new Ray(reader.ReadVector3(), reader.ReadVector3()); }

        public static Matrix4x4 ReadMatrix4x4(this NetworkReader reader)
        {
            Matrix4x4 m = default;
            m.m00 = reader.ReadFloat(); m.m01 = reader.ReadFloat(); m.m02 = reader.ReadFloat(); m.m03 = reader.ReadFloat();
            m.m10 = reader.ReadFloat(); m.m11 = reader.ReadFloat(); m.m12 = reader.ReadFloat(); m.m13 = reader.ReadFloat();
            m.m20 = reader.ReadFloat(); m.m21 = reader.ReadFloat(); m.m22 = reader.ReadFloat(); m.m23 = reader.ReadFloat();
            m.m30 = reader.ReadFloat(); m.m31 = reader.ReadFloat(); m.m32 = reader.ReadFloat(); m.m33 = reader.ReadFloat();
            return m;
        }

        public static Guid ReadGuid(this NetworkReader reader) { return new Guid(reader.Take(16)); }

        public static Vector2? ReadVector2Nullable(this NetworkReader reader) { return ReadNullable(reader, ReadVector2); }
        public static Vector3? ReadVector3Nullable(this NetworkReader reader) { return ReadNullable(reader, ReadVector3); }
        public static Vector4? ReadVector4Nullable(this NetworkReader reader) { return ReadNullable(reader, ReadVector4); }
        public static Vector2Int? ReadVector2IntNullable(this NetworkReader reader) { return ReadNullable(reader, ReadVector2Int); }
        public static Vector3Int? ReadVector3IntNullable(this NetworkReader reader) { return ReadNullable(reader, ReadVector3Int); }
        public static Color? ReadColorNullable(this NetworkReader reader) { return ReadNullable(reader, ReadColor); }
        public static Color32? ReadColor32Nullable(this NetworkReader reader) { return ReadNullable(reader, ReadColor32); }
        public static Quaternion? ReadQuaternionNullable(this NetworkReader reader) { return ReadNullable(reader, ReadQuaternion); }
        public static Rect? ReadRectNullable(this NetworkReader reader) { return ReadNullable(reader, ReadRect); }
        public static Plane? ReadPlaneNullable(this NetworkReader reader) { return ReadNullable(reader, ReadPlane); }
        public static Ray? ReadRayNullable(this NetworkReader reader) { return ReadNullable(reader, ReadRay); }
        public static Matrix4x4? ReadMatrix4x4Nullable(this NetworkReader reader) { return ReadNullable(reader, ReadMatrix4x4); }
        public static Guid? ReadGuidNullable(this NetworkReader reader) { return ReadNullable(reader, ReadGuid); }

        internal static NetworkIdentity FindSpawned(uint netId)
        {
            if (netId == 0)
            {
                return null;
            }
            NetworkIdentity identity;
            if (NetworkServer.active && NetworkServer.spawned.TryGetValue(netId, out identity))
            {
                return identity;
            }
            return NetworkClient.spawned.TryGetValue(netId, out identity) ? identity : null;
        }

        public static NetworkIdentity ReadNetworkIdentity(this NetworkReader reader)
        {
            return FindSpawned(reader.ReadUInt());
        }

        public static NetworkBehaviour ReadNetworkBehaviour(this NetworkReader reader)
        {
            uint netId = reader.ReadUInt();
            if (netId == 0)
            {
                return null;
            }
            byte componentIndex = reader.ReadByte();
            NetworkIdentity identity = FindSpawned(netId);
            if (identity == null)
            {
                return null;
            }
            NetworkBehaviour[] behaviours = identity.NetworkBehaviours;
            return componentIndex < behaviours.Length ? behaviours[componentIndex] : null;
        }

        public static T ReadNetworkBehaviour<T>(this NetworkReader reader) where T : NetworkBehaviour
        {
            return reader.ReadNetworkBehaviour() as T;
        }

        public static NetworkBehaviourSyncVar ReadNetworkBehaviourSyncVar(this NetworkReader reader)
        {
            uint netId = reader.ReadUInt();
            byte componentIndex = netId != 0 ? reader.ReadByte() : (byte)0;
            return new NetworkBehaviourSyncVar(netId, componentIndex);
        }

        public static Transform ReadTransform(this NetworkReader reader)
        {
            NetworkIdentity identity = reader.ReadNetworkIdentity();
            return identity != null ? identity.transform : null;
        }

        public static GameObject ReadGameObject(this NetworkReader reader)
        {
            NetworkIdentity identity = reader.ReadNetworkIdentity();
            return identity != null ? identity.gameObject : null;
        }

        public static Uri ReadUri(this NetworkReader reader)
        {
            string text = reader.ReadString();
            return string.IsNullOrWhiteSpace(text) ? null : new Uri(text);
        }

        public static Texture2D ReadTexture2D(this NetworkReader reader)
        {
            short width = reader.ReadShort();
            if (width == -1)
            {
                return null;
            }
            short height = reader.ReadShort();
            return new Texture2D(width, height);
        }

        public static Sprite ReadSprite(this NetworkReader reader)
        {
            Texture2D texture = reader.ReadTexture2D();
            if (texture == null)
            {
                return null;
            }
            return Sprite.Create(texture, reader.ReadRect(), reader.ReadVector2());
        }
    }
}
