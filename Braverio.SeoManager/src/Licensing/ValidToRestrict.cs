using System;
using System.Globalization;
using System.Xml.Serialization;

namespace Braverio.SeoManager.Licensing
{
    /// <summary>
    /// Class for restrict a system until the specified date.
    /// </summary>
    public sealed class ValidToRestrict : Restrict
    {
        private DateTime _validTo;
        private bool _isInitialized = false;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ValidToRestrict() : base()
        {
            // DateTime.MinValue means unset: Init reports it, and InternCheck fails because that
            // date lies in the past.
            _validTo = DateTime.MinValue;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="date">The ValidTo date.</param>
        public ValidToRestrict(DateTime date)
        {
            _validTo = date;
        }

        /// <summary>
        /// Performs the internal validation of validity for the restriction.
        /// </summary>
        /// <param name="message">Message with any error.</param>
        /// <param name="licenseType">LicenseType</param>
        /// <returns>True if ok.</returns>
        protected override bool InternCheck(ref string message, string licenseType)
        {
            // Compared with local time; the parsed date carries no time zone, so it expires by the
            // server's clock.
            if (_validTo < DateTime.Now)
            {
                // "HH:mm:ss" here uses the current culture's time separator, unlike ValidToString,
                // so the message may differ from the attribute text.
                message = "SEO Toolbox license has expired at " + ValidTo.ToString("yyyy-MM-dd HH:mm:ss");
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
            if (!_isInitialized)
            {
                _isInitialized = true;
                if (_validTo == DateTime.MinValue)
                {
                    message = "No date has been set for SEO Toolbox license";
                }
            }
        }

        /// <summary>
        /// Gets the valid to date.
        /// </summary>
        [XmlIgnore]
        public DateTime ValidTo
        {
            get
            {
                return _validTo;
            }
        }

        /// <summary>
        /// Gets the restriction description.
        /// </summary>
        public override string Description
        {
            get
            {
                return string.Format("Must be used before {0}", _validTo);
            }
        }

        /// <summary>
        /// Gets or sets the ValidToString.
        /// </summary>
        [XmlAttribute("to")]
        public string ValidToString
        {
            get
            {
                return ValidTo.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
            set
            {
                // Only the exact invariant format is accepted; anything else throws and fails
                // reading of the whole license.
                _validTo = DateTime.ParseExact(value, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Gets the signing data
        /// </summary>
        public override string SignData
        {
            // Uses the invariant string so the signed text does not depend on the server culture.
            get { return this.GetType().Name + ":" + ValidToString; }
        }
    }
}
