using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using EPiServer.ServiceLocation;
using Microsoft.AspNetCore.Http;

namespace Braverio.SeoManager.Licensing
{
    /// <summary>
    /// Restriction to the listed host names: the current request's host must be one of them.
    /// </summary>
    public sealed class AllowedHostnames : Restrict
    {
        public AllowedHostnames() : base()
        {
        }

        /// <summary>
        /// Each host is a repeated Hostname element with no wrapping element.
        /// </summary>
        [XmlElement("Hostname")]
        public List<string> Hostnames { get; set; } = new List<string>();

        protected override bool InternCheck(ref string message, string licenseType)
        {
            // Outside a request there is no HttpContext, so the host is null and the check fails.
            string host = ServiceLocator.Current.GetInstance<IHttpContextAccessor>().HttpContext?.Request.Host.Host;
            // The host must match exactly, ignoring case, and without the port. Subdomains must be
            // listed one by one.
            if (host == null || !Hostnames.Any(h => string.Equals(h, host, StringComparison.OrdinalIgnoreCase)))
            {
                message = "SEO Toolbox license is not valid for host name " + host;
                return false;
            }
            return true;
        }

        protected override void Init(ref string message)
        {
        }

        public override string Description
        {
            get { return "Must be used on " + string.Join(", ", Hostnames); }
        }

        public override string SignData
        {
            // The host names keep their listed order, so reordering them changes this string.
            get { return this.GetType().Name + ":" + string.Join(",", Hostnames); }
        }
    }
}
