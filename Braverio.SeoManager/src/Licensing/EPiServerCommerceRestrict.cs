using System.Xml.Serialization;

namespace Braverio.SeoManager.Licensing
{
    /// <summary>
    /// Tells whether the licence covers the Commerce part.
    /// </summary>
    public sealed class EPiServerCommerceRestrict : Restrict
    {
        public EPiServerCommerceRestrict() : base()
        {
        }

        [XmlAttribute("supported")]
        public bool Supported { get; set; }

        /// <summary>
        /// This check always passes; Supported only changes Description and SignData.
        /// </summary>
        protected override bool InternCheck(ref string message, string licenseType)
        {
            return true;
        }

        protected override void Init(ref string message)
        {
        }

        public override string Description
        {
            get { return Supported ? "EPiServer Commerce is supported" : "EPiServer Commerce is not supported"; }
        }

        public override string SignData
        {
            // The bool is written as "True" or "False".
            get { return this.GetType().Name + ":" + Supported; }
        }
    }
}
