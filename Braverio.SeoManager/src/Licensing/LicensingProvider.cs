/*
 * Keeps process-wide license state in static fields and refreshes it from a license file.
 * IsLicenseValid finds the file through GetLicenseInfo, deserializes it with Load and the shared
 * XmlOverrides, validates it against the embedded RSA public key and, on success, copies the
 * license's flags into the statics that IsLicenseOK and IsLicenseOKShort read. WatchLicenseFiles
 * attaches file watchers whose handlers rerun IsLicenseValid when the file changes, and SyncLock
 * serializes those refreshes with other callers. IsTestPeriodExpired works apart from this,
 * keeping a first-use timestamp in the dynamic data store.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using EPiServer.Data.Dynamic;
using EPiServer.ServiceLocation;

namespace Braverio.SeoManager.Licensing
{
    /// <summary>
    /// Class with static functions for validation of a Braverio SEO Toolbox license.
    /// </summary>
    public class LicensingProvider
    {
        /// <summary>
        /// The public key XML used for validation of licence files.
        /// </summary>
        static string publicKeyXml = "<RSAKeyValue><Modulus>y86f20MRWlNgV5RtpNeRS/VHNC8hG+awAorP6fw2oPhRw/GWBG0pNjq7jZXKKLGgiFzaf061CL0uKEOkoZ7ngQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
        /// <summary>
        /// Exact file name searched by GetLicenseInfo and used as the filter of both file watchers.
        /// </summary>
        static string nameOfLicenseFile = "BraverioSEOLicense.config";



        /// <summary>
        /// MaxSites and EPiServerCommerceSupported are copied from the last license that passed; a
        /// failed check resets only EPiServerCommerceSupported to false and leaves MaxSites as it
        /// was.
        /// </summary>
        public static int MaxSites = 1;
        public static bool EPiServerCommerceSupported = false;


        /// <summary>
        /// Gets or sets a value indicating whether [license is valid].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [license is valid]; otherwise, <c>false</c>.
        /// </value>
        public static bool LicenseIsValid
        {
            get; private set;
        }

        /// <summary>
        /// Written by GetLicenseInfo, by Load and, through ref, by LicenseInfo.Validate; cleared on
        /// success, so after a failure it holds the last message any of them set.
        /// </summary>
        public static string ErrorMessage;

        public static bool TestPeriodExpired;


        /// <summary>
        /// Changed only when a license passes; a failed check keeps the previous type.
        /// </summary>
        public static string LicenseType = "";

        public static string EpiServerCommerceNotSupportedMessage;


        /// <summary>
        /// Guards the whole read-validate-store sequence in IsLicenseValid.
        /// </summary>
        protected static object SyncLock = new object();


        /// <summary>
        /// Null means no site restriction; IsLicenseValid stores only a non-empty list here.
        /// </summary>
        public static List<Guid> AllowedSiteIDs;

        /// <summary>
        /// Gets the public key.
        /// </summary>
        /// <returns></returns>
        private static RSA GetPublicKey()
        {
            // Built from the modulus and exponent alone, so the key can verify signatures but not
            // create them.
            RSA key = RSA.Create();
            key.FromXmlString(publicKeyXml);
            return key;
        }

        static RSA rsaKey;

        /// <summary>
        /// The key is created once per process and reused by every IsLicenseValid call inside the
        /// lock.
        /// </summary>
        static LicensingProvider()
        {
            rsaKey = GetPublicKey();
        }

        /// <summary>
        /// Ckecks if the license is valid.
        /// </summary>
        /// <param name="checkEnterprise"></param>
        /// <returns></returns>
        public static bool IsLicenseValid(bool checkEnterprise = true)
        {
            // The lock makes a refresh from a file watcher and a call from request code run one at
            // a time, so the statics are updated as a set.
            lock (SyncLock)
            {
                try
                {
                    // Null means the file was missing or unreadable; ErrorMessage already states
                    // which, and control drops to the reset below.
                    LicenseInfo license = GetLicenseInfo();
                    if (license != null)
                    {
                        bool ok = license.Validate(rsaKey, ref ErrorMessage, checkEnterprise);
                        if (ok)
                        {
                            LicenseIsValid = true;
                            EPiServerCommerceSupported = license.EPiServerCommerceSupported;
                            MaxSites = license.MaxSites;
                            LicenseType = license.LicenseType;
                            // An empty list is stored as null so IsLicenseOK treats the license as
                            // covering every site.
                            if (license.AllowedSiteIDs != null && license.AllowedSiteIDs.Count > 0)
                                AllowedSiteIDs = license.AllowedSiteIDs;
                            else AllowedSiteIDs = null;
                            ErrorMessage = "";
                        }
                        else
                        {
                            EPiServerCommerceSupported = false;
                            LicenseIsValid = false;
                        }

                        return ok;
                    }
                }
                catch { }

                // Reached on a missing or unreadable file or on any exception; MaxSites,
                // LicenseType and AllowedSiteIDs keep their previous values.
                EPiServerCommerceSupported = false;
                LicenseIsValid = false;
                return false;
            }
        }

        public static bool IsLicenseOK()
        {
            // Reads only the cached state and does not reload the file. With a site list, the
            // current site must appear in it: a license listing two sites fails on a third even
            // while LicenseIsValid is true.
            return LicenseIsValid
                && (AllowedSiteIDs == null || AllowedSiteIDs.Contains(EPiServer.Web.SiteDefinition.Current.Id));
        }

        /// <summary>
        /// Use this if you don't want to check the allowedSiteIDs restriction
        /// </summary>
        /// <returns></returns>
        public static bool IsLicenseOKShort()
        {
            return LicenseIsValid;
        }


        /// <summary>
        /// With an empty store the first call saves the current time, encrypted, and returns false;
        /// later calls compare the first stored record plus 30 days with now. Example: a stamp
        /// saved 31 days ago gives true, one saved 29 days ago gives false. Any exception, such as
        /// a stamp that fails to decrypt or parse, counts as expired.
        /// </summary>
        public static bool IsTestPeriodExpired()
        {
            try
            {
                var store = typeof(FST).GetOrCreateStore();
                var storedDT = store.LoadAll<FST>();
                if (storedDT.Count() > 0)
                {
                    var firstTestTS = storedDT.First();
                    return DateTime.ParseExact(Encrypter.DecryptString(firstTestTS.DT), "yyyy/MM/dd HH:mm:ss",
                        CultureInfo.InvariantCulture).AddDays(30) < DateTime.Now;
                }
                store.Save(new FST() { DT = Encrypter.EncryptString(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss")) });

                return false;
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// Candidates are tried in order: the file in the working directory, then in its Licenses
        /// subfolder, then the working directory with the machine name put directly before the file
        /// name, so a machine named WEB1 looks for WEB1BraverioSEOLicense.config.
        /// </summary>
        internal static LicenseInfo GetLicenseInfo()
        {
            string cuurentDirectory = Directory.GetCurrentDirectory();
            string licenseFilePath = Path.Combine(cuurentDirectory, nameOfLicenseFile);
            FileInfo licenseFile = new FileInfo(licenseFilePath);
            if (!licenseFile.Exists)
            {
                licenseFile = new FileInfo(Path.Combine(cuurentDirectory, "Licenses", nameOfLicenseFile));
                if (!licenseFile.Exists)
                {
                    //try support for multiple websitefiles.
                    licenseFile = new FileInfo(Path.Combine(cuurentDirectory, Environment.MachineName + nameOfLicenseFile));
                    if (!licenseFile.Exists)
                    {
                        ErrorMessage = string.Format("License file {0} is missing", nameOfLicenseFile);
                        return null;
                    }
                }
            }

            try
            {
                // Cleared before reading; Load catches its own parse errors and sets ErrorMessage
                // itself, so this catch mostly sees errors opening the file.
                ErrorMessage = "";
                return GetLicenseInfoFromXmlFile(licenseFile.FullName);
            }
            catch (Exception ex)
            {
                ErrorMessage = string.Format("Error reading licenseFile {0} because {1}{2}", licenseFilePath, Environment.NewLine, ex.Message);
            }
            return null;
        }

        public static LicenseInfo GetLicenseInfoFromXmlFile(string path)
        {
            // Opened read-only with shared read access, so other readers of the file are not
            // blocked while it is parsed.
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return Load(fs);
            }
        }


        /// <summary>
        /// Returns null instead of throwing when the XML cannot be deserialized, leaving the reason
        /// in ErrorMessage.
        /// </summary>
        public static LicenseInfo Load(Stream stream)
        {
            XmlTextReader xmlTextReader = null;
            LicenseInfo licInfo = null;
            try
            {
                XmlParserContext context = new XmlParserContext((XmlNameTable)null, (XmlNamespaceManager)null, "",
                    XmlSpace.Default, Encoding.UTF8);
                xmlTextReader = new XmlTextReader(stream, XmlNodeType.Document, context);
                // With no resolver, DTDs and external entities referenced by the file are not
                // fetched.
                xmlTextReader.XmlResolver = null;
                licInfo = (LicenseInfo)Serializer.Deserialize((XmlReader)xmlTextReader);
            }
            catch (Exception e)
            {
                ErrorMessage = e.Message;
            }
            finally
            {
                if (xmlTextReader != null)
                {
                    xmlTextReader.Close();
                }
            }
            return licInfo;
        }



        private static XmlSerializer _serializer;

        /// <summary>
        /// Built once and reused, because an XmlSerializer constructed with attribute overrides
        /// generates a new assembly each time it is created.
        /// </summary>
        private static XmlSerializer Serializer
        {
            get
            {
                if (_serializer == null)
                {
                    _serializer = new XmlSerializer(typeof(LicenseInfo), XmlOverrides);
                }

                return _serializer;
            }
        }


        static XmlAttributeOverrides _xmlOverrides;

        /// <summary>
        /// Maps XML element names inside RestrictList to Restrict subclasses, so an IPRestriction
        /// element with an ip attribute becomes an IPRestrict. ListOfRestrictions builds its
        /// serializer from these same overrides, and a new restriction type needs an entry here
        /// before either reader can create it.
        /// </summary>
        internal static XmlAttributeOverrides XmlOverrides
        {
            get
            {
                if (_xmlOverrides == null)
                {
                    XmlAttributes xmlAttributes = new XmlAttributes();
                    _xmlOverrides = new XmlAttributeOverrides();
                    xmlAttributes.XmlElements.Add(new XmlElementAttribute("IPRestriction", typeof(IPRestrict)));
                    xmlAttributes.XmlElements.Add(new XmlElementAttribute("ValidToRestrict", typeof(ValidToRestrict)));
                    xmlAttributes.XmlElements.Add(new XmlElementAttribute("MACRestrict", typeof(MACRestrict)));
                    xmlAttributes.XmlElements.Add(new XmlElementAttribute("EPiLicenseNumberRestrict", typeof(EPiLicenseNumberRestrict)));
                    xmlAttributes.XmlElements.Add(new XmlElementAttribute("EPiServerCommerceRestrict", typeof(EPiServerCommerceRestrict)));
                    xmlAttributes.XmlElements.Add(new XmlElementAttribute("MultiSitesRestrict", typeof(MultiSitesRestrict)));
                    xmlAttributes.XmlElements.Add(new XmlElementAttribute("AllowedHostnames", typeof(AllowedHostnames)));
                    xmlAttributes.XmlElements.Add(new XmlElementAttribute("SiteIDsRestrict", typeof(SiteIDsRestrict)));
                    _xmlOverrides.Add(typeof(ListOfRestrictions), "RestrictList", xmlAttributes);
                }

                return _xmlOverrides;
            }
        }

        static bool _initialized = false;
        /// <summary>
        /// Held in statics so the watchers stay referenced and keep raising events.
        /// </summary>
        static FileSystemWatcher w1, w2;

        /// <summary>
        /// Watches the exact file name in the working directory and, if it exists when this runs,
        /// its Licenses subfolder; the machine-prefixed name is not covered. _initialized is set
        /// only after setup succeeds, so a failed attempt is retried on the next call.
        /// </summary>
        internal static void WatchLicenseFiles()
        {
            if (!_initialized)
            {
                try
                {
                    string directory = Directory.GetCurrentDirectory();
                    w1 = new FileSystemWatcher(directory, nameOfLicenseFile);
                    w1.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.FileName | NotifyFilters.CreationTime;

                    w1.Changed += new FileSystemEventHandler(fileChanged);
                    w1.Created += new FileSystemEventHandler(fileChanged);
                    w1.Deleted += new FileSystemEventHandler(fileChanged);
                    w1.Renamed += new RenamedEventHandler(fileRenamed);
                    w1.EnableRaisingEvents = true;

                    if (Directory.Exists(Path.Combine(directory, "Licenses")))
                    {
                        w2 = new FileSystemWatcher(Path.Combine(directory, "Licenses"), nameOfLicenseFile);
                        w2.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.FileName | NotifyFilters.CreationTime;
                        w2.Changed += new FileSystemEventHandler(fileChanged);
                        w2.Created += new FileSystemEventHandler(fileChanged);
                        w2.Deleted += new FileSystemEventHandler(fileChanged);
                        w2.Renamed += new RenamedEventHandler(fileRenamed);
                        w2.EnableRaisingEvents = true;
                    }

                    _initialized = true;
                }
                catch { }
            }
        }

        private static void fileRenamed(object sender, RenamedEventArgs e)
        {
            // Watcher events arrive on pool threads, often several per save; the pause lets the
            // write finish before IsLicenseValid rereads the file, and the lock there serializes
            // overlapping events.
            System.Threading.Thread.Sleep(1000);
            IsLicenseValid(true);
        }

        private static void fileChanged(object sender, FileSystemEventArgs e)
        {
            System.Threading.Thread.Sleep(1000);
            IsLicenseValid(true);
        }
    }

    /// <summary>
    /// Dynamic data store record used by IsTestPeriodExpired; DT holds the encrypted first-use time
    /// text.
    /// </summary>
    public class FST
    {
        public string DT { get; set; }
    }
}
