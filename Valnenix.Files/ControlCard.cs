/*
 * Exposes the identification data of a control card read from its stored file contents. A
 * DataController created for the control card type turns a file ID and occurrence into a
 * DataModel. The "0520" identification model is fetched on first use, preferring occurrence 2 and
 * falling back to 0, and is then cached. Each public property reads from that model and returns a
 * default, a boundary date or null when it is missing. GetFilename combines these values into one
 * of three file name patterns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valnenix.System;

namespace Valnenix.Files
{
    public class ControlCard
    {
        private readonly DataController dataController;

        /// <summary>
        /// Cache for the lookup below; if neither occurrence is present it stays null and the
        /// lookup is repeated on every access.
        /// </summary>
        private ControlCardIdentification controlCardIdentification = null;

        internal ControlCard(FileContents contents)
        {
            dataController = new DataController(Types.ControlCard, contents);
        }

        public DataModel GetDataModel(string fileID, int fileOccurrence)
        {
            return dataController.GetDataModel(fileID, fileOccurrence);
        }

        private ControlCardIdentification ControlCardIdentification
        {
            // The cast holds because DataController maps "0520" to ControlCardIdentification at
            // both occurrences for control cards.
            get { return controlCardIdentification ?? (controlCardIdentification = (ControlCardIdentification)(GetDataModel("0520", 2) ?? GetDataModel("0520", 0))); }
        }

        public CardNumber CardNumber
        {
            get { return ControlCardIdentification != null ? ControlCardIdentification.cardNumber : default; }
        }

        public TimeReal CardValidityBegin
        {
            // With no identification, validity spans from TimeReal.MinValue here to
            // TimeReal.MaxValue in CardExpiryDate.
            get { return ControlCardIdentification != null ? ControlCardIdentification.cardValidityBegin : TimeReal.MinValue; }
        }

        public TimeReal CardExpiryDate
        {
            get { return ControlCardIdentification != null ? ControlCardIdentification.cardExpiryDate : TimeReal.MaxValue; }
        }

        public string CardHolderFirstNames
        {
			get { return ControlCardIdentification?.cardHolderFirstNames; }
        }

        public string CardHolderSurname
        {
            get { return ControlCardIdentification?.cardHolderSurname; }
        }

        public string ControlBodyName
        {
            get { return ControlCardIdentification?.controlBodyName; }
        }

        public string ControlBodyAddress
        {
            get { return ControlCardIdentification?.controlBodyAddress; }
        }

        public string CardIssuingMemberStateAlpha
        {
            get { return ControlCardIdentification != null ? NationAlpha.GetNationAlpha(ControlCardIdentification.cardIssuingMemberState) : null; }
        }

        public string GetFilename(DateTime downloadDate, int namingConvention)
        {
            List<string> filename = new List<string>();
            // Conventions 0, 1 and 2 select a pattern and any other value returns null. Null parts
            // from the ?. calls are joined as empty strings, so convention 0 without a surname
            // yields two underscores in a row.
            switch (namingConvention)
            {
                case 0:
                    filename.Add("C");
                    filename.Add(downloadDate.ToString("yyyyMMdd"));
                    filename.Add(downloadDate.ToString("HHmm"));
                    filename.Add(CardHolderFirstNames?.Substring(0, 1));
                    // TrimEnd with an empty character array removes trailing white space.
                    filename.Add(CardHolderSurname?.TrimEnd(new char[] { }));
                    filename.Add(CardNumber.ToString());
                    return string.Join("_", filename.ToArray()) + ".ddd";
                case 1:
                    // Parts are joined without separators here, so the member state code is padded
                    // with underscores to three characters; a two-letter code gets one trailing
                    // underscore.
                    filename.Add(CardIssuingMemberStateAlpha?.PadRight(3, '_'));
                    filename.Add(CardNumber.ownerIdentification);
                    filename.Add(downloadDate.ToString("yyMMddHHmm"));
                    return string.Join("", filename.ToArray()) + ".c1b";
                case 2:
                    filename.Add("C");
                    filename.Add(CardNumber.ToString());
                    filename.Add(CardIssuingMemberStateAlpha);
                    filename.Add(downloadDate.ToString("yyyyMMdd_HHmm"));
                    return string.Join("_", filename.ToArray()) + ".tgd";
                default:
                    return null;
            }
        }
    }
}
