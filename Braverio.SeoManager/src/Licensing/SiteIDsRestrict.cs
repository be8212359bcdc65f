/*
 * Limits a license to listed site GUIDs. Init turns the comma-separated IDs attribute into SiteIDs
 * through ValidateSiteIDs, and LicenseInfo.Validate copies that list so
 * LicensingProvider.IsLicenseOK can compare it with the current site.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Braverio.SeoManager.Licensing
{
    public class SiteIDsRestrict : Restrict
    {
        private string _ids;
        private bool _isOK;
        /// <summary>
        /// Null until ValidateSiteIDs runs; entries that fail Guid.TryParse are dropped, so a valid
        /// GUID followed by abc yields a one-item list.
        /// </summary>
        public List<Guid> SiteIDs; // guids


        public SiteIDsRestrict() : base()
        {

        }
        public SiteIDsRestrict(string ids)
        {
            if (ids == null)
            {
                _isOK = false;
            }

            _ids = ids;
        }

        protected override bool InternCheck(ref string message, string licenseType)
        {
            if (_isOK == false)
            {
                if (_ids != null)
                    message = string.Format("SEO Toolbox license error: {0} is not your site ID", _ids);
                else
                    message = ("SEO Toolbox license error: No site ID has been set");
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
            // An empty IDs value leaves _isOK false, so InternCheck reports this restriction as
            // failing.
            if (string.IsNullOrEmpty(_ids))
            {
                message = ("SEO Toolbox license error: No site id has been set");
            }
            else
            {
                try
                {
                    ValidateSiteIDs();
                }
                catch { }
            }
        }

        /// <summary>
        /// Parses the site IDs.
        /// </summary>
        private void ValidateSiteIDs()
        {
            // _isOK becomes true before parsing, so the check passes even if no entry parses; the
            // empty list that results makes LicenseInfo.Validate apply its MultiSitesRestrict
            // instead.
            _isOK = true;
            if (!string.IsNullOrWhiteSpace(_ids))
            {
                string[] split = _ids.Split(new char[] { ',' });
                if (split != null && split.Length != 0)
                {
                    SiteIDs = new List<Guid>();
                    foreach (string s in split)
                    {
                        Guid g;
                        if (Guid.TryParse(s, out g))
                        {
                            SiteIDs.Add(g);
                        }
                    }
                }
            }
        }

        [XmlAttribute("ids")]
        public string IDs
        {
            get
            {
                return _ids;
            }
            set
            {
                _ids = value;
            }
        }

        public override string Description
        {
            get { return string.Format("Only for Site IDs {0}", IDs); }
        }

        public override string SignData
        {
            // The raw IDs string is signed, so reformatting it, even only spacing or order, makes
            // the signature fail.
            get { return this.GetType().Name + ":" + IDs; }
        }
    }
}
