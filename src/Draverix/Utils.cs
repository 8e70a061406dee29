using System;
using System.Buffers.Binary;
using System.Globalization;
using System.IO;
using apollo.cyber.proto;
using ProtoBuf;

namespace Draverix
{
    /// <summary>
    /// Shared readers and parsers of the file formats: little-endian field readers for the
    /// beltarix packets, pcap records, ROS bag records and binary PCD data; number parsers for
    /// ASCII PCD and CSV rows; the PCD/CSV column resolver; and the Apollo record section reader.
    /// </summary>
    public class Utils
    {
        public static readonly Utils Instance = new Utils();

        /// <summary>
        /// Range correction of spherical points, indexed [vertical neighbour 0-15, horizontal
        /// neighbour 0-63, channel 0-7, k]. The maker's values are not available here, so every
        /// entry is 0, which applies no correction.
        /// </summary>
        public static readonly int[,,,] nps_adjustment_ = new int[16, 64, 8, 2];

        #region Little-endian readers (byte array, start index)

        public byte Beltarix_BitConvertToByte(byte[] bytes, int startIndex)
        {
            return bytes[startIndex];
        }

        public short Beltarix_BitConvertToInt16(byte[] bytes, int startIndex)
        {
            return BinaryPrimitives.ReadInt16LittleEndian(bytes.AsSpan(startIndex, 2));
        }

        public ushort Beltarix_BitConvertToUint16(byte[] bytes, int startIndex)
        {
            return BinaryPrimitives.ReadUInt16LittleEndian(bytes.AsSpan(startIndex, 2));
        }

        public int Beltarix_BitConvertToint32(byte[] bytes, int startIndex)
        {
            return BinaryPrimitives.ReadInt32LittleEndian(bytes.AsSpan(startIndex, 4));
        }

        public uint Beltarix_BitConvertToUint32(byte[] bytes, int startIndex)
        {
            return BinaryPrimitives.ReadUInt32LittleEndian(bytes.AsSpan(startIndex, 4));
        }

        public ulong Beltarix_BitConvertToUint64(byte[] bytes, int startIndex)
        {
            return BinaryPrimitives.ReadUInt64LittleEndian(bytes.AsSpan(startIndex, 8));
        }

        public float Beltarix_BitConvertToFloat(byte[] bytes, int startIndex)
        {
            return BinaryPrimitives.ReadSingleLittleEndian(bytes.AsSpan(startIndex, 4));
        }

        public double Beltarix_BitConvertToDouble(byte[] bytes, int startIndex)
        {
            return BinaryPrimitives.ReadDoubleLittleEndian(bytes.AsSpan(startIndex, 8));
        }

        #endregion

        #region Number parsers (ASCII PCD and CSV cells)

