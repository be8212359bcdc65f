using System;
using System.Threading;
using System.Xml.Serialization;
using EPiServer.ServiceLocation;

namespace Braverio.SeoManager.Licensing
{
    /// <summary>
    /// Restriction on running multiple sites.
    /// </summary>
    public sealed class MultiSitesRestrict : Restrict
    {
        /// <summary>
        /// Static, so all instances share one limit, and the last constructor call or maxSites
        /// attribute set wins. LicenseInfo reads it back through MaxSites.
        /// </summary>
        private static int _maxSites = 1;
        static object _myLockObject;
        static Mutex _myMutex = null;

        static MultiSitesRestrict()
        {
            _myLockObject = new object();
            AppDomain.CurrentDomain.DomainUnload += new EventHandler(CurrentDomain_DomainUnload);
        }

        private static void CurrentDomain_DomainUnload(object sender, EventArgs e)
        {
            lock (_myLockObject)
            {
                if (_myMutex != null)
                {
                    try
                    {
                        _myMutex.Close();
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public MultiSitesRestrict()
            : this(1) // Default do not tolerate multiple sites
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="maxSites">Maximum number of sites allowed.</param>
        public MultiSitesRestrict(int maxSites)
        {
            _maxSites = maxSites;
        }

        /// <summary>
        /// Runs the internal check of the restriction.
        /// </summary>
        /// <param name="message">Any error message.</param>
        /// <param name="licenseType">LicenseType</param>
        /// <returns>True if ok.</returns>
        protected override bool InternCheck(ref string message, string licenseType)
        {
            var siteProvider = EPiServer.ServiceLocation.ServiceLocator.Current.GetInstance<Logic.Data.ISiteProvider>();
            var ids = siteProvider.GetAllSiteIds();
            // Equal counts are allowed: maxSites 3 passes with 3 sites and fails with 4.
            if (_maxSites < ids.Count)
            {
                message = string.Format("SEO Toolbox license is valid only for {0} sites", _maxSites);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Performs the initialization of the restriction object.
        /// </summary>
        /// <param name="message">The message.</param>
        protected override void Init(ref string message)
        {
        }

        /// <summary>
        /// Gets the description of the restriction.
        /// </summary>
        public override string Description
        {
            get
            {
                return string.Format("For max {0} sites", _maxSites);
            }
        }

        /// <summary>
        /// Gets the maximum number of sites allowed.
        /// </summary>
        [XmlIgnore]
        public int MaxSites
        {
            get
            {
                return _maxSites;
            }
        }

        /// <summary>
        /// Gets or sets the maximum number of sites allowed
        /// </summary>
        [XmlAttribute("maxSites")]
        public string MaxSitesString
        {
            get
            {
                return _maxSites.ToString();
            }
            set
            {
                // int.Parse throws on a non-numeric attribute, which fails deserialization, so
                // Load returns no license.
                _maxSites = int.Parse(value);
            }
        }

        /// <summary>
        /// Gets the SignData property.
        /// </summary>
        public override string SignData
        {
            // Signed as the attribute's string form, e.g. "MultiSitesRestrict:3".
            get { return this.GetType().Name + ":" + MaxSitesString; }
        }

        /// <summary>
        /// Always returns false and leaves errorMessage unchanged, so this call never rejects a
        /// license.
        /// </summary>
        public static bool IsMaxSitesLimitReached(string licenseId, ref string errorMessage)
        {
            return false;
        }
    }
}
