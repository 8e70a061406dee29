/*
 * Reads one typed field out of a binary PCD record and returns it as whatever numeric type the
 * caller asks for. Callers fill the eight reader dictionaries, one per storage type, keyed by
 * field name. GetValue then picks a dictionary from the SIZE and TYPE key, checks that the field's
 * bytes lie inside the record, calls the reader, and passes the result to ConvertTo. A missing
 * reader, a short record or an unknown key gives the caller's fallback instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Draverix
{
    /// <summary>
    /// Readers of the fields of one binary PCD record, grouped by the field's SIZE and TYPE key
    /// ("1U", "2I", "2U", "4I", "4U", "4F", "8U", "8F"/"8D"). The callers register one reader per
    /// field name (or name plus position) and read values through GetValue.
    /// </summary>
    public class MyBinaryPCDType
    {
        /// <summary>
        /// Also serves "1I": a signed one-byte field is read through these unsigned readers, so a
        /// stored -1 arrives as 255.
        /// </summary>
        public Dictionary<string, Func<byte[], int, byte>> byte_dataDic = new Dictionary<string, Func<byte[], int, byte>>();
        public Dictionary<string, Func<byte[], int, short>> short_dataDic = new Dictionary<string, Func<byte[], int, short>>();
        public Dictionary<string, Func<byte[], int, ushort>> ushort_dataDic = new Dictionary<string, Func<byte[], int, ushort>>();
        public Dictionary<string, Func<byte[], int, int>> int_dataDic = new Dictionary<string, Func<byte[], int, int>>();
        public Dictionary<string, Func<byte[], int, uint>> uint_dataDic = new Dictionary<string, Func<byte[], int, uint>>();
        public Dictionary<string, Func<byte[], int, float>> float_dataDic = new Dictionary<string, Func<byte[], int, float>>();
        /// <summary>
        /// Holds unsigned 8-byte readers despite its name; "8U" is routed here.
        /// </summary>
        public Dictionary<string, Func<byte[], int, ulong>> long_dataDic = new Dictionary<string, Func<byte[], int, ulong>>();
        public Dictionary<string, Func<byte[], int, double>> double_dataDic = new Dictionary<string, Func<byte[], int, double>>();

        /// <summary>
        /// Reads field <paramref name="fieldKey"/> of the record <paramref name="data"/> at byte
        /// <paramref name="offset"/> with the reader registered under <paramref name="typeKey"/>,
        /// and converts it to T (rounded and clamped to T's range). Returns
        /// <paramref name="fallback"/> when no reader is registered, the offset is outside the
        /// record, or the value does not convert.
        /// </summary>
        public T GetValue<T>(string typeKey, string fieldKey, byte[] data, int offset, T fallback)
        {
            // Only the null and negative-offset cases are handled here; the upper bound depends on
            // the field width and is checked in Read.
            if (typeKey == null || fieldKey == null || data == null || offset < 0)
            {
                return fallback;
            }
            object value;
            try
            {
                // The size given to Read is the byte width named by the key; for example, "4F"
                // needs 4 bytes from offset.
                switch (typeKey)
                {
                    case "1I":
                    case "1U":
                        value = Read(byte_dataDic, fieldKey, data, offset, 1);
                        break;
                    case "2I":
                        value = Read(short_dataDic, fieldKey, data, offset, 2);
                        break;
                    case "2U":
                        value = Read(ushort_dataDic, fieldKey, data, offset, 2);
                        break;
                    case "4I":
                        value = Read(int_dataDic, fieldKey, data, offset, 4);
                        break;
                    case "4U":
                        value = Read(uint_dataDic, fieldKey, data, offset, 4);
                        break;
                    case "4F":
                        value = Read(float_dataDic, fieldKey, data, offset, 4);
                        break;
                    case "8U":
                        value = Read(long_dataDic, fieldKey, data, offset, 8);
                        break;
                    case "8D":
                    case "8F":
                        value = Read(double_dataDic, fieldKey, data, offset, 8);
                        break;
                    default:
                        value = null;
                        break;
                }
            }
            catch (ArgumentException)
            {
                // An ArgumentException thrown by a reader, including its out-of-range subtype,
                // becomes the fallback rather than escaping to the caller.
                value = null;
            }
            if (value == null)
            {
                return fallback;
            }
            return ConvertTo(value, fallback);
        }

        private static object Read<TValue>(Dictionary<string, Func<byte[], int, TValue>> readers, string fieldKey, byte[] data, int offset, int size)
        {
            // Written as offset > Length - size rather than offset + size > Length, so a very
            // large offset cannot overflow the sum. With a 16-byte record, a "4F" field at offset
            // 12 passes and one at 13 returns null.
            if (offset > data.Length - size || !readers.TryGetValue(fieldKey, out Func<byte[], int, TValue> reader))
            {
                return null;
            }
            return reader(data, offset);
        }

        private static T ConvertTo<T>(object value, T fallback)
        {
            // An exact type match skips the trip through double, so a ulong read as ulong keeps
            // all 64 bits.
            if (value is T same)
            {
                return same;
            }
            // Every other value goes through double, which holds every integer of up to 32 bits
            // exactly.
            double number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            if (double.IsNaN(number))
            {
                return fallback;
            }
            Type target = typeof(T);
            // Floating-point targets take the value without rounding or clamping.
            if (target == typeof(float) || target == typeof(double))
            {
                return (T)Convert.ChangeType(number, target, CultureInfo.InvariantCulture);
            }
            double min, max;
            switch (Type.GetTypeCode(target))
            {
                case TypeCode.Byte: min = byte.MinValue; max = byte.MaxValue; break;
                case TypeCode.SByte: min = sbyte.MinValue; max = sbyte.MaxValue; break;
                case TypeCode.Int16: min = short.MinValue; max = short.MaxValue; break;
                case TypeCode.UInt16: min = ushort.MinValue; max = ushort.MaxValue; break;
                case TypeCode.Int32: min = int.MinValue; max = int.MaxValue; break;
                case TypeCode.UInt32: min = uint.MinValue; max = uint.MaxValue; break;
                case TypeCode.Int64: min = long.MinValue; max = long.MaxValue; break;
                case TypeCode.UInt64: min = ulong.MinValue; max = ulong.MaxValue; break;
                // Any other target type, such as bool or decimal, returns the fallback.
                default: return fallback;
            }
            // Math.Round rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4.
            number = Math.Round(number);
            // Clamps instead of overflowing: a float 300.7 asked for as byte rounds to 301 and
            // becomes 255, and -1.2 asked for as ushort becomes 0.
            number = number < min ? min : (number > max ? max : number);
            return (T)Convert.ChangeType(number, target, CultureInfo.InvariantCulture);
        }
    }
}
