/*
 * Turns XML into MarkupNode trees, picking each node's class by matching element names against a
 * registry of MarkupNode subclasses found by reflection in the executing assembly. FromXml fills
 * that registry on first use, then hands the tree to ReadNode, which recurses through child
 * elements and text. Before serialization, BuildEntityDeclarations replaces long attribute values
 * with entity references and returns the matching declarations. CloneNode copies a tree deeply.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Xml;

internal class MarkupNodeFactory
{
    /// <summary>
    /// Maps element names to node Types. It stays null until FromXml first runs, and ReadNode
    /// relies on it already being filled.
    /// </summary>
    private static Hashtable s_nodeTypes;

    private MarkupNodeFactory()
    {
    }

    public static MarkupNode FromXml(XmlDocument document, XmlElement root)
    {
        // When no root is given, the first element among the document's direct children is used.
        if (root == null)
        {
            foreach (XmlNode childNode in document.ChildNodes)
            {
                if (childNode.GetType() == typeof(XmlElement))
                {
                    root = (XmlElement)childNode;
                    break;
                }
            }
        }
        if (root == null)
        {
            return null;
        }
        if (s_nodeTypes == null)
        {
            RegisterNodeTypes();
        }
        // The root's name must be registered here, because unlike child elements it has no generic
        // fallback.
        MarkupNode node = (MarkupNode)((Type)s_nodeTypes[root.Name]).GetConstructor(new Type[0]).Invoke(new object[0]);
        ReadNode(node, document, root);
        return node;
    }

    private static void ReadNode(MarkupNode node, XmlDocument document, XmlElement element)
    {
        node.ReadAttributes(document, element);
        foreach (XmlNode childNode in element.ChildNodes)
        {
            // The type checks are exact, so only element and text nodes are read; comments, CDATA
            // sections and whitespace nodes are skipped.
            if (childNode.GetType() == typeof(XmlElement))
            {
                XmlElement xmlElement = (XmlElement)childNode;
                Type type = (Type)s_nodeTypes[xmlElement.Name];
                MarkupNode child = null;
                // An unregistered child name still produces a node: a jjkqc built from the element
                // name, which then gets read like any other.
                child = ((!(type == null)) ? ((MarkupNode)type.GetConstructor(new Type[0]).Invoke(new object[0])) : new jjkqc(xmlElement.Name));
                node.AddChild(child);
                ReadNode(child, document, xmlElement);
            }
            else if (childNode.GetType() == typeof(XmlText))
            {
                jjkpa textNode = new jjkpa(((XmlText)childNode).InnerText);
                node.AddChild(textNode);
            }
        }
    }

    private static void RegisterNodeTypes()
    {
        s_nodeTypes = new Hashtable();
        Type[] types = Assembly.GetExecutingAssembly().GetTypes();
        foreach (Type type in types)
        {
            // IsSubclassOf excludes MarkupNode itself, so only derived, non-abstract types that
            // have a parameterless constructor are registered.
            if (type.IsSubclassOf(typeof(MarkupNode)) && !type.IsAbstract)
            {
                ConstructorInfo constructor = type.GetConstructor(new Type[0]);
                if (constructor == null)
                {
                    continue;
                }
                // Each type is instantiated once to learn its ElementName, which advances the
                // shared node counter. A later type with the same name replaces an earlier one.
                MarkupNode node = (MarkupNode)constructor.Invoke(new object[0]);
                s_nodeTypes[node.ElementName] = node.GetType();
            }
        }
    }

    public static string BuildEntityDeclarations(XmlDocument document, XmlElement root)
    {
        Hashtable entityNames = new Hashtable();
        Hashtable valueCounts = new Hashtable();
        int entityCount = 0;
        CollectEntities(valueCounts, entityNames, document, root, ref entityCount);
        StringBuilder stringBuilder = new StringBuilder();
        foreach (string key in entityNames.Keys)
        {
            stringBuilder.Append(string.Format(jjkxj.mudtt(2984), entityNames[key], key.Replace(jjkxj.mudtt(3007), jjkxj.mudtt(2993))));
        }
        // The closing text is appended only when there are declarations, so with no long values
        // the result is an empty string.
        if (stringBuilder.Length != 0)
        {
            stringBuilder.Append(jjkxj.mudtt(2999));
        }
        return stringBuilder.ToString();
    }

    private static void CollectEntities(Hashtable valueCounts, Hashtable entityNames, XmlDocument document, XmlElement element, ref int entityCount)
    {
        ArrayList attributeNames = new ArrayList();
        // Names are collected first because SetAttributeNode below replaces attributes, and
        // changing the collection while enumerating it would fail.
        foreach (XmlAttribute attribute in element.Attributes)
        {
            attributeNames.Add(attribute.Name);
        }
        foreach (string attributeName in attributeNames)
        {
            string value = element.Attributes[attributeName].Value;
            if (valueCounts[value] == null)
            {
                valueCounts[value] = 1;
            }
            else
            {
                valueCounts[value] = (int)valueCounts[value] + 1;
            }
            // Only values longer than 30 characters become entities. A 31-character value is
            // converted, while a 30-character one stays inline.
            if (value.Length <= 30)
            {
                continue;
            }
            // Each distinct value gets one name, numbered by the counter passed by ref, so a value
            // repeated anywhere in the tree reuses the same entity.
            if (entityNames[value] == null)
            {
                entityCount++;
                string newName = jjkxj.mudtt(2954) + entityCount.ToString(new CultureInfo(jjkxj.mudtt(2956), useUserOverride: false));
                entityNames[value] = newName;
            }
            string entityName = (string)entityNames[value];
            XmlAttribute xmlAttribute = document.CreateAttribute(attributeName);
            xmlAttribute.AppendChild(document.CreateEntityReference(entityName));
            element.SetAttributeNode(xmlAttribute);
        }
        foreach (XmlNode childNode in element.ChildNodes)
        {
            if (childNode.GetType() == typeof(XmlElement))
            {
                CollectEntities(valueCounts, entityNames, document, (XmlElement)childNode, ref entityCount);
            }
        }
    }

    public static MarkupNode CloneNode(MarkupNode source)
    {
        // Requires a parameterless constructor on the source's type. ICloneable values are copied
        // through Clone. Other values are shared, and so are strings, because String.Clone returns
        // the same instance.
        MarkupNode copy = (MarkupNode)source.GetType().GetConstructor(new Type[0]).Invoke(new object[0]);
        foreach (string key in source.Attributes.Keys)
        {
            object value = source[key];
            if (typeof(ICloneable).IsInstanceOfType(value))
            {
                copy[key] = ((ICloneable)value).Clone();
            }
            else
            {
                copy[key] = value;
            }
        }
        // Children are cloned recursively, so the result is a fresh tree whose root has no parent.
        foreach (MarkupNode child in source.Children)
        {
            copy.AddChild(CloneNode(child));
        }
        return copy;
    }
}
