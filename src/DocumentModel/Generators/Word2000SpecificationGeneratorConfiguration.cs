/*
 * Persists a specification generator's preface, postscript and template files with the document.
 * On save, each file that exists in the running instance's temporary folder is read into memory
 * and stored as a binary entry. On load, each stored entry is written back to that folder. A
 * missing preface or postscript entry deletes any leftover file. A missing template entry restores
 * the template that sits beside the executable. The base class's data is committed and loaded
 * before these steps.
 */
using System;
using System.Windows.Forms;
using System.IO;
using Quaratia.Legacy.Version3_1.DocumentModel;
using Quaratia.Legacy.Version3_1.DocumentModel.Saving;

namespace Quaratia.Legacy.Version3_1.DocumentModel.Generators
{
	internal class Word2000SpecificationGeneratorConfiguration : SpecificationGeneratorConfiguration
	{
		/// <summary>
		/// These paths match the ones Report builds, so both classes read and write the same
		/// temporary files.
		/// </summary>
		private string _PrefaceDocPath = ApplicationFiles.RunningInstanceTemporaryPath+"/PrefaceDoc.doc";
		private string _PostscriptDocPath = ApplicationFiles.RunningInstanceTemporaryPath+"/PostscriptDoc.doc";
		private string _TemplateDocPath = ApplicationFiles.RunningInstanceTemporaryPath+"/QuaratiaTemplate.dot";

		public Word2000SpecificationGeneratorConfiguration(PersistableDocument parentDocument)
			: base(parentDocument)
		{
		}

		public Word2000SpecificationGeneratorConfiguration(PersistableDocument parentDocument, Guid id)
			: base(parentDocument, id)
		{
		}

		public string PrefaceDocPath
		{
			get { return _PrefaceDocPath; }
		}

		public string PostscriptDocPath
		{
			get { return _PostscriptDocPath; }
		}

		public string TemplateDocPath
		{
			get{ return _TemplateDocPath; }
		}

		public override string TypeName
		{
			get { return "Quaratia:Word2000SpecificationGeneratorConfiguration"; }
		}

		public override void CommitObjectData()
		{
			// Base data is stored first; the entries below are added to the same context.
			base.CommitObjectData();

			// The whole file goes into one byte array and then a MemoryStream. A missing file
			// saves no entry, which LoadObjectData treats as absent.
			if(File.Exists(_PrefaceDocPath))
			{
				FileStream fs = File.OpenRead(_PrefaceDocPath);
				byte[] prefaceBytes = new byte[fs.Length];
				fs.Read(prefaceBytes, 0, (int) fs.Length);
				MemoryStream prefaceStream = new MemoryStream();
				prefaceStream.Write(prefaceBytes, 0, prefaceBytes.Length);

				this.AssociatedContext.SaveEntry("preface", new BinaryData(prefaceStream, this.AssociatedContext.DocumentContext));
				fs.Close();
			}

			if(File.Exists(_PostscriptDocPath))
			{
				FileStream fs = File.OpenRead(_PostscriptDocPath);
				byte[] postscriptBytes = new byte[fs.Length];
				fs.Read(postscriptBytes, 0, (int) fs.Length);
				MemoryStream postscriptStream = new MemoryStream();
				postscriptStream.Write(postscriptBytes, 0, postscriptBytes.Length);

				this.AssociatedContext.SaveEntry("postscript", new BinaryData(postscriptStream, this.AssociatedContext.DocumentContext));
				fs.Close();
			}

			if(File.Exists(_TemplateDocPath))
			{
				FileStream fs = File.OpenRead(_TemplateDocPath);
				byte[] templateBytes = new byte[fs.Length];
				fs.Read(templateBytes, 0, (int) fs.Length);
				MemoryStream templateStream = new MemoryStream();
				templateStream.Write(templateBytes, 0, templateBytes.Length);

				this.AssociatedContext.SaveEntry("template", new BinaryData(templateStream, this.AssociatedContext.DocumentContext));
				fs.Close();
			}
		}

		public override void LoadObjectData()
		{
			// Base data is restored before the file entries are read back.
			base.LoadObjectData();

			Stream prefaceStream;
			// GetEntry is called twice: once to test for the entry and once to read it.
			if(this.AssociatedContext.GetEntry("preface") != null)
			{
				prefaceStream = ((BinaryData) this.AssociatedContext.GetEntry("preface")).Data;
				// File.Create truncates any existing file, so the saved bytes replace whatever a
				// previous document left there.
				FileStream fs = File.Create(_PrefaceDocPath);
				byte[] bytes = new byte[prefaceStream.Length];
				prefaceStream.Read(bytes, 0, (int) prefaceStream.Length);
				fs.Write(bytes, 0, bytes.Length);
				fs.Close();
			}
			else if(File.Exists(_PrefaceDocPath))
			{
				File.Delete(_PrefaceDocPath);
			}

			Stream postscriptStream;
			if(this.AssociatedContext.GetEntry("postscript") != null)
			{
				postscriptStream = ((BinaryData) this.AssociatedContext.GetEntry("postscript")).Data;
				FileStream fs = File.Create(_PostscriptDocPath);
				byte[] bytes = new byte[postscriptStream.Length];
				postscriptStream.Read(bytes, 0, (int) postscriptStream.Length);
				fs.Write(bytes, 0, bytes.Length);
				fs.Close();
			}
			else if(File.Exists(_PostscriptDocPath))
			{
				File.Delete(_PostscriptDocPath);
			}

			// A saved template entry is restored; without one the template is reset from the copy
			// next to the executable.
			if(this.AssociatedContext.GetEntry("template") != null)
			{
				Stream templateStream = ((BinaryData) this.AssociatedContext.GetEntry("template")).Data;
				FileStream fs = File.Create(_TemplateDocPath);
				byte[] bytes = new byte[templateStream.Length];
				templateStream.Read(bytes, 0, (int) templateStream.Length);
				fs.Write(bytes, 0, bytes.Length);
				fs.Close();
			}
			else
			{
				// The true argument lets the copy overwrite a template already in the temporary
				// folder.
				File.Copy(Application.StartupPath+"\\QuaratiaTemplate.dot", _TemplateDocPath, true);
			}
		}
	}
}
