using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;

namespace CyreNia.Services
{
    /// <summary>
    /// Saves models as indented XML through their data contracts and reads them back.
    /// </summary>
    public class DataContractSerializationService : ISerializerService
    {
        public void Save<T>(string path, T model)
        {
            var serializer = new DataContractSerializer(typeof(T));
            var settings = new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) };
            using (XmlWriter writer = XmlWriter.Create(path, settings))
            {
                serializer.WriteObject(writer, model);
            }
        }

        public T Load<T>(string path)
        {
            var serializer = new DataContractSerializer(typeof(T));
            using (FileStream stream = File.OpenRead(path))
            using (XmlReader reader = XmlReader.Create(stream))
            {
                return (T)serializer.ReadObject(reader);
            }
        }
    }
}
