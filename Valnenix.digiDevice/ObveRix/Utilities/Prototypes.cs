/*
 * Holds shared command templates. Callers copy them with the APDUCommand copy constructor before
 * changing them, while the hash and signature commands are sent as they are.
 */
namespace ObveRix.Utilities
{
    /// <summary>
    /// Prototypes of the smart card commands.
    /// </summary>
    internal class Prototypes
    {
        public Prototypes()
        {
        }

        public static APDUCommand SelectDF = new APDUCommand(0x00, 0xA4, 0x04, 0x0C);
        public static APDUCommand SelectEF = new APDUCommand(0x00, 0xA4, 0x02, 0x0C);
        /// <summary>
        /// Offset and length start at zero, and callers set them on each copy.
        /// </summary>
        public static APDUCommand ReadBinary = new APDUCommand(0x00, 0xB0);
        public static APDUCommand PerformHash = new APDUCommand(0x80, 0x2A, 0x90, 0x00);
        public static APDUCommand GetSignature = new APDUCommand(0x00, 0x2A, 0x9E, 0x9A, 0x80);
        public static APDUCommand UpdateBinary = new APDUCommand(0x00, 0xD6);
    }
}
