/*
 * Runs the ConvertLegacy program on a legacy file in a child process and parses the gzip'd binary
 * file it writes into Item objects keyed by Guid. The file is decompressed into memory, its
 * leading markers are checked, and then a numbered string table is read, followed by one record
 * per object whose entries come from the recursive ReadValue. Each Item keeps a back-reference to
 * its document so that Ref, RefList and RefValues can turn stored Guids into other items.
 * ReadValue accepts the same token numbers that LegacyDocumentWriter writes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using ICSharpCode.SharpZipLib.GZip;
using Xunit;

namespace Quaratia.Legacy.Version3_1.Tests
{
	/// <summary>
	/// The objects of a converted (3.5 layout) file, read straight from the binary format: the
	/// library's own factory knows only the old types. An entry's value is a string, int, float,
	/// double, byte[], List&lt;object&gt;, Dictionary&lt;object, object&gt; or, for a reference, the
	/// referred object's Guid.
	/// </summary>
	internal class ConvertedDocument
	{
		/// <summary>
		/// One stored object: its Guid, its type name looked up in the string table, and its entry
		/// dictionary, whose keys are strings or Guids as read.
		/// </summary>
		public class Item
		{
			public Guid Id;
			public string Type;
			public Dictionary<object, object> Entries;
			public ConvertedDocument Document;

			public object this[string key]
			{
				get { return Entries[key]; }
			}

			/// <summary>
			/// Casts the entry to a Guid and looks it up in the document; a missing key or an
			/// unknown Guid throws KeyNotFoundException, and an entry that is not a Guid throws
			/// InvalidCastException.
			/// </summary>
			public Item Ref(string key)
			{
				return Document.Objects[(Guid)Entries[key]];
			}

			/// <summary>
			/// Does the same lookup for each Guid in a list entry, lazily, as the sequence is
			/// enumerated.
			/// </summary>
			public IEnumerable<Item> RefList(string key)
			{
				return ((List<object>)Entries[key]).Select(id => Document.Objects[(Guid)id]);
			}

			/// <summary>
			/// Does the same lookup for each value of a dictionary entry and ignores its keys.
			/// </summary>
			public IEnumerable<Item> RefValues(string key)
			{
				return ((Dictionary<object, object>)Entries[key]).Values.Select(id => Document.Objects[(Guid)id]);
			}
		}

		public readonly Dictionary<Guid, Item> Objects = new Dictionary<Guid, Item>();
		private readonly Dictionary<int, string> _Strings = new Dictionary<int, string>();
		private readonly BinaryReader _Reader;

		/// <summary>
		/// Converts a legacy file the way its users do, with the example program, and reads what it
		/// wrote.
		/// </summary>
		public static ConvertedDocument Convert(string legacyFile)
		{
			string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ConvertLegacy.exe");
			string target = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".rp");
			string args = "\"" + legacyFile + "\" \"" + target + "\"";
			// Mono.Runtime is only found under Mono, where the .exe has to be started through the
			// mono command.
			ProcessStartInfo start = Type.GetType("Mono.Runtime") != null
				? new ProcessStartInfo("mono", "\"" + exe + "\" " + args)
				: new ProcessStartInfo(exe, args);
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			start.RedirectStandardError = true;
			using (Process p = Process.Start(start))
			{
				// Standard output is drained in the background while standard error is read to its
				// end, so the child cannot block on a full output pipe.
				p.StandardOutput.ReadToEndAsync();
				string errors = p.StandardError.ReadToEnd();
				p.WaitForExit();
				// A non-zero exit code, 2 for bad arguments or 1 for input that is not legacy,
				// fails the test with the child's error text as the message.
				Assert.True(p.ExitCode == 0, errors);
			}
			ConvertedDocument doc = new ConvertedDocument(target);
			File.Delete(target);
			return doc;
		}

		private ConvertedDocument(string file)
		{
			using (Stream s = new GZipInputStream(File.OpenRead(file)))
			{
				// The whole decompressed file is copied into memory so that the reader stays
				// usable after the file and gzip streams are closed.
				MemoryStream ms = new MemoryStream();
				s.CopyTo(ms);
				ms.Position = 0;
				_Reader = new BinaryReader(ms);
			}
			// Header: the int 13, four version bytes, the int 10, then the string count.
			Assert.Equal(13, _Reader.ReadInt32());
			Version = new Version(_Reader.ReadByte(), _Reader.ReadByte(), _Reader.ReadByte(), _Reader.ReadByte());
			Assert.Equal(10, _Reader.ReadInt32());
			int count = _Reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				// Each string entry is a marker, its id, a marker, a byte length and UTF-8 bytes;
				// both markers are skipped without being checked.
				_Reader.ReadInt32();
				int id = _Reader.ReadInt32();
				_Reader.ReadInt32();
				_Strings[id] = Encoding.UTF8.GetString(_Reader.ReadBytes(_Reader.ReadInt32()));
			}
			// Objects follow until the first marker that is not 9; each is a 16-byte Guid, a
			// string-table id for its type, then a dictionary value.
			while (_Reader.ReadInt32() == 9)
			{
				Item item = new Item();
				item.Id = new Guid(_Reader.ReadBytes(16));
				item.Type = _Strings[_Reader.ReadInt32()];
				item.Entries = (Dictionary<object, object>)ReadValue();
				item.Document = this;
				Objects[item.Id] = item;
			}
		}

		public Version Version { get; private set; }

		public Item Root
		{
			// Single throws unless exactly one object has the design-document type.
			get { return OfType("Quaratia:DesignDocument").Single(); }
		}

		public IEnumerable<Item> OfType(string type)
		{
			return Objects.Values.Where(o => o.Type == type);
		}

		/// <summary>
		/// Reads one int token and then its payload; dictionaries and lists recurse for their keys
		/// and values, and a repeated dictionary key makes Add throw.
		/// </summary>
		private object ReadValue()
		{
			int token = _Reader.ReadInt32();
			switch (token)
			{
				case 1:
					Dictionary<object, object> d = new Dictionary<object, object>();
					int entries = _Reader.ReadInt32();
					for (int i = 0; i < entries; i++)
						d.Add(ReadValue(), ReadValue());
					return d;
				case 2:
					List<object> l = new List<object>();
					int items = _Reader.ReadInt32();
					for (int i = 0; i < items; i++)
						l.Add(ReadValue());
					return l;
				case 3: return new Guid(_Reader.ReadBytes(16));
				case 4: return _Reader.ReadBytes(_Reader.ReadInt32());
				case 5: return _Reader.ReadInt32();
				case 6: return _Reader.ReadDouble();
				case 7: return _Reader.ReadSingle();
				// A string value is stored as its id in the table the constructor read.
				case 8: return _Strings[_Reader.ReadInt32()];
				default: throw new InvalidDataException("Unknown token " + token);
			}
		}
	}
}
