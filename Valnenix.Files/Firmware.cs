/*
 * Wraps a firmware image held in memory and reads its product mask, stored checksum, comments,
 * language and version numbers from fixed offsets. Each member tells three layouts apart: a header
 * whose first four bytes read 000817FF in hex, a type byte of 0xAA at offset 8, or anything else.
 * The fields sit at different offsets in each layout, and some are encoded with the ObveRix
 * routines. Checksum and ProductMask decode lazily and cache their results, which
 * IsChecksumCorrect and the IsMatch family read.
 */
#pragma warning disable 1591

using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

using Valnenix.System;

namespace Valnenix.Files {
    public class Firmware {
        /// <summary>
        /// Only the path constructor sets this; the byte-array constructor leaves the default
        /// value, which GetDeviceFileHeader still uses when the header time is TimeReal.MinValue.
        /// </summary>
        private TimeReal fileLastWrite;
        private byte[] fileHeader;
        private byte[] languageHeader;
        private byte[] fileContents;

        private byte fileHeaderType;

        /// <summary>
        /// Zero means not yet decoded, so a stored value that decodes to 0 is decoded again on
        /// every read.
        /// </summary>
        private int checksum = 0;
        private string productMask = "";

        internal Firmware(string filename) {
            fileLastWrite = (TimeReal)File.GetLastWriteTime(filename);
            using (FileStream stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read)) {
                Int32 length = (Int32)stream.Length;
                BinaryReader reader = new BinaryReader(stream);
                byte[] binaryFile = reader.ReadBytes(length);
                reader.Close();

                // Reading offset 8 needs at least nine bytes; this byte selects the 0xAA layout in
                // every member below.
                fileHeaderType = binaryFile[8];

                fileHeader = ByteArray.Subbyte(binaryFile, 0, 64);
                // The second 16-byte header sits at 65536. Smaller files get sixteen 0xFF bytes,
                // whose byte 9 is never 'V', so LanguagesVersion returns null for them.
                if (binaryFile.Length > 65536) {
                    languageHeader = ByteArray.Subbyte(binaryFile, 65536, 16);
                } else {
                    languageHeader = new byte[] { 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255 };
                }
                fileContents = binaryFile;
            }
        }

        internal Firmware(Byte[] file) {
            fileHeaderType = file[8];

            fileHeader = ByteArray.Subbyte(file, 0, 64);
            if (file.Length > 65536) {
                languageHeader = ByteArray.Subbyte(file, 65536, 16);
            } else {
                languageHeader = new byte[] { 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255 };
            }

            fileContents = file;
        }

        public byte[] GetDeviceFileHeader() {
            if (ByteArray.ToHexString(fileHeader, 0, 4) == "000817FF") {
                throw new NotSupportedException();
            }

            // The 60-byte result is header bytes 4 to 63: the four-byte time at 0, then header
            // bytes 8 to 63 from position 4. The first four header bytes are dropped.
            ByteArray deviceFileHeader = new ByteArray(60);

            if (ByteArray.ToTimeReal(fileHeader, 4) == TimeReal.MinValue) {
                deviceFileHeader.SetRange(0, ByteArray.FromTimeReal(fileLastWrite));
            } else {
                deviceFileHeader.SetRange(0, ByteArray.Subbyte(fileHeader, 4, 4));
            }
            deviceFileHeader.SetRange(4, ByteArray.Subbyte(fileHeader, 8, 56));

            return deviceFileHeader.ToBytes();
        }

        public Int32 Checksum {
            get {
                if (checksum == 0) {
                    String value;
                    // The stored value is a 9-character Numeric code, taken from header 31–39 for
                    // 000817FF images, file bytes 47–55 for 0xAA images, and 1000–1008 otherwise.
                    if (ByteArray.ToHexString(fileHeader, 0, 4) == "000817FF") {
                        value = ByteArray.ToIA5String(fileHeader, 31, 9);
                    } else {
                        value = ByteArray.ToIA5String(fileContents, (fileHeaderType == 0xAA) ? 47 : 1000, 9);
                    }
                    checksum = ObveRix.Cryptography.Numeric.Decrypt(value);
                }
                return checksum;
            }
        }

        public Boolean IsChecksumCorrect() {
            // Every layout leaves the stored checksum bytes out of the sum. Header 31–39 and file
            // 47–55 lie outside the summed ranges, and the third layout skips 1000–1008
            // explicitly.
            int calculatedChecksum = 0;

            if (ByteArray.ToHexString(fileHeader, 0, 4) == "000817FF") {
                byte[] fileChecksumHeader = ByteArray.Subbyte(fileHeader, 23, 8);
                byte[] fileChecksumContent = ByteArray.Subbyte(fileContents, 516, fileContents.Length - 516);

                for (int i = 0; i < fileChecksumHeader.Length; i++) {
                    // Each of the eight mask bytes is mixed with its position; for example, i = 0
                    // and a byte of 0x41 add 0x55 ^ 0x41 = 0x14. These are the same bytes
                    // ProductMask reads for this layout.
                    calculatedChecksum += (i + 0x55) ^ fileChecksumHeader[i];
                    // Masking after every addition keeps a 16-bit running sum; for example, 0xFFF0
                    // + 0x20 becomes 0x0010.
                    calculatedChecksum &= 0xFFFF;
                }
                for (int i = 0; i < fileChecksumContent.Length; i++) {
                    calculatedChecksum += fileChecksumContent[i];
                    calculatedChecksum &= 0xFFFF;
                }

            } else {
                if (fileHeaderType == 0xAA) {
                    for (int i = 0; i < 8; i++) {
                        calculatedChecksum += (i + 0x55) ^ fileContents[i + 56];
                        calculatedChecksum &= 0xFFFF;
                    }
                    for (int i = 64; i < fileContents.Length; i++) {
                        calculatedChecksum += fileContents[i];
                        calculatedChecksum &= 0xFFFF;
                    }
                } else {
                    // This layout keeps the full sum, without the 16-bit mask.
                    for (int i = 0; i < fileContents.Length; i++) {
                        switch (i) {
                            case 1000:
                            case 1001:
                            case 1002:
                            case 1003:
                            case 1004:
                            case 1005:
                            case 1006:
                            case 1007:
                            case 1008:
                                break;
                            default:
                                calculatedChecksum += fileContents[i];
                                break;
                        }
                    }
                }
            }

            return calculatedChecksum == this.Checksum;
        }

