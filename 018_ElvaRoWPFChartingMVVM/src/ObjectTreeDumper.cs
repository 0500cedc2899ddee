/*
 * Renders an object and its readable public properties as an indented, numbered text tree,
 * recursing into child objects and list items, and can write that text to a file. Each top-level
 * dump draws a random key. Every visited object is tagged, through TypeDescriptor, with an
 * ObjectReferenceAttribute carrying that key. A later encounter of the same object under the same
 * key then prints a back-reference with a running count instead of recursing again. Recursion also
 * stops at depth 100. The static fields are shared switches read on every call, so changing them
 * affects every later dump in the process.
 */
#define TRACE

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using ElvaRo.WPF.ChartingMVVM;

/// <summary>
/// Writes the property tree of an object as readable text.
/// </summary>
internal class ObjectTreeDumper
{
    /// <summary>
    /// When true, the root header, each property line and each list item also print a hash code.
    /// </summary>
    public static bool IncludeHashCodes = false;
    /// <summary>
    /// When true, properties whose DesignerSerializationVisibility is Hidden are skipped and
    /// HiddenTypes is not consulted; when false, only HiddenTypes decides what is hidden.
    /// </summary>
    public static bool UseDesignerVisibility = false;
    /// <summary>
    /// Properties of these exact types are reported as hidden instead of being read, unless
    /// UseDesignerVisibility is on.
    /// </summary>
    public static List<Type> HiddenTypes = new List<Type>() { typeof(System.Windows.Forms.AccessibleObject) };
    /// <summary>
    /// Property types printed straight from their value with ToString, like primitives, instead of
    /// being walked.
    /// </summary>
    public static List<Type> PlainTypes = new List<Type>() { typeof(string) };

    /// <summary>
    /// Dumps this dumper instance itself through the static overload, passing option along.
    /// </summary>
    public void Dump(bool option, string fileName)
    {
        Dump(this, option, fileName);
    }

    public static void Dump(object obj, bool option, string fileName)
    {
        // Trace.Assert stays compiled because TRACE is defined at the top; an empty name fails the
        // assertion before any file is opened.
        Trace.Assert(fileName.Length != 0, StringTable.Get(90459));
        string path = fileName;
        // A fresh key per dump means marks left on objects by earlier dumps carry other keys, so
        // they are not mistaken for visits in this one.
        int key = new Random((int)DateTime.Now.ToFileTime()).Next();
        string text = Dump(obj, "", 0, key);
        // The whole text is built in memory first; StreamWriter on a path creates the file or
        // overwrites an existing one.
        using (StreamWriter writer = new StreamWriter(path))
        {
            writer.WriteLine(text);
            writer.Flush();
        }
    }

