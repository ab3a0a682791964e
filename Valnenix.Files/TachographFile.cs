/*
 * Loads a tachograph download from a path or a byte array, decides what kind of file it is and
 * splits it into FileContents entries. The card, vehicle unit and driver key views, signature
 * checks, data models and file names all read those entries. Both constructors call getFileType,
 * which inspects the first bytes and then runs readCardFile or readVehicleUnitFile, or builds a
 * Firmware. Type, FileContents and FileParseException are set by that call. Each view and the
 * signature result is created on first use and cached.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

using Valnenix.Files.Properties;
using Valnenix.System;

namespace Valnenix.Files
{
    public class TachographFile
    {
        /// <summary>
        /// Entire raw file; every reader slices it by offset.
        /// </summary>
        private readonly byte[] data;
        /// <summary>
        /// Cached by VerifySignatures so verification runs at most once per instance.
        /// </summary>
        private VerifySignatureResult verifySignatureResult;
        /// <summary>
        /// These views are built lazily from FileContents by their properties and then reused.
        /// </summary>
        private DriverCard driverCard;
        private WorkshopCard workshopCard;
        private ControlCard controlCard;
        private CompanyCard companyCard;
        private DriverKey driverKey;
        private VehicleUnit vehicleUnit;

        public TachographFile(string filename)
        {
            // Opens read-only while allowing other readers, and reads the whole file before
            // classifying it.
            using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                this.Length = (int)fs.Length;
                BinaryReader br = new BinaryReader(fs);
                this.data = br.ReadBytes(this.Length);
                br.Close();
            }

            // getFileType has already built Firmware from the bytes; for a file on disk that
            // object is replaced by one built from the path.
            this.getFileType();
            if (this.Type == Types.Firmware) this.Firmware = new Firmware(filename);
        }

        /// <summary>
        /// Keeps a reference to the caller's array rather than a copy, so later changes to it show
        /// through; the Firmware built from bytes is kept.
        /// </summary>
        public TachographFile(Byte[] file)
        {
            this.data = file;
            this.Length = file.Length;
            this.getFileType();
        }

        /// <summary>
        /// Parsed entries, looked up by file ID with occurrence or record name; null once the type
        /// ends as Unknown, and partly filled when a reader failed midway.
        /// </summary>
        public FileContents FileContents { get; private set; }

        public Types Type { get; private set; }

        public int Length { get; private set; }

        /// <summary>
        /// Null after a clean parse; holds the wrapped error from a reader that threw, or a
        /// not-a-tachograph-file error when no type matched.
        /// </summary>
        public Exception FileParseException { get; private set; }

        /// <summary>
        /// Assigned only when the file is classified as firmware.
        /// </summary>
        public Firmware Firmware { get; private set; }

        /// <summary>
        /// Builds the 60-byte per-file header; firmware supplies its own, and types with no case
        /// here, such as Unknown or a driver key, get the 60 bytes as allocated.
        /// </summary>
        public byte[] GetDeviceFileHeader()
        {
            // 60 bytes as a download device keeps them per file (its file info less type and length):
            // the download date (4), then the name bytes its directory list reads for the file's type.
            ByteArray header = new ByteArray(60);
            FileContent section;
            switch (this.Type)
            {
                case Types.Firmware:
                    return this.Firmware.GetDeviceFileHeader();
                case Types.VehicleUnit:
                    // Registration text (13) and its code page, 0x80, up to 4 further TREPs and the number of days
                    FileContent g2v2 = this.FileContents["7631", RecordType.VehicleRegistrationIdentification, 0];
                    FileContent g2 = this.FileContents["7621", RecordType.VehicleRegistrationNumber, 0];
                    byte[] vrn = g2v2 != null ? g2v2.contents.Subbyte(1, 14) : g2 != null ? g2.contents : this.FileContents["7601", "VehicleIdentification", 0].contents.Subbyte(18, 14);
                    // Bytes 0–3 hold the vehicle unit's current time; reading VehicleUnit here
                    // builds and caches that view.
                    header.SetRange(0, ByteArray.FromTimeReal(this.VehicleUnit.CurrentDateTime));
                    // The first registration byte (the code page) goes to header 17 and the 13
                    // bytes after it to header 4–16.
                    header.SetRange(4, vrn.Subbyte(1, 13));
                    header[17] = vrn[0];
                    header[18] = 0x80;
                    // Bytes 19–24 take GetTREPsIncluded: four tag numbers, then the count of 7602
                    // sections.
                    header.SetRange(19, this.FileContents.TREPs.GetTREPsIncluded());
                    break;
                case Types.DriverCard:
                case Types.WorkshopCard:
                case Types.ControlCard:
                case Types.CompanyCard:
                    // Card identification (14), code page at 15, holder name (company name for a company card) (40)
                    if ((section = this.FileContents["050E", 2] ?? this.FileContents["050E", 0]) != null)
                        header.SetRange(0, section.contents.Subbyte(0, 4));
                    // Prefers occurrence 2 of the identification record over occurrence 0; header
                    // bytes 4–17 take contents bytes 1–14.
                    if ((section = this.FileContents["0520", 2] ?? this.FileContents["0520", 0]) != null)
                    {
                        byte[] c = section.contents;
                        // The name field starts at 137 on workshop and control cards and at 65 on
                        // driver and company cards; the byte at that position is taken as the code
                        // page.
                        int at = this.Type == Types.WorkshopCard || this.Type == Types.ControlCard ? 137 : 65;
                        // Company cards use one 36-byte field; other cards join the first 36-byte
                        // field, trimmed, a space and the next 36-byte field, so "SMITH" padded
                        // with spaces plus "JOHN" gives "SMITH JOHN".
                        string name = this.Type == Types.CompanyCard ? ByteArray.ToString(c, at, 36) : ByteArray.ToString(c, at, 36).TrimEnd() + " " + ByteArray.ToString(c, at + 36, 36);
                        header.SetRange(4, c.Subbyte(1, 14));
                        header[19] = c[at];
                        // The name is encoded with the same code page that byte 19 records and
                        // written from byte 20; for cards, header byte 18 is not written.
                        header.SetRange(20, TachographEncoding.GetEncoding(c[at]).GetBytes(name.TrimEnd()));
                    }
                    break;
            }
            return header.ToBytes();
        }

        /// <summary>
        /// True for firmware and for any file whose reader finished; false for Unknown files and
        /// after a reader failure.
        /// </summary>
        public bool IsFileParseSuccessful => this.FileParseException == null;

        /// <summary>
        /// Only driver cards, workshop cards and vehicle units are checked; every other type,
        /// control and company cards included, gets Unsigned.
        /// </summary>
        public VerifySignatureResult VerifySignatures()
        {
            if (this.verifySignatureResult == null)
            {
                switch (this.Type)
                {
                    case Types.DriverCard:
                    case Types.WorkshopCard:
                        this.verifySignatureResult = Valnenix.Files.VerifySignatures.VerifyCardSignatures(this.FileContents, this.Type);
                        break;
                    case Types.VehicleUnit:
                        this.verifySignatureResult = Valnenix.Files.VerifySignatures.VerifyVehicleUnitSignatures(this.FileContents);
                        break;
                    default:
                        this.verifySignatureResult = new VerifySignatureResult(VerifyResult.Unsigned);
                        break;
                }
            }
            return this.verifySignatureResult;
        }

        /// <summary>
        /// Runs verification on first read; Unsigned counts as success, so every type that
        /// VerifySignatures does not check passes here.
        /// </summary>
        public bool IsVerifySignaturesSuccessful
        {
            get
            {
                VerifyResult result = this.VerifySignatures().Result;
                return result == VerifyResult.Success || result == VerifyResult.Unsigned;
            }
        }

        /// <summary>
        /// Built on first access from FileContents without any check of Type, then cached; the
        /// card, key and vehicle unit views below follow the same pattern.
        /// </summary>
        public DriverCard DriverCard
        {
            get
            {
                if (this.driverCard == null)
                {
                    this.driverCard = new DriverCard(this.FileContents);
                }
                return this.driverCard;
            }
        }

        public WorkshopCard WorkshopCard
        {
            get
            {
                if (this.workshopCard == null)
                {
                    this.workshopCard = new WorkshopCard(this.FileContents);
                }
                return this.workshopCard;
            }
        }

        public ControlCard ControlCard
        {
            get
            {
                if (this.controlCard == null)
                {
                    this.controlCard = new ControlCard(this.FileContents);
                }
                return this.controlCard;
            }
        }

        public CompanyCard CompanyCard
        {
            get
            {
                if (this.companyCard == null)
                {
                    this.companyCard = new CompanyCard(this.FileContents);
                }
                return this.companyCard;
            }
        }

        public DriverKey DriverKey
        {
            get 
            {
                if (this.driverKey == null)
                {
                    this.driverKey = new DriverKey(this.FileContents);
                }
                return this.driverKey;
            }
        }

        public VehicleUnit VehicleUnit
        {
            get
            {
                if (this.vehicleUnit == null)
                {
                    // The vehicle unit view also receives TREPs.IsSpecial, true when the download
                    // held any section tag from 0x11 to 0x19.
                    this.vehicleUnit = new VehicleUnit(this.FileContents, this.FileContents.TREPs.IsSpecial);
                }
                return this.vehicleUnit;
            }
        }

        /// <summary>
        /// Lookup by file ID alone, served only for vehicle units; every other type yields null.
        /// </summary>
        public DataModel GetDataModel(string fileID)
        {
            switch (this.Type)
            {
                case Types.VehicleUnit: return this.VehicleUnit.GetDataModel(fileID);
                default: return null;
            }
        }

        /// <summary>
        /// Lookup by file ID and occurrence for the four card types and the driver key; vehicle
        /// units, firmware and unknown files yield null.
        /// </summary>
        public DataModel GetDataModel(string fileID, int fileOccurrence)
        {
            switch (this.Type)
            {
                case Types.DriverCard: return this.DriverCard.GetDataModel(fileID, fileOccurrence);
                case Types.WorkshopCard: return this.WorkshopCard.GetDataModel(fileID, fileOccurrence);
                case Types.ControlCard: return this.ControlCard.GetDataModel(fileID, fileOccurrence);
                case Types.CompanyCard: return this.CompanyCard.GetDataModel(fileID, fileOccurrence);
                case Types.vTachDriverKey: return this.DriverKey.GetDataModel(fileID, fileOccurrence);
                default: return null;
            }
        }

        /// <summary>
        /// This string form and the RecordType form below both serve only vehicle units and return
        /// null otherwise.
        /// </summary>
        public DataModel GetDataModel(string fileID, string recordType, int fileOccurrence)
        {
            switch (this.Type)
            {
                case Types.VehicleUnit: return this.VehicleUnit.GetDataModel(fileID, recordType, fileOccurrence);
                default: return null;
            }
        }

        public DataModel GetDataModel(string fileID, RecordType recordType, int fileOccurrence)
        {
            switch (this.Type) 
            {
                case Types.VehicleUnit: return this.VehicleUnit.GetDataModel(fileID, recordType, fileOccurrence); 
                default: return null;
            }
        }

        /// <summary>
        /// Only cards and vehicle units can name themselves; driver keys, firmware and unknown
        /// files yield null.
        /// </summary>
        public string GetFileName(DateTime downloadDate, int namingConvention)
        {
            switch (this.Type) 
            {
                case Types.DriverCard: return this.DriverCard.GetFilename(downloadDate, namingConvention);
                case Types.WorkshopCard: return this.WorkshopCard.GetFilename(downloadDate, namingConvention);
                case Types.ControlCard: return this.ControlCard.GetFilename(downloadDate,namingConvention);
                case Types.CompanyCard: return this.CompanyCard.GetFilename(downloadDate, namingConvention);
                case Types.VehicleUnit: return this.VehicleUnit.GetFilename(downloadDate, namingConvention);
                default: return null;
            }
        }

        #region [Private methods]
        /// <summary>
        /// Classifies data by its leading bytes, runs the matching reader, then confirms the type
        /// from the parsed contents. Any path that does not return sets Unknown, clears
        /// FileContents and replaces any reader exception with a not-a-tachograph-file error.
        /// </summary>
        private void getFileType()
        {
            // fileID is the first two bytes as hex, so bytes 05 01 give "0501"; tag is byte 2 and
            // len is bytes 3–4, following the card record header that readCardFile walks.
            var fileID = ByteArray.ToHexString(this.data, 0, 2);
            // A file shorter than a record header holds no card tag (and must not throw here)
            uint tag = this.data.Length < 5 ? 0xFF : ByteArray.ToUInt32(this.data, 2, 1);
            uint len = this.data.Length < 5 ? 0 : ByteArray.ToUInt32(this.data, 3, 2);

            // A card file starts with its 0002 or 0501 record at tag 0 with length 25 or 10, or
            // with the 7606 prefix; the prefix alone is enough, with no tag or length check.
            if ((fileID == "0002" && tag == 0x00 && len == 0x0019) ||  // Driver Key
                (fileID == "0501" && tag == 0x00 && len == 0x000A) || // SerialNumber
                (fileID == "7606")) 
            {
                // This is a Driver / Workshop / Control / Company card or a driver key
                
                this.readCardFile();
                // The first byte of the serial number record decides the card kind, with
                // occurrence 2 preferred over 0; an unlisted value or a missing record falls
                // through to Unknown.
                FileContent serialNumberContent = this.FileContents["0501", 2] ?? this.FileContents["0501", 0];

                if (serialNumberContent != null)
                {
                    switch ((EquipmentType)ByteArray.ToUInt8(serialNumberContent.contents, 0))
                    {
                        case EquipmentType.DriverCard:
                            this.Type = Types.DriverCard;
                            return;
                        case EquipmentType.WorkshopCard:
                            this.Type = Types.WorkshopCard;
                            return;
                        case EquipmentType.ControlCard:
                            this.Type = Types.ControlCard;
                            return;
                        case EquipmentType.CompanyCard:
                            this.Type = Types.CompanyCard;
                            return;
                        case EquipmentType.vTachDriverKey:
                            this.Type = Types.vTachDriverKey;
                            return;
                    }
                }
            }
            else if (fileID == "7600" || fileID == "7601" || fileID == "7621" || fileID == "7631")
            {
                // This is a vehicle unit file
                this.readVehicleUnitFile();
                // Accepted only if a registration source was parsed; a reader failure after that
                // point keeps the VehicleUnit type but leaves FileParseException set.
                FileContent fileContent = this.FileContents["7631", RecordType.VehicleRegistrationIdentification, 0] ??
                                          this.FileContents["7621", RecordType.VehicleRegistrationNumber, 0] ??
                                          this.FileContents["7601", "VehicleIdentification", 0];
                
                if (fileContent != null)
                {
                    this.Type = Types.VehicleUnit;
                    return;
                }
            }
            else if (this.data.Length >= 64 && (ByteArray.ToHexString(this.data, 0, 4) == "000817FF" || Regex.IsMatch(ByteArray.ToIA5String(this.data, 9, 5), @"^V\d\.\d\d$")))
            {
                // This is a device firmware file (multi-lingual, or header version "Vm.nn" at 9)
                this.Firmware = new Firmware(this.data);
                // Firmware parses the bytes itself, so FileContents stays null for this type.
                this.Type = Types.Firmware;
                return;
            }

            // Also reached by a card or vehicle unit file whose contents lacked the identifying
            // record.
            this.FileParseException = new TachoFileException(Resources.NotTachographFileException);
            this.FileContents = null;
            this.Type = Types.Unknown;
        }

        /// <summary>
        /// Walks the card file as consecutive records, each a 5-byte header (2-byte ID, 1-byte
        /// occurrence, 2-byte length) followed by that many bytes. For example, 05 01 00 00 0A plus
        /// 10 bytes is record 0501 at occurrence 0, and the next header starts 15 bytes later.
        /// </summary>
        private bool readCardFile()
        {
            // A fresh collection for this parse; entries added before a failure remain in it.
            this.FileContents = new FileContents();
            string fileID = "";
            int fileOccurrence = 0;

            try
            {
                var offset = 0;

                // Skip the first 2 bytes if the file starts with tag 7606
                if (ByteArray.ToHexString(this.data, offset, 2) == "7606")
                {
                    offset += 2;
                }

                // Ends once offset reaches or passes data.Length, so each length field must land
                // exactly on the next header.
                while (offset < this.data.Length)
                {
                    fileID = ByteArray.ToHexString(this.data, offset, 2);
                    fileOccurrence = ByteArray.ToUInt8(this.data, offset + 2);
                    // The length field sets both the slice taken and the step to the next record.
                    FileContent fileContent = new FileContent(fileID, fileOccurrence, ByteArray.ToUInt16(this.data, offset + 3));
                    fileContent.contents = ByteArray.Subbyte(this.data, offset + 5, fileContent.fileLength);
                    this.FileContents.Add(fileContent);
                    offset += 5 + fileContent.fileLength;
                }
                this.FileParseException = null;
                return true;
            }
            catch (Exception ex)
            {
                // fileID and fileOccurrence still name the record being read when the exception
                // occurred, and the original exception is kept as the inner one.
                Exception parseException = new ApplicationException(string.Format(Resources.CardParseException, fileID, fileOccurrence), ex);
                this.FileParseException = new ReadFileException(Resources.CardReadFileException, parseException);
                return false;
            }
        }

        /// <summary>
        /// Walks the vehicle unit download as sections, each a 2-byte ID followed by a body whose
        /// layout depends on the ID. Each read_ method moves offset past its own body. Tag 7614 and
        /// any unknown ID end the walk.
        /// </summary>
        private bool readVehicleUnitFile()
        {
            this.FileContents = new FileContents();
            string fileID = "";
            int tag = 0;
            ushort trepOccurrence = 0;
            ushort eventOccurrence = 0;
            ushort faultOccurrence = 0;

            try
            {
                var offset = 0;

                while (offset < this.data.Length)
                {
                    fileID = ByteArray.ToHexString(this.data, offset, 2);
                    // The tag is the second ID byte, so 76 02 gives 0x02; only a tag's first
                    // offset is recorded, and the check keeps TREPDictionary.Add from throwing on
                    // repeated sections.
                    tag = ByteArray.ToUInt8(this.data, offset + 1);
                    if (!this.FileContents.TREPs.Contains(tag)) 
                        this.FileContents.TREPs.Add(new TREP(tag, offset));
                    // Steps past the 2-byte ID so each reader starts at its body.
                    offset += 2;
                    
                    switch (fileID)
                    {
                        case "7600":
                            this.read_7600(ref offset);
                            break;
                        case "7601":
                            this.read_7601(ref offset);
                            break;
                        case "7602":
                            // Repeatable sections get a zero-based occurrence, and the running
                            // total is written back to their TREP, which exists because it was
                            // added earlier in this pass. Three 7602 sections get occurrences 0, 1
                            // and 2 and leave Occurrences at 3.
                            this.read_7602(ref offset, trepOccurrence);
                            trepOccurrence++;
                            this.FileContents.TREPs[0x02].Occurrences = trepOccurrence;
                            break;
                        case "7603":
                            this.read_7603(ref offset);
                            break;
                        case "7604":
                            this.read_7604(ref offset);
                            break;
                        case "7605":
                            this.read_7605(ref offset);
                            break;
                        case "7611":
                            this.read_7611(ref offset);
                            break;
                        case "7612":
                            this.read_7612(ref offset);
                            break;
                        case "7613":
                            this.read_7613(ref offset);
                            break;
                        case "7614":
                            // Ends the walk, so anything from this tag on is left unread.
                            offset = this.data.Length; // Stop reading at TREP 14
                            break;
                        case "7616":
                            this.read_7616(ref offset);
                            break;
                        case "7618":
                            this.read_7618(ref offset);
                            break;
                        case "7619":
                            this.read_7619(ref offset);
                            break;
                        case "7621": // Same format of data contents under the following tags
                        case "7631":
                        case "7623":
                        case "7633":
                        case "7624":
                        case "7634":
                        case "7625":
                        case "7635":
                            // These IDs share the record-array layout and are read with occurrence
                            // 0, so repeats of one ID share that occurrence.
                            this.read_RecordArray(fileID, ref offset);
                            break;
                        case "7622":
                            // Event and fault sections keep separate counters, written to TREPs
                            // 0x22 and 0x32.
                            this.read_RecordArray(fileID, ref offset, eventOccurrence);
                            eventOccurrence++;
                            this.FileContents.TREPs[0x22].Occurrences = eventOccurrence;
                            break;
                        case "7632":
                            this.read_RecordArray(fileID, ref offset, faultOccurrence);
                            faultOccurrence++;
                            this.FileContents.TREPs[0x32].Occurrences = faultOccurrence;
                            break;
                        default:
                            // An unknown ID ends the walk without an error and keeps what was
                            // parsed.
                            offset = this.data.Length;
                            break;
                    }
                }
                this.FileParseException = null;
                return true;
            }
            catch (Exception ex)
            {
                // Only the current fileID goes into the message.
                Exception parseException = new ApplicationException(string.Format(Resources.VehicleUnitParseException, fileID), ex);
                this.FileParseException = new ReadFileException(Resources.VehicleUnitReadFileException, parseException);
                return false;
            }
        }


        #region File Type specific


        /// <summary>
        /// The 7600 body is a fixed 2 bytes stored as DownloadInterfaceVersion.
        /// </summary>
        private void read_7600(ref int ptr)
        {
            FileContent fileContent = new FileContent("7600", "DownloadInterfaceVersion", 2);
            fileContent.contents = ByteArray.Subbyte(this.data, ptr, fileContent.fileLength);
            ptr = ptr + fileContent.fileLength;
            this.FileContents.Add(fileContent);
        }

        /// <summary>
        /// Reads the 7601 section: two 194-byte certificates, fixed blocks of 32, 4, 8, 1 and 58
        /// bytes, two arrays each led by a 1-byte count (98-byte and 31-byte records), then a
        /// 128-byte signature.
        /// </summary>
        private void read_7601(ref int ptr)
        {
            ByteArray sectionBytes = new ByteArray(0);
            
            FileContent fileContent = new FileContent("7601", "MemberStateCertificate", 194);
            fileContent.contents = ByteArray.Subbyte(this.data, ptr, fileContent.fileLength);
            ptr = ptr + fileContent.fileLength;
            this.FileContents.Add(fileContent);

            fileContent = new FileContent("7601", "VuCertificate", 194);
            fileContent.contents = ByteArray.Subbyte(this.data, ptr, fileContent.fileLength);
            ptr = ptr + fileContent.fileLength;
            this.FileContents.Add(fileContent);

            // From here up to the signature, every byte read, count bytes included, is also
            // appended to sectionBytes, so SectionData is the contiguous span between the
            // certificates and the signature.
            fileContent = new FileContent("7601", "VehicleIdentification", 32);
            fileContent.contents = ByteArray.Subbyte(this.data, ptr, fileContent.fileLength);
            sectionBytes.Append(fileContent.contents);
            ptr = ptr + fileContent.fileLength;
            this.FileContents.Add(fileContent);

            fileContent = new FileContent("7601", "CurrentDateTime", 4);
            fileContent.contents = ByteArray.Subbyte(this.data, ptr, fileContent.fileLength);
            sectionBytes.Append(fileContent.contents);
            ptr = ptr + fileContent.fileLength;
            this.FileContents.Add(fileContent);

            fileContent = new FileContent("7601", "VuDownloadablePeriod", 8);
            fileContent.contents = ByteArray.Subbyte(this.data, ptr, fileContent.fileLength);
            sectionBytes.Append(fileContent.contents);
            ptr = ptr + fileContent.fileLength;
            this.FileContents.Add(fileContent);

            fileContent = new FileContent("7601", "CardSlotsStatus", 1);
            fileContent.contents = ByteArray.Subbyte(this.data, ptr, fileContent.fileLength);
            sectionBytes.Append(fileContent.contents);
            ptr = ptr + fileContent.fileLength;
            this.FileContents.Add(fileContent);

            fileContent = new FileContent("7601", "VuDownloadActivityData", 58);
            fileContent.contents = ByteArray.Subbyte(this.data, ptr, fileContent.fileLength);
            sectionBytes.Append(fileContent.contents);
            ptr = ptr + fileContent.fileLength;
            this.FileContents.Add(fileContent);

            // Counted arrays keep only the records in contents, while ptr also skips the count
            // byte; 2 company locks advance it 1 + 2×98 = 197 bytes.
            fileContent = new FileContent("7601", "VuCompanyLocksData", ByteArray.ToUInt8(this.data, ptr), 98);
            fileContent.contents = ByteArray.Subbyte(this.data, ptr + 1, fileContent.noOfRecords * fileContent.fileLength);
            sectionBytes.Append(ByteArray.Subbyte(this.data, ptr, 1));
            sectionBytes.Append(fileContent.contents);
            ptr = ptr + (1 + fileContent.noOfRecords * fileContent.fileLength);
            this.FileContents.Add(fileContent);

            fileContent = new FileContent("7601", "VuControlActivityData", ByteArray.ToUInt8(this.data, ptr), 31);
            fileContent.contents = ByteArray.Subbyte(this.data, ptr + 1, fileContent.noOfRecords * fileContent.fileLength);
            sectionBytes.Append(ByteArray.Subbyte(this.data, ptr, 1));
            sectionBytes.Append(fileContent.contents);
            ptr = ptr + (1 + fileContent.noOfRecords * fileContent.fileLength);
            this.FileContents.Add(fileContent);

            // SectionData is built from bytes already read, so ptr does not move.
            fileContent = new FileContent("7601", "SectionData", sectionBytes.Length);
            fileContent.contents = sectionBytes.ToBytes();
            this.FileContents.Add(fileContent);

            fileContent = new FileContent("7601", "Signature", 128);
            fileContent.contents = ByteArray.Subbyte(this.data, ptr, fileContent.fileLength);
            ptr = ptr + fileContent.fileLength;
            this.FileContents.Add(fileContent);
        }

        /// <summary>
        /// Reads one 7602 day, with occurrence telling it apart from other days in the download. A
        /// 7-byte DayOfActivity is followed by four counted arrays whose counts are 2, 2, 1 and 2
        /// bytes wide, then SectionData and a 128-byte signature.
        /// </summary>
        private void read_7602(ref int ptr, int occurrence)
        {
            ByteArray sectionBytes = new ByteArray(0);

            FileContent fileContent = new FileContent("7602", "DayOfActivity", occurrence, 1, 7);
            fileContent.contents = ByteArray.Subbyte(this.data, ptr, fileContent.fileLength);
            sectionBytes.Append(fileContent.contents);
            ptr = ptr + fileContent.fileLength;
            this.FileContents.Add(fileContent);

            fileContent = new FileContent("7602", "VuCardIWData", occurrence, ByteArray.ToUInt16(this.data, ptr), 129);
            fileContent.contents = ByteArray.Subbyte(this.data, ptr + 2, fileContent.noOfRecords * fileContent.fileLength);
            sectionBytes.Append(ByteArray.Subbyte(this.data, ptr, 2));
            sectionBytes.Append(fileContent.contents);
            ptr = ptr + (2 + fileContent.noOfRecords * fileContent.fileLength);
            this.FileContents.Add(fileContent);

            // For example, 10 two-byte activity entries advance ptr by 2 + 10×2 = 22 bytes.
            fileContent = new FileContent("7602", "VuActivityDailyData", occurrence, ByteArray.ToUInt16(this.data, ptr), 2);
            fileContent.contents = ByteArray.Subbyte(this.data, ptr + 2, fileContent.noOfRecords * fileContent.fileLength);
            sectionBytes.Append(ByteArray.Subbyte(this.data, ptr, 2));
            sectionBytes.Append(fileContent.contents);
            ptr = ptr + (2 + fileContent.noOfRecords * fileContent.fileLength);
            this.FileContents.Add(fileContent);

            fileContent = new FileContent("7602", "VuPlaceDailyWorkPeriodData", occurrence, ByteArray.ToUInt8(this.data, ptr), 28);
            fileContent.contents = ByteArray.Subbyte(this.data, ptr + 1, fileContent.noOfRecords * fileContent.fileLength);
            sectionBytes.Append(ByteArray.Subbyte(this.data, ptr, 1));
            sectionBytes.Append(fileContent.contents);
            ptr = ptr + (1 + fileContent.noOfRecords * fileContent.fileLength);
            this.FileContents.Add(fileContent);

            fileContent = new FileContent("7602", "VuSpecificConditionData", occurrence, ByteArray.ToUInt16(this.data, ptr), 5);
            fileContent.contents = ByteArray.Subbyte(this.data, ptr + 2, fileContent.noOfRecords * fileContent.fileLength);
            sectionBytes.Append(ByteArray.Subbyte(this.data, ptr, 2));
            sectionBytes.Append(fileContent.contents);
            ptr = ptr + (2 + fileContent.noOfRecords * fileContent.fileLength);
            this.FileContents.Add(fileContent);

            fileContent = new FileContent("7602", "SectionData", occurrence, 1, sectionBytes.Length);
            fileContent.contents = sectionBytes.ToBytes();
            this.FileContents.Add(fileContent);

            fileContent = new FileContent("7602", "Signature", occurrence, 1,  128);
            fileContent.contents = ByteArray.Subbyte(this.data, ptr, fileContent.fileLength);
            ptr = ptr + fileContent.fileLength;
            this.FileContents.Add(fileContent);
        }

        /// <summary>
        /// Reads 7603: fault and event arrays with 1-byte counts (82- and 83-byte records), a fixed
        /// 9-byte overspeed control block, and overspeed event and time adjustment arrays with
        /// 1-byte counts (31- and 98-byte records). SectionData and a 128-byte signature follow.
        /// </summary>
        private void read_7603(ref int ptr)
        {
            ByteArray sectionBytes = new ByteArray(0);

            var fileContent = new FileContent("7603", "VuFaultData", ByteArray.ToUInt8(this.data, ptr), 82);
            fileContent.contents = ByteArray.Subbyte(this.data, ptr + 1, fileContent.noOfRecords * fileContent.fileLength);
            sectionBytes.Append(ByteArray.Subbyte(this.data, ptr, 1));
            sectionBytes.Append(fileContent.contents);
            ptr = ptr + (1 + fileContent.noOfRecords * fileContent.fileLength);
            this.FileContents.Add(fileContent);

            fileContent = new FileContent("7603", "VuEventData", ByteArray.ToUInt8(this.data, ptr), 83);
            fileContent.contents = ByteArray.Subbyte(this.data, ptr + 1, fileContent.noOfRecords * fileContent.fileLength);
            sectionBytes.Append(ByteArray.Subbyte(this.data, ptr, 1));
            sectionBytes.Append(fileContent.contents);
            ptr = ptr + (1 + fileContent.noOfRecords * fileContent.fileLength);
            this.FileContents.Add(fileContent);

            fileContent = new FileContent("7603", "VuOverSpeedingControlData", 9);
            fileContent.contents = ByteArray.Subbyte(this.data, ptr, fileContent.fileLength);
            sectionBytes.Append(fileContent.contents);
            ptr = ptr + fileContent.fileLength;
            this.FileContents.Add(fileContent);

            fileContent = new FileContent("7603", "VuOverSpeedingEventData", ByteArray.ToUInt8(this.data, ptr), 31);
            fileContent.contents = ByteArray.Subbyte(this.data, ptr + 1, fileContent.noOfRecords * fileContent.fileLength);
            sectionBytes.Append(ByteArray.Subbyte(this.data, ptr, 1));
            sectionBytes.Append(fileContent.contents);
            ptr = ptr + (1 + fileContent.noOfRecords * fileContent.fileLength);
            this.FileContents.Add(fileContent);

            fileContent = new FileContent("7603", "VuTimeAdjustmentData", ByteArray.ToUInt8(this.data, ptr), 98);
            fileContent.contents = ByteArray.Subbyte(this.data, ptr + 1, fileContent.noOfRecords * fileContent.fileLength);
            sectionBytes.Append(ByteArray.Subbyte(this.data, ptr, 1));
            sectionBytes.Append(fileContent.contents);
            ptr = ptr + (1 + fileContent.noOfRecords * fileContent.fileLength);
            this.FileContents.Add(fileContent);

            fileContent = new FileContent("7603", "SectionData", sectionBytes.Length);
            fileContent.contents = sectionBytes.ToBytes();
            this.FileContents.Add(fileContent);

            fileContent = new FileContent("7603", "Signature", 128);
            fileContent.contents = ByteArray.Subbyte(this.data, ptr, fileContent.fileLength);
            ptr = ptr + fileContent.fileLength;
            this.FileContents.Add(fileContent);
        }

        /// <summary>
        /// Reads 7604: a 2-byte count of 64-byte speed blocks, so 100 blocks advance ptr by 6402
        /// bytes, then SectionData and signature.
        /// </summary>
        private void read_7604(ref int ptr)
        {
            ByteArray sectionBytes = new ByteArray(0);

            var fileContent = new FileContent("7604", "VuDetailedSpeedData", ByteArray.ToUInt16(this.data, ptr), 64);
            fileContent.contents = ByteArray.Subbyte(this.data, ptr + 2, fileContent.noOfRecords * fileContent.fileLength);
            sectionBytes.Append(ByteArray.Subbyte(this.data, ptr, 2));
            sectionBytes.Append(fileContent.contents);
            ptr = ptr + (2 + fileContent.noOfRecords * fileContent.fileLength);
            this.FileContents.Add(fileContent);

            fileContent = new FileContent("7604", "SectionData", sectionBytes.Length);
            fileContent.contents = sectionBytes.ToBytes();
            this.FileContents.Add(fileContent);

            fileContent = new FileContent("7604", "Signature", 128);
            fileContent.contents = ByteArray.Subbyte(this.data, ptr, fileContent.fileLength);
            ptr = ptr + fileContent.fileLength;
            this.FileContents.Add(fileContent);
        }

        /// <summary>
        /// Reads 7605: a 116-byte identification, a 20-byte sensor pairing block, a 1-byte count of
        /// 167-byte calibration records, then SectionData and signature.
        /// </summary>
        private void read_7605(ref int ptr)
        {
            ByteArray sectionBytes = new ByteArray(0);

            var fileContent = new FileContent("7605", "VuIdentification", 116);
            fileContent.contents = ByteArray.Subbyte(this.data, ptr, fileContent.fileLength);
            sectionBytes.Append(fileContent.contents);
            ptr = ptr + fileContent.fileLength;
            this.FileContents.Add(fileContent);

            fileContent = new FileContent("7605", "SensorPaired", 20);
            fileContent.contents = ByteArray.Subbyte(this.data, ptr, fileContent.fileLength);
            sectionBytes.Append(fileContent.contents);
            ptr = ptr + fileContent.fileLength;
            this.FileContents.Add(fileContent);

            fileContent = new FileContent("7605", "VuCalibrationData", ByteArray.ToUInt8(this.data, ptr), 167);
            fileContent.contents = ByteArray.Subbyte(this.data, ptr + 1, fileContent.noOfRecords * fileContent.fileLength);
            sectionBytes.Append(ByteArray.Subbyte(this.data, ptr, 1));
            sectionBytes.Append(fileContent.contents);
            ptr = ptr + (1 + fileContent.noOfRecords * fileContent.fileLength);
            this.FileContents.Add(fileContent);

            fileContent = new FileContent("7605", "SectionData", sectionBytes.Length);
            fileContent.contents = sectionBytes.ToBytes();
            this.FileContents.Add(fileContent);

            fileContent = new FileContent("7605", "Signature", 128);
            fileContent.contents = ByteArray.Subbyte(this.data, ptr, fileContent.fileLength);
            ptr = ptr + fileContent.fileLength;
            this.FileContents.Add(fileContent);
        }

        /// <summary>
        /// 7611 and 7613 store two parts under one name, told apart by occurrence 1 (a fixed block
        /// of 16 or 31 bytes) and occurrence 2 (a 1-byte count of 58-byte records). These and the
        /// 7612, 7616, 7618 and 7619 sections store no SectionData or Signature.
        /// </summary>
        private void read_7611(ref int ptr)
        {
            var fileContent = new FileContent("7611", "VuVDOAdditionalData", 1, 1, 16);
            fileContent.contents = ByteArray.Subbyte(this.data, ptr, fileContent.fileLength);
            ptr = ptr + fileContent.fileLength;
            this.FileContents.Add(fileContent);

            fileContent = new FileContent("7611", "VuVDOAdditionalData", 2, ByteArray.ToUInt8(this.data, ptr), 58);
            fileContent.contents = ByteArray.Subbyte(this.data, ptr + 1, fileContent.noOfRecords * fileContent.fileLength);
            ptr = ptr + (1 + fileContent.noOfRecords * fileContent.fileLength);
            this.FileContents.Add(fileContent);
        }

        /// <summary>
        /// 7612 holds a 1-byte count of 485-byte records.
        /// </summary>
        private void read_7612(ref int ptr)
        {
            var fileContent = new FileContent("7612", "VuVDOBrakingEvents", ByteArray.ToUInt8(this.data, ptr), 485);
            fileContent.contents = ByteArray.Subbyte(this.data, ptr + 1, fileContent.noOfRecords * fileContent.fileLength);
            ptr = ptr + (1 + fileContent.noOfRecords * fileContent.fileLength);
            this.FileContents.Add(fileContent);
        }

        private void read_7613(ref int ptr)
        {
            var fileContent = new FileContent("7613", "VuVDOAdditionalData", 1, 1, 31);
            fileContent.contents = ByteArray.Subbyte(this.data, ptr, fileContent.fileLength);
            ptr = ptr + fileContent.fileLength;
            this.FileContents.Add(fileContent);

            fileContent = new FileContent("7613", "VuVDOAdditionalData", 2, ByteArray.ToUInt8(this.data, ptr), 58);
            fileContent.contents = ByteArray.Subbyte(this.data, ptr + 1, fileContent.noOfRecords * fileContent.fileLength);
            ptr = ptr + (1 + fileContent.noOfRecords * fileContent.fileLength);
            this.FileContents.Add(fileContent);
        }

        /// <summary>
        /// 7616 keeps only its 2-byte count, in noOfRecords, with a record length of 0; contents is
        /// a new two-byte array, not bytes from data.
        /// </summary>
        private void read_7616(ref int ptr)
        {
            var fileContent = new FileContent("7616", "VuVDOAdditionalData", ByteArray.ToUInt16(this.data, ptr), 0);
            fileContent.contents = new byte[2];
            ptr = ptr + 2;
            this.FileContents.Add(fileContent);
        }

        /// <summary>
        /// 7618 holds a 2-byte count of 8-byte records.
        /// </summary>
        private void read_7618(ref int ptr)
        {
            var fileContent = new FileContent("7618", "VuVDOAdditionalData", ByteArray.ToUInt16(this.data, ptr), 8);
            fileContent.contents = ByteArray.Subbyte(this.data, ptr + 2, fileContent.noOfRecords * fileContent.fileLength);
            ptr = ptr + (2 + fileContent.noOfRecords * fileContent.fileLength);
            this.FileContents.Add(fileContent);
        }

        /// <summary>
        /// 7619 holds a 2-byte count of 64-byte records, the same record size as 7604.
        /// </summary>
        private void read_7619(ref int ptr)
        {
            var fileContent = new FileContent("7619", "VuVDOExtendedSpeedData", ByteArray.ToUInt16(this.data, ptr), 64);
            fileContent.contents = ByteArray.Subbyte(this.data, ptr + 2, fileContent.noOfRecords * fileContent.fileLength);
            ptr = ptr + (2 + fileContent.noOfRecords * fileContent.fileLength);
            this.FileContents.Add(fileContent);
        }

        /// <summary>
        /// Reads a chain of record arrays, each a 5-byte header (type, 2-byte record size, 2-byte
        /// count) followed by count×size bytes, until a Signature array ends it; otherwise only an
        /// exception stops the loop.
        /// </summary>
        private void read_RecordArray(string fileID, ref int ptr, int occurrence = 0)
        {
            ByteArray sectionBytes = new ByteArray(0);

            while (true)
            {
                var recordHeader = ByteArray.Subbyte(this.data, ptr, 5);
                var recordType = ((RecordType)ByteArray.ToUInt8(this.data, ptr));
                var recordSize = ByteArray.ToUInt16(this.data, ptr + 1);
                var noOfRecords = ByteArray.ToUInt16(this.data, ptr + 3);
                // For example, size 2 and count 10 give 20 content bytes and advance ptr by 25.
                var recordArrayLength = recordSize * noOfRecords;

                // Entries are named by the enum name of the type byte; a value the enum does not
                // define gives its number as the name.
                FileContent fileContent = new FileContent(fileID, recordType.ToString(), occurrence, noOfRecords, recordSize);
                fileContent.contents = ByteArray.Subbyte(this.data, ptr + 5, recordArrayLength);
                this.FileContents.Add(fileContent);

                ptr = ptr + (5 + recordArrayLength);
                
                // The signature array is stored before this check, so it is kept as an entry of
                // its own but left out of SectionData.
                if (recordType == RecordType.Signature) 
                {
                    fileContent = new FileContent(fileID, "SectionData", occurrence, 1, sectionBytes.Length);
                    fileContent.contents = sectionBytes.ToBytes();
                    this.FileContents.Add(fileContent);
                    return;
                }
                else if (!new RecordType[] { RecordType.MemberStateCertificate, RecordType.VuCertificate }.Contains(recordType)) 
                { 
                    // Every array other than the two certificate types goes into SectionData with
                    // its 5-byte header, in the order it appears in data.
                    sectionBytes.Append(recordHeader);
                    sectionBytes.Append(fileContent.contents);
                }
            }
        }
        #endregion

        #endregion
    }
}
