/*
 * Writes a recursive text dump of an object's public properties to a file for debugging. The
 * file-writing overload picks a random key and passes it to the recursive DumpProperties. That
 * method tags each visited object with a ProcessedAttribute carrying the key through
 * TypeDescriptor, so a second visit within the same dump prints a skip line instead of recursing.
 * The walk covers readable properties and IList items, indents one tab per level, and stops at
 * depth 100 or at objects outside the namespaces it walks. The static settings WriteHashes,
 * CheckSerializationVisibilityAttr, SkippedTypes and StringTypes are shared by all calls and shape
 * the output.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Windows;
using System.Reflection;

namespace ElvaRo.WPF.Charting.Serialization
{
    /// <summary>
    /// Attribute for debugging purposes
    /// </summary>
    internal class ProcessedAttribute : Attribute
    {
        /// <summary>
        /// Key of the dump run that marked the object; only a mark whose key equals the current
        /// run's key counts as a repeat visit.
        /// </summary>
        public int ProcessKey = 0;
        /// <summary>
        /// Starts at 1 for the first visit and is pre-incremented on each repeat, so the second
        /// visit prints use number 2.
        /// </summary>
        public int UseCount = 1;

        public ProcessedAttribute(int ProcessKeyParam)
        {
            this.ProcessKey = ProcessKeyParam;
        }
    }

    internal class SerializationTools
    {
         #region Serialization Tools
        /// <summary>
        /// When true, hash codes of the root item, of each property and of each list item are added
        /// to the output.
        /// </summary>
        public static bool WriteHashes = false;
        /// <summary>
        /// When true, properties are filtered by DesignerSerializationVisibility and SkippedTypes
        /// is not consulted; when false, only SkippedTypes filters.
        /// </summary>
        public static bool CheckSerializationVisibilityAttr = false;

        /// <summary>
        /// Property types listed here are neither read nor walked when
        /// CheckSerializationVisibilityAttr is false.
        /// </summary>
        public static List<Type> SkippedTypes = new List<Type>() { 
            typeof(AccessibleObject)
        };

        /// <summary>
        /// Property types listed here are printed by value, like primitives, instead of being
        /// walked.
        /// </summary>
        public static List<Type> StringTypes = new List<Type>() { 
            typeof(String) 
        };

        public void DumpProperties(bool Serialize, string path)
        {
            // Dumps this instance through the static file-writing overload.
            DumpProperties(this, Serialize, path);
        }

        /// <summary>
        /// Dumps the properties to a file.
        /// </summary>
        public static void DumpProperties(object obj, bool Serialize, string path)
        {
            // An empty path fails the assertion before any work is done.
            Trace.Assert(path.Length > 0, "Invalid path given.");

            string outFile = path;

            // A fresh random key per dump keeps marks left by earlier dumps from counting as
            // visits in this one, since the TypeDescriptor attributes are not removed here.
            System.Random rnd = new Random((int)DateTime.Now.ToFileTime());
            int processKey = rnd.Next();

            string strDump = DumpProperties(obj, "", 0, processKey);

                // This StreamWriter constructor overwrites any existing file at the path.
                using (StreamWriter sw = new StreamWriter(outFile))
                { sw.WriteLine(strDump); sw.Flush(); }            
        }

        
        /// <summary>
        /// Dumps the properties of the item recursively into a string.
        /// </summary>
        public static string DumpProperties(object item, string Intend, int CurDepth, int ProcessKey)
        {
            // Used for detecting already processed objects.
            ProcessedAttribute attr = TypeDescriptor.GetAttributes(item)[typeof(ProcessedAttribute)] as ProcessedAttribute;
            // A mark with the current key means this object was already walked in this run, which
            // also breaks reference cycles.
            if (attr != null && attr.ProcessKey == ProcessKey)
            {
                return "[SKIPPED, ALREADY PROCESSED, use number " + (++attr.UseCount) + "] '" + item.ToString() + "'"; // No dump
            }

            // Depth counts nested objects and list items; at 100 the walk returns a marker string
            // instead of recursing.
            if (CurDepth >= 100)
            {
                return "STOPPED PROCESSING AT RECURSION LEVEL 100!!!"; // No Dump
            }

            // Set attributes to mark this as processed... // Just for marking the object for checks...
            Attribute[] markAttrs = new Attribute[1];
            markAttrs[0] = new ProcessedAttribute(ProcessKey);
            // Marking before walking the children means a child that refers back to this object
            // hits the repeat check above.
            TypeDescriptor.AddAttributes(item, markAttrs);
            
            string NewLine = "\r\n";
            // Children's property lines are indented one tab deeper than this object's.
            string IntendMod = Intend + "\t";
            string PropDump = "";

            Type itemType = item.GetType();
            string Namespace = itemType.Namespace ?? "";
            // Only the root call writes the header with the type name and generation time.
            if (CurDepth == 0)
            {
                PropDump = itemType.Name + " propertydump: " + (WriteHashes ? "( " + item.GetHashCode() + ")" : ""); // do not display hashes by default                
                PropDump = PropDump + NewLine + "  Generated " + DateTime.Now.ToString();
                PropDump = PropDump + NewLine + "==================" + NewLine + NewLine;
            }


            // Objects outside namespaces containing "LightningChart.", including types with no
            // namespace, are written with ToString and not walked.
            if (!Namespace.Contains("LightningChart."))
            {
                PropDump = PropDump + "'" + item.ToString() + "'";
                return PropDump;
            }
            // Primitive values are printed with ToString rather than reflected.
            if (itemType.IsPrimitive)
            {
                PropDump = PropDump + "'" + item.ToString() + "'";
                return PropDump;
            }

            // GetProperties without binding flags returns only public instance properties.
            PropertyInfo[] props = itemType.GetProperties();
            string dump = "";

            if (props.Length == 0)
                PropDump = PropDump + "'" + item.ToString() + "' [No Properties]";
            else
                PropDump = PropDump + "[" + props.Length + " properties]";

            int sn = 0;
            foreach (PropertyInfo propInfo in props)
            {
                sn++;
                // Each property line starts with a 1-based number; for example, the third property
                // of the root is written as a new line, the indent, then "#3: Name: ".
                dump = NewLine + Intend + "#" + sn + ": " + propInfo.Name + (WriteHashes ? "( " + propInfo.GetHashCode() + ")" : "") + ": ";
                if (propInfo.CanRead)
                {
                    bool CanDump = false;
                    string SkippedReason = "";

                    if (CheckSerializationVisibilityAttr)
                    {
                        object[] attrs = propInfo.GetCustomAttributes(typeof(System.ComponentModel.DesignerSerializationVisibilityAttribute), true);
                        if (attrs.Length > 0)
                        {
                            // Here CanDump true means skip: a property whose first
                            // DesignerSerializationVisibility attribute is Hidden is skipped,
                            // while Visible or Content properties are dumped.
                            CanDump = (attrs[0] as System.ComponentModel.DesignerSerializationVisibilityAttribute).Visibility == System.ComponentModel.DesignerSerializationVisibility.Hidden;

                            if (CanDump)
                                SkippedReason = "Skipped due DesignerSerializationVisibility = hidden";
                        }
                    }
                    else
                    {
                        // FALLBACK...
                        if (SkippedTypes.Contains(propInfo.PropertyType))
                        {
                            CanDump = true; // I.e. skip if ...
                            SkippedReason = "Type in the skip type list.";
                        }
                    }

                    if (!CanDump)
                    {
                        if (propInfo.PropertyType.IsPrimitive || StringTypes.Contains(propInfo.PropertyType))
                        {
                            try
                            {
                                // Indexed properties would need index arguments for GetValue, so
                                // their signature is printed instead of a value.
                                if (propInfo.GetIndexParameters().Length > 0)
                                {
                                    dump = dump + "'" + propInfo.ToString() + "' [INDEXED PROPERTY]";
                                }
                                else
                                {
                                    dump = dump + "'" + propInfo.GetValue(item, null) + "'";
                                }
                            }
                            catch (Exception ex)
                            {
                                // A getter failure is written inline with the exception's full
                                // text, and the loop goes on with the next property.
                                dump += string.Format("[EXCEPTION ENCOUNTERED '{0}']", ex);
                            }
                        }
                        else
                        {

                            try
                            {
                                object subItem = propInfo.GetValue(item, null);

                                // Lists are expanded item by item; a null value is not an IList
                                // and falls through to the NULL branch.
                                if (subItem is System.Collections.IList) // List Support
                                {
                                    System.Collections.IList list = subItem as System.Collections.IList;

                                    dump = dump + "[LIST of " + list.Count + " items]";
                                    int subi = 0;

                                    string OrigIntend = IntendMod;
                                    // Items sit at the children's indent and their own properties
                                    // one tab deeper; the indent is restored after the loop so
                                    // later properties are unaffected.
                                    IntendMod += "\t";
                                    foreach (object o in list)
                                    {
                                        subi++;
                                        dump = dump + NewLine + OrigIntend + "#" + subi + ": " + (WriteHashes ? "( " + o.GetHashCode() + ")" : "") + ": "
                                                + DumpProperties(o, IntendMod, CurDepth + 1, ProcessKey);
                                        
                                    }

                                    IntendMod = OrigIntend;
                                }
                                else if (subItem != null)
                                {
                                    // Only the exact runtime type is compared, so a child of
                                    // another type that refers back to the parent is caught by the
                                    // processed mark instead.
                                    if (subItem.GetType() != item.GetType())  // Do not get stuck if subitem returns sameitem...
                                        dump += DumpProperties(subItem, IntendMod, CurDepth + 1, ProcessKey); // Recursion
                                    else
                                        dump = dump + "'" + subItem.ToString() + "' [SKIPPED DUE SAME TYPE AS PARENT]";
                                }
                                else dump += "NULL";
                            }
                            catch (Exception ex)
                            {
                                dump += string.Format("[EXCEPTION ENCOUNTERED '{0}']", ex);
                            }
                        }
                    }
                    else
                    {
                        // The printed reason comes from whichever filter applied.
                        dump += string.Format("[SKIPPED] - {0}", SkippedReason);
                    }
                }
                else
                { dump += " [UNREADABLE]"; } // debug mark
                if (dump != "") PropDump += dump;
            }

            // The result is the header (root only), the property count summary, and one line per
            // property with nested dumps inline.
            return PropDump;
        }
        #endregion
    }
}
