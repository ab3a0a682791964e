/*
 * Holds the service's settings as one process-wide instance, reached through Default, and persists
 * it as XML in application.config, in a folder named after the service inside a company folder
 * under the common application data folder. The private constructor fills in defaults.
 * LoadSettings then replaces the whole instance with the deserialized file, or keeps the defaults
 * and sets IsDefaults when reading fails, and SaveSettings writes Default back out. The proxy
 * password is held only as a blob encrypted with DPAPI for the local machine, and is decrypted
 * each time it is read.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Collections;
using System.Security.Cryptography;
using System.Text;

using digiCentral;

namespace digiCentralAuthenticate.Properties
{
    /// <summary>
    /// One card account entry. Entries are held untyped in CompanyCardSettings, so the serializer
    /// is given this type explicitly to write them and read them back.
    /// </summary>
    public sealed class CompanyCardSetting
    {
        #region Properties

        public string AccountID { get; set; }

        public string Key { get; set; }

        public string CardReader { get; set; }

        public string Notes { get; set; }

        #endregion
    }

    /// <summary>
    /// Static fields initialize in textual order, so pathAppData is set before defaultInstance runs
    /// the constructor that combines it into LogFolder. Moving defaultInstance above pathAppData
    /// would pass null to Path.Combine, which would throw during type initialization.
    /// </summary>
    public sealed class ApplicationSettings
    {
        // =====================================================================
        #region Constructor
        // =====================================================================
        private ApplicationSettings()
        {
            // set the defaults

            // log
            LogFolder = Path.Combine(pathAppData, @"Log");
            // By default only instruction traffic on the socket is logged; raw data from the
            // socket and the card reader is not.
            LogSocketInstructionsReceived = true;
            LogSocketDataReceived = false;
            LogSocketInstructionsSent = true;
            LogSocketDataSent = false;
            LogReaderDataReceived = false;
            LogReaderDataSent = false;

            // card settings
            CompanyCardSettings = new ArrayList();

            // timeout
            InactivityTimeout = 300;

            // host and port
            HostName = "host.example";
            // Default server port, kept unless LoadSettings replaces this instance with one read
            // from the file.
            PortNumber = 4616;

            // proxy
            UseProxy = ProxyOptions.None;
            ProxyServer = "";
            // 1080 is the conventional SOCKS port, which only matters once UseProxy is changed
            // from None.
            ProxyPortNumber = 1080;
            // ProxyPassword is not set here, so ProxyPasswordEncrypted stays null and the getter
            // returns null until a password is assigned.
            ProxyUsername = "";
        }
        // =====================================================================
        #endregion
        // =====================================================================

        // =====================================================================
        #region Properties
        // =====================================================================
        #region Log
        // =====================================================================
        public string LogFolder { get; set; }
        public bool LogSocketInstructionsReceived { get; set; }
        public bool LogSocketDataReceived { get; set; }
        public bool LogSocketInstructionsSent { get; set; }
        public bool LogSocketDataSent { get; set; }
        public bool LogReaderDataReceived { get; set; }
        public bool LogReaderDataSent { get; set; }
        // =====================================================================
        #endregion
        // =====================================================================

        // =====================================================================
        #region CompanyCardSettings
        // =====================================================================
        public ArrayList CompanyCardSettings { get; set; }
        // =====================================================================
        #endregion
        // =====================================================================

        // =====================================================================
        #region InactivityTimeout
        // =====================================================================
        public int InactivityTimeout { get; set; }
        // =====================================================================
        #endregion
        // =====================================================================

        // =====================================================================
        #region HostName
        // =====================================================================
        public string HostName { get; set; }
        // =====================================================================
        #endregion
        // =====================================================================

        // =====================================================================
        #region Port
        // =====================================================================
        public int PortNumber { get; set; }
        // =====================================================================
        #endregion
        // =====================================================================

        // =====================================================================
        #region Proxy
        // =====================================================================
        public ProxyOptions UseProxy { get; set; }
        public string ProxyServer { get; set; }
        public int ProxyPortNumber { get; set; }
        public string ProxyUsername { get; set; }

        // Encryption entropy
        private byte[] entropy = Encoding.Unicode.GetBytes(@"ENTROPY_PLACEHOLDER");

        // XmlSerializer doesn't support byte[] arrays being 
        // 'Ignored' so Encrypt we will have to kludge together.
        [XmlElement("ProxyPassword")]
        public byte[] ProxyPasswordEncrypted { get; set; }

        // We will ignore anything that is a property and use the 
        // encrypted variable for the serialisation, decryption
        // during the access will be handled automatically.
        [XmlIgnore]
        public string ProxyPassword
        {
            // we need the cleartext on demand, so decrypt is required
            get
            {
                // Null when no password was ever set or the loaded file had no ProxyPassword
                // element. The byte array is serialized as base64 under that element name.
                if (ProxyPasswordEncrypted == null) return null;

                // Decrypts with the same entropy and machine scope as the setter. Any account on
                // this machine can decrypt, but a blob made on another machine or with other
                // entropy makes Unprotect throw a CryptographicException, which this getter does
                // not catch.
                byte[] ba = ProtectedData.Unprotect(ProxyPasswordEncrypted, entropy, DataProtectionScope.LocalMachine);
                // Decoding as UTF-16 mirrors the Encoding.Unicode used in the setter; if the two
                // differ, the text comes back garbled.
                return Encoding.Unicode.GetString(ba);
            }

            // we have set a new password, so we will store it encrypted
            set
            {
                // Encoding.GetBytes throws ArgumentNullException for a null value, so clearing the
                // password means setting ProxyPasswordEncrypted to null instead.
                byte[] ba = Encoding.Unicode.GetBytes(value);
                // Only this encrypted array is serialized, so the clear text is never written to
                // application.config.
                ProxyPasswordEncrypted = ProtectedData.Protect(ba, entropy, DataProtectionScope.LocalMachine);
            }
        }
        // =====================================================================
        #endregion
        // =====================================================================
        #endregion
        // =====================================================================

        // =====================================================================
        #region Interface
        // =====================================================================
        #region Properties
        // =====================================================================
        public static ApplicationSettings Default { get { return defaultInstance; } }
        /// <summary>
        /// True only after a LoadSettings call has failed, and stays true until SaveSettings runs;
        /// a later successful load does not reset it.
        /// </summary>
        public static bool IsDefaults { get { return isDefaults; } }
        // =====================================================================
        #endregion
        // =====================================================================

        // =====================================================================
        #region UserMethods
        // =====================================================================
        public static void SaveSettings()
        {
            // ensure the folder exists
            string fileName = Path.Combine(pathAppData, @"application.config");

            if (!Directory.Exists(fileName))
                Directory.CreateDirectory(pathAppData);

            // instance of the serializer
            Type[] t = new Type[] { typeof(CompanyCardSetting) };
            // The extra type list lets the serializer handle CompanyCardSetting objects inside the
            // untyped ArrayList; without it Serialize throws an InvalidOperationException.
            XmlSerializer x = new XmlSerializer(typeof(ApplicationSettings), t);

            // With append set to false, any existing file is truncated and overwritten.
            using (StreamWriter sw = new StreamWriter(fileName, false))
            {
                // Writes whichever instance Default currently points to, including the encrypted
                // password bytes.
                x.Serialize(sw, Default);
                sw.Close();
            }
            // Reached only when serialization succeeded; an exception from the writer propagates
            // to the caller and leaves isDefaults unchanged.
            isDefaults = false;
        }

        public static void LoadSettings()
        {
            // Must match the path built in SaveSettings, or saved settings are never found.
            string path = Path.Combine(pathAppData, @"application.config");

            try
            {
                // instance of the serializer
                Type[] t = new Type[] { typeof(CompanyCardSetting) };
                XmlSerializer x = new XmlSerializer(typeof(ApplicationSettings), t);

                // FileMode.Open throws when the file is missing, as it is before any save, and
                // that lands in the catch below.
                using (FileStream fs = new FileStream(path, FileMode.Open))
                {
                    // Replaces the instance instead of copying into it, so code still holding the
                    // previous Default reference keeps the old values.
                    defaultInstance = (ApplicationSettings)x.Deserialize(fs);
                    fs.Close();
                }
            }
            catch
            {
                // Every failure is swallowed: a missing file or folder, unreadable XML or an I/O
                // error. Default keeps its current values, which are the constructor defaults
                // unless an earlier load succeeded.
                isDefaults = true;
            }

        }
        // =====================================================================
        #endregion User
        // =====================================================================
        #endregion
        // =====================================================================

        //=======================================================================
        #region Attributes
        //=======================================================================
        // the folder we're looking in
        static string pathAppData = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                                              ObveRix.Utilities.ApplicationInfo.CompanyName),
                                                              new Service().ServiceName);

        // create the default instance of ourself
        static ApplicationSettings defaultInstance = new ApplicationSettings();

        /// <summary>
        /// Starts false, so before LoadSettings runs, IsDefaults reports false even though only
        /// constructor defaults are in place.
        /// </summary>
        static bool isDefaults = false;
        //=======================================================================
        #endregion
        //=======================================================================
    }
}
