/*
 * A tree node for markup that holds its attributes in a hashtable, keeps an ordered list of
 * children and a link to its parent, and writes itself out as an XML element. WriteTo recurses
 * depth first, building each child element inside its parent before that parent is attached. ToXml
 * wraps the whole tree in a new document with a DOCTYPE and, optionally, entity declarations from
 * MarkupNodeFactory. Each node gets a default Id from a static counter shared by all instances.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

internal class MarkupNode
{
    protected ArrayList m_children;

    protected Hashtable m_attributes;

    protected MarkupNode m_parent;

    /// <summary>
    /// Shared across all nodes and only ever incremented, so each Initialize call yields a new
    /// number.
    /// </summary>
    protected static int s_nodeCounter;

    private string m_idPrefix = jjkxj.mudtt(1995);

    public string Id
    {
        get
        {
            return (string)m_attributes[jjkxj.mudtt(1991)];
        }
        set
        {
            m_attributes[jjkxj.mudtt(1547)] = value;
        }
    }

    public ArrayList Children => m_children;

    public Hashtable Attributes => m_attributes;

    public MarkupNode Parent => m_parent;

    public virtual string ElementName => jjkxj.mudtt(2902);

    public object this[string attname]
    {
        get
        {
            return m_attributes[attname];
        }
        set
        {
            m_attributes[attname] = value;
        }
    }

    public MarkupNode()
    {
        Initialize();
    }

    /// <summary>
    /// Initialize runs first and assigns a generated Id, advancing the counter, before the given id
    /// overwrites it.
    /// </summary>
    public MarkupNode(string id)
    {
        m_idPrefix = jjkxj.mudtt(1998);
        Initialize();
        Id = id;
    }

    protected void Initialize()
    {
        m_children = new ArrayList();
        m_attributes = new Hashtable();
        // Both parts are formatted with a fixed culture that ignores user overrides, so generated
        // ids do not vary with machine settings.
        Id = m_idPrefix.ToString(new CultureInfo(jjkxj.mudtt(1985), useUserOverride: false)) + s_nodeCounter.ToString(new CultureInfo(jjkxj.mudtt(1985), useUserOverride: false));
        s_nodeCounter++;
    }

    /// <summary>
    /// Copies every XML attribute as a string, replacing any existing value stored under the same
    /// name.
    /// </summary>
    public virtual void ReadAttributes(XmlDocument document, XmlElement element)
    {
        foreach (XmlAttribute attribute in element.Attributes)
        {
            this[attribute.Name] = attribute.Value;
        }
    }

    public virtual void WriteTo(XmlDocument document, XmlElement parent)
    {
        XmlElement xmlElement = document.CreateElement("", ElementName, document.NamespaceURI);
        foreach (string key in m_attributes.Keys)
        {
            xmlElement.SetAttribute(key, document.NamespaceURI, m_attributes[key].ToString());
        }
        foreach (object child in m_children)
        {
            ((MarkupNode)child).WriteTo(document, xmlElement);
        }
        // A null parent means this node is the root, so its element becomes the document element.
        if (parent == null)
        {
            document.AppendChild(xmlElement);
        }
        else
        {
            parent.AppendChild(xmlElement);
        }
    }

    public override string ToString()
    {
        return jjkxj.mudtt(1702) + ElementName + jjkxj.mudtt(1672) + Id + jjkxj.mudtt(1678);
    }

    public string ToXml(bool declareEntities)
    {
        string entityDeclarations = "";
        XmlDocument xmlDocument = new XmlDocument();
        string attributeNamespace = jjkxj.mudtt(1760);
        XmlElement xmlElement = xmlDocument.CreateElement("", ElementName, xmlDocument.NamespaceURI);
        XmlAttribute xmlAttribute = xmlDocument.CreateAttribute("", jjkxj.mudtt(2267), attributeNamespace);
        xmlAttribute.Value = jjkxj.mudtt(2257);
        xmlElement.Attributes.Append(xmlAttribute);
        // If SetAttribute rejects an attribute, it is retried under a name built from the
        // namespace URI, a separator and the key.
        foreach (string key in m_attributes.Keys)
        {
            try
            {
                xmlElement.SetAttribute(key, xmlDocument.NamespaceURI, m_attributes[key].ToString());
            }
            catch (Exception)
            {
                xmlElement.SetAttribute(xmlDocument.NamespaceURI + jjkxj.mudtt(2876) + key, m_attributes[key].ToString());
            }
        }
        foreach (object child in m_children)
        {
            ((MarkupNode)child).WriteTo(xmlDocument, xmlElement);
        }
        xmlDocument.AppendChild(xmlElement);
        // Building the declarations also rewrites long attribute values in xmlDocument into entity
        // references, so it has to run before the document is saved.
        if (declareEntities)
        {
            entityDeclarations = MarkupNodeFactory.BuildEntityDeclarations(xmlDocument, xmlDocument.DocumentElement);
        }
        MemoryStream memoryStream = new MemoryStream();
        // UTF8Encoding created with its parameterless constructor, which emits no byte order mark.
        XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, new UTF8Encoding());
        xmlTextWriter.Formatting = Formatting.Indented;
        xmlTextWriter.WriteStartDocument(standalone: true);
        xmlTextWriter.WriteDocType(jjkxj.mudtt(2878), jjkxj.mudtt(2866), jjkxj.mudtt(2842), entityDeclarations);
        xmlDocument.Save(xmlTextWriter);
        byte[] bytes = memoryStream.ToArray();
        string result = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
        xmlTextWriter.Close();
        return result;
    }

    public virtual void AddChild(MarkupNode child)
    {
        // A node can have only one parent. Adding a node that already has one throws instead of
        // moving it.
        if (child.Parent != null)
        {
            throw new MarkupNodeException(jjkxj.mudtt(2891), child.ToString());
        }
        m_children.Add(child);
        child.m_parent = this;
    }

    /// <summary>
    /// Adds the children in order. If one fails, the children added before it stay attached.
    /// </summary>
    public virtual void AddChildren(params MarkupNode[] children)
    {
        foreach (MarkupNode child in children)
        {
            AddChild(child);
        }
    }
}