        /// <summary>
        /// Reads a cell as a number with the invariant culture. Whole numbers are parsed exactly;
        /// other text such as "3.0" or "1e2" goes through double. Text that is no number gives 0.
        /// </summary>
        private static bool TryParseWhole(string text, out ulong whole, out double value)
        {
            whole = 0;
            value = 0;
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }
            text = text.Trim();
            if (ulong.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out whole))
            {
                value = whole;
                return true;
            }
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) && !double.IsNaN(value))
            {
                whole = value <= 0 ? 0 : (value >= ulong.MaxValue ? ulong.MaxValue : (ulong)value);
                return true;
            }
            value = 0;
            return false;
        }

        private static double Clamp(double value, double min, double max)
        {
            return value < min ? min : (value > max ? max : value);
        }

        public int StringToIntNumber(string text)
        {
            if (!string.IsNullOrWhiteSpace(text) && int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int i))
            {
                return i;
            }
            TryParseWhole(text, out _, out double value);
            return (int)Clamp(Math.Truncate(value), int.MinValue, int.MaxValue);
        }

        public uint StringToUintNumber(string text)
        {
            TryParseWhole(text, out ulong whole, out _);
            return whole > uint.MaxValue ? uint.MaxValue : (uint)whole;
        }

        public ushort StringToUShortNumber(string text)
        {
            TryParseWhole(text, out ulong whole, out _);
            return whole > ushort.MaxValue ? ushort.MaxValue : (ushort)whole;
        }

        public byte StringToByteNumber(string text)
        {
            TryParseWhole(text, out ulong whole, out _);
            return whole > byte.MaxValue ? byte.MaxValue : (byte)whole;
        }

        public double StringToDoubleNumber(string text)
        {
            TryParseWhole(text, out _, out double value);
            return value;
        }

        #endregion

        #region PCD / CSV columns

        /// <summary>
        /// Resolves the known point fields of a PCD FIELDS line or a CSV header. Element 0 of
        /// <paramref name="fields"/> is the keyword ("FIELDS", or the added "Files" column), so the
        /// indexes returned are positions in a data row (field position minus 1). Offsets are byte
        /// offsets inside one binary record: the sum of <paramref name="sizes"/> (SIZE x COUNT per
        /// field, in field order) before the field. A field the file lacks keeps -1 in both.
        /// </summary>
        public static pcdElementIndex JudgePcdType(string[] fields, int[] sizes, string[] types)
        {
            pcdElementIndex index = new pcdElementIndex();
            if (fields == null)
            {
                return index;
            }
            int offset = 0;
            for (int i = 1; i < fields.Length; i++)
            {
                int column = i - 1;
                switch (fields[i].Trim())
                {
                    case "x": index.xIndex = column; index.xOffset = offset; break;
                    case "y": index.yIndex = column; index.yOffset = offset; break;
                    case "z": index.zIndex = column; index.zOffset = offset; break;
                    case "reflectance": index.refl_Index = column; index.refl_Offset = offset; break;
                    case "intensity": index.intensity_Index = column; index.intensity_Offset = offset; break;
                    case "channel": index.channelIndex = column; index.channelOffset = offset; break;
                    case "roi": index.roiIndex = column; index.roiOffset = offset; break;
                    case "facet": index.facetIndex = column; index.facetOffset = offset; break;
                    case "is_2nd_return": index.is_2nd_returnIndex = column; index.is_2nd_returnOffset = offset; break;
                    case "multi_return": index.multi_returnIndex = column; index.multi_returnOffset = offset; break;
                    case "confid_level": index.confid_levelIndex = column; index.confid_levelOffset = offset; break;
                    case "flag": index.flagIndex = column; index.flagOffset = offset; break;
                    case "elongation": index.elongationIndex = column; index.elongationOffset = offset; break;
                    case "timestamp": index.timestampIndex = column; index.timestampOffset = offset; break;
                    case "scanline": index.scanlineIndex = column; index.scanlineOffset = offset; break;
                    case "scan_idx": index.scan_idxIndex = column; index.scan_idxOffset = offset; break;
                    case "frame_id": index.frame_idIndex = column; index.frame_idOffset = offset; break;
                }
                if (sizes != null && column < sizes.Length)
                {
                    offset += sizes[column];
                }
            }
            return index;
        }

        /// <summary>
        /// CSV form: the column sizes are unknown (all 0), so only the indexes are meaningful.
        /// </summary>
        public static pcdElementIndex JudgePcdType(string[] fields, int[] sizes)
        {
            return JudgePcdType(fields, sizes, null);
        }

        #endregion

        #region Apollo cyber record sections

        /// <summary>
        /// Reads the 16-byte section head at the stream position: a 4-byte section type, 4 bytes
        /// of padding and the 8-byte body length. The length bytes are copied into
        /// <paramref name="sectionLength"/> (8 bytes) for the caller to decode. Returns null when
        /// fewer than 16 bytes are left.
        /// </summary>
        public static SingleIndex ParseSectionByIn(Stream stream, byte[] sectionLength)
        {
            long position = stream.Position;
            byte[] head = new byte[16];
            int read = 0;
            while (read < head.Length)
            {
                int n = stream.Read(head, read, head.Length - read);
                if (n <= 0)
                {
                    return null;
                }
                read += n;
            }
            Array.Copy(head, 8, sectionLength, 0, 8);
            return new SingleIndex
            {
                Type = (SectionType)BinaryPrimitives.ReadInt32LittleEndian(head.AsSpan(0, 4)),
                Position = (ulong)position
            };
        }

        /// <summary>
        /// Reads exactly <paramref name="length"/> bytes and decodes them as the protobuf message
        /// <typeparamref name="T"/>. The stream ends up just after the body.
        /// </summary>
        public static T DeSerialize<T>(Stream stream, int length)
        {
            byte[] body = new byte[length];
            stream.ReadExactly(body, 0, length);
            using (MemoryStream ms = new MemoryStream(body, false))
            {
                return Serializer.Deserialize<T>(ms);
            }
        }

        #endregion
    }
}