    /// <summary>
    /// Returns the text for obj at the given depth. Indent prefixes its property lines, and the
    /// same key must be passed down the whole walk so the visited marks line up.
    /// </summary>
    public static string Dump(object obj, string indent, int depth, int key)
    {
        // A mark with this walk's key means obj was already printed here or is an ancestor on the
        // current path.
        ObjectReferenceAttribute mark = TypeDescriptor.GetAttributes(obj)[typeof(ObjectReferenceAttribute)] as ObjectReferenceAttribute;
        if (mark != null && mark.ProcessKey == key)
        {
            // The first visit sets the count to 1, so the second encounter prints 2 and the third
            // prints 3.
            mark.ReferenceCount++;
            return StringTable.Get(90487) + mark.ReferenceCount.ToString() + StringTable.Get(89752) + obj.ToString() + StringTable.Get(89732);
        }
        // Depth 100 returns a fixed marker, so levels 0 through 99 are expanded at most.
        if (depth >= 100)
        {
            return StringTable.Get(89734);
        }

        Attribute[] attrs = new Attribute[] { new ObjectReferenceAttribute(key) };
        // The mark is added before any child is walked, so a property leading back to obj hits the
        // check above instead of recursing without end.
        TypeDescriptor.AddAttributes(obj, attrs);

        string newLine = StringTable.Get(89771);
        string childIndent = indent + StringTable.Get(89814);
        string result = "";
        Type type = obj.GetType();
        string ns = type.Namespace ?? "";

        // Only the root gets the header with type name, optional hash code and the current time.
        if (depth == 0)
        {
            result = type.Name + StringTable.Get(89808) + (IncludeHashCodes ? StringTable.Get(89792) + obj.GetHashCode().ToString() + StringTable.Get(89795) : "");
            result = result + newLine + StringTable.Get(89805) + DateTime.Now.ToString();
            result = result + newLine + StringTable.Get(89842) + newLine + newLine;
        }

        // Objects whose namespace lacks the text from the string table, and primitives, are
        // printed as their ToString value only; everything else is expanded by its public
        // properties.
        if (!ns.Contains(StringTable.Get(89837)))
        {
            result = result + StringTable.Get(89732) + obj.ToString() + StringTable.Get(89732);
        }
        else if (type.IsPrimitive)
        {
            result = result + StringTable.Get(89732) + obj.ToString() + StringTable.Get(89732);
        }
        else
        {
            // GetProperties returns public instance and static properties, indexers included, and
            // the count header below counts all of them.
            PropertyInfo[] props = type.GetProperties();
            string line = "";
            if (props.Length == 0)
            {
                result = result + StringTable.Get(89732) + obj.ToString() + StringTable.Get(89629);
            }
            else
            {
                result = result + StringTable.Get(89615) + props.Length.ToString() + StringTable.Get(89609);
            }

            int index = 0;
            foreach (PropertyInfo prop in props)
            {
                index++;
                // Property lines are numbered from 1 and sit at the caller's indent, while nested
                // values use childIndent, one step deeper.
                line = newLine + indent + StringTable.Get(89662) + index.ToString() + StringTable.Get(89656) + prop.Name
                    + (IncludeHashCodes ? StringTable.Get(89792) + prop.GetHashCode().ToString() + StringTable.Get(89795) : "")
                    + StringTable.Get(89656);

                if (prop.CanRead)
                {
                    bool hidden = false;
                    string reason = "";
                    if (UseDesignerVisibility)
                    {
                        // Inherited attributes are included, and only the first one found is
                        // looked at.
                        object[] visibility = prop.GetCustomAttributes(typeof(DesignerSerializationVisibilityAttribute), true);
                        if (visibility.Length != 0)
                        {
                            hidden = (visibility[0] as DesignerSerializationVisibilityAttribute).Visibility == DesignerSerializationVisibility.Hidden;
                            if (hidden)
                            {
                                reason = StringTable.Get(89659);
                            }
                        }
                    }
                    else if (HiddenTypes.Contains(prop.PropertyType))
                    {
                        hidden = true;
                        reason = StringTable.Get(89712);
                    }

                    if (!hidden)
                    {
                        if (prop.PropertyType.IsPrimitive || PlainTypes.Contains(prop.PropertyType))
                        {
                            try
                            {
                                // Indexers cannot be read with a null index list, so their
                                // signature is printed instead of a value.
                                if (prop.GetIndexParameters().Length != 0)
                                {
                                    line = line + StringTable.Get(89732) + prop.ToString() + StringTable.Get(90004);
                                }
                                else
                                {
                                    // A null value prints nothing between the surrounding texts
                                    // because of the null-conditional call.
                                    line = line + StringTable.Get(89732) + prop.GetValue(obj, null)?.ToString() + StringTable.Get(89732);
                                }
                            }
                            catch (Exception ex)
                            {
                                // Getter exceptions are written into the text instead of stopping
                                // the dump.
                                line += string.Format(StringTable.Get(89985), ex);
                            }
                        }
                        else
                        {
                            try
                            {
                                object value = prop.GetValue(obj, null);
                                // Any IList, such as an array or List<T>, is expanded item by
                                // item; other enumerables fall through to the object branch.
                                IList list = value as IList;
                                if (list != null)
                                {
                                    line = line + StringTable.Get(90023) + list.Count.ToString() + StringTable.Get(90025);
                                    int itemIndex = 0;
                                    // childIndent is widened for the items' contents and restored
                                    // after the loop, so later properties keep their nesting. With
                                    // indent at zero steps, item lines sit one step deep and the
                                    // items' own properties two steps deep.
                                    string itemIndent = childIndent;
                                    childIndent += StringTable.Get(89814);
                                    foreach (object item in list)
                                    {
                                        itemIndex++;
                                        line = line + newLine + itemIndent + StringTable.Get(89662) + itemIndex.ToString() + StringTable.Get(89656)
                                            + (IncludeHashCodes ? StringTable.Get(89792) + item.GetHashCode().ToString() + StringTable.Get(89795) : "")
                                            + Dump(item, childIndent, depth + 1, key);
                                    }
                                    childIndent = itemIndent;
                                }
                                else if (value != null)
                                {
                                    // A value of exactly obj's runtime type is printed with
                                    // ToString and not walked, which cuts off chains of same-type
                                    // objects; subclasses and other types still recurse.
                                    if (value.GetType() != obj.GetType())
                                    {
                                        line += Dump(value, childIndent, depth + 1, key);
                                    }
                                    else
                                    {
                                        line = line + StringTable.Get(89732) + value.ToString() + StringTable.Get(90065);
                                    }
                                }
                                else
                                {
                                    line += StringTable.Get(90109);
                                }
                            }
                            catch (Exception ex)
                            {
                                line += string.Format(StringTable.Get(89985), ex);
                            }
                        }
                    }
                    else
                    {
                        // Hidden properties are never read, so their getters do not run; the text
                        // names the reason chosen above.
                        line += string.Format(StringTable.Get(90106), reason);
                    }
                }
                else
                {
                    // Write-only properties get a fixed note and no value.
                    line += StringTable.Get(90090);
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
