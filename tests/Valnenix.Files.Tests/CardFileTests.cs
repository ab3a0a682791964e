/*
 * Parses the sample images supplied by Build into TachographFile and checks the detected type,
 * identity fields, per-section data models, generated file names and the header a download device
 * lists. The samples are driver, workshop, control and company cards, a driver key, vehicle units
 * of three generations plus one with special blocks, and a firmware image. Each test builds its
 * own TachographFile, and a few feed Build.Card hand-made sections to reach empty or pointer
 * cases. Models walks FileContents and counts the sections that yield a data model, so a changed
 * count means a section stopped or started parsing. Parse failures are read from
 * FileParseException and its messages rather than caught as thrown exceptions.
 */
using System;
using System.IO;
using System.Linq;
using Valnenix.Files;
using Valnenix.System;
using Xunit;
using static Valnenix.Files.Tests.Build;

namespace Valnenix.Files.Tests
{
    public class CardFileTests
    {
        /// <summary>
        /// Fixed-width fields come back padded, so values are compared after ToString and Trim; a
        /// null value throws here instead of comparing.
        /// </summary>
        private static string Text(object value) => value.ToString().Trim();

        /// <summary>Every section of the file reads as a data model, none of them throwing.</summary>
        internal static int Models(TachographFile tf)
        {
            int models = 0;
            foreach (FileContent s in tf.FileContents)
            {
                // SectionData and Signature entries are skipped. Vehicle-unit sections are looked
                // up by file ID, record type and occurrence, and card sections by file ID and
                // occurrence only. A section counts when the lookup returns non-null.
                if (s.recordType != "SectionData" && s.recordType != "Signature" && (tf.Type == Types.VehicleUnit ? tf.GetDataModel(s.fileID, s.recordType, s.fileOccurrence) : tf.GetDataModel(s.fileID, s.fileOccurrence)) != null) models++;
            }
            return models;
        }

        [Fact]
        public void FilesOpenAsTheirKindAndBadFilesGiveTheResourceMessage()
        {
            // Samples that fail to parse are filtered out before their types are taken, so
            // matching all eleven expected types pairwise in order also proves that every sample
            // parsed.
            Assert.Equal(new[] { Types.DriverCard, Types.DriverCard, Types.WorkshopCard, Types.ControlCard, Types.CompanyCard, Types.vTachDriverKey, Types.VehicleUnit, Types.VehicleUnit, Types.VehicleUnit, Types.VehicleUnit, Types.Firmware },
                new[] { DriverG1, DriverG2, Workshop, ControlG1, CompanyG2, Key, VuG1, VuG2, VuG2v2, VuSpecial, Image }.Select(f => new TachographFile(f)).Where(tf => tf.IsFileParseSuccessful).Select(tf => tf.Type).ToArray());

            // A temporary text file tests the path constructor: the type stays Unknown and
            // FileParseException carries the resource message; a three-byte array gives the same
            // message through the byte constructor.
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "Not a tachograph file, only text.\n");
            TachographFile unknown = new TachographFile(path);
            Assert.Equal(Types.Unknown, unknown.Type);
            Assert.Equal("File is not a Tachograph data file.", unknown.FileParseException.Message);
            Assert.Equal("File is not a Tachograph data file.", new TachographFile(new byte[3]).FileParseException.Message);

            // Cut to 200 bytes, the G1 driver card is still recognised as DriverCard, but reading
            // stops with the card message wrapping the inner parse message; the VU cut to 700
            // bytes below reports the VU message instead.
            TachographFile truncated = new TachographFile(DriverG1.Take(200).ToArray());
            Assert.Equal(Types.DriverCard, truncated.Type);
            Assert.Equal("Failed to read a file from the card.", truncated.FileParseException.Message);
            Assert.Equal("Exception parsing the card data. Check to see if it might lead to an error.", truncated.FileParseException.InnerException.Message);

            TachographFile truncatedVu = new TachographFile(VuG1.Take(700).ToArray());
            Assert.Equal("Failed to read a file from the VU.", truncatedVu.FileParseException.Message);
            File.Delete(path);
        }

