/*
 * Gives typed access to a company card's file contents through a DataController. Every public
 * property reads from the identification data model "0520". That model is fetched on first use,
 * with occurrence 2 tried before occurrence 0, and then kept. When neither occurrence exists, each
 * property returns a fixed fallback instead of throwing. GetFilename builds a download file name
 * from these properties under one of three naming conventions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valnenix.System;

namespace Valnenix.Files
{
    public class CompanyCard
    {
        private readonly DataController dataController;

        private CompanyCardIdentification companyCardIdentification;

        internal CompanyCard(FileContents contents)
        {
            dataController = new DataController(Types.CompanyCard, contents);
        }

        public DataModel GetDataModel(string fileID, int fileOccurrence)
        {
            return dataController.GetDataModel(fileID, fileOccurrence);
        }

        #region DataModels

        private CompanyCardIdentification CompanyCardIdentification
        {
            // The result is kept only when a model is found. If both lookups return null the field
            // stays null, and both lookups run again on the next access.
            get { return companyCardIdentification ?? (companyCardIdentification = (CompanyCardIdentification)(GetDataModel("0520", 2) ?? GetDataModel("0520", 0))); }
        }

        #endregion

        #region CardApplicationIdentification

        /** Card number */
        public CardNumber CardNumber
        {
            // With no identification model this yields the default CardNumber, which GetFilename
            // still formats.
            get { return CompanyCardIdentification != null ? CompanyCardIdentification.cardNumber : default; }
        }

        /** Card validity begin */
        public TimeReal CardValidityBegin
        {
            get { return CompanyCardIdentification != null ? CompanyCardIdentification.cardValidityBegin : TimeReal.MinValue; }
        }

        /** Card expiry date */
        public TimeReal CardExpiryDate
        {
            // A missing model gives MinValue as the start and MaxValue as the end, the widest
            // possible validity span.
            get { return CompanyCardIdentification != null ? CompanyCardIdentification.cardExpiryDate : TimeReal.MaxValue; }
        }

        /** Company name */
        public string CompanyName
        {
            get { return CompanyCardIdentification != null ? CompanyCardIdentification.companyName : null; }
        }

        /** Company address */
        public string CompanyAddress
        {
            get { return CompanyCardIdentification != null ? CompanyCardIdentification.companyAddress : null; }
        }

        /** Card issuing memberstate (alpha code) */
        public string CardIssuingMemberStateAlpha
        {
            // The member-state byte is turned into letters by NationAlpha, so an unassigned code
            // yields "RFU" rather than null.
            get { return CompanyCardIdentification != null ? NationAlpha.GetNationAlpha(CompanyCardIdentification.cardIssuingMemberState) : null; }
        }

        #endregion

        /// <summary>
        /// Only conventions 0, 1 and 2 are known; any other value returns null.
        /// </summary>
        public string GetFilename(DateTime downloadDate, int namingConvention)
        {
            List<string> filename = new List<string>();
            switch (namingConvention)
            {
                case 0:
                    filename.Add("C");
                    filename.Add(downloadDate.ToString("yyyyMMdd"));
                    filename.Add(downloadDate.ToString("HHmm"));
                    // TrimEnd with an empty array removes trailing white space. A null name adds a
                    // null entry, which string.Join writes as empty, giving two underscores in a
                    // row.
                    filename.Add(CompanyName?.TrimEnd(new char[] { }));
                    filename.Add(CardNumber.ToString());
                    // Result shape: C_yyyyMMdd_HHmm_name_cardnumber.ddd.
                    return string.Join("_", filename.ToArray()) + ".ddd";
                case 1:
                    // Codes shorter than three letters are padded with underscores, so "D" becomes
                    // "D__", and every name starts with a fixed-width country part.
                    filename.Add(CardIssuingMemberStateAlpha?.PadRight(3, '_'));
                    filename.Add(CardNumber.ownerIdentification);
                    filename.Add(downloadDate.ToString("yyMMddHHmm"));
                    // Parts are joined with no separator, so the country, the owner identification
                    // and the 10-digit yyMMddHHmm stamp run together before ".c1b".
                    return string.Join("", filename.ToArray()) + ".c1b";
                case 2:
                    filename.Add("C");
                    filename.Add(CardNumber.ToString());
                    filename.Add(CardIssuingMemberStateAlpha);
                    filename.Add(downloadDate.ToString("yyyyMMdd_HHmm"));
                    // Result shape: C_cardnumber_country_yyyyMMdd_HHmm.tgd.
                    return string.Join("_", filename.ToArray()) + ".tgd";
                default:
                    return null;
            }
        }
    }
}
