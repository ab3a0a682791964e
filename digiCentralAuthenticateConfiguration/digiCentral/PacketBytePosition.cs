/*
 * Fixed packet byte offsets; the length spans bytes 2 and 3, since data starts at 4.
 */
namespace digiCentral
{
    public static class PacketBytePosition
    {
        public const int Header = 0;
        public const int Instruction = 1;
        public const int Length = 2;
        public const int Data = 4;
    }
}
