using System;
using System.Text;

namespace Valnenix.System
{
    /// <summary>
    /// TimeReal of the data dictionary: seconds since 1970-01-01 00:00 UTC, 4 bytes.
    /// </summary>
    public struct TimeReal
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static readonly TimeReal MinValue = new TimeReal(0);
        public static readonly TimeReal MaxValue = new TimeReal(uint.MaxValue);

        private readonly uint seconds;

        public TimeReal(uint seconds)
        {
            this.seconds = seconds;
        }

        public uint Seconds
        {
            get { return seconds; }
        }

        /// <summary>
        /// The same instant truncated to 00:00:00 UTC.
        /// </summary>
        public TimeReal Date
        {
            get { return new TimeReal(seconds - seconds % 86400); }
        }

        public TimeReal AddMinutes(int minutes)
        {
            return new TimeReal((uint)(seconds + minutes * 60));
        }

        public static bool operator ==(TimeReal a, TimeReal b) { return a.seconds == b.seconds; }
        public static bool operator !=(TimeReal a, TimeReal b) { return a.seconds != b.seconds; }
        public static bool operator >(TimeReal a, TimeReal b) { return a.seconds > b.seconds; }
        public static bool operator <(TimeReal a, TimeReal b) { return a.seconds < b.seconds; }

        public static explicit operator TimeReal(DateTime value)
        {
            return new TimeReal((uint)(value.ToUniversalTime() - Epoch).TotalSeconds);
        }

        public override string ToString()
        {
            return Epoch.AddSeconds(seconds).ToString("yyyy-MM-dd HH:mm:ss");
        }
    }

    /// <summary>
    /// Datef of the data dictionary: BCD yyyymmdd, 4 bytes, kept as read.
    /// </summary>
    public struct DateF
    {
        private readonly byte[] data;

        public DateF(byte[] data)
        {
            this.data = data;
        }

        public override string ToString()
        {
            return data == null ? string.Empty : ByteArray.ToBCDString(data, 0, 4);
        }
    }

    /// <summary>
    /// GeoCoordinates of the data dictionary: latitude and longitude, each a signed 3-byte ±DDMM.M × 10.
    /// </summary>
    public struct GeoCoordinates
    {
        private readonly int latitude;
        private readonly int longitude;

        public GeoCoordinates(int latitude, int longitude)
        {
            this.latitude = latitude;
            this.longitude = longitude;
        }
    }

    /// <summary>
    /// A firmware version "major.minor", with the release letter and build where the source has them.
    /// </summary>
    public class FirmwareVersion
    {
        private readonly byte major;
        private readonly byte minor;
        private readonly char letter;
        private readonly ushort build;

        public FirmwareVersion(byte major, byte minor) : this(major, minor, ' ', 0) { }

        public FirmwareVersion(byte major, byte minor, char letter) : this(major, minor, letter, 0) { }

        public FirmwareVersion(byte major, byte minor, char letter, ushort build)
        {
            this.major = major;
            this.minor = minor;
            this.letter = letter;
            this.build = build;
        }

        /// <summary>
        /// A device's version reply: text "Vm.nnL", as in a firmware file's header.
        /// </summary>
        public FirmwareVersion(byte[] data)
        {
            string text = ByteArray.ToIA5String(data).Trim().TrimStart('V');
            int dot = text.IndexOf('.');
            major = Convert.ToByte(text.Substring(0, dot));
            minor = Convert.ToByte(text.Substring(dot + 1, 2));
            letter = text.Length > dot + 3 ? text[dot + 3] : ' ';
        }

        public static bool operator >=(FirmwareVersion a, FirmwareVersion b)
        {
            return a.major > b.major || (a.major == b.major && a.minor >= b.minor);
        }

        public static bool operator <=(FirmwareVersion a, FirmwareVersion b)
        {
            return b >= a;
        }

        public override string ToString()
        {
            return string.Format("{0}.{1:00}{2}", major, minor, letter).Trim() + (build > 0 ? " " + build : string.Empty);
        }
    }

    /// <summary>
    /// A flag held in a byte: 0x00 is false, any other value true; true is written as 0x01.
    /// </summary>
    public struct Bit
    {
        private readonly bool value;

        private Bit(bool value)
        {
            this.value = value;
        }

        public static implicit operator Bit(bool value) { return new Bit(value); }
        public static implicit operator bool(Bit bit) { return bit.value; }
        public static implicit operator Bit(byte value) { return new Bit(value != 0); }
        public static implicit operator byte(Bit bit) { return (byte)(bit.value ? 1 : 0); }
    }

    /// <summary>
    /// The code pages of the data dictionary: 1–16 are parts of ISO/IEC 8859, 80 KOI8-R, 85 KOI8-U.
    /// </summary>
    public static class TachographEncoding
    {
        public static Encoding GetEncoding(int codePage)
        {
            try
            {
                if (codePage >= 1 && codePage <= 16 && codePage != 12) return Encoding.GetEncoding(28590 + codePage);
                if (codePage == 80) return Encoding.GetEncoding(20866);
                if (codePage == 85) return Encoding.GetEncoding(21866);
            }
            catch (NotSupportedException)
            {
            }
            catch (ArgumentException)
            {
            }
            return Encoding.GetEncoding(28591);
        }
    }
}
