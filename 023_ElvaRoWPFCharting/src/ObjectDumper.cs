/*
 * Builds a recursive text dump of an object's public properties and writes it to a file.
 * DumpToFile draws a random session id and calls Dump, which tags each visited object with a
 * DumpMarkerAttribute through TypeDescriptor. A second visit in the same session then prints a
 * duplicate note instead of recursing again. Only types whose namespace contains the checked
 * substring are expanded property by property; other objects, primitives and strings print as
 * quoted ToString text. The static flags and type lists are shared by every call and change the
 * output for all callers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using ElvaRo.WPF.Charting.Markers;

namespace ElvaRo.WPF.Charting
{
  class ObjectDumper
  {
    // Toggle print flags here:
    public static bool ShowHashCodes = false; // whether to show hash codes
    public static bool SkipHiddenProperties = false; // whether to show only prop w/o hidden serialization : [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    /// <summary>
    /// The blacklist is checked only when SkipHiddenProperties is false, because its test is the
    /// else branch of the hidden-attribute test.
    /// </summary>
    public static List<Type> BlacklistedTypes = new List<Type>() { typeof(System.Windows.Forms.AccessibleObject) };
    /// <summary>
    /// Properties of these types, like true primitives, are printed as a quoted value and never
    /// expanded.
    /// </summary>
    public static List<Type> PrimitiveLikeTypes = new List<Type>() { typeof(string) }; // these are also considered primitive types, even if IsPrimitive == false

    /// <summary>
    /// Dumps this instance itself, whose namespace fails the expansion test, so the file holds just
    /// the header and the quoted ToString text.
    /// </summary>
    public void DumpToFile(bool bGettersAlso, string sFilePath)
    {
      ObjectDumper.DumpToFile(this, bGettersAlso, sFilePath);
    }

    public static void DumpToFile(object obj, bool bGettersAlso, string sFilePath)
    {
      // Trace.Assert only reports an empty path; execution continues, and the StreamWriter
      // constructor then rejects it.
      Trace.Assert(sFilePath.Length > 0, "No Path Set as argument!");

      DateTime dt = DateTime.Now;
      string sFilePathFinal = sFilePath;

      // last item is UNIQUE:
      string sEntireFile = ObjectDumper.Dump(obj, "", 0, new Random((int)DateTime.Now.ToFileTime()).Next());

      // The StreamWriter overwrites any existing file at the path, and the using block closes it
      // even if writing fails.
      using (System.IO.StreamWriter file = new System.IO.StreamWriter(sFilePathFinal))
      {
        file.WriteLine(sEntireFile);
        file.Flush();
      }
    }

    /// <summary>
    /// Attrib is the session id: objects already tagged with it return a duplicate note, and
    /// recursion stops at depth 100. The object stays tagged after the call, so a later Dump with
    /// the same id treats it as already seen.
    /// </summary>
    public static string Dump(object obj, string indent, int depth, int Attrib)
    {
      #region check if we already handled this obj
      DumpMarkerAttribute attrib = System.ComponentModel.TypeDescriptor.GetAttributes(obj)[typeof(DumpMarkerAttribute)] as DumpMarkerAttribute;
      // DuplicateCount starts at 1 and is incremented before printing, so the first repeat shows
      // dupl#2 and the next shows dupl#3.
      if (attrib != null && attrib.SessionId == Attrib)
        return "[dupl#" + (++attrib.DuplicateCount).ToString() + " : " + obj.ToString() + "\"";
      else if (depth >= 100)
        return "!ERR!depth>=100!MTM]";

      var customAttrib = new Attribute[] { new DumpMarkerAttribute(Attrib) }; // set the attribute here:
      // The tag is added before any property is visited, so a cycle back to this object ends as a
      // duplicate rather than looping.
      TypeDescriptor.AddAttributes(obj, customAttrib);
      #endregion
      string newline = "\r\n";
      string indent_new = indent + "  ";
      string toReturn = "";
      // Only the top-level call writes the header with the type name and the time.
      if (depth == 0)
      {
        toReturn = obj.GetType().Name + " object" + (ShowHashCodes ? "#" + obj.GetHashCode().ToString() + " " : "");
        toReturn += newline + "printed at " + DateTime.Now.ToString();
        toReturn += newline + "-------------------" + newline + newline;
      }

      // append the object's vital information to the output
      // NOT primitive = somewhat-implemented/uknown type = PRINT PROPERTIES RECURSIVELY
      // PRIMITIVE = very-well-implemented/very-known type of data = DO NOT PRINT PROPERTIES
      // IsPrimitive:
      // Gets a Boolean value indicating whether the current Type represents one of the primitive types. Byte Char Double Int16 Int32 Int64 IntPtr SByte Single UInt16 UInt32 UInt64 UIntPtr
      if ((obj.GetType().Namespace ?? "").Contains("LightningChart") == false)
        toReturn += "\"" + obj.ToString() + "\"";
      else if (obj.GetType().IsPrimitive == true) // DO NOT PRINT PROPERTIES OF THE BELOW
        toReturn += "\"" + obj.ToString() + "\"";
      else
      {
        // Expansion walks all public properties of the runtime type, numbered from 1.
        PropertyInfo[] pi = obj.GetType().GetProperties();
        string toReturn2 = ""; // to return if we're in here
        if (pi.Length == 0)
          toReturn += "\"" + obj.ToString() + "\"" + " + type is LightningChart-specific, but obj.GetProperties().Length==0 and hence we can't print it recursively";
        else
          toReturn += "." + " + type is LightningChart-specific, and obj.GetProperties().Length==" + pi.Length.ToString() + " and hence we're printing it recursively";
        // loop through the properties of the object
        int counter = 0;
        foreach (PropertyInfo prop in pi)
        {
          counter++;
          toReturn2 = newline + indent + "prop#" + counter.ToString() + ": " + prop.Name + (ShowHashCodes ? "#" + prop.GetHashCode().ToString() + " " : "") + ": ";
          if (prop.CanRead == true)
          {
            bool bDontPrintInthisCase = false;
            string strHiddenAttrib = "";
            // With SkipHiddenProperties on, only the first DesignerSerializationVisibility
            // attribute found, inherited ones included, decides whether the property is hidden.
            if (ObjectDumper.SkipHiddenProperties)
            {
              object[] attrs2 = prop.GetCustomAttributes(typeof(DesignerSerializationVisibilityAttribute), true);
              if (attrs2.Length > 0)
              {
                bDontPrintInthisCase = ((attrs2[0] as DesignerSerializationVisibilityAttribute).Visibility == DesignerSerializationVisibility.Hidden);
                if (bDontPrintInthisCase)
                  strHiddenAttrib = ", did not display due to [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]";
              }
            }
            else if (ObjectDumper.BlacklistedTypes.Contains(prop.PropertyType))
            {
              bDontPrintInthisCase = true;
              strHiddenAttrib = ", did not display due to blacklist";
            }

            if (bDontPrintInthisCase == false)
            {
              if (prop.PropertyType.IsPrimitive || ObjectDumper.PrimitiveLikeTypes.Contains(prop.PropertyType))
              {
                // Getter exceptions are written into the output, so one failing property does not
                // abort the whole dump.
                try
                {
                  // An indexed property cannot be read without index arguments, so its signature
                  // text is printed instead.
                  if (prop.GetIndexParameters().Length > 0)
                    toReturn2 += "\"" + prop.ToString() + "\"";
                  else
                    toReturn2 += "\"" + prop.GetValue(obj, null) + "\"";
                }
                catch (Exception e)
                {
                  toReturn2 += string.Format("Error retrieving value - {0}", e);
                }
              }
              else
              {
                try
                {
                  object value = prop.GetValue(obj, null);
                  // A list value prints its count and then each element, dumped one level deeper
                  // under its own prop# numbering.
                  if (value is System.Collections.IList)
                  {
                    toReturn2 += ", is a (list) and #elements=" + (value as System.Collections.IList).Count + ", here are these elements";
                    int counter3 = 0;
                    string replaceit = indent_new;
                    // Elements are dumped with an indent two spaces deeper than their labels, and
                    // the old indent is restored after the loop so later properties are not
                    // shifted.
                    indent_new += "  ";
                    foreach (object lstpart in (value as System.Collections.IList))
                    {
                      counter3++;
                      toReturn2 += newline + replaceit + "prop#" + counter3.ToString() + ": " + (ShowHashCodes ? "#" + lstpart.GetHashCode().ToString() + " " : "") + Dump(lstpart, indent_new, depth + 1, Attrib);
                    }
                    indent_new = replaceit;
                  }
                  else if (value != null)
                  {
                    // A value of the same runtime type as its parent is printed with ToString and
                    // not recursed, which stops chains such as a node pointing to another node of
                    // its own type.
                    if (value.GetType() != obj.GetType())
                      toReturn2 += Dump(value, indent_new, depth + 1, Attrib);
                    else // we don't want infinite recursions
                      toReturn2 += "\"" + value.ToString() + "\"" + " GETS VALUE AND IS NOT NULL and hence end of recursive depth for this branch";
                  }
                  else
                  {
                    toReturn2 += "#value==null for this prop";
                  }
                }
                catch (Exception e)
                {
                  toReturn2 += string.Format("Error retrieving value - {0}", e);
                }
              }
            }
            else
              toReturn2 += string.Format(", prop#{0} of this obj cannot be retrieved as a value", strHiddenAttrib);
          }
          else
            toReturn2 += ", Not Readable";

          if (toReturn2 != "")
            toReturn += toReturn2;
        }

      }

      return toReturn;
    }
  }
}
