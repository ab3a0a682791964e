/*
 * Serves two roles. An instance is a growable buffer whose logical length is kept apart from the
 * capacity of its backing array. The static members decode big-endian fields out of a byte[] at a
 * given offset, and a few encode values back into bytes. The decoders do no bounds checks of their
 * own; reading past the end throws from array indexing or from Buffer.BlockCopy.
 * ByteArrayExtensions forwards the most-used decoders so they can be called on a byte[] directly.
 */
using System;
using System.Text;

namespace Valnenix.System
{
    /// <summary>
    /// A growable byte buffer, and the decoders and encoders of the tachograph data types.
    /// All multi-byte integers are big-endian, as the EU tachograph data dictionary encodes them.
    /// </summary>
    public class ByteArray
    {
        /// <summary>
        /// The backing array may be longer than length; bytes past length are spare capacity and
        /// are never read out.
        /// </summary>
        private byte[] bytes;
        private int length;

        public ByteArray(int length)
        {
            // The capacity is at least 16, so new ByteArray(0) has a 16-byte backing array and
            // length 0.
            this.bytes = new byte[Math.Max(length, 16)];
            this.length = length;
        }

        public ByteArray(byte[] bytes)
        {
            // The buffer works on a copy, so later changes to the caller's array do not reach it.
            this.bytes = (byte[])bytes.Clone();
            this.length = bytes.Length;
        }

        public int Length
        {
            get { return length; }
        }

        public byte this[int index]
        {
            get
            {
                // Bounds are checked against the logical length, not the capacity, so spare bytes
                // cannot be reached.
                if (index < 0 || index >= length) throw new IndexOutOfRangeException();
                return bytes[index];
            }
            set
            {
                if (index < 0 || index >= length) throw new IndexOutOfRangeException();
                bytes[index] = value;
            }
        }

        /// <summary>
        /// Overwrites the bytes from index on; the length stays, so bytes past the end are dropped.
        /// </summary>
        public void SetRange(int index, byte[] bytes)
        {
            // Only what fits is copied: with length 10, index 8 and 5 input bytes, count is 2 and
            // the last three bytes are lost.
            int count = Math.Min(bytes.Length, length - index);
            if (count > 0) Buffer.BlockCopy(bytes, 0, this.bytes, index, count);
        }

        public void Append(byte[] bytes)
        {
            Append(bytes, bytes.Length);
        }

        public void Append(byte[] bytes, int count)
        {
            if (length + count > this.bytes.Length)
            {
                // Capacity grows to double its size, or to the exact need if that is larger:
                // capacity 16, length 10, appending 20 gives max(32, 30) = 32.
                Array.Resize(ref this.bytes, Math.Max(this.bytes.Length * 2, length + count));
            }
            // The first count bytes of the source are copied; a count beyond the source length
            // makes BlockCopy throw.
            Buffer.BlockCopy(bytes, 0, this.bytes, length, count);
            length += count;
        }

        public byte[] ToBytes()
        {
            // This returns a new array trimmed to the logical length, so callers cannot change the
            // buffer through it.
            return Subbyte(bytes, 0, length);
        }

        // =====================================================================
        // Decoders
        // =====================================================================

        public static byte[] Subbyte(byte[] data, int offset, int length)
        {
            byte[] result = new byte[length];
            // BlockCopy throws ArgumentException when offset + length exceeds data.Length.
            Buffer.BlockCopy(data, offset, result, 0, length);
            return result;
        }

        public static byte ToUInt8(byte[] data, int offset)
        {
            return data[offset];
        }

        public static ushort ToUInt16(byte[] data, int offset)
        {
            return (ushort)ToUInt32(data, offset, 2);
        }

        public static short ToInt16(byte[] data, int offset)
        {
            // The two bytes are read as unsigned and then reinterpreted: 0xFF 0xFE gives 65534,
            // which casts to -2.
            return (short)ToUInt32(data, offset, 2);
        }

        public static uint ToUInt24(byte[] data, int offset)
        {
            return ToUInt32(data, offset, 3);
        }

        public static uint ToUInt32(byte[] data, int offset)
        {
            return ToUInt32(data, offset, 4);
        }

