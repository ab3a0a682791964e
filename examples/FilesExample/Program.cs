/*
 * Reads one tachograph file named on the command line into a TachographFile and prints what the
 * library makes of it. Main first checks the arguments and the parse result, then switches on the
 * detected type to print the identity fields of that card, vehicle unit or firmware image. It then
 * walks the parsed sections, asks the file for a data model of each, and runs the signature check.
 * It ends with the suggested file names for conventions 0 to 2 and the download device header. The
 * exit code is 2 for a missing argument, 1 for a parse failure and 0 otherwise.
 */
using System;
using System.Collections;
using System.Linq;
using Valnenix.Files;
using Valnenix.System;

namespace FilesExample
{
    /// <summary>
    /// Opens a tachograph file (card, vehicle unit or device firmware) with Valnenix.Files and prints
    /// its kind, the card or vehicle identity, what each section reads as, the signature check, the
    /// suggested file names and the header a download device keeps for it.
    /// Usage: FilesExample file [device serial number for the firmware checks]
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Main indexes this by (int)file.Type, so entry n must be the name for the Types value n.
        /// Values from 7 up fall back to the enum's own name.
        /// </summary>
        private static readonly string[] Kinds = { "Unknown", "DriverCard", "WorkshopCard", "VehicleUnit", "ControlCard", "CompanyCard", "vTachDriverKey" };

