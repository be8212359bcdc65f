/*
 * Holds one license as read from XML and decides whether it may be used. SignData joins the header
 * fields and each restriction's SignData into one string, SignDataHash hashes it with SHA-1, and
 * GenSignature or ValidateSignature sign or verify that hash with RSA PKCS#1. Validate checks the
 * signature first and only then walks the restrictions, copying their results into MaxSites,
 * EPiServerCommerceSupported and AllowedSiteIDs before the enterprise, site-limit and version
 * checks. Restricts must be set before any of these members are used, because SignData reads its
 * Count directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using EPiServer.ServiceLocation;

namespace Braverio.SeoManager.Licensing
{
    public class LicenseInfo
    {
        [XmlAttribute("licenseId")]
        public string LicenseId;
        [XmlAttribute("name")]
        public string Name;
        [XmlAttribute("Customer")]
        public string Customer;
        [XmlAttribute("VersionNumber")]
        public string VersionNumber;
        [XmlAttribute("CreatedDate")]
        public string CreatedDate;
        [XmlAttribute("EPiServerVersion")]
        public string EPiServerVersion;
        [XmlAttribute("LicenseType")]
        public string LicenseType;
        /// <summary>
        /// Base64 RSA signature over SignDataHash; ValidateSignature decodes it, so a missing or
        /// malformed value makes that decode throw.
        /// </summary>
        public string SignHash;
        /// <summary>
        /// Defaults to one site; Validate overwrites it with the MaxSites of a MultiSitesRestrict
        /// when the license has one, even if a later check then fails.
        /// </summary>
        public int MaxSites = 1;
        /// <summary>
        /// Set only by Validate, from EPiServerCommerceRestrict.Supported.
        /// </summary>
        public bool EPiServerCommerceSupported = false;
        private ListOfRestrictions _restricts;
        /// <summary>
        /// Filled by Validate from a SiteIDsRestrict and left null when there is none; an empty
        /// list counts like null when Validate decides whether to check the site count.
        /// </summary>
        public List<Guid> AllowedSiteIDs;


        /// <summary>
        /// Gets or sets the restricts.
        /// </summary>
        [XmlElement("Restrictions")]
        public ListOfRestrictions Restricts
        {
            get
            {
                return _restricts;
            }
            set
            {
                _restricts = value;
            }
        }

        /// <summary>
        /// Gets the signing data.
        /// </summary>
        private string SignData
        {
            // The field order and the '&' separators must match the signer's, since any change to
            // this string changes the hash and makes every issued signature fail. Empty fields are
            // skipped with no separator, and with no LicenseId the Name gets no trailing '&': Name
            // N and CreatedDate D give ND&, while adding LicenseId L gives N&L&D&.
            get
            {
                string data = "";
                if (!string.IsNullOrEmpty(LicenseId))
                    data = Name + "&" + LicenseId + "&";
                else data = Name;

                if (!string.IsNullOrEmpty(CreatedDate))
                    data = data + CreatedDate + "&";

                if (!string.IsNullOrEmpty(VersionNumber))
                    data = data + VersionNumber + "&";

                if (!string.IsNullOrEmpty(Customer))
                    data = data + Customer + "&";

                if (!string.IsNullOrEmpty(EPiServerVersion))
                    data = data + EPiServerVersion + "&";

                if (!string.IsNullOrEmpty(LicenseType))
                    data = data + LicenseType + "&";

                // Restrictions are appended in list order, each as its own SignData such as
                // MACRestrict:address, so reordering them in the XML also changes the hash.
                for (int i = 0; i < Restricts.Count; i++)
                {
                    Restrict r = Restricts[i];
                    data = data + r.SignData + "&";
                }
                return data;
            }
        }

        /// <summary>
        /// Generates a RSA signature from the signing data using the private key.
        /// </summary>
        /// <param name="key">The RSA key to use for encryption.</param>
        /// <returns></returns>
        public string GenSignature(RSA key)
        {
            // Must use the same hash algorithm as ValidateSignature; the formatter signs the
            // precomputed SHA-1 digest, not the raw string.
            RSAPKCS1SignatureFormatter f = new RSAPKCS1SignatureFormatter(key);
            f.SetHashAlgorithm("SHA1");

            byte[] hash = SignDataHash;
            byte[] signQuery = f.CreateSignature(hash);
            string SignStr = Convert.ToBase64String(signQuery);
            return SignStr;
        }

        /// <summary>
        /// Gets the SignDataHash property.
        /// </summary>
        public byte[] SignDataHash
        {
            get
            {
                // Recomputed on every read from the current field values, so a change to any
                // signed field after loading changes the result.
                SHA1Managed sha1 = new SHA1Managed();
                byte[] dataDigest1 = Encoding.UTF8.GetBytes(SignData);
                byte[] hash = sha1.ComputeHash(dataDigest1);
                return hash;
            }
        }

        /// <summary>
        /// Validates the given license, using a specified public key.
        /// </summary>
        /// <param name="publicKey">The public key.</param>
        /// <param name="message">output message</param>
        /// <param name="checkEnterprise">if set to <c>true</c> [check enterprise].</param>
        /// <returns></returns>
        public bool Validate(RSA publicKey, ref string message, bool checkEnterprise)
        {
            // Every exception below, including one from a malformed SignHash or a null Restricts,
            // becomes a false result with the exception text in message.
            try
            {
                // The signature is checked before any restriction runs, so no restriction value is
                // copied into this object unless the signed content matches.
                if (!ValidateSignature(publicKey, ref message))
                {
                    return false;
                }

                bool allOK = true;
                MultiSitesRestrict multiSitesRestrict = null;
                // MultiSitesRestrict is only remembered during the loop; every other restriction
                // is validated at once, and allOK collects failures so the rest still run. They
                // all share the same message reference, so a later restriction may overwrite what
                // an earlier one wrote.
                for (int i = 0; i < Restricts.Count; i++)
                {
                    if (Restricts[i] is MultiSitesRestrict)
                    {
                        multiSitesRestrict = Restricts[i] as MultiSitesRestrict;
                        MaxSites = multiSitesRestrict.MaxSites;
                    }
                    else
                    {
                        if (!Restricts[i].Validate(ref message, LicenseType))
                        {
                            allOK = false;
                        }

                        if (Restricts[i] is EPiServerCommerceRestrict)
                        {
                            this.EPiServerCommerceSupported = (Restricts[i] as EPiServerCommerceRestrict).Supported;
                        }
                        else if (Restricts[i] is SiteIDsRestrict)
                        {
                            this.AllowedSiteIDs = (Restricts[i] as SiteIDsRestrict).SiteIDs;
                        }
                    }
                }

                // validate the multisites restriction last.
                if (multiSitesRestrict != null && (this.AllowedSiteIDs == null || this.AllowedSiteIDs.Count < 1))
                {
                    // The site count is checked only when no site IDs were taken from the license,
                    // so a license listing explicit sites ignores its MultiSitesRestrict. An IDs
                    // value in which nothing parsed gives an empty list, and the count check then
                    // runs.
                    if (!multiSitesRestrict.Validate(ref message, LicenseType))
                    {
                        allOK = false;
                    }
                }

                if (allOK == false)
                {
                    return false;
                }
                // The enterprise rule is applied only after every restriction passed; see
                // IsEnterpriseOK for how it is decided.
                if (checkEnterprise && !IsEnterpriseOK())
                {
                    message = "Your website must have Enterprise SEO Toolbox license";
                    return false;
                }
                if (MultiSitesRestrict.IsMaxSitesLimitReached(this.LicenseId, ref message))
                {
                    return false;
                }

                if (!string.IsNullOrEmpty(EPiServerVersion))
                {
                    // Prefix match on the running platform version: EPiServerVersion 11 accepts a
                    // running 11.5.0.
                    if (!AssemblyHelper.GetEPiServerVersion().StartsWith(this.EPiServerVersion))
                    {
                        message = "SEO Toolbox license is valid only for EPiServer version " + EPiServerVersion;
                        return false;
                    }
                }

                if (!string.IsNullOrEmpty(VersionNumber))
                {
                    // Same prefix rule for the product's own version, taken from AssemblyHelper.
                    if (!AssemblyHelper.GetSEOManagerVersion().StartsWith(this.VersionNumber))
                    {
                        message = "License is valid only for SEO Toolbox version " + VersionNumber;
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // The caught exception's text is kept after a fixed prefix so the caller can show
                // why loading or checking failed.
                message = "Error in validation of SEO Toolbox license:" + ex.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false only when the site provider reports more than one site and LicenseType is
        /// neither Enterprise nor Test, compared case-sensitively. Example: two sites with Standard
        /// gives false; one site with any type, or three sites with Enterprise, gives true.
        /// </summary>
        private bool IsEnterpriseOK()
        {
            var siteProvider = EPiServer.ServiceLocation.ServiceLocator.Current.GetInstance<Logic.Data.ISiteProvider>();
            var ids = siteProvider.GetAllSiteIds();
            if (ids.Count() > 1 && LicenseType != "Enterprise" && LicenseType != "Test")
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Verifies, using a specified public key, that a specified license was signed by the
        /// owner of the specified public key.
        /// </summary>
        /// <param name="publicKey">The public key.</param>
        /// <param name="message">output message</param>
        public bool ValidateSignature(RSA publicKey, ref string message)
        {
            // Verifies SignHash against the hash of the current fields with the public key; the
            // SHA-1 setting must match GenSignature or every signature is rejected.
            RSAPKCS1SignatureDeformatter v = new RSAPKCS1SignatureDeformatter(publicKey);
            v.SetHashAlgorithm("SHA1");

            // Throws when SignHash is null or not valid Base64; Validate catches that, but other
            // callers must handle it themselves.
            byte[] b = Convert.FromBase64String(SignHash);
            byte[] hash = this.SignDataHash;

            if (v.VerifySignature(hash, b) == false)
            {
                message = string.Format("The signature of the license for SEO Toolbox is not valid", new object[0]);
                return false;
            }

            return true;
        }




    }
}