        public static uint ToUInt32(byte[] data, int offset, int length)
        {
            uint value = 0;
            for (int i = 0; i < length; i++)
            {
                // Each byte shifts in from the right: 0x01 0x02 0x03 gives 0x010203 = 66051. With
                // more than four bytes, the leading ones are shifted out.
                value = (value << 8) | data[offset + i];
            }
            return value;
        }

        public static TimeReal ToTimeReal(byte[] data, int offset)
        {
            // The four bytes are read as one big-endian unsigned value and handed to the TimeReal
            // constructor.
            return new TimeReal(ToUInt32(data, offset));
        }

        public static DateF ToDateF(byte[] data, int offset)
        {
            return new DateF(Subbyte(data, offset, 4));
        }

        public static GeoCoordinates ToGeoCoordinates(byte[] data, int offset)
        {
            // Six bytes hold two signed 24-bit numbers, the first at offset and the second at
            // offset + 3.
            return new GeoCoordinates(ToSigned24(data, offset), ToSigned24(data, offset + 3));
        }

        private static int ToSigned24(byte[] data, int offset)
        {
            // Sign extension: shifting left puts bit 23 in the sign bit, and the arithmetic right
            // shift copies it back down. 0xFFFFFF becomes -1, and 0x7FFFFF stays 8388607.
            return ((int)ToUInt24(data, offset) << 8) >> 8;
        }

        /// <summary>
        /// A text field whose first byte is its code page (Name, Address, VehicleRegistrationNumber).
        /// </summary>
        public static string ToString(byte[] data, int offset, int length)
        {
            // One byte or less leaves no text after the code-page byte.
            if (length <= 1) return string.Empty;
            // The first byte picks the encoding, the rest is decoded, and trailing NUL padding is
            // removed while trailing spaces are kept.
            return TachographEncoding.GetEncoding(data[offset]).GetString(data, offset + 1, length - 1).TrimEnd('\0');
        }

        public static string ToIA5String(byte[] data, int offset, int length)
        {
            // Code page 28591 is ISO-8859-1, so each byte maps to exactly one character.
            return Encoding.GetEncoding(28591).GetString(data, offset, length).TrimEnd('\0');
        }

        public static string ToIA5String(byte[] data)
        {
            return ToIA5String(data, 0, data.Length);
        }

        public static string ToBCDString(byte[] data, int offset, int length)
        {
            StringBuilder text = new StringBuilder(length * 2);
            for (int i = offset; i < offset + length; i++)
            {
                // Two digits per byte, high nibble first, so 0x12 0x34 gives "1234". A nibble
                // above 9 gives a character past '9', such as ':' for 0xA.
                text.Append((char)('0' + (data[i] >> 4))).Append((char)('0' + (data[i] & 0x0F)));
            }
            return text.ToString();
        }

        public static string ToHexString(byte[] data, int offset, int length, string separator)
        {
            // Length is clamped to the bytes that remain, so too large a length does not throw,
            // and an offset past the end gives an empty string.
            length = Math.Min(length, data.Length - offset);
            StringBuilder text = new StringBuilder();
            for (int i = offset; i < offset + length; i++)
            {
                if (i > offset) text.Append(separator);
                // Uppercase, two digits per byte, so 0x0A gives "0A".
                text.Append(data[i].ToString("X2"));
            }
            return text.ToString();
        }

        public static string ToHexString(byte[] data, int offset, int length)
        {
            return ToHexString(data, offset, length, string.Empty);
        }

        public static string ToHexString(byte[] data, string separator)
        {
            return ToHexString(data, 0, data.Length, separator);
        }

        public static string ToHexString(byte[] data)
        {
            return ToHexString(data, 0, data.Length, string.Empty);
        }

        public static string ToOctetString(byte[] data, int offset, int length)
        {
            return ToHexString(data, offset, length);
        }