        public Boolean IsMatch(String serialNumber) {
            // Format mask
            string mask = @"^";
            // Underscores are dropped wherever they appear and replaced by one run of digits at
            // the end, so the mask AB12____ gives ^AB12[0-9]{4}$ and A_B_ gives ^AB[0-9]{2}$.
            mask += ProductMask.Replace("_", "");
            if (ProductMask.Contains("_")) {
                mask += @"[0-9]";
                mask += "{" + Regex.Matches(ProductMask, @"_").Count + "}";
            }
            mask += @"$";

            // The anchors require the whole serial number to match; a null serial number makes
            // Regex.IsMatch throw ArgumentNullException.
            return Regex.IsMatch(serialNumber, mask);
        }

        public Boolean IsUpgradeAllowed(String serialNumber) {
            // Match product mask
            if (!this.IsMatch(serialNumber)) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true only for a non-empty serial number that does not match the mask, the
        /// reverse of IsUpgradeAllowed.
        /// </summary>
        public Boolean IsPortableAllowed(String serialNumber) {
            if (String.IsNullOrEmpty(serialNumber)) {
                return false;
            }
            // Not match product mask
            if (this.IsMatch(serialNumber)) {
                return false;
            }

            return true;
        }

        public String ProductMask {
            get {
                // The mask is decoded once and cached. String.Decrypt returns null when its check
                // fails; then nothing is cached, and the next read decrypts again.
                if (String.IsNullOrEmpty(productMask)) {
                    // The first two layouts store the mask as 8 plain characters, while the third
                    // stores a 65-character String code at file offset 928.
                    if (ByteArray.ToHexString(fileHeader, 0, 4) == "000817FF") {
                        productMask = ByteArray.ToIA5String(fileHeader, 23, 8);
                    } else if (fileHeaderType == 0xAA) {
                        productMask = ByteArray.ToIA5String(fileContents, 56, 8);
                    } else {
                        String value = ByteArray.ToIA5String(fileContents, 928, 65);
                        productMask = ObveRix.Cryptography.String.Decrypt(value);
                    }
                }
                return productMask;
            }
        }

        public String Comments {
            get {
                if (ByteArray.ToHexString(fileHeader, 0, 4) == "000817FF") {
                    return String.Empty;
                }
                // 0xAA images give 14 comment characters at header 33, and the others give 23; the
                // text is cut at the first NUL.
                if (fileHeaderType == 0xAA) {
                    return TrimFromNullChar(ByteArray.ToIA5String(fileHeader, 33, 14));
                }
                return TrimFromNullChar(ByteArray.ToIA5String(fileHeader, 33, 23));
            }
        }

        public String Language {
            get {
                if (ByteArray.ToHexString(fileHeader, 0, 4) == "000817FF") {
                    return "Multi-lingual";
                }
                return TrimFromNullChar(ByteArray.ToIA5String(fileHeader, 17, 16));
            }
        }

        public FirmwareVersion FirmwareVersion {
            get {
                // For 000817FF images, the version is built from two-digit numbers at header 13
                // and 16, the character at 22, and a three-digit number at 19. Convert throws
                // FormatException if these are not digits.
                if (ByteArray.ToHexString(fileHeader, 0, 4) == "000817FF") {
                    return new FirmwareVersion(
                        Convert.ToByte(ByteArray.ToIA5String(fileHeader, 13, 2)),
                        Convert.ToByte(ByteArray.ToIA5String(fileHeader, 16, 2)),
                        Convert.ToChar(fileHeader[22]),
                        Convert.ToUInt16(ByteArray.ToIA5String(fileHeader, 19, 3))
                    );
                } else {
                    // Other images carry a version only when header byte 9 is 'V': one digit at
                    // 10, two digits at 12 and a character at 14. Otherwise null is returned.
                    if (fileHeader[9] == Convert.ToByte('V')) {
                        return new FirmwareVersion(
                            Convert.ToByte(ByteArray.ToIA5String(fileHeader, 10, 1)),
                            Convert.ToByte(ByteArray.ToIA5String(fileHeader, 12, 2)),
                            Convert.ToChar(fileHeader[14])
                        );
                    }
                }
                return null;
            }
        }

        public FirmwareVersion LanguagesVersion {
            get {
                // Uses the same layout as FirmwareVersion, read from the second header at 65536.
                if (languageHeader[9] == Convert.ToByte('V')) {
                    return new FirmwareVersion(
                        Convert.ToByte(ByteArray.ToIA5String(languageHeader, 10, 1)),
                        Convert.ToByte(ByteArray.ToIA5String(languageHeader, 12, 2)),
                        Convert.ToChar(languageHeader[14])
                    );
                }
                return null;
            }
        }

        private String TrimFromNullChar(String value) {
            // Returns the text before the first NUL, or the whole string if there is none.
            if (value.IndexOf('\0') == -1) {
                return value;
            }
            return value.Substring(0, value.IndexOf('\0'));
        }
    }
}
