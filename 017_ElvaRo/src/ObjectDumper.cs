/*
 * Writes a text dump of an object and its public properties, found by reflection, to a file.
 * WriteToFile makes a seed and calls Dump, which recurses into property values and list items and
 * builds one string. Dump tags each visited object with a DumpSeedAttribute carrying that seed
 * through TypeDescriptor, so an object met again in the same run is written as a short note
 * instead of being walked again. The static fields are global switches read by every Dump call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows;
using Microsoft.Win32;
using System.IO;
using System.Reflection;

class ObjectDumper
{
	public static bool ShowHashCodes = false;

	public static bool UseDesignerVisibility = false;

	public static List<Type> IgnoredTypes = new List<Type> { typeof(AccessibleObject) };

	public static List<Type> PlainValueTypes = new List<Type> { typeof(string) };

	public void WriteToFile(bool append, string path)
	{
		WriteToFile(this, append, path);
	}

	public static void WriteToFile(object target, bool append, string filePath)
	{
		string path = filePath;
		// A new seed for each call keeps tags added by earlier dumps from matching this run.
		int seed = new Random((int)DateTime.Now.ToFileTime()).Next();
		string value = Dump(target, "", 0, seed);
		// The append argument decides whether existing content is kept or overwritten.
		using (StreamWriter streamWriter = new StreamWriter(path, append))
		{
			streamWriter.WriteLine(value);
			streamWriter.Flush();
		}
	}

	public static string Dump(object target, string indentation, int depth, int seed)
	{
		DumpSeedAttribute seedAttribute = TypeDescriptor.GetAttributes(target)[typeof(DumpSeedAttribute)] as DumpSeedAttribute;
		// The seed check runs before the depth check, so an object revisited at any depth gets the
		// note. VisitCount starts at 1 and is pre-incremented, so the first revisit prints 2.
		if (seedAttribute != null && seedAttribute.Seed == seed)
		{
			return "Circular refers seed: " + ++seedAttribute.VisitCount + ": Object: " + target.ToString() + " (Skipped writing already written object with same seed number, comment out code related to this check to write every object without this remark)";
		}
		if (depth >= 100)
		{
			return "Stack getting way too deep (why the heck do you have 100 level nested variables). ";
		}
		Attribute[] attrs = new Attribute[1] { new DumpSeedAttribute(seed) };
		// The tag goes on before any property is read, so references back to this object from
		// deeper levels are caught.
		TypeDescriptor.AddAttributes(target, attrs);
		string newLine = "\r\n";
		string indent = indentation + "    ";
		string result = "";
		Type type = target.GetType();
		string namespaceString = type.Namespace;
		if (depth == 0)
		{
			string typeName = type.Name;
			string hashLabel = ": Hashcode: ";
			string depthText = ((!ShowHashCodes) ? "" : (": Depth:(" + target.GetHashCode() + ") "));
			result = typeName + hashLabel + depthText;
			result = result + newLine + "Time started: " + DateTime.Now.ToString();
			result = result + newLine + "Version" + newLine + newLine;
		}
		// Types whose namespace is null or does not contain that text get only their ToString
		// output, which covers framework types such as string.
		if (namespaceString == null || !namespaceString.Contains("LanneRen"))
		{
			result = result + ": " + target.ToString() + " (System: IGNORED)";
		}
		else if (type.IsPrimitive)
		{
			result = result + ": " + target.ToString() + " (Primitive: IGNORED)";
		}
		else
		{
			PropertyInfo[] properties = type.GetProperties();
			string line = "";
			if (properties.Length == 0)
			{
				result = result + ": " + target.ToString() + " (0 readable properties)";
			}
			else
			{
				result = result + ": (" + properties.Length + " readable properties)";
			}
			int propertyIndex = 0;
			foreach (PropertyInfo propertyInfo in properties)
			{
				propertyIndex++;
				line = newLine + indentation + ".PROPERTY[" + propertyIndex + "]: " + propertyInfo.Name + ((!ShowHashCodes) ? "" : (": Depth:(" + propertyInfo.GetHashCode() + ") ")) + ": ";
				if (!propertyInfo.CanRead)
				{
					line += "(Write Only or nor defined to be ignored)";
				}
				else
				{
					bool ignored = false;
					string ignoreReason = "";
					// When designer visibility is on, IgnoredTypes is not consulted at all,
					// because the two checks are joined by else-if.
					if (UseDesignerVisibility)
					{
						object[] customAttributes = propertyInfo.GetCustomAttributes(typeof(DesignerSerializationVisibilityAttribute), inherit: true);
						if (customAttributes.Length != 0)
						{
							ignored = (customAttributes[0] as DesignerSerializationVisibilityAttribute).Visibility == DesignerSerializationVisibility.Hidden;
							if (ignored)
							{
								ignoreReason = "DesignerSerializationVisibilityAttribute == Hidden";
							}
						}
					}
					else if (IgnoredTypes.Contains(propertyInfo.PropertyType))
					{
						ignored = true;
						ignoreReason = "(This property has been ignored by list of ignored)";
					}
					if (ignored)
					{
						line += $"{ignoreReason}";
					}
					else if (!propertyInfo.PropertyType.IsPrimitive && !PlainValueTypes.Contains(propertyInfo.PropertyType))
					{
						try
						{
							object value = propertyInfo.GetValue(target, null);
							// Each IList element is dumped at depth + 1 with four more spaces of
							// indent, and the indent is restored once the loop ends.
							if (value is IList list)
							{
								line = line + " (This property returned System.Collections.IList containing  " + list.Count + " elements)";
								int itemIndex = 0;
								string previousIndent = indent;
								indent += "    ";
								foreach (object item in list)
								{
									itemIndex++;
									line = line + newLine + previousIndent + ".PROPERTY[" + itemIndex + "]:" + ((!ShowHashCodes) ? "" : (": Depth:(" + item.GetHashCode() + ") ")) + Dump(item, indent, depth + 1, seed);
								}
								indent = previousIndent;
							}
							else if (value != null)
							{
								// A child of exactly the parent's type is never recursed into,
								// even when it is a different instance.
								if (value.GetType() != target.GetType())
								{
									line += Dump(value, indent, depth + 1, seed);
								}
								else
								{
									line = line + ": " + value.ToString() + "(Child object.. = parent object, skipped to avoid recursion)";
								}
							}
							else
							{
								line += " property return value = null";
							}
						}
						catch (Exception ex)
						{
							// Errors from reading or dumping the property become text in the
							// output rather than stopping the dump.
							line += string.Format(": Exception was thrown while trying to read it. ({0})", ex);
						}
					}
					else
					{
						try
						{
							// Indexed properties are skipped, because GetValue with null index
							// arguments cannot read them.
							if (propertyInfo.GetIndexParameters().Length != 0)
							{
								line = line + ", index property, ignored" + propertyInfo.ToString() + ": (IGNORED)";
							}
							else
							{
								line = line + ": " + propertyInfo.GetValue(target, null)?.ToString() + "";
							}
						}
						catch (Exception ex2)
						{
							line += string.Format(": Exception was thrown while trying to read it. ({0})", ex2);
						}
					}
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
