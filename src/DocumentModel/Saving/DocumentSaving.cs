/*
 * Writes design documents as gzip-compressed binary data and reads them back, choosing between a
 * binary and an XML format by inspecting the decompressed start of the stream. Saving serialises
 * into memory first and writes the file only once the compressed bytes are complete, either in one
 * call or split between BeginSave and FinishSave with an opaque token carrying the streams and
 * context. Loading checks the binary format first and then the XML one, rewinding the stream
 * between checks, and throws for anything else.
 */
using System;
using System.IO;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.GZip;

namespace Quaratia.Legacy.Version3_1.DocumentModel.Saving
{
	/// <summary>
	/// Summary description for DocumentSaving.
	/// </summary>
	internal class DocumentSaving
	{
		#region statusToken
		/// <summary>
		/// Carries the half-finished save between BeginSave and FinishSave; callers see it only as
		/// object.
		/// </summary>
		private class StatusToken
		{
			public MemoryStream _OutStream;
			public GZipOutputStream _ZipOutStream;
			public DocumentPersistenceContext _Context;
			public string _Filename;
		}
		#endregion

		private DocumentSaving()
		{
		}
		public static void Save(DesignDocument doc, string filename)
		{
			FileInfo fi = new FileInfo(filename);
			if(fi.Exists)
			{
				// Declining the read-only prompt returns without saving; accepting clears the
				// attribute so the file can be recreated.
				if((fi.Attributes & FileAttributes.ReadOnly) > 0)
				{
					DialogResult dr = MessageBox.Show("That file is read-only.  Are you sure you would like to overwrite it?", "Read Only File", MessageBoxButtons.YesNo);
					if(dr == DialogResult.No)
					{
						return;
					}
					fi.Attributes = FileAttributes.Normal;
				}
			}
			MemoryStream strOut = new MemoryStream();
			Save(doc, strOut);
			// MemoryStream.ToArray still returns the bytes after the stream is closed, so it works
			// even though Save closes the gzip wrapper around strOut.
			byte[] rawBytes = strOut.ToArray();

			Stream str = fi.Create();
			str.Write(rawBytes, 0, rawBytes.Length);
			str.Close();
		}
		/// <summary>
		/// Runs only the context's Save step; the Write, the close that completes the gzip data and
		/// the file write wait for FinishSave, which must be given the returned token.
		/// </summary>
		public static object BeginSave(DesignDocument doc, string filename)
		{
			MemoryStream memOutStream = new MemoryStream();
			GZipOutputStream zipOutStream = new GZipOutputStream(memOutStream);
			BinaryDocumentPersistenceContext context = new BinaryDocumentPersistenceContext(zipOutStream, doc);
			context.Save();

			StatusToken token = new StatusToken();
			token._ZipOutStream = zipOutStream;
			token._OutStream = memOutStream;
			token._Context = context;
			token._Filename = filename;
			return token;
		}
		public static void FinishSave(object token)
		{
			StatusToken sToken = (StatusToken)token;
			sToken._Context.Write();
			sToken._Context.Close();
			// Closing the gzip stream finishes the compressed data, so the buffer is taken only
			// after it.
			sToken._ZipOutStream.Close();
			byte[] rawBytes = sToken._OutStream.ToArray();
			Stream str = File.Create(sToken._Filename);
			str.Write(rawBytes, 0, rawBytes.Length);
			str.Close();
			sToken = null;
			str = null;
			rawBytes = null;
		}
		public static void Save(DesignDocument doc, Stream str)
		{
			GZipOutputStream gzipStream = new GZipOutputStream(str);
			BinaryDocumentPersistenceContext context = new BinaryDocumentPersistenceContext(gzipStream, doc);
			context.Save();
			context.Write();
			context.Close();
			gzipStream.Close();
			gzipStream = null;
			context = null;
			GC.Collect();
		}

		public static DesignDocument LoadDesignDocument(string filename, PersistableDocument docTemplate)
		{
			return LoadDesignDocument(filename, docTemplate, false);
		}
		public static DesignDocument LoadDesignDocument(string filename, PersistableDocument docTemplate, bool resetIds)
		{
			using (Stream str = File.OpenRead(filename))
				return LoadDesignDocument(str, docTemplate, resetIds);
		}

