/*
 * Maps a numeric nation code to its letter code. Low codes index a table, and three top codes have
 * fixed answers. Every other code gets "RFU".
 */
namespace Valnenix.Files
{
    public static class NationAlpha
    {
        // NationNumeric → NationAlpha of the data dictionary.
        public static string GetNationAlpha(byte code)
        {
            // The table has 57 entries, so codes 0 to 56 are looked up directly; 13, for example,
            // gives "D".
            if (code < nationAlphas.Length) return nationAlphas[code];
            switch (code)
            {
                case 0xFD: return "EC";
                case 0xFE: return "EUR";
                case 0xFF: return "WLD";
            }
            // Codes 57 to 252 reach this line.
            return "RFU";
        }

        private static readonly string[] nationAlphas = {
            "", "A", "AL", "AND", "ARM", "AZ", "B", "BG", "BIH", "BY", "CH", "CY", "CZ", "D", "DK", "E",
            "EST", "F", "FIN", "FL", "FR", "UK", "GE", "GR", "H", "HR", "I", "IRL", "IS", "KZ", "L", "LT",
            "LV", "M", "MC", "MD", "MK", "N", "NL", "P", "PL", "RO", "RSM", "RUS", "S", "SK", "SLO", "TM",
            "TR", "UA", "V", "YU", "MNE", "SRB", "UZ", "TJ", "KG"
        };
    }
}
