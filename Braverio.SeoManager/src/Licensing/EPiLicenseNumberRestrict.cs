using System.Xml.Serialization;

namespace Braverio.SeoManager.Licensing
{
    /// <summary>
    /// Restriction to one EPiServer licence number. CMS 12 has no licence number to compare with,
    /// so a licence carrying this restriction does not validate.
    /// </summary>
    public sealed class EPiLicenseNumberRestrict : Restrict
    {
        public EPiLicenseNumberRestrict() : base()
        {
        }

        [XmlAttribute("number")]
        public string LicenseNumber { get; set; }

        protected override bool InternCheck(ref string message, string licenseType)
        {
            message = "SEO Toolbox license is valid only for EPiServer license number " + LicenseNumber;
            return false;
        }

        protected override void Init(ref string message)
        {
        }

        public override string Description
        {
            get { return "Must be used with EPiServer license number " + LicenseNumber; }
        }

        public override string SignData
        {
            get { return this.GetType().Name + ":" + LicenseNumber; }
        }
    }
}
