/*
 * Checks that the shipped gzip template matches one freshly written from its XML description,
 * comparing decompressed bytes; with an environment variable set, it regenerates the template to
 * that path instead.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.GZip;
using Xunit;

namespace Quaratia.Legacy.Version3_1.Tests
{
	public class TemplateFileTests
	{
		/// <summary>
		/// src/Legacy/LegacyTemplate.rp is written from Data/LegacyTemplate.xml. With
		/// LEGACY_TEMPLATE_REWRITE set to a path, this writes the template there instead.
		/// </summary>
		[Fact]
		public void TheShippedTemplateIsWrittenFromItsDescription()
		{
			string rewrite = Environment.GetEnvironmentVariable("LEGACY_TEMPLATE_REWRITE");
			if (!string.IsNullOrEmpty(rewrite))
			{
				LegacyDocumentWriter.Write(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "LegacyTemplate.xml"), rewrite);
				// Regeneration mode returns before any assertion, so it never fails on content.
				return;
			}
			string written = LegacyDocumentWriter.WriteData("LegacyTemplate");
			// Comparing after decompression means only the contents must match, not the compressed
			// bytes themselves.
			Assert.Equal(Unzip(written), Unzip(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Legacy", "LegacyTemplate.rp")));
			// Deletion runs only after the assertion passes, so a failing comparison leaves the
			// written file in place.
			File.Delete(written);
		}

		private static byte[] Unzip(string file)
		{
			using (Stream s = new GZipInputStream(File.OpenRead(file)))
			{
				MemoryStream ms = new MemoryStream();
				s.CopyTo(ms);
				return ms.ToArray();
			}
		}
	}
}
