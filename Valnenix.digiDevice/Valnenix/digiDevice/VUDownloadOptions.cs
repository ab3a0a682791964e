/*
 * Holds download options as three Options sets (Latest, All and Custom), a five-byte Special block
 * and a date range. Each set has a byte-array twin property: reading it calls ToBytes, and writing
 * it builds a new object from the bytes. The twins give a flat form for storage, while the typed
 * properties stay usable in code. Options maps to four bytes and DateRange to eight.
 */
using Valnenix.System;
using Valnenix.Files;

namespace Valnenix.digiDevice
{
    public class VUDownloadOptions
    {
        internal VUDownloadOptions()
        {
            Latest = new Options();
            All = new Options();
            Custom = new Options();
            // Special holds five zero bytes until it is set; no code here interprets its contents.
            Special = new byte[5];
            DownloadDateRange = new DateRange();
        }

        public Options Latest { get; private set; }
        public byte[] LatestBytes
        {
            get { return this.Latest.ToBytes(); }
            // Setting the bytes replaces the Options object, so a reference to Latest taken
            // earlier no longer tracks the current values.
            set { this.Latest = new Options(value); }
        }

        public Options All { get; private set; }
        public byte[] AllBytes
        {
            get { return this.All.ToBytes(); }
            set { this.All = new Options(value); }
        }

        public Options Custom { get; private set; }
        public byte[] CustomBytes
        {
            get { return this.Custom.ToBytes(); }
            set { this.Custom = new Options(value); }
        }

        /// <summary>
        /// ToBytes casts these values to one byte, so each must fit in 0x00–0xFF.
        /// </summary>
        public enum TREP02 : int
        {
            Off = 0x00,
            DateRange = 0xFC,
            VULast = 0xFD,
            Since = 0xFE,
            All = 0xFF,
        }

        public byte[] Special { get; set; }

        public DateRange DownloadDateRange { get; private set; }
        public byte[] DownloadDateRangeBytes
        {
            get { return this.DownloadDateRange.ToBytes(); }
            set { this.DownloadDateRange = new DateRange(value); }
        }

        public class Options
        {
            internal Options()
            {
                // TREP01 is always true and only set privately; it is not part of the four-byte
                // form.
                TREP01 = true;
            }

            internal Options(byte[] b)
            {
                TREP01 = true;
                // Needs at least four bytes: byte 0 is the TREP02 value, and bytes 1–3 are TREP03
                // to TREP05.
                this.TREP02 = (TREP02)b[0];
                TREP03 = b[1];
                TREP04 = b[2];
                TREP05 = b[3];
            }

            public Bit TREP01 { get; private set; }
            public TREP02 TREP02 { get; set; }
            public Bit TREP03 { get; set; }
            public Bit TREP04 { get; set; }
            public Bit TREP05 { get; set; }

            internal byte[] ToBytes()
            {
                return new byte[]
                {
                    (byte)this.TREP02,
                    (byte)TREP03,
                    (byte)TREP04,
                    (byte)TREP05,
                };
            }
        }


        public class DateRange
        {
            internal DateRange()
            { }

            internal DateRange(byte[] b)
            {
                // Start comes from bytes 0–3 and End from bytes 4–7, the same layout ToBytes
                // writes.
                this.Start = ByteArray.ToTimeReal(b, 0);
                this.End = ByteArray.ToTimeReal(b, 4);
            }

            public TimeReal Start { get; set; }
            public TimeReal End { get; set; }

            internal byte[] ToBytes()
            {
                ByteArray b = new ByteArray(8);
                b.SetRange(0, ByteArray.FromTimeReal(this.Start));
                b.SetRange(4, ByteArray.FromTimeReal(this.End));
                return b.ToBytes();
            }
        }
    }
}