		public static DesignDocument LoadDesignDocument3Only(string filename)
		{
			return LoadDesignDocument3Only(filename, false);
		}
		public static DesignDocument LoadDesignDocument3Only(string filename, bool resetIds)
		{
			using (Stream str = File.OpenRead(filename))
			{
				// Returns null for an XML-format file; any other file goes to the binary loader,
				// which rewinds the stream itself.
				if(IsUbiquityVersion2Document(str))
					return null;
				return LoadDesignDocumentVersion3(str, resetIds);
			}
		}

		public static DesignDocument LoadDesignDocument(Stream str, PersistableDocument docTemplate)
		{
			return LoadDesignDocument(str, docTemplate, false);
		}
		public static DesignDocument LoadDesignDocument(Stream str, PersistableDocument docTemplate, bool resetIds)
		{
			// The binary check rewinds on every path, so the XML check that follows starts at the
			// beginning of the stream.
			if(IsUbiquityVersion3Document(str))
				return LoadDesignDocumentVersion3(str, resetIds);
			if(IsUbiquityVersion2Document(str))
				return LoadDesignDocumentVersion2(str, docTemplate);
			throw new Exception("Invalid File.");
		}

		public static bool IsUbiquityVersion2Document(Stream str)
		{
			try
			{
				// Reads from the stream's current position and rewinds only on a match; a short
				// read or any exception yields false with the position left where it ended.
				GZipInputStream gzin = new GZipInputStream(str);
				string target = "<DesignDocument>";
				char[] testChars = new char[target.Length];
				StreamReader s = new StreamReader(gzin);
				int read = s.Read(testChars, 0, testChars.Length);
				if(read == testChars.Length)
				{
					string temp = new string(testChars);
					if(temp.Equals(target))
					{
						str.Seek(0, SeekOrigin.Begin);
						return true;
					}
				}
			}
			catch
			{}
			return false;
		}
		public static bool IsUbiquityVersion3Document(Stream str)
		{
			try
			{
				str.Seek(0, SeekOrigin.Begin);
				GZipInputStream gzin = new GZipInputStream(str);
				byte[] versionBytes= new byte[8];
				// The fifth decompressed byte decides the answer; the stream is rewound both on
				// success and on failure.
				gzin.Read(versionBytes, 0, 8);
				str.Seek(0, SeekOrigin.Begin);
				return (versionBytes[4] == 0x3);
			}
			catch
			{
				str.Seek(0, SeekOrigin.Begin);
				return false;
			}
		}
		private static DesignDocument LoadDesignDocumentVersion2(Stream str, PersistableDocument docTemplate)
		{
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			// With no resolver, loading does not fetch external resources referenced by the XML.
			doc.XmlResolver = null;
			XmlDocumentLoadingContext context = null;
			DesignDocument designDoc = null;
			try
			{
				bool compressed = true;
				if(compressed)
				{
					GZipInputStream gzin = new GZipInputStream(str);
					doc.Load(gzin);
					gzin.Close();
					gzin = null;
				}
				else
				{
					doc.Load(str);
				}
				context = new XmlDocumentLoadingContext(doc, docTemplate);
				designDoc = context.Load();
				context.Close();
			}
			finally
			{
				if(context != null)
					context = null;
				doc = null;
				GC.Collect();
			}
			return designDoc;
		}
		private static DesignDocument LoadDesignDocumentVersion3(Stream str, bool resetIds)
		{
			// The whole stream is decompressed into memory in 4096-byte chunks, starting from the
			// compressed length as capacity, and rewound so the context reads from the first byte.
			MemoryStream ms = new MemoryStream((int)str.Length);
			str.Seek(0, SeekOrigin.Begin);
			GZipInputStream gzin = new GZipInputStream(str);
			byte[] rawData = new byte[4096];
			int read = gzin.Read(rawData, 0, rawData.Length);
			while(read > 0)
			{
				ms.Write(rawData, 0, read);
				read = gzin.Read(rawData, 0, rawData.Length);
			}
			gzin.Close();
			ms.Seek(0, SeekOrigin.Begin);
			BinaryDocumentPersistenceContext context = new BinaryDocumentPersistenceContext(ms, resetIds);
			DesignDocument dd = context.Load();
			context.Close();
			ms.Close();
			context = null;
			ms = null;
			GC.Collect();
			return dd;
		}
	}
}
