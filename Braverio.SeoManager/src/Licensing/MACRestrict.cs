/*
 * Ties a license to a network adapter's hardware address. Init checks that Address is set, and
 * ValidateMac compares it with each adapter address from CollectAddresses, setting _isOK on the
 * first match; InternCheck then reports that outcome. Init must run before InternCheck, since
 * _isOK starts false and only ValidateMac sets it.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Xml.Serialization;

namespace Braverio.SeoManager.Licensing
{
    /// <summary>
    /// Restriction on MAC address.
    /// </summary>
    public class MACRestrict : Restrict
    {
        private string _addr;
        /// <summary>
        /// Set true only by ValidateMac and never reset afterwards, so a match found once stays.
        /// </summary>
        private bool _isOK;


        /// <summary>
        /// Default constructor.
        /// </summary>
        public MACRestrict()
            : base()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="address">The MAC address.</param>
        public MACRestrict(string address)
        {
            if (address == null)
            {
                _isOK = false;
            }
                
            _addr = address;
        }

        /// <summary>
        /// Runs the internal check of MAC address.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="licenseType">LicenseType</param>
        /// <returns></returns>
        protected override bool InternCheck(ref string message, string licenseType)
        {
            if (_isOK == false)
            {
                if (_addr != null)
                    message = string.Format("SEO Toolbox license error: {0} is not a valid mac-address", _addr);
                else
                    message = ("SEO Toolbox license error: No MAC-address has been set");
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
            // There is no initialized guard, so each call rescans the adapters; an exception while
            // scanning leaves _isOK as it was.
            if (string.IsNullOrEmpty(_addr))
            {
                message = ("SEO Toolbox license error: No MAC-address has been set");
            }
            else
            {
                try
                {
                    ValidateMac();
                }
                catch { }
            }
        }

        /// <summary>
        /// Validadates the mac.
        /// </summary>
        private void ValidateMac()
        {
            // Adapter strings come from PhysicalAddress.ToString, hex digits with no separators,
            // so the configured value is also tried with dashes or with colons removed, ignoring
            // case. Example: 00-1a-2b-3c-4d-5e becomes 001a2b3c4d5e and matches adapter
            // 001A2B3C4D5E.
            List<string> addrs = CollectAddresses();
            foreach (var addr in addrs)
            {
                if (string.Equals(addr, Address, StringComparison.OrdinalIgnoreCase))
                {
                    _isOK = true;
                    break;
                }
                if (string.Equals(addr, Address.Replace("-", ""), StringComparison.OrdinalIgnoreCase))
                {
                    _isOK = true;
                    break;
                }
                if (string.Equals(addr, Address.Replace(":", ""), StringComparison.OrdinalIgnoreCase))
                {
                    _isOK = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Address
        /// </summary>
        [XmlAttribute("address")]
        public string Address
        {
            get
            {
                return _addr;
            }
            set
            {
                _addr = value;
            }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public override string Description
        {
            get
            {
                return string.Format("Only for MAC address {0}", Address);
            }
        }

        /// <summary>
        /// Collects the addresses.
        /// </summary>
        /// <returns></returns>
        public static List<string> CollectAddresses()
        {
            // Adapters whose hardware address prints as an empty string are skipped. If
            // enumeration throws, the addresses gathered so far are returned, possibly none, and
            // then no configured address can match.
            List<string> Addresses = new List<string>();
            try
            {
                NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
                foreach (NetworkInterface wni in interfaces)
                {
                    if (!string.IsNullOrEmpty(wni.GetPhysicalAddress().ToString()))
                    {
                        Addresses.Add(wni.GetPhysicalAddress().ToString());
                    }
                }
            }
            catch { }

            return Addresses;
        }

        /// <summary>
        /// Gets the sign data.
        /// </summary>
        public override string SignData
        {
            // Part of the signed string in LicenseInfo.SignData, so editing the Address text, even
            // only its separators or case, makes the signature fail.
            get { return this.GetType().Name + ":" + Address; }
        }
    }
}
