using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace Braverio.SeoManager.Licensing
{
    /// <summary>
    /// Class with a collection of restrictions.
    /// </summary>
    public class ListOfRestrictions
    {
        private List<Restrict> _restrictList;

        private static XmlSerializer _serializer;

        /// <summary>
        /// Loads the xml.
        /// </summary>
        /// <param name="xml">The XML.</param>
        /// <returns></returns>
        public static ListOfRestrictions LoadXml(string xml)
        {
            // Uses the same element mapping as the license file, with external resources not
            // resolved.
            XmlReader reader = new XmlTextReader(new System.IO.StringReader(xml)) { XmlResolver = null };
            ListOfRestrictions instance = Serializer.Deserialize(reader) as ListOfRestrictions;
            reader.Close();
            return instance;
        }

        /// <summary>
        /// Gets the number of restrictions in the collection.
        /// </summary>
        [XmlIgnore]
        public int Count
        {
            get
            {
                // Never null: RestrictList creates the list on first access, so Count is 0 for an
                // empty Restrictions element.
                return RestrictList.Count;
            }
        }

        /// <summary>
        /// Gets the list of restrictions.
        /// </summary>
        public List<Restrict> RestrictList
        {
            get
            {
                // XmlSerializer fills this getter-only list by adding to it, which needs the list
                // to exist; lazy creation provides it.
                if (_restrictList == null)
                {
                    _restrictList = new List<Restrict>();
                }
                return _restrictList;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="Restrict"/> at the specified index.
        /// </summary>
        /// <value></value>
        [XmlIgnore]
        public Restrict this[int i]
        {
            get
            {
                return RestrictList[i];
            }
            set
            {
                RestrictList[i] = value;
            }
        }

        /// <summary>
        /// Gets the serializer.
        /// </summary>
        /// <value>The serializer.</value>
        private static XmlSerializer Serializer
        {
            get
            {
                if (_serializer == null)
                {
                    // Shares LicensingProvider.XmlOverrides so restriction element names resolve
                    // as they do in the license file.
                    _serializer = new XmlSerializer(typeof(ListOfRestrictions), LicensingProvider.XmlOverrides);
                }

                return _serializer;
            }
        }
    }
}