        private static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("Usage: FilesExample file [device serial number]");
                return 2;
            }

            TachographFile file = new TachographFile(args[0]);
            Console.WriteLine("File:        {0} ({1} bytes)", args[0], file.Length);
            // Types names the kinds a download device stores under the same values too: print the file kinds by their own names
            Console.WriteLine("Kind:        {0}", (int)file.Type < Kinds.Length ? Kinds[(int)file.Type] : file.Type.ToString());
            // On a failed parse, only the kind and the exception chain are printed and the exit
            // code is 1. None of the typed accessors below are reached.
            if (!file.IsFileParseSuccessful)
            {
                Console.WriteLine("Parse error: {0}", Describe(file.FileParseException));
                return 1;
            }

            // Types with no case here, Unknown among them, print no identity lines but still go on
            // to the sections, file names and header below.
            switch (file.Type)
            {
                case Types.DriverCard:
                    DriverCard driver = file.DriverCard;
                    Console.WriteLine("Card:        {0} {1}, valid {2} to {3}", driver.CardNumber, driver.CardIssuingMemberStateAlpha, driver.CardValidityBegin, driver.CardExpiryDate);
                    Console.WriteLine("Holder:      {0} {1}, born {2}", driver.CardHolderFirstNames.Trim(), driver.CardHolderSurname.Trim(), driver.CardHolderBirthDate);
                    Console.WriteLine("Licence:     {0}", driver.DrivingLicenceNumber);
                    Console.WriteLine("Last activity: {0}", driver.LastActivity);
                    break;
                case Types.WorkshopCard:
                    WorkshopCard workshop = file.WorkshopCard;
                    Console.WriteLine("Card:        {0} {1}, valid {2} to {3}", workshop.CardNumber, workshop.CardIssuingMemberStateAlpha, workshop.CardValidityBegin, workshop.CardExpiryDate);
                    Console.WriteLine("Holder:      {0} {1}", workshop.CardHolderFirstNames.Trim(), workshop.CardHolderSurname.Trim());
                    Console.WriteLine("Workshop:    {0}, {1}", workshop.WorkshopName.Trim(), workshop.WorkshopAddress.Trim());
                    Console.WriteLine("Last activity: {0}", workshop.LastActivity);
                    break;
                case Types.ControlCard:
                    ControlCard control = file.ControlCard;
                    Console.WriteLine("Card:        {0} {1}, valid {2} to {3}", control.CardNumber, control.CardIssuingMemberStateAlpha, control.CardValidityBegin, control.CardExpiryDate);
                    // The ?. makes a null name print as empty text instead of throwing. The driver
                    // and workshop branches call Trim directly.
                    Console.WriteLine("Holder:      {0} {1}", control.CardHolderFirstNames?.Trim(), control.CardHolderSurname?.Trim());
                    Console.WriteLine("Control body: {0}, {1}", control.ControlBodyName?.Trim(), control.ControlBodyAddress?.Trim());
                    break;
                case Types.CompanyCard:
                    CompanyCard company = file.CompanyCard;
                    Console.WriteLine("Card:        {0} {1}, valid {2} to {3}", company.CardNumber, company.CardIssuingMemberStateAlpha, company.CardValidityBegin, company.CardExpiryDate);
                    Console.WriteLine("Company:     {0}, {1}", company.CompanyName?.Trim(), company.CompanyAddress?.Trim());
                    break;
                case Types.VehicleUnit:
                    VehicleUnit vu = file.VehicleUnit;
                    Console.WriteLine("Vehicle:     VIN {0}, registration {1} {2}", vu.VehicleIdentificationNumber.Trim(), vu.VehicleRegistrationNationAlpha, vu.VehicleRegistrationNumber.Trim());
                    Console.WriteLine("Downloaded:  {0}{1}", vu.CurrentDateTime, vu.IsSpecial ? " (special blocks)" : "");
                    // Each string is passed to GetDataModel as an id. Only a result that is a
                    // collection is printed, with its item count.
                    foreach (string days in new[] { "7602", "7622", "7632" })
                    {
                        // The is-pattern is false for null, so an id with no model prints nothing.
                        if (vu.GetDataModel(days) is IEnumerable collection) Console.WriteLine("Days ({0}): {1}", days, collection.Cast<object>().Count());
                    }
                    break;
                case Types.Firmware:
                    Firmware firmware = file.Firmware;
                    // The cast to object lets ?? substitute the text "none" for a null
                    // LanguagesVersion, whatever the property's declared type.
                    Console.WriteLine("Version:     {0}, languages {1} ({2})", firmware.FirmwareVersion, (object)firmware.LanguagesVersion ?? "none", firmware.Language);
                    Console.WriteLine("Comments:    {0}", firmware.Comments);
                    Console.WriteLine("Checksum:    {0} ({1})", firmware.Checksum, firmware.IsChecksumCorrect() ? "correct" : "WRONG");
                    Console.WriteLine("Product mask: {0}", firmware.ProductMask);
                    // The device checks run only when a serial number is given as the second
                    // argument.
                    if (args.Length > 1)
                    {
                        Console.WriteLine("Device {0}: upgrade {1}, portable {2}", args[1], firmware.IsUpgradeAllowed(args[1]) ? "allowed" : "not allowed", firmware.IsPortableAllowed(args[1]) ? "allowed" : "not allowed");
                    }
                    break;
            }

            // The signature check sits inside this block too, so a file without a contents list
            // skips both the section listing and the verification.
            if (file.FileContents != null)
            {
                Console.WriteLine("Sections:");
                foreach (FileContent section in file.FileContents)
                {
                    // SectionData and Signature records are left out of the listing.
                    if (section.recordType == "SectionData" || section.recordType == "Signature") continue;
                    // Vehicle unit sections are looked up by file id, record type and occurrence,
                    // all other files by file id and occurrence. A null model prints as "-". A
                    // model that is enumerable also shows its count, so a list of 3 records prints
                    // " (3 records)".
                    DataModel model = file.Type == Types.VehicleUnit
                        ? file.GetDataModel(section.fileID, section.recordType, section.fileOccurrence)
                        : file.GetDataModel(section.fileID, section.fileOccurrence);
                    Console.WriteLine("  {0} {1} [{2}] {3} bytes: {4}{5}", section.fileID, section.recordType, section.fileOccurrence, section.contents.Length,
                        model == null ? "-" : model.GetType().Name, model is IEnumerable records ? " (" + records.Cast<object>().Count() + " records)" : "");
                }

                VerifySignatureResult result = file.VerifySignatures();
                Console.WriteLine("Signatures:  {0}{1}", result.Result, result.Exception == null ? "" : ": " + Describe(result.Exception));
            }

            // A single timestamp serves all three conventions, so the names differ only by
            // convention. A null name prints as "-".
            DateTime now = DateTime.Now;
            for (int convention = 0; convention <= 2; convention++)
            {
                Console.WriteLine("File name {0}: {1}", convention, file.GetFileName(now, convention) ?? "-");
            }
            // Only a NotSupportedException is caught and reported as a multi-lingual image. Any
            // other exception from GetDeviceFileHeader ends the program.
            if (file.Type != Types.Unknown)
            {
                try
                {
                    Console.WriteLine("Device file header: {0}", ByteArray.ToHexString(file.GetDeviceFileHeader(), " "));
                }
                catch (NotSupportedException)
                {
                    Console.WriteLine("Device file header: none (multi-lingual image)");
                }
            }
            return 0;
        }

        /// <summary>
        /// Joins the messages of the whole InnerException chain, outermost first, each nested one
        /// inside parentheses. For example, A wrapping B wrapping C gives "A (B (C))".
        /// </summary>
        private static string Describe(Exception exception)
        {
            return exception.InnerException == null ? exception.Message : exception.Message + " (" + Describe(exception.InnerException) + ")";
        }
    }
}
