// XmlLink: only the parameter type of the four data cursor configurations' XmlLinkResolved(XmlLink) handlers
// (ConfigureXY, Configure3D, ConfigurePolar, ConfigureSmith): their bodies are empty, nothing calls them and
// no member of it is read, so the type has no members.
namespace ElvaRo.WPF.Charting.DataCursor
{
    /// <summary>
    /// A resolved link of a configuration read from XML.
    /// </summary>
    internal class XmlLink
    {
    }
}
