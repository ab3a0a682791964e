/*
 * Checks the signatures held in parsed card and vehicle-unit data. Each check first walks a
 * certificate chain, then verifies each signed data block with the key at the end of that chain.
 * First-generation data uses RSA certificates opened with EncryptedCertificate, and SHA-1 hashes
 * are compared inside the recovered block; its chain starts from a built-in root key.
 * Second-generation data uses Certificate_G2 and BouncyCastle ECDSA, and its chain starts from the
 * CA or member-state certificate found in the data. Card checks run both generations and merge the
 * outcomes, while vehicle-unit checks pick one generation from which member-state certificate is
 * present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Valnenix.System;

namespace Valnenix.Files {
    /// <summary>
    /// Holds only static verification routines; the one piece of shared state is the lazily built
    /// padding buffer.
    /// </summary>
    class VerifySignatures {
        #region Properties

        private static byte[] signaturePadding;
        /// <summary>
        /// Built on first use as 90 bytes of 0xFF, then shared by every call, which only read it.
        /// It is compared with bytes 1..90 of each recovered first-generation data signature.
        /// </summary>
        private static byte[] SignaturePadding {
            get {
                if (signaturePadding == null) {
                    signaturePadding = new byte[90];
                    for (int i = 0; i < 90; i++) {
                        signaturePadding[i] = 255;
                    }
                }
                return signaturePadding;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Maps the card type to the equipment byte expected at the end of the G2 card
        /// certificate's holder authorisation. It then runs the G1 check and then the G2 check, and
        /// merges both with VerifySignatureResult.Combine. Any type other than DriverCard or
        /// WorkshopCard throws ArgumentException before the try block, so that error reaches the
        /// caller instead of becoming a failed result.
        /// </summary>
        public static VerifySignatureResult VerifyCardSignatures(FileContents contents, Types types) {
            EquipmentType equipmentType;
            switch (types) {
                case Types.DriverCard:
                    equipmentType = EquipmentType.DriverCardSign;
                    break;
                case Types.WorkshopCard:
                    equipmentType = EquipmentType.WorkshopCardSign;
                    break;
                default:
                    throw new ArgumentException("Value incorrect.", "types");
            }

            // If the G1 check throws, the G2 check is never run; an exception from either becomes
            // one failed result wrapping it.
            try {
                VerifySignatureResult result_G1 = VerifyCardSignatures_G1(contents);
                VerifySignatureResult result_G2 = VerifyCardSignatures_G2(contents, equipmentType);
                return VerifySignatureResult.Combine(result_G1, result_G2);
            } catch (Exception exception) {
                return new VerifySignatureResult(new VerifySignatureException(Properties.Resources.VerifySignatureException, exception));
            }
        }

        /// <summary>
        /// Chooses the generation from which member-state certificate exists at occurrence 0. A
        /// "7601" entry, looked up by string name, leads to the G1 check; a "7621" or "7631" entry,
        /// looked up by RecordType, leads to the G2 check. The G1 test comes first, so data holding
        /// both kinds is checked as G1 only. With none of them present, a missing-certificate
        /// result is returned.
        /// </summary>
        public static VerifySignatureResult VerifyVehicleUnitSignatures(FileContents contents) {
            try {
                if (contents.Contains("7601", "MemberStateCertificate", 0)) {
                    return VerifyVehicleUnitSignatures_G1(contents);
                } else if (contents.Contains("7621", RecordType.MemberStateCertificate, 0)) {
                    return VerifyVehicleUnitSignatures_G2(contents);
                } else if (contents.Contains("7631", RecordType.MemberStateCertificate, 0)) {
                    return VerifyVehicleUnitSignatures_G2(contents);
                }
                return new VerifySignatureResult(new VerifySignatureException(String.Format(Properties.Resources.CertificateMissingException, "MemberStateCertificate")));
            } catch (Exception exception) {
                return new VerifySignatureResult(new VerifySignatureException(Properties.Resources.VerifySignatureException, exception));
            }
        }

        // Cardのチェック
        private static VerifySignatureResult VerifyCardSignatures_G1(FileContents contents) {
            // G1 data counts as signed when any entry at occurrence 0 has an ID other than "0002"
            // or "0005". Otherwise this part is reported as Unsigned and no certificate is
            // demanded.
            bool signed = false;
            foreach (FileContent fileContent in contents) {
                if (fileContent.fileID != "0002" && fileContent.fileID != "0005" && fileContent.fileOccurrence == 0) {
                    signed = true;
                    break;
                }
            }

            if (!signed) {
                // 未署名
                return new VerifySignatureResult(VerifyResult.Unsigned);
            }

            // Collects per-file outcomes; each certificate problem below returns a fresh result,
            // so nothing recorded here survives an early return.
            VerifySignatureResult result = new VerifySignatureResult();

            FileContent C108_0 = contents["C108", 0];
            if (C108_0 == null) {
                return new VerifySignatureResult(new VerifySignatureException(String.Format(Properties.Resources.CertificateMissingException, "CACertificate")));
            }

            // The CA certificate at C108 occurrence 0 is the first link and must be signed by a
            // built-in root key.
            EncryptedCertificate CA_EC = new EncryptedCertificate(C108_0.contents);
            // ECC root key
            Certificate EC_Root;
            // Bytes at offset 5 and 6 of the CA's authority reference choose between the two root
            // key resources. The chosen root is accepted only if its holder reference then equals
            // the full authority reference.
            if (CA_EC.certificationAuthorityReference.Subbyte(5, 2).SequenceEqual(new byte[] { 0x54, 0x4B })) {
                // ECC TK
                EC_Root = new Certificate(Properties.Resources.EC_PK_TK);
            }
            else {
                // ECC
                EC_Root = new Certificate(Properties.Resources.EC_PK);
            }

            if (!CA_EC.certificationAuthorityReference.SequenceEqual(EC_Root.holderReference)) {
                return new VerifySignatureResult(new VerifySignatureException(String.Format(Properties.Resources.CertificateAuthorityException, "CACertificate")));
            }

            // The root's RSA public-key operation recovers a block that must start with 0x6A and
            // end with 0xBC. The length test stops the index lookups from failing on an empty
            // output.
            byte[] caCertificatePlain = EC_Root.RSAPublicKey.Perform(CA_EC.signature);
            if (caCertificatePlain.Length == 0 || caCertificatePlain[0] != 0x6A || caCertificatePlain[caCertificatePlain.Length - 1] != 0xBC) {
                return new VerifySignatureResult(new VerifySignatureException(String.Format(Properties.Resources.CertificateSignatureException, "CACertificate")));
            }

            // Decrypt gets the 106 content bytes from offset 1 and the 20 hash bytes from offset
            // 107. In a 128-byte block, index 0 and 127 are the markers, 1..106 the content and
            // 107..126 the hash. CA_EC.Certificate is read only after this succeeds.
            if (!CA_EC.Decrypt(caCertificatePlain.Subbyte(1, 106), caCertificatePlain.Subbyte(107, 20))) {
                return new VerifySignatureResult(new VerifySignatureException(String.Format(Properties.Resources.CertificateContentsException, "CACertificate")));
            }

            FileContent C100_0 = contents["C100", 0];
            if (C100_0 == null) {
                return new VerifySignatureResult(new VerifySignatureException(String.Format(Properties.Resources.CertificateMissingException, "CardCertificate")));
            }

            // The card certificate at C100 must name the CA's holder reference as its authority.
            // It is then opened with the CA's recovered RSA key, the same way the CA certificate
            // was opened with the root key.
            EncryptedCertificate Card_EC = new EncryptedCertificate(C100_0.contents);
            if (!Card_EC.certificationAuthorityReference.SequenceEqual(CA_EC.Certificate.holderReference)) {
                return new VerifySignatureResult(new VerifySignatureException(String.Format(Properties.Resources.CertificateAuthorityException, "CardCertificate")));
            }

            byte[] cardCertificatePlain = CA_EC.Certificate.RSAPublicKey.Perform(Card_EC.signature);
            if (cardCertificatePlain.Length == 0 || cardCertificatePlain[0] != 0x6A || cardCertificatePlain[cardCertificatePlain.Length - 1] != 0xBC) {
                return new VerifySignatureResult(new VerifySignatureException(String.Format(Properties.Resources.CertificateSignatureException, "CardCertificate")));
            }

            if (!Card_EC.Decrypt(cardCertificatePlain.Subbyte(1, 106), cardCertificatePlain.Subbyte(107, 20))) {
                return new VerifySignatureResult(new VerifySignatureException(String.Format(Properties.Resources.CertificateContentsException, "CardCertificate")));
            }

            // A file is checked only when both its data at occurrence 0 and its signature at
            // occurrence 1 exist. A file with only one of them is skipped and recorded neither as
            // a success nor as a failure.
            string[] fileIDs = new string[] { "0501", "0520", "050E", "0509", "050A", "0521", "0502", "0503", "0504", "0505", "0506", "0507", "0508", "0522", "0523", "0524" };
            foreach (string fileID in fileIDs) {
                FileContent fcFileData = contents[fileID, 0];
                FileContent fcSignature = contents[fileID, 1];
                if (fcFileData != null && fcSignature != null) {
                    // 検証する
                    byte[] signature = Card_EC.Certificate.RSAPublicKey.Perform(fcSignature.contents);

                    byte[] fileHash;

                    // The SHA-1 digest of the raw file data is the value expected inside the
                    // recovered signature block.
                    using (SHA1CryptoServiceProvider sha1CryptoServiceProvider = new SHA1CryptoServiceProvider()) {
                        fileHash = sha1CryptoServiceProvider.ComputeHash(fcFileData.contents);
                    }

                    // A valid recovered signature is exactly 127 bytes long. Bytes 1..90 must
                    // equal the 0xFF padding, bytes 92..106 the fixed 15-byte prefix, and bytes
                    // 107..126 the hash; bytes 0 and 91 are not compared. A block of any other
                    // length fails even when the hash matches.
                    if (signature.Length == 0x7F && signature.Subbyte(107, 20).SequenceEqual(fileHash) && signature.Subbyte(92, 15).SequenceEqual(new byte[] { 0x30, 0x21, 0x30, 0x09, 0x06, 0x05, 0x2B, 0x0E, 0x03, 0x02, 0x1A, 0x05, 0x00, 0x04, 0x14 }) && signature.Subbyte(1, 90).SequenceEqual(SignaturePadding)) {
                        result.AddSuccess(fileID, 0);
                    }
                    else {
                        // Only the first failing file is named in the exception. Later failures
                        // are still listed through AddFailure, and a later success never resets
                        // Result from Failed.
                        if (result.Exception == null) {
                            result.Exception = new VerifySignatureException(Properties.Resources.VerifySignatureException, String.Format(Properties.Resources.VerifySignatureSectionException, fileID));
                        }
                        result.AddFailure(fileID, 0);
                        result.Result = VerifyResult.Failed;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Same flow as the G1 card check, but on occurrences 2 and 3 with ECDSA. The CA
        /// certificate at C108 occurrence 2 supplies the key that verifies the card signing
        /// certificate at C101 occurrence 2. The card certificate's key then verifies each data
        /// file.
        /// </summary>
        private static VerifySignatureResult VerifyCardSignatures_G2(FileContents contents, EquipmentType equipmentType) {
            bool signed = false;
            foreach (FileContent fileContent in contents) {
                // Signed second-generation data is detected at occurrence 2, with the same two IDs
                // excluded; otherwise this part is reported as Unsigned.
                if (fileContent.fileID != "0002" && fileContent.fileID != "0005" && fileContent.fileOccurrence == 2) {
                    signed = true;
                    break;
                }
            }

            if (!signed) {
                // 未署名
                return new VerifySignatureResult(VerifyResult.Unsigned);
            }

            VerifySignatureResult result = new VerifySignatureResult();

            FileContent C108_2 = contents["C108", 2];
            if (C108_2 == null) {
                return new VerifySignatureResult(new VerifySignatureException(String.Format(Properties.Resources.CertificateMissingException, "CACertificate")));
            }

            Certificate_G2 CA_Cert_G2 = new Certificate_G2(C108_2.contents);

            // The CA certificate's holder authorisation must equal this fixed 7-byte value
            // exactly. The card certificate below must share its first six bytes and end with the
            // equipment byte.
            if (!CA_Cert_G2.certificateHolderAuthorisation.SequenceEqual(new byte[] { 0xFF, 0x53, 0x4D, 0x52, 0x44, 0x54, 0x0E })) {
                return new VerifySignatureResult(new VerifySignatureException(String.Format(Properties.Resources.CertificateHolderAuthorisationException, RecordType.MemberStateCertificate.ToString())));
            }

            // 検証する
            var ecCA = ECNamedCurveTable.GetByOid(new DerObjectIdentifier(CA_Cert_G2.domainParameters));
            // The curve named by the certificate's domain-parameter OID, together with its encoded
            // public point, forms the CA's verification key. A malformed point makes DecodePoint
            // throw, and VerifyCardSignatures catches that.
            ECDomainParameters domainParameters_ecCA = new ECDomainParameters(ecCA.Curve, ecCA.G, ecCA.N, ecCA.H);
            ECPublicKeyParameters publicKeyParameters_ecCA = new ECPublicKeyParameters(domainParameters_ecCA.Curve.DecodePoint(CA_Cert_G2.publicPoint), domainParameters_ecCA);

            FileContent C101_2 = contents["C101", 2];
            if (C101_2 == null) {
                return new VerifySignatureResult(new VerifySignatureException(String.Format(Properties.Resources.CertificateMissingException, "CardSignCertificate")));
            }

            Certificate_G2 Card_Cert_G2 = new Certificate_G2(C101_2.contents);
            // Links the card certificate to the CA: its authority reference must equal the CA's
            // holder reference byte for byte.
            if (!Card_Cert_G2.certificateAuthorityReference.SequenceEqual(CA_Cert_G2.certificateHolderReference)) {
                return new VerifySignatureResult(new VerifySignatureException(String.Format(Properties.Resources.CertificateAuthorityReferenceException, RecordType.VuCertificate.ToString())));
            }

            // The caller's equipmentType, cast to byte, supplies the last byte. A driver card
            // certificate therefore passes only when DriverCard was requested, and a workshop card
            // certificate only when WorkshopCard was requested.
            if (!Card_Cert_G2.certificateHolderAuthorisation.SequenceEqual(new byte[] { 0xFF, 0x53, 0x4D, 0x52, 0x44, 0x54, (byte)equipmentType })) {
                return new VerifySignatureResult(new VerifySignatureException(String.Format(Properties.Resources.CertificateHolderAuthorisationException, RecordType.VuCertificate.ToString())));
            }

            // 検証
            BigInteger r = new BigInteger(1, Card_Cert_G2.certificateSignature.Take(Card_Cert_G2.certificateSignature.Length / 2).ToArray());
            // The raw signature holds r followed by s in equal halves, read as unsigned big-endian
            // integers. For 64 bytes, r is bytes 0..31 and s is bytes 32..63; with an odd length,
            // s gets the extra byte. BouncyCastle's ECDSA signers take a DER SEQUENCE of two
            // INTEGERs, hence the re-encoding.
            BigInteger s = new BigInteger(1, Card_Cert_G2.certificateSignature.Skip(Card_Cert_G2.certificateSignature.Length / 2).ToArray());
            byte[] certificatesSignature =
               new DerSequence(
                   new DerInteger(r),
                   new DerInteger(s)).GetDerEncoded();

            // The hash algorithm comes from the CA's curve OID, because the CA key verifies this
            // certificate. Only the certificate body is fed as the signed message.
            ISigner signer = SignerUtilities.GetSigner(ECDSAHelper.GetSignatureHashAlgorithm(CA_Cert_G2.domainParameters));
            signer.Init(false, publicKeyParameters_ecCA);
            signer.BlockUpdate(Card_Cert_G2.certificateBody, 0, Card_Cert_G2.certificateBody.Length);

            if (!signer.VerifySignature(certificatesSignature)) {
                return new VerifySignatureResult(new VerifySignatureException(String.Format(Properties.Resources.CertificateSignatureException, RecordType.VuCertificate.ToString())));
            }

            var ecCard = ECNamedCurveTable.GetByOid(new DerObjectIdentifier(Card_Cert_G2.domainParameters));
            ECDomainParameters domainParameters_ecCard = new ECDomainParameters(ecCard.Curve, ecCard.G, ecCard.N, ecCard.H);
            // The card certificate's own curve and point give the key that checks each data file.
            ECPublicKeyParameters publicKeyParameters_ecCard = new ECPublicKeyParameters(domainParameters_ecCard.Curve.DecodePoint(Card_Cert_G2.publicPoint), domainParameters_ecCard);

            // One signer, chosen by the card's curve, is reused for every file; Init runs again
            // before each file so every check starts with the card key.
            signer = SignerUtilities.GetSigner(ECDSAHelper.GetSignatureHashAlgorithm(Card_Cert_G2.domainParameters));

            // A longer list than G1's. Data sits at occurrence 2 and its signature at occurrence
            // 3; a file lacking either is skipped.
            string[] fileIDs = new string[] { "0501", "0520", "050E", "0509", "050A", "0521", "0502", "0503", "0504", "0505", "0506", "0507", "0508", "0522", "0523", "0524", "0525", "0526", "0527", "0528", "0529", "0530", "0531" };
            foreach (string fileID in fileIDs) {
                FileContent fcFileData = contents[fileID, 2];
                FileContent fcSignature = contents[fileID, 3];
                if (fcFileData != null && fcSignature != null) {
                    // 検証する
                    r = new BigInteger(1, fcSignature.contents.Take(fcSignature.contents.Length / 2).ToArray());
                    // Each file signature is split and DER-encoded the same way as the certificate
                    // signature above.
                    s = new BigInteger(1, fcSignature.contents.Skip(fcSignature.contents.Length / 2).ToArray());
                    certificatesSignature =
                       new DerSequence(
                           new DerInteger(r),
                           new DerInteger(s)).GetDerEncoded();

                    signer.Init(false, publicKeyParameters_ecCard);
                    signer.BlockUpdate(fcFileData.contents, 0, fcFileData.contents.Length);

                    if (signer.VerifySignature(certificatesSignature)) {
                        // Outcomes are recorded under occurrence 2, so they stay apart from the G1
                        // entries at occurrence 0 when the results are combined.
                        result.AddSuccess(fileID, 2);
                    }
                    else {
                        if (result.Exception == null) {
                            result.Exception = new VerifySignatureException(Properties.Resources.VerifySignatureException, String.Format(Properties.Resources.VerifySignatureSectionException, fileID));
                        }
                        result.AddFailure(fileID, 2);
                        result.Result = VerifyResult.Failed;
                    }
                }
            }

            return result;
        }

        // Vehicle Unitのチェック
        private static VerifySignatureResult VerifyVehicleUnitSignatures_G1(FileContents contents) {
            VerifySignatureResult result = new VerifySignatureResult();

            #region 認証局チェック
            FileContent memberStateCertificate_0 = contents["7601", "MemberStateCertificate", 0];
            if (memberStateCertificate_0 == null) {
                return new VerifySignatureResult(new VerifySignatureException(String.Format(Properties.Resources.CertificateMissingException, "MemberStateCertificate")));
            }

            EncryptedCertificate memberStateEC = new EncryptedCertificate(memberStateCertificate_0.contents);
            // ECC root key (EU or TK)
            Certificate EC_Root;
            // The root is chosen from bytes 5 and 6 of the authority reference, as in the card
            // check. The full reference must still match the chosen root's holder reference.
            if (memberStateEC.certificationAuthorityReference.Subbyte(5, 2).SequenceEqual(new byte[] { 0x54, 0x4B })) {
                // ECC TK
                EC_Root = new Certificate(Properties.Resources.EC_PK_TK);
            }
            else {
                // ECC
                EC_Root = new Certificate(Properties.Resources.EC_PK);
            }

            if (!memberStateEC.certificationAuthorityReference.SequenceEqual(EC_Root.holderReference)) {
                return new VerifySignatureResult(new VerifySignatureException(String.Format(Properties.Resources.CertificateAuthorityException, "MemberStateCertificate")));
            }

            byte[] memberStatePlain = EC_Root.RSAPublicKey.Perform(memberStateEC.signature);
            if (memberStatePlain.Length == 0 || memberStatePlain[0] != 0x6A || memberStatePlain[memberStatePlain.Length - 1] != 0xBC) {
                return new VerifySignatureResult(new VerifySignatureException(String.Format(Properties.Resources.CertificateSignatureException, "MemberStateCertificate")));
            }

            // memberStateEC.Certificate is read for the VU certificate only after this succeeds.
            if (!memberStateEC.Decrypt(memberStatePlain.Subbyte(1, 106), memberStatePlain.Subbyte(107, 20))) {
                return new VerifySignatureResult(new VerifySignatureException(String.Format(Properties.Resources.CertificateContentsException, "MemberStateCertificate")));
            }

            FileContent vuCertificate_0 = contents["7601", "VUCertificate", 0];
            if (vuCertificate_0 == null) {
                return new VerifySignatureResult(new VerifySignatureException(String.Format(Properties.Resources.CertificateMissingException, "VUCertificate")));
            }

            EncryptedCertificate vuCertificateEC = new EncryptedCertificate(vuCertificate_0.contents);
            // The VU certificate must name the member-state holder reference as its authority.
            if (!vuCertificateEC.certificationAuthorityReference.SequenceEqual(memberStateEC.Certificate.holderReference)) {
                return new VerifySignatureResult(new VerifySignatureException(String.Format(Properties.Resources.CertificateAuthorityException, "VUCertificate")));
            }

            byte[] vuCertificatePlain = memberStateEC.Certificate.RSAPublicKey.Perform(vuCertificateEC.signature);
            if (vuCertificatePlain.Length == 0 || vuCertificatePlain[0] != 0x6A || vuCertificatePlain[vuCertificatePlain.Length - 1] != 0xBC) {
                return new VerifySignatureResult(new VerifySignatureException(String.Format(Properties.Resources.CertificateSignatureException, "VUCertificate")));
            }

            if (!vuCertificateEC.Decrypt(vuCertificatePlain.Subbyte(1, 106), vuCertificatePlain.Subbyte(107, 20))) {
                return new VerifySignatureResult(new VerifySignatureException(String.Format(Properties.Resources.CertificateContentsException, "VUCertificate")));
            }

            #endregion

            #region TREPの署名検証
            // Each TREP entry contributes Occurrences sections. The ID is "76" followed by Index
            // as two uppercase hex digits, so Index 2 gives "7602" and Index 0x21 gives "7621".
            // Section data and signature are paired by the same occurrence i.
            foreach (KeyValuePair<int, TREP> keyValuePair in contents.TREPs) {
                for (int i = 0; i < keyValuePair.Value.Occurrences; i++) {
                    string fileId = String.Format("76{0:X2}", keyValuePair.Value.Index);
                    FileContent fcSectionData = contents[fileId, "SectionData", i];
                    FileContent fcSignature = contents[fileId, "Signature", i];
                    if (fcSectionData != null && fcSignature != null) {
                        //検証する
                        byte[] signature = vuCertificateEC.Certificate.RSAPublicKey.Perform(fcSignature.contents);

                        byte[] sectionHash;

                        using (SHA1CryptoServiceProvider sha1CryptoServiceProvider = new SHA1CryptoServiceProvider()) {
                            sectionHash = sha1CryptoServiceProvider.ComputeHash(fcSectionData.contents);
                        }

                        // The same 127-byte layout test as for card files, with the section's
                        // SHA-1 in bytes 107..126.
                        if (signature.Length == 0x7F && signature.Subbyte(107, 20).SequenceEqual(sectionHash) && signature.Subbyte(92, 15).SequenceEqual(new byte[] { 0x30, 0x21, 0x30, 0x09, 0x06, 0x05, 0x2B, 0x0E, 0x03, 0x02, 0x1A, 0x05, 0x00, 0x04, 0x14 }) && signature.Subbyte(1, 90).SequenceEqual(SignaturePadding)) {
                            result.AddSuccess(fileId, i);
                        } else {
                            if (result.Exception == null) {
                                result.Exception = new VerifySignatureException(Properties.Resources.VerifySignatureException, String.Format(Properties.Resources.VerifySignatureSectionException, fileId));
                            }
                            // Outcomes are recorded under the section's own occurrence i, not
                            // under 0.
                            result.AddFailure(fileId, i);
                            result.Result = VerifyResult.Failed;
                        }
                    }
                }
            }
            #endregion

            return result;
        }

        /// <summary>
        /// ECDSA counterpart of the G1 vehicle-unit check. The member-state and VU certificates are
        /// each looked up under "7631" first and "7621" second. Because the two lookups are
        /// separate, the two certificates can come from different IDs.
        /// </summary>
        private static VerifySignatureResult VerifyVehicleUnitSignatures_G2(FileContents contents) {
            VerifySignatureResult result = new VerifySignatureResult();

            #region 認証局チェック
            FileContent memberStateCertificate_0 = contents["7631", RecordType.MemberStateCertificate, 0];
            if (memberStateCertificate_0 == null) {
                memberStateCertificate_0 = contents["7621", RecordType.MemberStateCertificate, 0];
            }
            if (memberStateCertificate_0 == null) {
                return new VerifySignatureResult(new VerifySignatureException(String.Format(Properties.Resources.CertificateMissingException, RecordType.MemberStateCertificate.ToString())));
            }

            Certificate_G2 memberState_G2 = new Certificate_G2(memberStateCertificate_0.contents);

            // The member-state certificate must carry this fixed holder authorisation; the VU
            // certificate below is held to a different fixed value.
            if (!memberState_G2.certificateHolderAuthorisation.SequenceEqual(new byte[] { 0xFF, 0x53, 0x4D, 0x52, 0x44, 0x54, 0x0E })) {
                return new VerifySignatureResult(new VerifySignatureException(String.Format(Properties.Resources.CertificateHolderAuthorisationException, RecordType.MemberStateCertificate.ToString())));
            }

            // 検証する
            var ecMemberState = ECNamedCurveTable.GetByOid(new DerObjectIdentifier(memberState_G2.domainParameters));
            ECDomainParameters domainParameters_ecMemberState = new ECDomainParameters(ecMemberState.Curve, ecMemberState.G, ecMemberState.N, ecMemberState.H);
            ECPublicKeyParameters publicKeyParameters_memberState = new ECPublicKeyParameters(domainParameters_ecMemberState.Curve.DecodePoint(memberState_G2.publicPoint), domainParameters_ecMemberState);

            FileContent vuCertificate_0 = contents["7631", RecordType.VuCertificate, 0];
            if (vuCertificate_0 == null) {
                vuCertificate_0 = contents["7621", RecordType.VuCertificate, 0];
            }
            if (vuCertificate_0 == null) {
                return new VerifySignatureResult(new VerifySignatureException(String.Format(Properties.Resources.CertificateMissingException, RecordType.VuCertificate.ToString())));
            }

            Certificate_G2 vuCertificate_G2 = new Certificate_G2(vuCertificate_0.contents);
            // The VU certificate must name the member-state holder reference as its authority.
            if (!vuCertificate_G2.certificateAuthorityReference.SequenceEqual(memberState_G2.certificateHolderReference)) {
                return new VerifySignatureResult(new VerifySignatureException(String.Format(Properties.Resources.CertificateAuthorityReferenceException, RecordType.VuCertificate.ToString())));
            }

            if (!vuCertificate_G2.certificateHolderAuthorisation.SequenceEqual(new byte[] { 0xFF, 0x53, 0x4D, 0x52, 0x44, 0x54, 0x13 })) {
                return new VerifySignatureResult(new VerifySignatureException(String.Format(Properties.Resources.CertificateHolderAuthorisationException, RecordType.VuCertificate.ToString())));
            }

            // 検証
            BigInteger r = new BigInteger(1, vuCertificate_G2.certificateSignature.Take(vuCertificate_G2.certificateSignature.Length / 2).ToArray());
            // The r and s halves are taken and DER-encoded as in the card check.
            BigInteger s = new BigInteger(1, vuCertificate_G2.certificateSignature.Skip(vuCertificate_G2.certificateSignature.Length / 2).ToArray());
            byte[] certificatesSignature =
               new DerSequence(
                   new DerInteger(r),
                   new DerInteger(s)).GetDerEncoded();

            // The member-state curve selects the hash, because the member-state key verifies the
            // VU certificate body.
            ISigner signer = SignerUtilities.GetSigner(ECDSAHelper.GetSignatureHashAlgorithm(memberState_G2.domainParameters));
            signer.Init(false, publicKeyParameters_memberState);
            signer.BlockUpdate(vuCertificate_G2.certificateBody, 0, vuCertificate_G2.certificateBody.Length);

            if (!signer.VerifySignature(certificatesSignature)) {
                return new VerifySignatureResult(new VerifySignatureException(String.Format(Properties.Resources.CertificateSignatureException, RecordType.VuCertificate.ToString())));
            }

            var ecVU = ECNamedCurveTable.GetByOid(new DerObjectIdentifier(vuCertificate_G2.domainParameters));
            ECDomainParameters domainParameters_ecVU = new ECDomainParameters(ecVU.Curve, ecVU.G, ecVU.N, ecVU.H);
            ECPublicKeyParameters publicKeyParameters_VU = new ECPublicKeyParameters(domainParameters_ecVU.Curve.DecodePoint(vuCertificate_G2.publicPoint), domainParameters_ecVU);

            // The signer, chosen by the VU curve, is reused for every section.
            signer = SignerUtilities.GetSigner(ECDSAHelper.GetSignatureHashAlgorithm(vuCertificate_G2.domainParameters));
            #endregion

            #region TREPの署名検証
            foreach (KeyValuePair<int, TREP> keyValuePair in contents.TREPs) {
                for (int i = 0; i < keyValuePair.Value.Occurrences; i++) {
                    string fileId = String.Format("76{0:X2}", keyValuePair.Value.Index);
                    FileContent fcSectionData = contents[fileId, "SectionData", i];
                    // Section data is looked up by string name and the signature by
                    // RecordType.Signature, both at occurrence i.
                    FileContent fcSignature = contents[fileId, RecordType.Signature, i];
                    if (fcSectionData != null && fcSignature != null) {
                        //検証する
                        r = new BigInteger(1, fcSignature.contents.Take(fcSignature.contents.Length / 2).ToArray());
                        s = new BigInteger(1, fcSignature.contents.Skip(fcSignature.contents.Length / 2).ToArray());
                        certificatesSignature =
                           new DerSequence(
                               new DerInteger(r),
                               new DerInteger(s)).GetDerEncoded();

                        // Init runs before each section, so no bytes from an earlier section are
                        // mixed into this check.
                        signer.Init(false, publicKeyParameters_VU);
                        signer.BlockUpdate(fcSectionData.contents, 0, fcSectionData.contents.Length);

                        if (signer.VerifySignature(certificatesSignature)) {
                            result.AddSuccess(fileId, i);
                        }
                        else {
                            if (result.Exception == null) {
                                result.Exception = new VerifySignatureException(Properties.Resources.VerifySignatureException, String.Format(Properties.Resources.VerifySignatureSectionException, fileId));
                            }
                            result.AddFailure(fileId, i);
                            result.Result = VerifyResult.Failed;
                        }
                    }
                }
            }
            #endregion

            return result;
        }

        #endregion

        #region Constructors (1)

        /// <summary>
        /// Holds no instance state; all verification goes through the static methods.
        /// </summary>
        public VerifySignatures() { }

        #endregion Constructors (1)
    }
}
