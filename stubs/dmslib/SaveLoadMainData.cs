// Stand-in for dmslib.SaveLoadMainData (outside DMS code, not in the repo): reads and writes the
// DMS configuration file as XML.
using System.IO;
using System.Xml.Serialization;

namespace dmslib
{
  public class SaveLoadMainData
  {
    public MainData Load(string filepath)
    {
      using (FileStream fs = File.OpenRead(filepath))
        return (MainData)new XmlSerializer(typeof(MainData)).Deserialize(fs);
    }

    public void Save(MainData mainData, string filepath)
    {
      using (FileStream fs = File.Create(filepath))
        new XmlSerializer(typeof(MainData)).Serialize(fs, mainData);
    }
  }
}