        [Fact]
        public void DriverCardsOfBothGenerationsGiveIdentityLicenceActivitiesVehiclesEventsAndPlaces()
        {
            // Each field goes through Text, so card number, names, licence number, issuing state,
            // last activity time and birth date compare as trimmed strings; the G2 card is checked
            // on a subset of them.
            TachographFile g1 = new TachographFile(DriverG1), g2 = new TachographFile(DriverG2);
            Assert.Equal(new[] { "DF00000012345600", "Mustermann", "Max", "B072RRE2I55", "D", "2024-05-06 09:30:00", "19800102" },
                new object[] { g1.DriverCard.CardNumber, g1.DriverCard.CardHolderSurname, g1.DriverCard.CardHolderFirstNames, g1.DriverCard.DrivingLicenceNumber,
                    g1.DriverCard.CardIssuingMemberStateAlpha, g1.DriverCard.LastActivity, g1.DriverCard.CardHolderBirthDate }.Select(Text));
            Assert.Equal(new[] { "DF00000012345611", "Musterfrau", "B072RRE2I56", "2024-05-06 09:30:00" },
                new object[] { g2.DriverCard.CardNumber, g2.DriverCard.CardHolderSurname, g2.DriverCard.DrivingLicenceNumber, g2.DriverCard.LastActivity }.Select(Text));

            // The second GetDataModel argument picks the occurrence: the G1 sections here use 0
            // and are cast to _G1 or generation-neutral collections, while the G2 card's sections
            // at occurrence 2 are cast to the _G2 types, so the casts assert which collection each
            // occurrence yields.
            Assert.Equal(Activity.Drive, ((ActivityDailyRecordCollection)g1.GetDataModel("0504", 0)).Newest.ActivityChangeInfos[0].activity);
            Assert.Equal("B-XY 123", ((VehiclesUsedRecordCollection_G1)g1.GetDataModel("0505", 0)).Single().vehicleRegistrationNumber.Trim());
            Assert.Equal("WDB9634031L123456", ((VehiclesUsedRecordCollection_G2)g2.GetDataModel("0505", 2)).Single().vehicleIdentificationNumber);
            // Each of the four models is cast to the non-generic IEnumerable and counted, so each
            // of these sections must hold exactly one entry; a model that is not enumerable fails
            // the cast.
            Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { g1.GetDataModel("0502", 0), g1.GetDataModel("0503", 0), g1.GetDataModel("0506", 0), g2.GetDataModel("0506", 2) }.Select(m => ((global::System.Collections.IEnumerable)m).Cast<object>().Count()));
            Assert.Equal(14, Models(g1));
            Assert.Equal(22, Models(g2));
        }

        [Fact]
        public void WorkshopCardGivesItsWorkshopAndCalibrationRecords()
        {
            TachographFile tf = new TachographFile(Workshop);
            Assert.Equal("Werkstatt Nord", tf.WorkshopCard.WorkshopName.Trim());
            Assert.Equal("DW00000000123411", tf.WorkshopCard.CardNumber.ToString());
            // Calibration records come as a G1 collection at occurrence 0 and a G2 collection at
            // occurrence 2, both read through Newest, and the additional data in 0531 is also at
            // occurrence 2.
            Assert.Equal(CalibrationPurpose.Installation, ((CalibrationRecordCollection_G1)tf.GetDataModel("050A", 0)).Newest.calibrationPurpose);
            Assert.Equal("B-XY 123", ((CalibrationRecordCollection_G2)tf.GetDataModel("050A", 2)).Newest.vehicleRegistrationNumber.Trim());
            Assert.Equal("WDB9634031L123456", ((CalibrationAdditionalDataRecordCollection)tf.GetDataModel("0531", 2)).Newest.vehicleIdentificationNumber);
            Assert.Equal(11, Models(tf));
        }

        [Fact]
        public void FirstGenerationControlCardGivesItsIdentity()
        {
            TachographFile tf = new TachographFile(ControlG1);
            Assert.Equal("DC00000000777000", tf.ControlCard.CardNumber.ToString());
            Assert.Equal("BAG", tf.ControlCard.ControlBodyName.Trim());
            Assert.Equal("DF00000012345600", ((ControlActivityRecordCollection)tf.GetDataModel("050C", 0)).Single().controlledCardNumber.cardNumber.ToString());
            Assert.Equal(5, Models(tf));
        }

        [Fact]
        public void NewestRecordIsTheOneInThePointersSlot()
        {
            // Card builds a minimal card whose 050C section is a pointer of 0000 followed by 46
            // zero bytes, so Newest reads the empty record in slot 0 and its control time comes
            // back as TimeReal.MinValue instead of failing.
            ControlActivityRecordCollection none = (ControlActivityRecordCollection)new TachographFile(Card(false, 0, "0002", 0, Z(25), "0501", 0, H("03 0000 0001"),
                "050C", 0, C(H("0000"), Z(46)))).GetDataModel("050C", 0);
            Assert.Equal(TimeReal.MinValue, none.Newest.controlTime);
            // Pointer 0001 selects slot 1. With five-byte records, slot 0 is the five zero bytes
            // and slot 1 starts with T(20), so Newest must return Day plus 20 minutes rather than
            // the first record.
            TachographFile g2 = new TachographFile(Card(false, 0, "0002", 0, Z(25), "0501", 2, H("01 0100 0C 18 0040 0054 0070 00C8 0038 00C8"),
                "0530", 2, C(H("0001"), Z(5), T(20), H("01"))));
            Assert.Equal((TimeReal)Day.AddMinutes(20), ((CardLoadTypeEntriesRecordCollection)g2.GetDataModel("0530", 2)).Newest.timeStamp);
        }

        [Fact]
        public void CompanyCardGivesItsCompanyAndActivities()
        {
            TachographFile tf = new TachographFile(CompanyG2);
            Assert.Equal("Spedition Muster GmbH", tf.CompanyCard.CompanyName.Trim());
            Assert.Equal("DK00000000555000", tf.CompanyCard.CardNumber.ToString());
            Assert.Single((CompanyActivityRecordCollection)tf.GetDataModel("050D", 2));
            Assert.Equal(5, Models(tf));
        }

        [Fact]
        public void DriverKeyGivesItsHolderAndActivities()
        {
            TachographFile tf = new TachographFile(Key);
            Assert.Equal("Mustermann", ((DriverKeyIdentification)tf.GetDataModel("0520", 0)).cardHolderSurname.Trim());
            Assert.Single((ActivityDailyRecordCollection)tf.GetDataModel("0504", 0));
            Assert.Equal(5, Models(tf));
            // The driver key is expected to report Unsigned from VerifySignatures, not Failed or
            // Error.
            Assert.Equal(VerifyResult.Unsigned, tf.VerifySignatures().Result);
        }

        [Fact]
        public void VehicleUnitsOfEachGenerationAndSpecialBlocksGiveVehicleDaysAndRecords()
        {
            // All three VU generations must give the same VIN, registration and current time
            // joined into one string, and none is flagged special.
            foreach (TachographFile tf in new[] { VuG1, VuG2, VuG2v2 }.Select(f => new TachographFile(f)))
            {
                Assert.Equal("WDB9634031L123456 B-XY 123 2024-05-06 10:00:00", tf.VehicleUnit.VehicleIdentificationNumber + " " + tf.VehicleUnit.VehicleRegistrationNumber.Trim() + " " + tf.VehicleUnit.CurrentDateTime);
                Assert.False(tf.VehicleUnit.IsSpecial);
            }
            TachographFile g1 = new TachographFile(VuG1), g2 = new TachographFile(VuG2), g2v2 = new TachographFile(VuG2v2);
            // Day-of-activity collections are fetched by file ID alone, one collection type per
            // generation; index 1 is the second day, whose first activity change is Drive.
            Assert.Equal(2, ((DayOfActivityRecordCollection_G1)g1.GetDataModel("7602")).Count);
            Assert.Equal(Activity.Drive, ((DayOfActivityRecordCollection_G2)g2.GetDataModel("7622"))[1].ActivityChangeInfo[0].activity);
            Assert.Equal(2, ((DayOfActivityRecordCollection_G2v2)g2v2.GetDataModel("7632")).Count);
            Assert.Equal("D", g2v2.VehicleUnit.VehicleRegistrationNationAlpha);
            // Models finds 16 sections in the G1 VU and 21 in each G2 variant.
            Assert.Equal(new[] { 16, 21, 21 }, new[] { g1, g2, g2v2 }.Select(Models));

            // The special VU sets IsSpecial, and its extra blocks are reached through the overload
            // taking a record type name, at occurrence 0.
            TachographFile special = new TachographFile(VuSpecial);
            Assert.True(special.VehicleUnit.IsSpecial);
            Assert.Single((VDOBrakingEvents)special.GetDataModel("7612", "VuVDOBrakingEvents", 0));
            Assert.Single((VDOExtendedSpeedRecordCollection)special.GetDataModel("7619", "VuVDOExtendedSpeedData", 0));
        }

        [Fact]
        public void FileNamesFollowEachNamingConvention()
        {
            // The second GetFileName argument picks convention 0, 1 or 2. For the same date,
            // convention 0 writes yyyyMMdd_HHmm after the prefix, convention 1 appends yyMMddHHmm
            // to the identity, and convention 2 puts yyyyMMdd_HHmm just before .tgd. The Replace
            // only joins the two halves of the expected .c1b name.
            DateTime date = new DateTime(2024, 5, 7, 8, 9, 0);
            Assert.Equal(new[] { "C_20240507_0809_M_Mustermann_DF00000012345600.ddd", "D__DF000000123456240507 0809.c1b".Replace(" ", ""), "C_DF00000012345600_D_20240507_0809.tgd" },
                Enumerable.Range(0, 3).Select(c => new TachographFile(DriverG1).GetFileName(date, c)));
            // A VU keeps the space in its registration for conventions 0 and 2, while convention 1
            // pads it with underscores to 13 characters (B-XY_123_____); the G2 VU gives the same
            // .v1b name.
            Assert.Equal(new[] { "M_20240507_0809_B-XY 123_WDB9634031L123456.ddd", "D__B-XY_123_____2405070809.v1b", "V_B-XY 123_D_20240507_0809.tgd" },
                Enumerable.Range(0, 3).Select(c => new TachographFile(VuG1).GetFileName(date, c)));
            Assert.Equal("D__B-XY_123_____2405070809.v1b", new TachographFile(VuG2).GetFileName(date, 1));
            // The special VU changes the leading letter to S; the control card gives its own
            // letter and name part.
            Assert.Equal("S_20240507_0809_B-XY 123_WDB9634031L123456.ddd", new TachographFile(VuSpecial).GetFileName(date, 0));
            Assert.Equal("C_20240507_0809_K_Kontrolle_DC00000000777000.ddd", new TachographFile(ControlG1).GetFileName(date, 0));
            Assert.Equal("D__DK000000005552405070809.c1b", new TachographFile(CompanyG2).GetFileName(date, 1));
            // Without identification or activities the names stay whole.
            TachographFile bare = new TachographFile(Card(false, 0, "0002", 0, Z(25), "0501", 0, H("01 0000 0C 18 0040 0054 70")));
            Assert.Equal(new[] { "C_20240507_0809___.ddd", "___2405070809.c1b", "C___20240507_0809.tgd", "", TimeReal.MinValue.ToString() },
                Enumerable.Range(0, 3).Select(c => bare.GetFileName(date, c)).Concat(new[] { bare.DriverCard.CardIssuingMemberStateAlpha, bare.DriverCard.LastActivity.ToString() }));
            TachographFile workshop = new TachographFile(Card(false, 0, "0002", 0, Z(25), "0501", 0, H("02 0000 03 06 0040 0004 06 0F")));
            Assert.Equal(new[] { "C_20240507_0809___.ddd", "___2405070809.c1b", TimeReal.MinValue.ToString() },
                Enumerable.Range(0, 2).Select(c => workshop.GetFileName(date, c)).Concat(new[] { workshop.WorkshopCard.LastActivity.ToString() }));
            // Convention 3 gives null, and so does a driver key for convention 0.
            Assert.Null(new TachographFile(DriverG1).GetFileName(date, 3));
            Assert.Null(new TachographFile(Key).GetFileName(date, 0));
        }

        [Fact]
        public void CardAndVehicleUnitGiveTheHeaderADownloadDeviceListsThem()
        {
            // The card header is 60 bytes: T(600) in the first four, the 14-character card number
            // at offset 4, and the holder name text from offset 19 for 41 bytes.
            byte[] card = new TachographFile(DriverG1).GetDeviceFileHeader();
            Assert.Equal(60, card.Length);
            Assert.Equal(T(600), card.Take(4));
            Assert.Equal("DF000000123456 Mustermann Max", ByteArray.ToIA5String(card, 4, 14) + " " + ByteArray.ToString(card, 19, 41));

            byte[] vu = new TachographFile(VuG1).GetDeviceFileHeader();
            Assert.Equal(T(600), vu.Take(4));
            // The VU registration is rebuilt from byte 17 followed by the 13 bytes at offset 4 and
            // read as 14 characters; the 7 bytes from offset 18 differ between the G1 and G2 VU.
            Assert.Equal("B-XY 123", ByteArray.ToString(C(new[] { vu[17] }, vu.Subbyte(4, 13)), 0, 14).Trim());
            Assert.Equal(H("80 03 04 05 00 0002"), vu.Subbyte(18, 7));
            Assert.Equal(H("80 23 24 25 00 0002"), new TachographFile(VuG2).GetDeviceFileHeader().Subbyte(18, 7));
        }
    }
}