        /// <summary>
        /// DER object identifier contents (no tag or length) as dotted decimal.
        /// </summary>
        public static string ToObjectIdentifier(byte[] data, int offset, int length)
        {
            StringBuilder text = new StringBuilder();
            ulong value = 0;
            bool first = true;
            for (int i = offset; i < offset + length; i++)
            {
                // Each byte adds 7 bits, and a set high bit means more bytes follow before the arc
                // is complete.
                value = (value << 7) | (uint)(data[i] & 0x7F);
                if ((data[i] & 0x80) != 0) continue;
                if (first)
                {
                    // The first arc number holds two arcs: 42 gives "1.2", and with 0x86 0x48
                    // following it gives "1.2.840". A value of 80 or more keeps root 2, so 100
                    // gives "2.20". A final byte with its high bit set is dropped.
                    ulong root = Math.Min(value / 40, 2);
                    text.Append(root).Append('.').Append(value - root * 40);
                    first = false;
                }
                else
                {
                    text.Append('.').Append(value);
                }
                value = 0;
            }
            return text.ToString();
        }

        // =====================================================================
        // Encoders
        // =====================================================================

        public static byte[] FromUInt16(ushort value)
        {
            // High byte first: 0x1234 gives 0x12, 0x34.
            return new byte[] { (byte)(value >> 8), (byte)value };
        }

        public static byte[] FromUInt24(uint value)
        {
            // Three bytes, high first; the top 8 bits of the value are dropped.
            return new byte[] { (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }

        public static byte[] FromTimeReal(TimeReal value)
        {
            uint seconds = value.Seconds;
            // The same big-endian order that ToTimeReal reads.
            return new byte[] { (byte)(seconds >> 24), (byte)(seconds >> 16), (byte)(seconds >> 8), (byte)seconds };
        }

        /// <summary>
        /// One byte a character, no terminator.
        /// </summary>
        public static byte[] FromIA5String(string value)
        {
            // A null string gives an empty array.
            return Encoding.GetEncoding(28591).GetBytes(value ?? string.Empty);
        }

        public static byte[] FromHexString(string value)
        {
            // Two hex characters per byte; an odd final character is ignored, and a non-hex pair
            // makes Convert.ToByte throw FormatException.
            byte[] result = new byte[value.Length / 2];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = Convert.ToByte(value.Substring(i * 2, 2), 16);
            }
            return result;
        }

        public static byte[] Concat(params byte[][] arrays)
        {
            // The buffer starts with 16 bytes of capacity and grows as each array is appended.
            ByteArray result = new ByteArray(0);
            foreach (byte[] array in arrays) result.Append(array);
            return result.ToBytes();
        }
    }

    /// <summary>
    /// The ByteArray decoders as extension methods on byte[].
    /// </summary>
    public static class ByteArrayExtensions
    {
        public static byte[] Subbyte(this byte[] data, int offset, int length) { return ByteArray.Subbyte(data, offset, length); }
        public static byte ToUInt8(this byte[] data, int offset) { return ByteArray.ToUInt8(data, offset); }
        public static ushort ToUInt16(this byte[] data, int offset) { return ByteArray.ToUInt16(data, offset); }
        public static uint ToUInt24(this byte[] data, int offset) { return ByteArray.ToUInt24(data, offset); }
        public static TimeReal ToTimeReal(this byte[] data, int offset) { return ByteArray.ToTimeReal(data, offset); }
        public static DateF ToDateF(this byte[] data, int offset) { return ByteArray.ToDateF(data, offset); }
        public static GeoCoordinates ToGeoCoordinates(this byte[] data, int offset) { return ByteArray.ToGeoCoordinates(data, offset); }
        /// <summary>
        /// Called as data.ToString(offset, length), this resolves here, because object.ToString has
        /// no overload with those parameters.
        /// </summary>
        public static string ToString(this byte[] data, int offset, int length) { return ByteArray.ToString(data, offset, length); }
        public static string ToIA5String(this byte[] data, int offset, int length) { return ByteArray.ToIA5String(data, offset, length); }
        public static string ToBCDString(this byte[] data, int offset, int length) { return ByteArray.ToBCDString(data, offset, length); }
        public static string ToHexString(this byte[] data, int offset, int length) { return ByteArray.ToHexString(data, offset, length); }
        /// <summary>
        /// Joins exactly two arrays; the static ByteArray.Concat accepts any number.
        /// </summary>
        public static byte[] Concat(this byte[] first, byte[] second) { return ByteArray.Concat(first, second); }
    }
}
