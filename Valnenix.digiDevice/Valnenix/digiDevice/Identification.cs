/*
 * Parses a card identification record from a raw byte buffer into named fields, reading each field
 * from a fixed offset in sequence.
 */
using Valnenix.System;
using Valnenix.Files;

#region Using directives

#endregion

namespace Valnenix.digiDevice
{
	// Identification (Elementary File & Contents)
	// (annex IC, appendix 2, datadictionary 3.34: FID 0x0520: mandatory, equipment: card; rights: G-R(1), W*(6))
	// datadictionary 4.13
	internal struct Identification
	{
		public byte				cardIssuingMemberState;
		public string			driverIdentification;
		public string			cardReplacementIndex;
		public string			cardRenewalIndex;
		public string			cardIssuingAuthorityName;
		public TimeReal			cardIssueDate;
		public TimeReal			cardValidityBegin;
		public TimeReal			cardExpiryBegin;
		public string			cardHolderSurname;
		public string			cardHolderFirstNames;
		public DateF			cardHolderBirthDate;
		public string			cardHolderPreferredLanguage;

		/// <summary>
		/// Fields sit back to back, each starting where the previous one ends; for example, the
		/// 36-byte authority name at 17 ends at 53, and the whole layout spans 143 bytes.
		/// </summary>
		internal Identification(byte[] data)
		{
			cardIssuingMemberState = data[0];
			driverIdentification = ByteArray.ToIA5String(data, 1, 14);
			cardReplacementIndex = ByteArray.ToIA5String(data, 15, 1);
			cardRenewalIndex = ByteArray.ToIA5String(data, 16, 1);
			cardIssuingAuthorityName = ByteArray.ToString(data, 17, 36);
			// The three dates start 4 bytes apart, so each TimeReal takes 4 bytes, as the DateF at
			// 137 does before the language at 141.
			cardIssueDate = ByteArray.ToTimeReal(data, 53);
			cardValidityBegin = ByteArray.ToTimeReal(data, 57);
			cardExpiryBegin = ByteArray.ToTimeReal(data, 61);
			cardHolderSurname = ByteArray.ToString(data, 65, 36);
			cardHolderFirstNames = ByteArray.ToString(data, 101, 36);
			cardHolderBirthDate = ByteArray.ToDateF(data, 137);
			cardHolderPreferredLanguage = ByteArray.ToIA5String(data, 141, 2);
		}
	}
}
