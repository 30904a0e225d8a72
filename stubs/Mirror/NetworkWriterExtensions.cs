// Stand-in for Mirror's NetworkWriterExtensions (Mirror networking): little-endian writers for primitives, strings, byte arrays, collections, Unity types and networked objects.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Mirror
{
    public static class NetworkWriterExtensions
    {
        public const int MaxStringLength = ushort.MaxValue - 1;

        private static readonly UTF8Encoding encoding = new UTF8Encoding(false, true);

        private static void WriteNullable<T>(NetworkWriter writer, T? value, Action<NetworkWriter, T> write) where T : struct
        {
            writer.WriteBool(value.HasValue);
            if (value.HasValue)
            {
                write(writer, value.Value);
            }
        }

        public static void WriteByte(this NetworkWriter writer, byte value) { writer.Reserve(1)[0] = value; }
        public static void WriteSByte(this NetworkWriter writer, sbyte value) { writer.Reserve(1)[0] = (byte)value; }
        public static void WriteBool(this NetworkWriter writer, bool value) { writer.Reserve(1)[0] = (byte)(value ? 1 : 0); }
        public static void WriteChar(this NetworkWriter writer, char value) { writer.WriteUShort(value); }
        public static void WriteShort(this NetworkWriter writer, short value) { BinaryPrimitives.WriteInt16LittleEndian(writer.Reserve(2), value); }
        public static void WriteUShort(this NetworkWriter writer, ushort value) { BinaryPrimitives.WriteUInt16LittleEndian(writer.Reserve(2), value); }
        public static void WriteInt(this NetworkWriter writer, int value) { BinaryPrimitives.WriteInt32LittleEndian(writer.Reserve(4), value); }
        public static void WriteUInt(this NetworkWriter writer, uint value) { BinaryPrimitives.WriteUInt32LittleEndian(writer.Reserve(4), value); }
        public static void WriteLong(this NetworkWriter writer, long value) { BinaryPrimitives.WriteInt64LittleEndian(writer.Reserve(8), value); }
        public static void WriteULong(this NetworkWriter writer, ulong value) { BinaryPrimitives.WriteUInt64LittleEndian(writer.Reserve(8), value); }
        public static void WriteFloat(this NetworkWriter writer, float value) { BinaryPrimitives.WriteInt32LittleEndian(writer.Reserve(4), BitConverter.SingleToInt32Bits(value)); }
        public static void WriteDouble(this NetworkWriter writer, double value) { BinaryPrimitives.WriteInt64LittleEndian(writer.Reserve(8), BitConverter.DoubleToInt64Bits(value)); }

        public static void WriteDecimal(this NetworkWriter writer, decimal value)
        {
            foreach (int part in decimal.GetBits(value))
            {
                writer.WriteInt(part);
            }
        }

        public static void WriteByteNullable(this NetworkWriter writer, byte? value) { WriteNullable(writer, value, WriteByte); }
        public static void WriteSByteNullable(this NetworkWriter writer, sbyte? value) { WriteNullable(writer, value, WriteSByte); }
        public static void WriteBoolNullable(this NetworkWriter writer, bool? value) { WriteNullable(writer, value, WriteBool); }
        public static void WriteCharNullable(this NetworkWriter writer, char? value) { WriteNullable(writer, value, WriteChar); }
        public static void WriteShortNullable(this NetworkWriter writer, short? value) { WriteNullable(writer, value, WriteShort); }
        public static void WriteUShortNullable(this NetworkWriter writer, ushort? value) { WriteNullable(writer, value, WriteUShort); }
        public static void WriteIntNullable(this NetworkWriter writer, int? value) { WriteNullable(writer, value, WriteInt); }
        public static void WriteUIntNullable(this NetworkWriter writer, uint? value) { WriteNullable(writer, value, WriteUInt); }
        public static void WriteLongNullable(this NetworkWriter writer, long? value) { WriteNullable(writer, value, WriteLong); }
        public static void WriteULongNullable(this NetworkWriter writer, ulong? value) { WriteNullable(writer, value, WriteULong); }
        public static void WriteFloatNullable(this NetworkWriter writer, float? value) { WriteNullable(writer, value, WriteFloat); }
        public static void WriteDoubleNullable(this NetworkWriter writer, double? value) { WriteNullable(writer, value, WriteDouble); }
        public static void WriteDecimalNullable(this NetworkWriter writer, decimal? value) { WriteNullable(writer, value, WriteDecimal); }

        public static void WriteString(this NetworkWriter writer, string value)
        {
            if (value == null)
            {
                writer.WriteUShort(0);
                return;
            }
            byte[] bytes = encoding.GetBytes(value);
            if (bytes.Length > MaxStringLength)
            {
                throw new IndexOutOfRangeException($"NetworkWriter.WriteString - Value too long: {bytes.Length} bytes. Limit: {MaxStringLength} bytes");
            }
            writer.WriteUShort((ushort)(bytes.Length + 1));
            writer.WriteBytes(bytes, 0, bytes.Length);
        }

        public static void WriteBytesAndSize(this NetworkWriter writer, byte[] buffer, int offset, int count)
        {
            if (buffer == null)
            {
                writer.WriteUInt(0u);
                return;
            }
            writer.WriteUInt(checked((uint)count) + 1u);
            writer.WriteBytes(buffer, offset, count);
        }

        public static void WriteBytesAndSize(this NetworkWriter writer, byte[] buffer)
        {
            writer.WriteBytesAndSize(buffer, 0, buffer != null ? buffer.Length : 0);
        }

        public static void WriteBytesAndSizeSegment(this NetworkWriter writer, ArraySegment<byte> segment)
        {
            writer.WriteBytesAndSize(segment.Array, segment.Offset, segment.Count);
        }

        public static void WriteArray<T>(this NetworkWriter writer, T[] array)
        {
            if (array == null)
            {
                writer.WriteInt(-1);
                return;
            }
            writer.WriteInt(array.Length);
            foreach (T item in array)
            {
                writer.Write(item);
            }
        }

        public static void WriteList<T>(this NetworkWriter writer, List<T> list)
        {
            if (list == null)
            {
                writer.WriteInt(-1);
                return;
            }
            writer.WriteInt(list.Count);
            foreach (T item in list)
            {
                writer.Write(item);
            }
        }

        public static void WriteVector2(this NetworkWriter writer, Vector2 value) { writer.WriteFloat(value.x); writer.WriteFloat(value.y); }
        public static void WriteVector3(this NetworkWriter writer, Vector3 value) { writer.WriteFloat(value.x); writer.WriteFloat(value.y); writer.WriteFloat(value.z); }
        public static void WriteVector4(this NetworkWriter writer, Vector4 value) { writer.WriteFloat(value.x); writer.WriteFloat(value.y); writer.WriteFloat(value.z); writer.WriteFloat(value.w); }
        public static void WriteVector2Int(this NetworkWriter writer, Vector2Int value) { writer.WriteInt(value.x); writer.WriteInt(value.y); }
        public static void WriteVector3Int(this NetworkWriter writer, Vector3Int value) { writer.WriteInt(value.x); writer.WriteInt(value.y); writer.WriteInt(value.z); }
        public static void WriteColor(this NetworkWriter writer, Color value) { writer.WriteFloat(value.r); writer.WriteFloat(value.g); writer.WriteFloat(value.b); writer.WriteFloat(value.a); }
        public static void WriteColor32(this NetworkWriter writer, Color32 value) { writer.WriteByte(value.r); writer.WriteByte(value.g); writer.WriteByte(value.b); writer.WriteByte(value.a); }
        public static void WriteQuaternion(this NetworkWriter writer, Quaternion value) { writer.WriteFloat(value.x); writer.WriteFloat(value.y); writer.WriteFloat(value.z); writer.WriteFloat(value.w); }
        public static void WriteRect(this NetworkWriter writer, Rect value) { writer.WriteFloat(value.x); writer.WriteFloat(value.y); writer.WriteFloat(value.width); writer.WriteFloat(value.height); }
        public static void WritePlane(this NetworkWriter writer, Plane value) { writer.WriteVector3(value.normal); writer.WriteFloat(value.distance); }
        public static void WriteRay(this NetworkWriter writer, Ray value) { writer.WriteVector3(value.origin); writer.WriteVector3(value.direction); }

        public static void WriteMatrix4x4(this NetworkWriter writer, Matrix4x4 value)
        {
            writer.WriteFloat(value.m00); writer.WriteFloat(value.m01); writer.WriteFloat(value.m02); writer.WriteFloat(value.m03);
            writer.WriteFloat(value.m10); writer.WriteFloat(value.m11); writer.WriteFloat(value.m12); writer.WriteFloat(value.m13);
            writer.WriteFloat(value.m20); writer.WriteFloat(value.m21); writer.WriteFloat(value.m22); writer.WriteFloat(value.m23);
            writer.WriteFloat(value.m30); writer.WriteFloat(value.m31); writer.WriteFloat(value.m32); writer.WriteFloat(value.m33);
        }

        public static void WriteGuid(this NetworkWriter writer, Guid value)
        {
            value.TryWriteBytes(writer.Reserve(16));
        }

        public static void WriteVector2Nullable(this NetworkWriter writer, Vector2? value) { WriteNullable(writer, value, WriteVector2); }
        public static void WriteVector3Nullable(this NetworkWriter writer, Vector3? value) { WriteNullable(writer, value, WriteVector3); }
        public static void WriteVector4Nullable(this NetworkWriter writer, Vector4? value) { WriteNullable(writer, value, WriteVector4); }
        public static void WriteVector2IntNullable(this NetworkWriter writer, Vector2Int? value) { WriteNullable(writer, value, WriteVector2Int); }
        public static void WriteVector3IntNullable(this NetworkWriter writer, Vector3Int? value) { WriteNullable(writer, value, WriteVector3Int); }
        public static void WriteColorNullable(this NetworkWriter writer, Color? value) { WriteNullable(writer, value, WriteColor); }
        public static void WriteColor32Nullable(this NetworkWriter writer, Color32? value) { WriteNullable(writer, value, WriteColor32); }
        public static void WriteQuaternionNullable(this NetworkWriter writer, Quaternion? value) { WriteNullable(writer, value, WriteQuaternion); }
        public static void WriteRectNullable(this NetworkWriter writer, Rect? value) { WriteNullable(writer, value, WriteRect); }
        public static void WritePlaneNullable(this NetworkWriter writer, Plane? value) { WriteNullable(writer, value, WritePlane); }
        public static void WriteRayNullable(this NetworkWriter writer, Ray? value) { WriteNullable(writer, value, WriteRay); }
        public static void WriteMatrix4x4Nullable(this NetworkWriter writer, Matrix4x4? value) { WriteNullable(writer, value, WriteMatrix4x4); }
        public static void WriteGuidNullable(this NetworkWriter writer, Guid? value) { WriteNullable(writer, value, WriteGuid); }

        public static void WriteNetworkIdentity(this NetworkWriter writer, NetworkIdentity value)
        {
            if (value == null)
            {
                writer.WriteUInt(0);
                return;
            }
            if (value.netId == 0)
            {
                Debug.LogWarning($"Attempted to serialize unspawned GameObject: {value.name}. Prefabs and unspawned GameObjects would always be null on the other side.");
            }
            writer.WriteUInt(value.netId);
        }

        public static void WriteNetworkBehaviour(this NetworkWriter writer, NetworkBehaviour value)
        {
            if (value == null || value.netId == 0)
            {
                if (value != null)
                {
                    Debug.LogWarning($"Attempted to serialize unspawned NetworkBehaviour: {value.name}. It would always be null on the other side.");
                }
                writer.WriteUInt(0);
                return;
            }
            writer.WriteUInt(value.netId);
            writer.WriteByte(value.ComponentIndex);
        }

        public static void WriteTransform(this NetworkWriter writer, Transform value)
        {
            writer.WriteNetworkIdentity(value == null ? null : value.GetComponent<NetworkIdentity>());
        }

        public static void WriteGameObject(this NetworkWriter writer, GameObject value)
        {
            writer.WriteNetworkIdentity(value == null ? null : value.GetComponent<NetworkIdentity>());
        }

        public static void WriteUri(this NetworkWriter writer, Uri value)
        {
            writer.WriteString(value == null ? null : value.ToString());
        }

        public static void WriteTexture2D(this NetworkWriter writer, Texture2D value)
        {
            if (value == null)
            {
                writer.WriteShort(-1);
                return;
            }
            writer.WriteShort((short)value.width);
            writer.WriteShort((short)value.height);
        }

        public static void WriteSprite(this NetworkWriter writer, Sprite value)
        {
            if (value == null)
            {
                writer.WriteTexture2D(null);
                return;
            }
            writer.WriteTexture2D(value.texture);
            writer.WriteRect(value.rect);
            writer.WriteVector2(value.pivot);
        }
    }
}
