/*
 * Converts one legacy design file at a time through static state shared by four steps that must
 * run in order. Step 1 prepares the application files and loads the template once. Step 2 loads
 * the source file against that template. Step 3 switches the file to pixel units and runs two
 * conversion stages. Step 4 saves the result and then clears the document and all persistable
 * objects.
 */
using System.IO;
using System.Windows.Forms;
using Quaratia.Legacy.Version3_1.DocumentModel;
using Quaratia.Legacy.Version3_1.DocumentModel.Saving;

namespace Quaratia.Legacy.Version3_1
{
	public class FileIO
	{
		private FileIO() {}

		private static DesignDocument _Document;
		private static DesignDocument _DocTemplate;

		public static bool IsLegacyFile(string fileName)
		{
			// Opens the file read-only, tries the two version checks in turn, and closes the
			// stream afterwards.
			using (Stream s = File.OpenRead(fileName))
				return (DocumentSaving.IsUbiquityVersion3Document(s) ||
					DocumentSaving.IsUbiquityVersion2Document(s));
		}

		public static void Step1PrepareFiles()
		{
			ApplicationFiles.Initialize();

			// The template is loaded only once and kept across conversions; Step4SaveFileTo does
			// not clear it.
			if (_DocTemplate == null)
				FileIO.LoadTemplate();
		}

		public static void Step2LoadLegacyFile(string srcFile)
		{
			_Document = DocumentSaving.LoadDesignDocument(srcFile, _DocTemplate);
		}

		public static void Step3DoConversionStages()
		{
			// Units are set to pixels before either conversion stage runs.
			if (_Document.MeasurementUnits != DiagramUnits.Pixels)
				_Document.MeasurementUnits = DiagramUnits.Pixels;
			_Document.ConvertFor35Stage1();
			_Document.ConvertFor35Stage2();
		}


		public static void Step4SaveFileTo(string targetFile)
		{
			DocumentSaving.Save(_Document, targetFile);
			// Clearing the document and the persistable objects lets the next file start from an
			// empty state; the template is kept.
			_Document = null;
			PersistableObject.ClearAllObjects();
			ApplicationFiles.Cleanup();
		}


		public static void LoadTemplate()
		{
			// The path is built from the application's startup folder using a backslash separator.
			_DocTemplate = DocumentSaving.LoadDesignDocument(Application.StartupPath + "\\Legacy\\LegacyTemplate.rp", null);
		}
	}
}
