/*
 * Assembles byte images of tachograph card files, vehicle-unit download files and a firmware image
 * by concatenating hex, zero, padded-text and timestamp pieces. It signs them with RSA and SHA-1
 * for G1 or with ECDSA on brainpoolP256r1 for G2. The RSA keys are built once: the root from two
 * fixed primes, and the others from a seeded SHA256PRNG, so they come out the same on every run.
 * The EC keys are fixed scalars. Card writes each EF as a record and, when asked, follows it with
 * a signature record, then appends the certificate chain. VU files are sequences of TREP blocks,
 * each signed over its data. Each file property rebuilds its bytes on every read and passes them
 * through Keep.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities;
using Valnenix.Files;
using Valnenix.System;
using BigInteger = Org.BouncyCastle.Math.BigInteger;

namespace Valnenix.Files.Tests
{
    /// <summary>
    /// Builds the tachograph files the tests (and the example, see README) read: cards, vehicle units,
    /// a firmware image, signed under test keys. With FILES_SAMPLES set to a folder, each built file
    /// is also written there.
    /// </summary>
    internal static class Build
    {
        // The private key of the EC_PK_TK root that Valnenix.Files ships (Properties/Resources.resx):
        // a key made for this project, kept only here with the test data.
        private const string RootP = "d414fb90fc3dd6cf1a0985a0c25e97d7626a1426474a61a480f37ba761c1503694d9f9d3b440ace2a1359bd22a7da3898088fb05b5eaa22a028b55929ff88061";
        /// <summary>
        /// RootP and RootQ are the two primes whose product becomes the root modulus in RootKey.
        /// </summary>
        private const string RootQ = "c850cc9fc9a56a4bb48d7d47ad921e7fdc5054641352595409bdd284676779ef6f885aa323a9b67a0e4d065d44e6b5e5ca98d109ef625e0b3e52e5b14d2481a5";

        /// <summary>
        /// Every timestamp built by T is an offset in minutes from this UTC instant.
        /// </summary>
        public static readonly DateTime Day = new DateTime(2024, 5, 6, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Spaces are stripped so hex can be grouped by field; "0001 007B" gives four bytes.
        /// </summary>
        public static byte[] H(string hex) => ByteArray.FromHexString(hex.Replace(" ", ""));
        public static byte[] Z(int n) => new byte[n];
        /// <summary>
        /// T(-1440) is one day before Day, and T(60 * 24 * 3650) is 3650 days after it.
        /// </summary>
        public static byte[] T(int minutes) => ByteArray.FromTimeReal((TimeReal)Day.AddMinutes(minutes));
        public static byte[] C(params byte[][] parts) => ByteArray.Concat(parts);
        /// <summary>
        /// Array.Resize cuts a longer array and zero-fills a shorter one, so the result is always
        /// exactly length bytes.
        /// </summary>
        public static byte[] Pad(byte[] data, int length) { Array.Resize(ref data, length); return data; }
        /// <summary>
        /// ASCII text in a fixed-size field: zero-padded when short, cut when long.
        /// </summary>
        public static byte[] Ia5(string text, int length) => Pad(Encoding.ASCII.GetBytes(text), length);
        /// <summary>
        /// A leading byte 1 is followed by the text padded with spaces to length - 1, so
        /// Name("KBA") is 1 + 35 = 36 bytes. Text longer than length - 1 is not cut, so the result
        /// grows past length.
        /// </summary>
        public static byte[] Name(string text, int length = 36) => C(new byte[] { 1 }, Encoding.ASCII.GetBytes(text.PadRight(length - 1)));
        /// <summary>
        /// Writes one byte when size is 1 and a two-byte value for any other size.
        /// </summary>
        public static byte[] N(int count, int size) => size == 1 ? new[] { (byte)count } : ByteArray.FromUInt16((ushort)count);

        /// <summary>Records of a card file: FID, type (0/1 G1 data/signature, 2/3 G2), length, data.</summary>
        public static byte[] Rec(string fid, int type, byte[] data) => C(H(fid), new[] { (byte)type }, ByteArray.FromUInt16((ushort)data.Length), data);

        /// <summary>A record array of a G2 VU file: type, size, count, records.</summary>
        public static byte[] Arr(int type, int size, params byte[][] records) => C(new[] { (byte)type }, ByteArray.FromUInt16((ushort)size), ByteArray.FromUInt16((ushort)records.Length), C(records));

        // ---- G1: RSA, certificates with message recovery, PKCS#1 v1.5 SHA-1 signatures ----

        public class Rsa { public BigInteger N, D; public byte[] Chr; }

        /// <summary>
        /// These are initialised once per process in declaration order. Cert1(Root, Msca) and
        /// Cert1(Msca, Equipment) chain the three keys together.
        /// </summary>
        public static readonly Rsa Root = RootKey();
        /// <summary>
        /// The second argument seeds the key generator, so each seed yields the same key pair on
        /// every run.
        /// </summary>
        public static readonly Rsa Msca = NewRsa("FD45432001544B01", 1);
        public static readonly Rsa Equipment = NewRsa("0D00000012345601", 2);

        private static Rsa RootKey()
        {
            // The public exponent 65537 is shared by all RSA keys here; d is its inverse modulo (p
            // - 1)(q - 1).
            BigInteger p = new BigInteger(RootP, 16), q = new BigInteger(RootQ, 16), e = BigInteger.ValueOf(65537);
            return new Rsa { N = p.Multiply(q), D = e.ModInverse(p.Subtract(BigInteger.One).Multiply(q.Subtract(BigInteger.One))), Chr = H("FD45432000544B01") };
        }

        private static Rsa NewRsa(string chr, int seed)
        {
            RsaKeyPairGenerator generator = new RsaKeyPairGenerator();
            // This makes a 1024-bit modulus, which matches the 128-byte blocks that Pow and Cert1
            // produce; 40 is the prime-test certainty.
            generator.Init(new RsaKeyGenerationParameters(BigInteger.ValueOf(65537), Seeded(seed), 1024, 40));
            // Only the private half is kept: Exponent there is the private exponent. The public
            // exponent is always 65537 and is written by Cert1 as 0000000000010001.
            RsaKeyParameters key = (RsaKeyParameters)generator.GenerateKeyPair().Private;
            return new Rsa { N = key.Modulus, D = key.Exponent, Chr = H(chr) };
        }

        private static SecureRandom Seeded(int seed)
        {
            // With auto-seeding off, the generator's output depends only on the seed set next.
            SecureRandom random = SecureRandom.GetInstance("SHA256PRNG", false);
            random.SetSeed(seed);
            return random;
        }

        /// <summary>
        /// This is raw RSA. The block is read as an unsigned integer, raised to D modulo N, and
        /// written as exactly 128 bytes with leading zeros kept.
        /// </summary>
        private static byte[] Pow(byte[] block, Rsa key) => BigIntegers.AsUnsignedByteArray(128, new BigInteger(1, block).ModPow(key.D, key.N));

        private static byte[] Sha1(byte[] data) { using (SHA1 sha = SHA1.Create()) return sha.ComputeHash(data); }

        /// <summary>A 194-byte certificate: signature ‖ Cn' ‖ CAR, the signature recovering 6A ‖ Cr' ‖ SHA-1(C) ‖ BC.</summary>
        public static byte[] Cert1(Rsa issuer, Rsa holder)
        {
            // The body is 164 bytes: byte 1, CAR (8), seven zeros, a 4-byte time, CHR (8), the
            // 128-byte modulus and an 8-byte exponent.
            byte[] body = C(new byte[] { 1 }, issuer.Chr, Z(7), T(0), holder.Chr, BigIntegers.AsUnsignedByteArray(128, holder.N), H("0000000000010001"));
            // The signed block is 6A + 106 body bytes + 20-byte SHA-1 + BC = 128 bytes. The
            // remaining 58 body bytes and the 8-byte CAR follow in clear, giving 128 + 58 + 8 =
            // 194.
            return C(Pow(C(H("6A"), body.Subbyte(0, 106), Sha1(body), H("BC")), issuer), body.Subbyte(106, 58), issuer.Chr);
        }

        /// <summary>
        /// This is a PKCS#1 v1.5 block: 00 01, 90 bytes of FF, 00 with the SHA-1 DigestInfo prefix
        /// (16 bytes) and the 20-byte hash. That totals 2 + 90 + 16 + 20 = 128, one modulus length.
        /// </summary>
        public static byte[] Sign1(byte[] data, Rsa key) =>
            Pow(C(H("0001"), Enumerable.Repeat((byte)0xFF, 90).ToArray(), H("003021300906052B0E03021A05000414"), Sha1(data)), key);

        // ---- G2: ECDSA on brainpoolP256r1, raw r ‖ s signatures ----

        private static readonly X9ECParameters Curve = ECNamedCurveTable.GetByName("brainpoolP256r1");
        private static readonly ECDomainParameters Domain = new ECDomainParameters(Curve.Curve, Curve.G, Curve.N, Curve.H);
        /// <summary>
        /// These are private scalars; Cert2 derives each public point as G times the scalar.
        /// </summary>
        public static readonly BigInteger MsKey = BigInteger.ValueOf(7771), EquipmentKey = BigInteger.ValueOf(424242);

        public static byte[] Sign2(byte[] data, BigInteger key)
        {
            // HMacDsaKCalculator derives the nonce from key and hash, so the same data always
            // signs to the same bytes and every built file repeats byte for byte.
            ECDsaSigner signer = new ECDsaSigner(new HMacDsaKCalculator(new Sha256Digest()));
            signer.Init(true, new ECPrivateKeyParameters(key, Domain));
            Sha256Digest digest = new Sha256Digest();
            byte[] hash = new byte[32];
            digest.BlockUpdate(data, 0, data.Length);
            // The signer is given the SHA-256 digest, not the data itself.
            digest.DoFinal(hash, 0);
            BigInteger[] rs = signer.GenerateSignature(hash);
            // r and s are each left-padded to 32 bytes, giving the 64-byte signature that Trep2
            // stores as Arr(8, 64, …).
            return C(BigIntegers.AsUnsignedByteArray(32, rs[0]), BigIntegers.AsUnsignedByteArray(32, rs[1]));
        }

        private static byte[] Tlv(string tag, params byte[][] parts)
        {
            byte[] content = C(parts);
            // The length is encoded as one byte under 128, as 81 plus one byte up to 255,
            // otherwise as 82 plus two bytes; for example, 200 content bytes get 81 C8.
            byte[] length = content.Length < 128 ? new[] { (byte)content.Length } : content.Length < 256 ? new byte[] { 0x81, (byte)content.Length } : C(H("82"), ByteArray.FromUInt16((ushort)content.Length));
            return C(H(tag), length, content);
        }

        /// <summary>A G2 certificate (7F21) for the key's point, signed by signerKey over its 7F4E body.</summary>
        public static byte[] Cert2(string car, int cha, string chr, BigInteger key, BigInteger signerKey)
        {
            // cha becomes the last byte of the 5F4C element. The point is written uncompressed by
            // GetEncoded(false). The two times are T(0) and T(0) plus 3650 days.
            byte[] body = Tlv("7F4E", Tlv("5F29", H("00")), Tlv("42", H(car)), Tlv("5F4C", H("FF534D524454"), new[] { (byte)cha }),
                Tlv("7F49", Tlv("06", H("2B2403030208010107")), Tlv("86", Domain.G.Multiply(key).Normalize().GetEncoded(false))),
                Tlv("5F20", H(chr)), Tlv("5F25", T(0)), Tlv("5F24", T(60 * 24 * 3650)));
            // The signature covers the whole 7F4E element, including its tag and length, and is
            // appended as 5F37 inside 7F21.
            return Tlv("7F21", body, Tlv("5F37", Sign2(body, signerKey)));
        }

        public const string MsChr = "FD45432001544B02", EquipmentChr = "0D00000012345602";
        /// <summary>
        /// This certificate is self-signed, because key and signerKey are both MsKey. Its CAR
        /// equals the G1 root's Chr, and it is rebuilt on every read.
        /// </summary>
        public static byte[] MsCert2 => Cert2("FD45432000544B01", 0x0E, MsChr, MsKey, MsKey);

        // ---- Card files ----

        private static readonly string[] Signed = { "0501", "0520", "050E", "0509", "050A", "0521", "0502", "0503", "0504", "0505", "0506", "0507", "0508", "0522", "0523", "0524", "0525", "0526", "0527", "0528", "0529", "0530", "0531" };

        /// <summary>A card file of the given EFs (fid, type, data); sign1/sign2 add the certificates and the signature of each data EF.</summary>
        public static byte[] Card(bool sign1, int sign2Cha, params object[] efs)
        {
            List<byte[]> records = new List<byte[]>();
            // efs is read as triples of fid string, int type and data bytes; a wrong type or a
            // count that is not a multiple of 3 throws.
            for (int i = 0; i < efs.Length; i += 3)
            {
                string fid = (string)efs[i];
                int type = (int)efs[i + 1];
                byte[] data = (byte[])efs[i + 2];
                records.Add(Rec(fid, type, data));
                // A G1 signature record (type 1) follows only a type-0 EF listed in Signed, so
                // 0002 and 0005 never get one.
                if (sign1 && type == 0 && Signed.Contains(fid)) records.Add(Rec(fid, 1, Sign1(data, Equipment)));
                // Likewise, a type-2 EF listed in Signed gets a type-3 record signed with
                // EquipmentKey whenever sign2Cha is not zero.
                if (sign2Cha != 0 && type == 2 && Signed.Contains(fid)) records.Add(Rec(fid, 3, Sign2(data, EquipmentKey)));
            }
            // The certificates come after all EFs: C100 holds Equipment certified by Msca, and
            // C108 holds Msca certified by the root.
            if (sign1) records.Add(C(Rec("C100", 0, Cert1(Msca, Equipment)), Rec("C108", 0, Cert1(Root, Msca))));
            // sign2Cha becomes the role byte of the card's G2 certificate, and C108 under type 2
            // carries MsCert2.
            if (sign2Cha != 0) records.Add(C(Rec("C101", 2, Cert2(MsChr, sign2Cha, EquipmentChr, EquipmentKey, MsKey)), Rec("C108", 2, MsCert2)));
            return C(records.ToArray());
        }

        /// <summary>
        /// The two validity times are one day before Day, and the expiry is 1800 days after it.
        /// </summary>
        private static byte[] Identification(string cardNumber, params byte[][] names) =>
            C(new byte[] { 0x0D }, Ia5(cardNumber, 16), Name("KBA"), T(-1440), T(-1440), T(60 * 24 * 1800), C(names));

        // Activity: day at Day, 2 changes (drive from 01:00, rest from 09:30), 123 km
        private static readonly byte[] Activity = C(H("0000 0000"), H("0000 0010"), T(0), H("0001 007B 183C 023A"));
        /// <summary>
        /// The event begins at T(60) and ends at T(90), followed by byte 0D and a 14-byte name.
        /// </summary>
        private static byte[] Event(int type) => C(new[] { (byte)type }, T(60), T(90), H("0D"), Name("B-XY 123", 14));

        /// <summary>
        /// This card is signed with G1 only, so it ends with the C100/C108 type-0 chain.
        /// </summary>
        public static byte[] DriverG1 => Keep("driver_g1.ddd", Card(true, 0,
            "0002", 0, Z(25), "0005", 0, Z(8),
            "0501", 0, H("01 0000 0C 18 0040 0054 70"),
            "0520", 0, Identification("DF00000012345600", Name("Mustermann"), Name("Max"), H("19800102"), Ia5("de", 2)),
            "050E", 0, T(600),
            "0521", 0, C(Name("KBA"), H("0D"), Ia5("B072RRE2I55", 16)),
            "0502", 0, C(Event(0x05), Z(24)), "0503", 0, C(Event(0x31), Z(24)),
            "0504", 0, Activity,
            "0505", 0, C(H("0000"), H("000064 0000E3"), T(50), T(570), H("0D"), Name("B-XY 123", 14), H("0001"), Z(31)),
            "0506", 0, C(H("00"), T(50), H("00 0D 00 000064"), Z(10)),
            "0507", 0, C(T(50), H("0D"), Name("B-XY 123", 14)),
            "0508", 0, Z(46),
            "0522", 0, C(T(100), H("03"), Z(5))));

        /// <summary>
        /// sign1 is false, so only G2 signature records and the role-0x11 G2 chain are added.
        /// </summary>
        public static byte[] DriverG2 => Keep("driver_g2.ddd", Card(false, 0x11,
            "0002", 0, Z(25), "0005", 0, Z(8),
            "0501", 2, H("01 0100 0C 18 0040 0054 0070 00C8 0038 00C8"),
            "0520", 2, Identification("DF00000012345611", Name("Musterfrau"), Name("Erika"), H("19810203"), Ia5("de", 2)),
            "050E", 2, T(600),
            "0521", 2, C(Name("KBA"), H("0D"), Ia5("B072RRE2I56", 16)),
            "0502", 2, Event(0x05), "0503", 2, Event(0x31), "0504", 2, Activity,
            "0505", 2, C(H("0000"), H("000064 0000E3"), T(50), T(570), H("0D"), Name("B-XY 123", 14), H("0001"), Ia5("WDB9634031L123456", 17)),
            "0506", 2, C(H("0000"), T(50), H("00 0D 00 000064"), T(50), H("05"), Z(6)),
            "0507", 2, C(T(50), H("0D"), Name("B-XY 123", 14)), "0508", 2, Z(46),
            "0522", 2, C(H("0000"), T(100), H("03")),
            "0523", 2, C(H("0000"), T(50), H("1234"), Ia5("0101", 4)),
            "0524", 2, C(H("0000"), T(200), T(200), H("05"), Z(6), H("000070")),
            "0525", 2, H("0008 0001 0001 0001 0000"),
            "0526", 2, C(H("0000"), T(50), H("01")),
            "0527", 2, C(H("0000"), T(200), H("01")),
            "0528", 2, C(H("0000"), H("0D 11"), T(300), H("05"), Z(6), H("01 0000A0")),
            "0529", 2, C(H("0000"), T(400), H("01"), T(400), H("05"), Z(6), H("01"), H("0000B0")),
            "0530", 2, C(H("0000"), T(20), H("01"))));

        /// <summary>
        /// This is 89 bytes: 1 + 17 + 1 + 14 + 6 + 15 + 1 + 6 + 4 + 4 + 20.
        /// </summary>
        private static byte[] Calibration1 => C(H("03"), Ia5("WDB9634031L123456", 17), H("0D"), Name("B-XY 123", 14), H("1F40 1F40 0C80"), Ia5("315/70R22.5", 15), H("5A"), H("000010 000020"), T(0), T(60), Z(20));

        /// <summary>
        /// Subbyte(1, 68) keeps bytes 1 to 68 of Calibration1, dropping its leading 03 and its
        /// trailing 20 zero bytes.
        /// </summary>
        private static byte[] VuCalibration => C(H("03"), Name("Werkstatt Nord"), Name("Hafenstr. 1"), H("02 0D"), Ia5("DW00000000123400", 16), T(0), Calibration1.Subbyte(1, 68));

        /// <summary>
        /// This card carries both generations: 0501 and 0520 appear once as type 0 and once as type
        /// 2. Both chains are appended, with role 0x12 for G2.
        /// </summary>
        public static byte[] Workshop => Keep("workshop.ddd", Card(true, 0x12,
            "0002", 0, Z(25), "0005", 0, Z(8),
            "0501", 0, H("02 0000 03 06 0040 0004 06 0F"),
            "0520", 0, Identification("DW00000000123400", Name("Werkstatt Nord"), Name("Hafenstr. 1"), Name("Schrauber"), Name("Sam"), Ia5("de", 2)),
            "0509", 0, H("0001"),
            "050A", 0, C(H("0001 00"), Pad(Calibration1, 105)),
            "0504", 0, Activity,
            "0501", 2, H("02 0100 03 06 0040 0004 0006 000F 0004 0004 0004"),
            "0520", 2, Identification("DW00000000123411", Name("Werkstatt Nord"), Name("Hafenstr. 1"), Name("Schrauber"), Name("Sam"), Ia5("de", 2)),
            "050A", 2, C(H("0001 0000"), Pad(Calibration1, 178)),
            "0531", 2, C(H("0000"), T(0), Ia5("WDB9634031L123456", 17), H("01 0D"), T(0))));

        /// <summary>
        /// Both signing flags are off, so this card has no signature records and no certificates.
        /// </summary>
        public static byte[] ControlG1 => Keep("control_g1.ddd", Card(false, 0,
            "0002", 0, Z(25), "0005", 0, Z(8),
            "0501", 0, H("03 0000 0001"),
            "0520", 0, Identification("DC00000000777000", Name("BAG"), Name("Werderscher Markt 1"), Name("Kontrolle"), Name("Karl"), Ia5("de", 2)),
            "050C", 0, C(H("0000"), H("01"), T(30), H("01 0D"), Ia5("DF00000012345600", 16), H("0D"), Name("B-XY 123", 14), T(-1440), T(0), Z(46))));

        /// <summary>
        /// The EFs are type 2, but sign2Cha is 0, so nothing here is signed.
        /// </summary>
        public static byte[] CompanyG2 => Keep("company_g2.ddd", Card(false, 0,
            "0002", 0, Z(25), "0005", 0, Z(8),
            "0501", 2, H("04 0100 0001"),
            "0520", 2, Identification("DK00000000555000", Name("Spedition Muster GmbH"), Name("Ring 2, Berlin"), Ia5("de", 2)),
            "050D", 2, C(H("0000"), H("01"), T(30), H("01 0D"), Ia5("DF00000012345600", 16), H("0D"), Name("B-XY 123", 14), T(-1440), T(0))));

        /// <summary>
        /// Only 0002 precedes the data EFs, and 0520 here has its own layout, starting with a time
        /// instead of Identification.
        /// </summary>
        public static byte[] Key => Keep("driver_key.ddd", Card(false, 0,
            "0002", 0, Z(25),
            "0501", 0, H("AA 0100 0040"),
            "0520", 0, C(T(0), Name("Mustermann"), Name("Max"), Ia5("ACME-42", 16)),
            "0521", 0, C(Name("KBA"), H("0D"), Ia5("B072RRE2I55", 16)),
            "0504", 0, Activity));

        // ---- Vehicle-unit files ----

        private static readonly byte[] VehicleId = C(Ia5("WDB9634031L123456", 17), H("0D"), Name("B-XY 123", 14));

        /// <summary>A G1 TREP: 76 tag ‖ certificates ‖ data ‖ signature over data.</summary>
        private static byte[] Trep1(int tag, byte[] certificates, byte[] data) => C(new byte[] { 0x76, (byte)tag }, certificates, data, Sign1(data, Equipment));

        /// <summary>A G2 TREP: 76 tag ‖ arrays ‖ signature array over the arrays that are not certificates.</summary>
        private static byte[] Trep2(int tag, byte[] certificates, params byte[][] arrays) => C(new byte[] { 0x76, (byte)tag }, certificates, C(arrays), Arr(8, 64, Sign2(C(arrays), EquipmentKey)));

        /// <summary>
        /// Days are 1440 minutes apart, so Day1(1) starts one day after Day1(0). The TREP carries
        /// no certificates.
        /// </summary>
        private static byte[] Day1(int day) => Trep1(0x02, new byte[0], C(T(day * 1440), H("000064"),
            N(1, 2), C(Z(18), H("0D"), Name("B-XY 123", 14), Z(96)), N(2, 2), H("183C 023A"), N(1, 1), Z(28), N(1, 2), C(T(day * 1440 + 100), H("01"))));

        /// <summary>
        /// Only the overview TREP 01 carries certificates, the root→Msca one first. Every TREP's
        /// data is signed with Equipment.
        /// </summary>
        public static byte[] VuG1 => Keep("vu_g1.ddd", C(
            Trep1(0x01, C(Cert1(Root, Msca), Cert1(Msca, Equipment)), C(VehicleId, T(600), T(-1440), T(600), H("00"), Z(58), N(1, 1), Z(98), N(1, 1), Z(31))),
            Day1(0), Day1(1),
            Trep1(0x03, new byte[0], C(N(1, 1), C(H("31"), Z(81)), N(1, 1), C(H("05"), Z(82)), Z(9), N(1, 1), C(H("07"), Z(30)), N(1, 1), Z(98))),
            Trep1(0x04, new byte[0], C(N(1, 2), C(T(60), Z(60)))),
            Trep1(0x05, new byte[0], C(Pad(Ia5("Continental", 36), 116), Z(20), N(1, 1), Pad(VuCalibration, 167)))));

        /// <summary>
        /// The certificate arrays (types 4 and 0x0F) precede the data arrays and are left out of
        /// the signature. MsCert2 is read twice here, which gives identical bytes because signing
        /// is deterministic.
        /// </summary>
        private static byte[] Overview2(int tag, byte[] registration) => Trep2(tag, C(Arr(4, MsCert2.Length, MsCert2), VuCert2()),
            Arr(0x0A, 17, Ia5("WDB9634031L123456", 17)), registration, Arr(3, 4, T(600)), Arr(0x13, 8, C(T(-1440), T(600))), Arr(2, 1, H("00")),
            Arr(0x14, 59, Z(59)), Arr(0x10, 99, Z(99)), Arr(0x11, 32, Z(32)));

        /// <summary>
        /// The VU certificate uses role byte 0x13 and is wrapped as array type 0x0F.
        /// </summary>
        private static byte[] VuCert2() { byte[] cert = Cert2(MsChr, 0x13, EquipmentChr, EquipmentKey, MsKey); return Arr(0x0F, cert.Length, cert); }

        /// <summary>
        /// With v2 set, two record sizes grow by one byte (41 and 57) and arrays 0x22 and 0x23 are
        /// added.
        /// </summary>
        private static byte[] Day2(int tag, int day, bool v2) => Trep2(tag, new byte[0],
            Arr(6, 4, T(day * 1440)), Arr(5, 3, H("000064")), Arr(0x0D, 131, Z(131)), Arr(1, 2, H("183C"), H("023A")),
            Arr(0x1C, v2 ? 41 : 40, Z(v2 ? 41 : 40)), Arr(0x16, v2 ? 57 : 56, Z(v2 ? 57 : 56)), Arr(9, 5, C(T(day * 1440 + 100), H("01"))),
            v2 ? C(Arr(0x22, 55, Z(55)), Arr(0x23, 58, Z(58))) : new byte[0]);

        /// <summary>
        /// g offsets the TREP tags: g = 0x20 gives 21 to 25, and g = 0x30 gives 31 to 35, with tag
        /// g + 2 used for both days.
        /// </summary>
        private static byte[] Vu2(int g, bool v2, byte[] registration) => C(
            Overview2(g + 1, registration), Day2(g + 2, 0, v2), Day2(g + 2, 1, v2),
            Trep2(g + 3, new byte[0], Arr(0x18, 90, Z(90)), Arr(0x15, 91, Z(91)), Arr(0x1A, 9, Z(9)), Arr(0x1B, 32, Z(32)), Arr(0x1E, 99, Z(99))),
            Trep2(g + 4, new byte[0], Arr(0x12, 64, C(T(60), Z(60)))),
            Trep2(g + 5, new byte[0], Arr(0x19, v2 ? 138 : 126, Pad(Ia5("Continental", 36), v2 ? 138 : 126)), Arr(0x20, 28, Z(28)), Arr(0x21, 28, Z(28)),
                Arr(0x0C, v2 ? 252 : 222, Pad(VuCalibration, v2 ? 252 : 222)), Arr(0x0E, 45, Z(45)), Arr(0x17, 20, Z(20)), Arr(0x1F, 87, Z(87))));

        /// <summary>
        /// Here the registration is a bare 14-byte name in array 0x0B.
        /// </summary>
        public static byte[] VuG2 => Keep("vu_g2.ddd", Vu2(0x20, false, Arr(0x0B, 14, Name("B-XY 123", 14))));

        /// <summary>
        /// Here the registration is array 0x24 of 15 bytes: 0D followed by the 14-byte name.
        /// </summary>
        public static byte[] VuG2v2 => Keep("vu_g2v2.ddd", Vu2(0x30, true, Arr(0x24, 15, C(H("0D"), Name("B-XY 123", 14)))));

        /// <summary>
        /// Only the 7601 overview is built with Trep1. The 7611 to 7619 blocks are written raw,
        /// with no certificates or signatures.
        /// </summary>
        public static byte[] VuSpecial => Keep("vu_special.ddd", C(
            Trep1(0x01, C(Cert1(Root, Msca), Cert1(Msca, Equipment)), C(VehicleId, T(600), T(-1440), T(600), H("00"), Z(58), N(0, 1), N(0, 1))),
            H("7611"), Z(16), N(1, 1), Z(58), H("7612"), N(1, 1), C(H("01"), T(60), Z(480)), H("7613"), Z(31), N(0, 1),
            H("7616"), N(0, 2), H("7618"), N(1, 2), Z(8), H("7619"), N(1, 2), C(T(60), Z(60))));

        // ---- Firmware ----

        /// <summary>
        /// A firmware image: header "V1.23A" with date 0, product mask "DD7____" at 928 and checksum 133991 at 1000,
        /// both encoded as Valnenix.digiDevice's ObveRix.Cryptography encodes them, languages header "V2.05B" at 65536.
        /// </summary>
        public static byte[] Image
        {
            get
            {
                // The image is all zeros except the regions written below.
                byte[] image = new byte[65600];
                // The header is 8 zeros, byte 01, then 8, 16 and 23 bytes of text: 56 bytes from
                // offset 0.
                C(Z(8), H("01"), Ia5("V1.23A", 8), Ia5("English", 16), Ia5("Release build", 23)).CopyTo(image, 0);
                Encoding.ASCII.GetBytes("7wuf op8iMbR6ZMKEitqSzbYhGEUL3YThU6cJlRBKB75YyUARTRzt9R8k4BIKFG_Z").CopyTo(image, 928);
                Encoding.ASCII.GetBytes("DB9UR7ACD").CopyTo(image, 1000);
                // These 16 bytes occupy offsets 65545 to 65560, inside the 65600-byte image.
                Ia5("V2.05B", 16).CopyTo(image, 65545);
                // Bytes 2000 to 2999 take the low byte of their index, so offset 2000 holds 0xD0.
                for (int i = 2000; i < 3000; i++) image[i] = (byte)i;
                return Keep("firmware.bin", image);
            }
        }

        private static byte[] Keep(string name, byte[] file)
        {
            string folder = Environment.GetEnvironmentVariable("FILES_SAMPLES");
            // CreateDirectory makes the folder if it is missing, and WriteAllBytes replaces any
            // earlier file of that name.
            if (!string.IsNullOrEmpty(folder)) File.WriteAllBytes(Path.Combine(Directory.CreateDirectory(folder).FullName, name), file);
            // The same array is returned, so properties can wrap their result in Keep.
            return file;
        }
    }
}
