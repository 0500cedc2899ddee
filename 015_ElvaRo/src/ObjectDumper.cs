/*
 * Writes a recursive, reflection-based text dump of an object graph's public properties to a file.
 * Save picks a random marker for each run. Dump tags every object it enters with a
 * CommentsAttribute carrying that marker through TypeDescriptor, so a later visit in the same run
 * only bumps the tag's Counter and stops there, which breaks cycles. Depth is capped at 100.
 * Primitive and DirectTypes properties print through ToString, IList values are walked item by
 * item, and other values recurse unless they share the owner's runtime type. The static settings
 * are process-wide and shape every later dump.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;
using System.Collections;
using System.Reflection;

internal class ObjectDumper
{
    /// <summary>
    /// These statics are shared by all calls, so changing them affects every dump that follows.
    /// </summary>
    public static bool ShowHashCodes = false;
    public static bool UseDesignerVisibility = false;
    /// <summary>
    /// Contains compares types by equality, so only properties declared exactly as a listed type
    /// are hidden, not subclasses of it.
    /// </summary>
    public static List<Type> HiddenTypes = new List<Type>() { typeof(AccessibleObject) };
    /// <summary>
    /// Properties declared exactly as one of these types are printed with ToString instead of being
    /// walked as objects.
    /// </summary>
    public static List<Type> DirectTypes = new List<Type>() { typeof(string) };

    public void Save(bool reserved, string path)
    {
        Save(this, reserved, path);
    }

    public static void Save(object obj, bool reserved, string path)
    {
        // A fresh marker per Save means tags left on objects by earlier runs normally fail the
        // marker comparison in Dump.
        int marker = new Random((int)DateTime.Now.ToFileTime()).Next();
        string text = Dump(obj, "", 0, marker);
        // StreamWriter(path) overwrites any existing file at that path, and the using block closes
        // it.
        using (StreamWriter writer = new StreamWriter(path))
        {
            writer.WriteLine(text);
            writer.Flush();
        }
    }

    public static string Dump(object obj, string indent, int depth, int marker)
    {
        // GetAttributes includes attributes added to this instance through AddAttributes, so a tag
        // with the current marker means the object was already entered this run.
        CommentsAttribute visited = TypeDescriptor.GetAttributes(obj)[typeof(CommentsAttribute)] as CommentsAttribute;
        if (visited != null && visited.HashCode == marker)
        {
            // Counter starts at 1 from the constructor, so the first revisit raises it to 2.
            visited.Counter++;
            return "" + visited.Counter.ToString() + "" + obj.ToString() + "";
        }
        // The visit check comes first, so revisits are still counted at any depth; at depth 100
        // the object is returned without being tagged.
        if (depth >= 100)
        {
            return "";
        }
        // Tagging happens before the properties are walked, so a reference back to this object
        // found during recursion is caught by the check above.
        TypeDescriptor.AddAttributes(obj, new Attribute[] { new CommentsAttribute(marker) });

        string newLine = "";
        string childIndent = indent + "";
        string result = "";
        Type type = obj.GetType();
        string typeNamespace = type.Namespace;

        // Only the top-level call writes the type name and current time header.
        if (depth == 0)
        {
            result = type.Name + "" + (ShowHashCodes ? "" + obj.GetHashCode().ToString() + "" : "");
            result = result + newLine + "" + DateTime.Now.ToString();
            result = result + newLine + "" + newLine + newLine;
        }

        if (typeNamespace == null || !typeNamespace.Contains(""))
        {
            result = result + "" + obj.ToString() + "";
        }
        else if (type.IsPrimitive)
        {
            result = result + "" + obj.ToString() + "";
        }
        else
        {
            // GetProperties() returns the public properties, both instance and static.
            PropertyInfo[] properties = type.GetProperties();
            string line = "";
            if (properties.Length == 0)
            {
                result = result + "" + obj.ToString() + "";
            }
            else
            {
                result = result + "" + properties.Length.ToString() + "";
            }

            int index = 0;
            foreach (PropertyInfo property in properties)
            {
                // The index counts every property, including hidden and unreadable ones, so the
                // numbering follows the property order.
                index++;
                line = newLine + indent + "" + index.ToString() + "" + property.Name
                    + (ShowHashCodes ? "" + property.GetHashCode().ToString() + "" : "") + "";

                if (property.CanRead)
                {
                    bool hidden = false;
                    string reason = "";
                    // When designer visibility is on, HiddenTypes is not consulted at all, because
                    // the two checks are exclusive.
                    if (UseDesignerVisibility)
                    {
                        object[] attributes = property.GetCustomAttributes(typeof(DesignerSerializationVisibilityAttribute), true);
                        if (attributes.Length != 0)
                        {
                            // Only the first DesignerSerializationVisibilityAttribute found,
                            // inherited ones included, decides visibility.
                            hidden = (attributes[0] as DesignerSerializationVisibilityAttribute).Visibility == DesignerSerializationVisibility.Hidden;
                            if (hidden)
                            {
                                reason = "";
                            }
                        }
                    }
                    else if (HiddenTypes.Contains(property.PropertyType))
                    {
                        hidden = true;
                        reason = "";
                    }

                    if (!hidden)
                    {
                        if (property.PropertyType.IsPrimitive || DirectTypes.Contains(property.PropertyType))
                        {
                            try
                            {
                                // Indexed properties cannot be read with a null index list, so
                                // their signature is written in place of a value.
                                if (property.GetIndexParameters().Length != 0)
                                {
                                    line = line + "" + property.ToString() + "";
                                }
                                else
                                {
                                    // The null-conditional call makes a null value append nothing
                                    // instead of throwing.
                                    line = line + "" + property.GetValue(obj, null)?.ToString() + "";
                                }
                            }
                            catch (Exception ex)
                            {
                                // Getter exceptions are caught here so the remaining properties
                                // are still dumped.
                                line += string.Format("", ex);
                            }
                        }
                        else
                        {
                            try
                            {
                                object value = property.GetValue(obj, null);
                                // Any IList, arrays included, is walked item by item with depth +
                                // 1 rather than recursed into as a single object.
                                IList list = value as IList;
                                if (list != null)
                                {
                                    line = line + "" + list.Count.ToString() + "";
                                    int itemIndex = 0;
                                    // The child indent is widened only for the items and restored
                                    // afterwards, so later properties keep the original indent.
                                    string savedIndent = childIndent;
                                    childIndent += "";
                                    foreach (object item in list)
                                    {
                                        itemIndex++;
                                        line = line + newLine + savedIndent + "" + itemIndex.ToString() + ""
                                            + (ShowHashCodes ? "" + item.GetHashCode().ToString() + "" : "")
                                            + Dump(item, childIndent, depth + 1, marker);
                                    }
                                    childIndent = savedIndent;
                                }
                                else if (value != null)
                                {
                                    // A value of exactly the owner's runtime type is printed with
                                    // ToString instead of being walked, which cuts chains of
                                    // same-typed objects before the visit check or depth limit is
                                    // needed.
                                    if (value.GetType() != obj.GetType())
                                    {
                                        line += Dump(value, childIndent, depth + 1, marker);
                                    }
                                    else
                                    {
                                        line = line + "" + value.ToString() + "";
                                    }
                                }
                                else
                                {
                                    line += "";
                                }
                            }
                            catch (Exception ex)
                            {
                                // A throwing getter or nested dump is recorded on this property's
                                // line, and the loop continues with the next property.
                                line += string.Format("", ex);
                            }
                        }
                    }
                    else
                    {
                        line += string.Format("", reason);
                    }
                }
                else
                {
                    line += "";
                }

                if (line != "")
                {
                    result += line;
                }
            }
        }
        return result;
    }
}
