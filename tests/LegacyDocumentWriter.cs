/*
 * Turns an XML description into a gzip'd legacy file, using the XML layout for major version 2 and
 * the binary layout otherwise. Object names become Guids hashed from the description file's name
 * and the object name, so references and {name} placeholders resolve to the same Guid everywhere
 * and on every run. Both layouts walk the description recursively, from entries to values, with
 * element names selecting the kind of value. In the binary layout every string goes through a
 * numbered table that is written ahead of the objects.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using ICSharpCode.SharpZipLib.GZip;

namespace Quaratia.Legacy.Version3_1.Tests
{
	/// <summary>
	/// Writes a legacy document in the old layout from a readable description:
	/// &lt;Document Version="3.1.0.0"&gt; holds &lt;Object Id="name" Type="Quaratia:..."&gt; elements
	/// whose children are the object's entries: String, Integer, Single and Double (Value),
	/// Reference (Id of another object), List and Dictionary (holding more entries) and Binary
	/// (base64 text). An entry is keyed by Key (a string) or KeyId (a reference to an object);
	/// "{name}" in a value stands for that object's Guid. Version 2 is written as the gzip'd XML
	/// layout, any other version in the gzip'd binary layout.
	/// </summary>
	internal class LegacyDocumentWriter
	{
		/// <summary>
		/// The description's file name, mixed into every Guid so that two descriptions using the
		/// same object names get different ids.
		/// </summary>
		private readonly string _Seed;
		/// <summary>
		/// Maps each string to its table id, numbered from 1 in first-use order.
		/// </summary>
		private readonly Dictionary<string, int> _Strings = new Dictionary<string, int>();

		private LegacyDocumentWriter(string seed)
		{
			_Seed = seed;
		}

		public static void Write(string descriptionFile, string targetFile)
		{
			XmlDocument description = new XmlDocument();
			description.Load(descriptionFile);
			XmlElement root = description.DocumentElement;
			LegacyDocumentWriter writer = new LegacyDocumentWriter(Path.GetFileNameWithoutExtension(descriptionFile));
			// The Version attribute is parsed with System.Version, so a missing or malformed one
			// throws before the target file is created.
			Version version = new Version(root.GetAttribute("Version"));
			// Disposing the gzip stream finishes the compressed output after either writer is
			// done.
			using (GZipOutputStream gzip = new GZipOutputStream(File.Create(targetFile)))
			{
				if (version.Major == 2)
					writer.WriteXml(root, gzip);
				else
					writer.WriteBinary(root, version, gzip);
			}
		}

		/// <summary>
		/// Writes the description Data/name.xml beside the tests to a new temporary file.
		/// </summary>
		public static string WriteData(string name)
		{
			string target = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".rp");
			Write(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", name + ".xml"), target);
			return target;
		}

		/// <summary>
		/// MD5 yields exactly the 16 bytes a Guid needs, so the same seed and name always give the
		/// same Guid.
		/// </summary>
		private Guid Id(string name)
		{
			using (MD5 md5 = MD5.Create())
				return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(_Seed + "/" + name)));
		}

		/// <summary>
		/// Replaces {name} for every top-level object with that object's Guid, so {home} becomes
		/// the Guid hashed from seed/home; placeholders that match no object stay as written.
		/// </summary>
		private string Text(XmlElement e)
		{
			string value = e.GetAttribute("Value");
			foreach (XmlElement obj in e.OwnerDocument.DocumentElement.ChildNodes)
				value = value.Replace("{" + obj.GetAttribute("Id") + "}", Id(obj.GetAttribute("Id")).ToString());
			return value;
		}

		/// <summary>
		/// Skips text, whitespace and comment nodes so that only child elements count.
		/// </summary>
		private static IEnumerable<XmlElement> Elements(XmlNode parent)
		{
			foreach (XmlNode n in parent.ChildNodes)
				if (n is XmlElement)
					yield return (XmlElement)n;
		}

		#region Version 2: XML
		/// <summary>
		/// Writes no declaration and no byte-order mark, so the stream starts directly with the
		/// DesignDocument element.
		/// </summary>
		private void WriteXml(XmlElement root, Stream target)
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.OmitXmlDeclaration = true;
			settings.Encoding = new UTF8Encoding(false);
			using (XmlWriter w = XmlWriter.Create(target, settings))
			{
				// Nesting: DesignDocument, then ObjectList, then one Object per description object
				// with its Guid and type name as attributes.
				w.WriteStartElement("DesignDocument");
				w.WriteStartElement("ObjectList");
				foreach (XmlElement obj in Elements(root))
				{
					w.WriteStartElement("Object");
					w.WriteAttributeString("UniqueIdentifier", Id(obj.GetAttribute("Id")).ToString());
					w.WriteAttributeString("TypeName", obj.GetAttribute("Type"));
					WriteXmlEntries(obj, w);
					w.WriteEndElement();
				}
				w.WriteEndElement();
				w.WriteEndElement();
			}
		}

		private void WriteXmlEntries(XmlElement dictionary, XmlWriter w)
		{
			foreach (XmlElement entry in Elements(dictionary))
			{
				w.WriteStartElement("Entry");
				w.WriteStartElement("Key");
				// A key is either a reference to another object or a String scalar.
				if (entry.HasAttribute("KeyId"))
					WriteXmlReference(entry.GetAttribute("KeyId"), w);
				else
					WriteXmlScalar("String", entry.GetAttribute("Key"), w);
				w.WriteEndElement();
				w.WriteStartElement("Value");
				WriteXmlValue(entry, w);
				w.WriteEndElement();
				w.WriteEndElement();
			}
		}

		private void WriteXmlValue(XmlElement e, XmlWriter w)
		{
			switch (e.Name)
			{
				case "Reference":
					WriteXmlReference(e.GetAttribute("Id"), w);
					break;
				case "List":
					w.WriteStartElement("List");
					foreach (XmlElement item in Elements(e))
						WriteXmlValue(item, w);
					w.WriteEndElement();
					break;
				case "Dictionary":
					w.WriteStartElement("Dictionary");
					WriteXmlEntries(e, w);
					w.WriteEndElement();
					break;
				case "Binary":
					// The base64 text is passed through only trimmed, without decoding.
					w.WriteElementString("BinaryData", e.InnerText.Trim());
					break;
				// Any other element name, such as Integer or Single, is written as a Scalar typed
				// by that name with its placeholders replaced; unknown names are not rejected
				// here.
				default:
					WriteXmlScalar(e.Name, Text(e), w);
					break;
			}
		}

		private void WriteXmlReference(string id, XmlWriter w)
		{
			w.WriteStartElement("Reference");
			w.WriteAttributeString("UniqueIdentifier", Id(id).ToString());
			w.WriteEndElement();
		}

		private static void WriteXmlScalar(string type, string value, XmlWriter w)
		{
			w.WriteStartElement("Scalar");
			w.WriteAttributeString("Type", type);
			w.WriteAttributeString("Value", value);
			w.WriteEndElement();
		}
		#endregion

		#region Version 3: binary
		private void WriteBinary(XmlElement root, Version version, Stream target)
		{
			// The objects are written first so that the string table holds every string they use.
			MemoryStream objects = new MemoryStream();
			BinaryWriter w = new BinaryWriter(objects);
			foreach (XmlElement obj in Elements(root))
			{
				// Object record: marker 9, the 16-byte Guid, the type's string id, then the entry
				// dictionary.
				w.Write(9);
				w.Write(Id(obj.GetAttribute("Id")).ToByteArray());
				w.Write(StringId(obj.GetAttribute("Type")));
				WriteBinaryDictionary(obj, w);
			}
			// 14 ends the object list; a reader that loops while the marker is 9 stops there.
			w.Write(14);

			BinaryWriter file = new BinaryWriter(target);
			file.Write(13);
			// Build and Revision are -1 when the version string has only two or three parts, so
			// they are clamped to 0: 3.1 is written as 3, 1, 0, 0.
			file.Write(new byte[] { (byte)version.Major, (byte)version.Minor, (byte)Math.Max(version.Build, 0), (byte)Math.Max(version.Revision, 0) });
			file.Write(10);
			file.Write(_Strings.Count);
			// Each string: marker 11, its id, marker 12, the byte length and the UTF-8 bytes.
			foreach (KeyValuePair<string, int> s in _Strings)
			{
				byte[] bytes = Encoding.UTF8.GetBytes(s.Key);
				file.Write(11);
				file.Write(s.Value);
				file.Write(12);
				file.Write(bytes.Length);
				file.Write(bytes);
			}
			// The buffered objects go after the table, so the reader knows every string before it
			// meets that string's id.
			file.Write(objects.ToArray());
			file.Flush();
		}

		/// <summary>
		/// The first sight of a string gives it the next number, 1 for the first and 2 for the
		/// second; a repeat returns the number it already has.
		/// </summary>
		private int StringId(string s)
		{
			if (!_Strings.ContainsKey(s))
				_Strings[s] = _Strings.Count + 1;
			return _Strings[s];
		}

		private void WriteBinaryDictionary(XmlElement dictionary, BinaryWriter w)
		{
			List<XmlElement> entries = new List<XmlElement>(Elements(dictionary));
			// Token 1, the entry count, then for each entry a key (token 3 with a Guid or token 8
			// with a string id) followed by its value.
			w.Write(1);
			w.Write(entries.Count);
			foreach (XmlElement entry in entries)
			{
				if (entry.HasAttribute("KeyId"))
				{
					w.Write(3);
					w.Write(Id(entry.GetAttribute("KeyId")).ToByteArray());
				}
				else
				{
					w.Write(8);
					w.Write(StringId(entry.GetAttribute("Key")));
				}
				WriteBinaryValue(entry, w);
			}
		}

		private void WriteBinaryValue(XmlElement e, BinaryWriter w)
		{
			// Text is resolved once up front, though only the numeric and String cases use it.
			string value = Text(e);
			switch (e.Name)
			{
				case "Reference":
					w.Write(3);
					w.Write(Id(e.GetAttribute("Id")).ToByteArray());
					break;
				case "List":
					List<XmlElement> items = new List<XmlElement>(Elements(e));
					w.Write(2);
					w.Write(items.Count);
					foreach (XmlElement item in items)
						WriteBinaryValue(item, w);
					break;
				case "Dictionary":
					WriteBinaryDictionary(e, w);
					break;
				case "Binary":
					// The base64 is decoded here and written as token 4, the length and the raw
					// bytes.
					byte[] data = Convert.FromBase64String(e.InnerText.Trim());
					w.Write(4);
					w.Write(data.Length);
					w.Write(data);
					break;
				case "Integer":
					w.Write(5);
					// Numbers are parsed with the invariant culture, so 1.5 reads the same
					// whatever the test machine's culture.
					w.Write(int.Parse(value, CultureInfo.InvariantCulture));
					break;
				case "Double":
					w.Write(6);
					w.Write(double.Parse(value, CultureInfo.InvariantCulture));
					break;
				case "Single":
					w.Write(7);
					w.Write(float.Parse(value, CultureInfo.InvariantCulture));
					break;
				case "String":
					w.Write(8);
					w.Write(StringId(value));
					break;
				default:
					// An unrecognised element name stops the binary write, unlike the XML layout.
					throw new InvalidOperationException("Unknown entry " + e.Name);
			}
		}
		#endregion
	}
}
