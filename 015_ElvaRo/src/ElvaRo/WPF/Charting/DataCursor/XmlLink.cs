// XmlLink: declared in no part. Written from its only users, the data cursor configurations' XmlLinkResolved(XmlLink)
// handlers (Configure3D, ConfigurePolar, ConfigureSmith), which take it as a parameter and read no member of it.
namespace ElvaRo.WPF.Charting.DataCursor
{
    /// <summary>
    /// A resolved link of a configuration read from XML.
    /// </summary>
    internal class XmlLink
    {
    }
}
