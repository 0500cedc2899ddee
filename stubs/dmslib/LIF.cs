// Stand-in for dmslib.LIF (outside DMS code, not in the repo): the licence information file. Create
// writes a licence request (company and user name, for the vendor); Read reads them back. It makes
// no key and grants nothing: Checker.Access decides access and refuses.
using System.IO;
using System.Xml.Serialization;

namespace dmslib
{
  public class LIF
  {
    public class DataType
    {
      public string Company = "";
      public string Username = "";
      public string MachineName = "";
    }

    public DataType Read(string filepath)
    {
      using (FileStream fs = File.OpenRead(filepath))
        return (DataType)new XmlSerializer(typeof(DataType)).Deserialize(fs);
    }

    public void Create(string folder, string filename, string company, string username)
    {
      DataType data = new DataType { Company = company, Username = username, MachineName = System.Environment.MachineName };
      using (FileStream fs = File.Create(Path.Combine(folder, filename)))
        new XmlSerializer(typeof(DataType)).Serialize(fs, data);
    }
  }
}
