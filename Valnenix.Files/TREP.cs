/*
 * Describes one vehicle unit section tag: its number, the offset where it first appeared, and an
 * occurrence count that starts at 1 and that the reader may raise.
 */
namespace Valnenix.Files
{
    public class TREP
    {
        public TREP(int index, int offset)
        {
            this.Index = index;
            this.Offset = (uint)offset;
            this.Occurrences = 1;
        }

        public int Index { get; private set; }
        public uint Offset { get; private set; }
        public ushort Occurrences { get; internal set; }
    }
}
