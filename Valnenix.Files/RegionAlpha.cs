/*
 * Maps a region code byte to a short text from a fixed 20-entry table; codes 0–19 index the table
 * directly and any code from 20 up yields "RFU".
 */
namespace Valnenix.Files
{
    public static class RegionAlpha
    {
        public static string GetRegionAlpha(byte code)
        {
            if (code < regionAlphas.Length) return regionAlphas[code];
            return "RFU";
        }

        private static readonly string[] regionAlphas = {
            " ", "AN", "AR", "AST", "C", "CAT", "CL", "CM", "CV", "EXT", "G", "IB", "IC",
            "LR", "M", "MU", "NA", "PV", "CE", "ME"
        };
    }
}
