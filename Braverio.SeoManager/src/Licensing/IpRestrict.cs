using System;
using System.Net;
using System.Xml.Serialization;

namespace Braverio.SeoManager.Licensing
{
    /// <summary>
    /// Restriction on ip address.
    /// </summary>
    public class IPRestrict : Restrict
    {
        private IPAddress _ipAdr;
        private bool _isOK;
        private bool _isInitialized;

        /// <summary>
        /// Default constructor
        /// </summary>
        public IPRestrict() : base()
        {
            // IPAddress.None marks "not set"; Init checks for it to report a missing address
            // instead of matching it against the host.
            _ipAdr = IPAddress.None;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ip">The IP address of the host machine.</param>
        public IPRestrict(IPAddress ip)
        {
            _ipAdr = IPAddress.None;
            _ipAdr = ip;
        }

        /// <summary>
        /// Gets the SignData property.
        /// </summary>
        public override string SignData => GetType().Name + ":" + Address;

        /// <summary>
        /// Perform internal checks for validity of the restriction
        /// </summary>
        /// <param name="message">Error message, if any, when checks have failed is reported here</param>
        /// <param name="licenseType">LicensType</param>
        /// <returns>Returns true if all checks are OK</returns>
        protected override bool InternCheck(ref string message, string licenseType)
        {
            // _isOK is set only in Init, and only when the configured address is one of this
            // host's non-loopback addresses; otherwise this check fails.
            if (_isOK == false)
            {
                if (_ipAdr != null)
                    message = string.Format("SEO Toolbox license error: {0} is not a valid IP address",
                        _ipAdr.ToString());
                else
                    message = ("SEO Toolbox license error: No IP address has been set");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Perform initialization of the restriction object
        /// </summary>
        /// <param name="message">Error message, if any, when intialization has failed is reported here</param>
        protected override void Init(ref string message)
        {
            // Runs once per instance; later calls keep the first result even if the host's
            // addresses change.
            if (_isInitialized == false)
            {
                _isInitialized = true;
                if (_ipAdr.Equals(IPAddress.None))
                {
                    message = ("SEO Toolbox license error: No IP address has been set");
                }
                else
                {
                    // Resolves this machine's own addresses by host name. A loopback match is not
                    // accepted, so a license for a loopback address never passes.
                    foreach (var address in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
                    {
                        if (_ipAdr.Equals(address))
                        {
                            if (!IPAddress.IsLoopback(address))
                            {
                                _isOK = true;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// address
        /// </summary>
        [XmlAttribute("ip")]
        public string Address
        {
            get
            {
                return _ipAdr.ToString();
            }
            set
            {
                // Parse failures are swallowed and the previous value is kept, so an unparsable
                // "ip" attribute leaves IPAddress.None.
                try
                {
                    _ipAdr = IPAddress.Parse(value);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Gets description of restriction
        /// </summary>
        public override string Description => string.Format("Restricted to IP address {0}", Address);
    }
}
