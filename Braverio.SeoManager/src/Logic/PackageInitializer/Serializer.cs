/*
 * Saves and loads objects as XML files. UrlDataBackup holds a list of URL records that can be
 * written and read back through Serializer. Serializer builds an XmlSerializer for the requested
 * type and writes to or reads from the given path.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Braverio.SeoManager.Logic.Data;

namespace Braverio.SeoManager.Logic.PackageInitializer
{
    [System.Serializable]
    public class UrlDataBackup
    {
        public List<UrlData> UrlDatas { get; set; }

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create the object when
        /// reading.
        /// </summary>
        public UrlDataBackup()
        {
        }

        public UrlDataBackup(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
        {
            // The "UrlDatas" key must match the one written in GetObjectData.
            UrlDatas = (List<UrlData>)info.GetValue("UrlDatas", typeof(List<UrlData>));
        }

        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
        {
            info.AddValue("UrlDatas", UrlDatas);
        }

    }

    public class Serializer
    {
        public Serializer()
        {
        }

        public void SerializeObject<T>(string filename, T objectToSerialize)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            // The file at this path is created, or overwritten if it already exists.
            StreamWriter writer = new StreamWriter(filename);
            serializer.Serialize(writer, objectToSerialize);
            writer.Close();
        }

        public T DeSerializeObject<T>(string filename)
        {
            XmlSerializer deserializer = new XmlSerializer(typeof(T));
            // FileMode.Open throws if the file does not exist.
            using (FileStream stream = new FileStream(filename, FileMode.Open))
            {
                return (T)deserializer.Deserialize(stream);
            }
        }
    }
}
