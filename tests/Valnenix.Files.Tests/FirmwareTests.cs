/*
 * Opens firmware images through a temporary file whose last write time is set to Day. It checks
 * the versions, language, comments and product mask read from the header, plus the checksum, the
 * upgrade and portable rules, and the header passed to a download device. One test uses Build's
 * Image; the other builds a type AA header inline, which keeps mask and checksum in the header
 * itself.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Valnenix.Files;
using Valnenix.System;
using Xunit;
using static Valnenix.Files.Tests.Build;

namespace Valnenix.Files.Tests
{
    public class FirmwareTests
    {
        /// <summary>
        /// The file is deleted as soon as the constructor returns, so the assertions rely on
        /// everything, including the last write time, being read during construction.
        /// </summary>
        private static TachographFile Open(byte[] image)
        {
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, image);
            File.SetLastWriteTimeUtc(path, Day);
            TachographFile file = new TachographFile(path);
            File.Delete(path);
            return file;
        }

        [Fact]
        public void FirmwareFileGivesVersionsChecksumProductMaskAndDeviceHeader()
        {
            TachographFile file = Open(Image);
            Firmware firmware = file.Firmware;
            Assert.Equal(Types.Firmware, file.Type);
            Assert.Equal(new[] { "1.23A", "2.05B", "English", "Release build", "DD7____" },
                new object[] { firmware.FirmwareVersion, firmware.LanguagesVersion, firmware.Language, firmware.Comments, firmware.ProductMask }.Select(v => v.ToString()));
            Assert.True(firmware.IsChecksumCorrect());
            Assert.Equal(new[] { true, false, false, true }, new[] { firmware.IsUpgradeAllowed("DD71234"), firmware.IsUpgradeAllowed("DD81234"), firmware.IsPortableAllowed("DD71234"), firmware.IsPortableAllowed("DD81234") });
            // Header date 0: the file's last write time, then the header from its type byte on
            Assert.Equal(C(T(0), Image.Subbyte(8, 56)), file.GetDeviceFileHeader());

            byte[] changed = Image;
            // One body byte changed after the checksum was computed makes IsChecksumCorrect false.
            changed[2500]++;
            Assert.False(new TachographFile(changed).Firmware.IsChecksumCorrect());
        }

        [Fact]
        public void SignedDownloadFirmwareKeepsItsMaskAndChecksumInTheHeader()
        {
            // The header is 64 bytes: four zero bytes, the date at 4, type AA at 8, a 24-byte
            // version from 9, 14 bytes of comments from 33, nine bytes from 47 that the checksum
            // text overwrites, and the 8-byte mask at 56; the 300-byte body starts at 64.
            byte[] image = C(Z(4), T(30), H("AA"), Ia5("V1.07C", 24), Ia5("Portable", 14), Z(9), Ia5("DD6_____", 8), Enumerable.Range(0, 300).Select(i => (byte)i).ToArray());
            Encoding.ASCII.GetBytes("DB7U353FD").CopyTo(image, 47); // checksum 33743 as Valnenix.digiDevice encodes it

            TachographFile file = Open(image);
            // The leading V is dropped from the version, and this layout has no languages version.
            Assert.Equal(new[] { "1.07C", "Portable", "DD6_____" }, new object[] { file.Firmware.FirmwareVersion, file.Firmware.Comments, file.Firmware.ProductMask }.Select(v => v.ToString()));
            Assert.Null(file.Firmware.LanguagesVersion);
            Assert.True(file.Firmware.IsChecksumCorrect());
            // The non-zero header date written at offset 4 is used as is at the start of the
            // device header.
            Assert.Equal(C(T(30), image.Subbyte(8, 56)), file.GetDeviceFileHeader());
        }
    }
}
