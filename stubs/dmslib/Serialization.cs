// Stand-in for dmslib (outside DMS code, not in the repo): saves and loads settings objects as XML.
using System;
using System.IO;
using System.Xml.Serialization;

namespace dmslib
{
  public static class Serialization
  {
    public static void SerializeObject<T>(string filepath, T obj)
    {
      using (FileStream fs = File.Create(filepath))
        new XmlSerializer(typeof(T)).Serialize(fs, obj);
    }

    public static T DeserializeObject<T>(string filepath)
    {
      using (FileStream fs = File.OpenRead(filepath))
        return (T)new XmlSerializer(typeof(T)).Deserialize(fs);
    }

    /// <summary>A file name with the given extension that is not yet taken in the temporary folder.</summary>
    public static string GetFilename(MainData mainData, string extension)
    {
      string folder = Path.Combine(mainData.mainDirectoryPath, mainData.LSTempFolder);
      Directory.CreateDirectory(folder);
      string name;
      int n = 0;
      do name = DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_" + (n++) + "." + extension.ToLowerInvariant();
      while (File.Exists(Path.Combine(folder, name)));
      return name;
    }
  }
}
