/*
 * Defines the one-byte instruction codes of the packet protocol, split into nested classes by
 * kind. Each code's high four bits equal its group value, and every code falls outside the range
 * of the group values themselves.
 */
namespace digiCentral
{
    public static class Instructions
    {
        // =====================================================================
        #region Groups
        // =====================================================================
        public static class Groups
        {
            /// <summary>
            /// Example: Card.Command 0x4C shifted right by four gives 0x04, this value, and all
            /// card codes lie between 0x40 and 0x4F.
            /// </summary>
            public const byte Card = 0x04;
            /// <summary>
            /// Likewise, every acknowledge code lies between 0xA0 and 0xAF, so its high four bits
            /// give 0x0A.
            /// </summary>
            public const byte Acknowledge = 0x0A;
        }
        // =====================================================================
        #endregion
        // =====================================================================

        // =====================================================================
        #region Acknowledge
        // =====================================================================
        public static class Acknowledge
        {
            // Data packet acknowledgement
            public const byte OK = 0xA0;

            /// <summary>
            /// Like the other acknowledge codes, this one shares the high nibble 0x0A with
            /// Groups.Acknowledge.
            /// </summary>
            public const byte Ask = 0xAA;

            // Checksum failed
            public const byte ChecksumFailure = 0xAC;

            // Error in status
            public const byte Error = 0xAE;

            // Command failure
            public const byte Failure = 0xAF;
        }
        // =====================================================================
        #endregion
        // =====================================================================

        // =====================================================================
        #region Card
        // =====================================================================
        public static class Card
        {
            // Open card interface
            public const byte Open = 0x40;

            // A currently accessed card has become unavailable
            public const byte Available = 0x44;

            // Command to send to card
            public const byte Command = 0x4C;

            // Close card interface
            public const byte Close = 0x4F;

        }
        // =====================================================================
        #endregion
        // =====================================================================
    }
}
