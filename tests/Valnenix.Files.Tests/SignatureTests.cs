/*
 * Checks VerifySignatures on the sample files: G1 files under a test root and G2 files through
 * ECDSA chains. Bytes are then edited so that one section or one certificate fails. Changed flips
 * one letter of a known text, so only the section holding it fails, as SectionResults shows per
 * file ID and occurrence. Certificates are cut out or overwritten at offsets found with IndexOf,
 * which leads to the Error result and its message.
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
    public class SignatureTests
    {
        /// <summary>
        /// Tries each start offset in turn; First throws when the bytes never occur, so each
        /// pattern searched for must be present in the file.
        /// </summary>
        private static int IndexOf(byte[] file, byte[] part) => Enumerable.Range(0, file.Length - part.Length).First(i => file.Skip(i).Take(part.Length).SequenceEqual(part));

        /// <summary>The file with one byte of the given text changed.</summary>
        private static byte[] Changed(byte[] file, string text)
        {
            byte[] copy = (byte[])file.Clone();
            // XOR with 0x20 flips the case of an ASCII letter, e.g. 'M' (0x4D) becomes 'm' (0x6D).
            // Only the first occurrence changes, and the clone leaves the shared sample intact.
            copy[IndexOf(file, Encoding.ASCII.GetBytes(text))] ^= 0x20;
            return copy;
        }

        private static VerifySignatureResult Verify(byte[] file) => new TachographFile(file).VerifySignatures();

        [Fact]
        public void FirstGenerationCardAndVehicleUnitVerifyUnderTheTestRoot()
        {
            Assert.Equal(VerifyResult.Success, Verify(DriverG1).Result);
            Assert.True(Verify(DriverG1).SectionResults["0504", 0].success);
            Assert.Equal(VerifyResult.Success, Verify(VuG1).Result);

            // Changing the surname fails the identification section 0520 while the activity
            // section 0504 still verifies; the overall result is Failed, and the inner exception
            // carries the section message.
            VerifySignatureResult changed = Verify(Changed(DriverG1, "Mustermann"));
            Assert.Equal(VerifyResult.Failed, changed.Result);
            Assert.False(changed.SectionResults["0520", 0].success);
            Assert.True(changed.SectionResults["0504", 0].success);
            Assert.Equal("Unable to verify section signature.", changed.Exception.InnerException.Message);

            // A changed text in the VU data fails section 7605, while occurrence 1 of 7602 still
            // verifies.
            VerifySignatureResult vu = Verify(Changed(VuG1, "Continental"));
            Assert.Equal(VerifyResult.Failed, vu.Result);
            Assert.False(vu.SectionResults["7605", 0].success);
            Assert.True(vu.SectionResults["7602", 1].success);
        }

        [Fact]
        public void MissingOrForeignCertificatesGiveErrorWithTheirMessage()
        {
            // The match is the 5-byte header before the card certificate, whose length bytes 00C2
            // give 194, so skipping 5 + 194 bytes removes the whole block and verification ends in
            // Error.
            int card = IndexOf(DriverG1, H("C100 00 00C2"));
            VerifySignatureResult missing = Verify(DriverG1.Take(card).Concat(DriverG1.Skip(card + 5 + 194)).ToArray());
            Assert.Equal(VerifyResult.Error, missing.Result);
            Assert.Equal("Certificate missing.", missing.Exception.Message);

            // A CA certificate naming the European root (EC_PK) but not signed by it
            byte[] foreign = (byte[])DriverG1.Clone();
            // Eight bytes are written 186 bytes into the body of the CA certificate block found by
            // its header.
            H("FD45432000FFFF01").CopyTo(foreign, IndexOf(DriverG1, H("C108 00 00C2")) + 5 + 186);
            Assert.Equal("Certificate signature verify error.", Verify(foreign).Exception.Message);

            // For the G2 VU, the block with length 00CD (205 bytes) is cut out the same way,
            // header included.
            int msca = IndexOf(VuG2, H("04 00CD 0001"));
            VerifySignatureResult vu = Verify(VuG2.Take(msca).Concat(VuG2.Skip(msca + 5 + 0xCD)).ToArray());
            Assert.Equal(VerifyResult.Error, vu.Result);
            Assert.Equal("Certificate missing.", vu.Exception.Message);
        }

        [Fact]
        public void SecondGenerationEcdsaChainsVerifyAndChangedDataFails()
        {
            foreach (byte[] file in new[] { DriverG2, Workshop, VuG2, VuG2v2 })
            {
                Assert.Equal(VerifyResult.Success, Verify(file).Result);
            }

            VerifySignatureResult card = Verify(Changed(DriverG2, "Musterfrau"));
            Assert.Equal(VerifyResult.Failed, card.Result);
            Assert.False(card.SectionResults["0520", 2].success);

            VerifySignatureResult vu = Verify(Changed(VuG2v2, "Continental"));
            Assert.Equal(VerifyResult.Failed, vu.Result);
            Assert.False(vu.SectionResults["7635", 0].success);
            Assert.True(vu.SectionResults["7632", 1].success);

            // The card certificate signed by another key than the member state's
            byte[] forged = (byte[])DriverG2.Clone();
            // Cert2 builds the replacement, which is written over the body that follows the 5-byte
            // header starting at the C101 02 match.
            byte[] certificate = Cert2(MsChr, 0x11, EquipmentChr, EquipmentKey, EquipmentKey);
            certificate.CopyTo(forged, IndexOf(DriverG2, H("C101 02")) + 5);
            Assert.Equal("Certificate signature verify error.", Verify(forged).Exception.Message);
        }
    }
}
