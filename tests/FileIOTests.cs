/*
 * End-to-end tests of FileIO: recognising legacy files, converting a version-3 sample and a
 * version-2 sample, and failing to load a file that is not legacy. Each sample is written by
 * LegacyDocumentWriter from an XML description, converted once per test class through the
 * ConvertLegacy program, and read back as a ConvertedDocument. The Converted helpers walk the
 * result from the root through the sitemap's node table to pages, diagrams, annotations and
 * interaction maps. Tests that go through FileIO's static state share the FileIO collection, so
 * xUnit runs them one after another.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Xunit;
using Item = Quaratia.Legacy.Version3_1.Tests.ConvertedDocument.Item;

namespace Quaratia.Legacy.Version3_1.Tests
{
	/// <summary>
	/// These tests only ask IsLegacyFile about files they write themselves, and they are not in the
	/// FileIO collection.
	/// </summary>
	public class IsLegacyFileTests
	{
		/// <summary>
		/// Each description is written in the layout its Version attribute selects, gzip'd XML for
		/// major version 2 and binary otherwise, and each must be recognised.
		/// </summary>
		[Theory]
		[InlineData("Version3Document")]
		[InlineData("Version2Document")]
		public void LegacyDocumentsAreRecognised(string description)
		{
			string file = LegacyDocumentWriter.WriteData(description);
			Assert.True(FileIO.IsLegacyFile(file));
			File.Delete(file);
		}

		[Fact]
		public void PlainTextIsNotALegacyDocument()
		{
			// The text begins like the XML layout's root element but is not gzip'd, and it must
			// still be rejected.
			string file = Path.GetTempFileName();
			File.WriteAllText(file, "<DesignDocument> but not compressed");
			Assert.False(FileIO.IsLegacyFile(file));
			File.Delete(file);
		}
	}

	/// <summary>
	/// FileIO keeps its document and template in static fields and Step4 clears the global object
	/// registry, so the tests that go through it run one at a time.
	/// </summary>
	[CollectionDefinition("FileIO", DisableParallelization = true)]
	public class FileIOCollection
	{
	}

	/// <summary>
	/// A legacy document written from its description and converted once for a test class.
	/// </summary>
	public abstract class ConvertedFile
	{
		/// <summary>
		/// Set once in the constructor; every test in the class reads the same converted document.
		/// </summary>
		internal readonly ConvertedDocument Document;

		/// <summary>
		/// Runs when xUnit builds the class fixture, so each description is written and converted
		/// once per test class; the source is deleted after conversion, and Convert deletes its own
		/// output.
		/// </summary>
		protected ConvertedFile(string description)
		{
			string source = LegacyDocumentWriter.WriteData(description);
			Document = ConvertedDocument.Convert(source);
			File.Delete(source);
		}
	}

	public class ConvertedVersion3 : ConvertedFile
	{
		public ConvertedVersion3() : base("Version3Document") {}
	}

	public class ConvertedVersion2 : ConvertedFile
	{
		public ConvertedVersion2() : base("Version2Document") {}
	}

	internal static class Converted
	{
		/// <summary>
		/// Maps each page in the sitemap's node table by its name entry; two pages with the same
		/// name make ToDictionary throw.
		/// </summary>
		public static Dictionary<string, Item> Pages(ConvertedDocument doc)
		{
			return doc.Root.Ref("sitemap").RefValues("node-table").ToDictionary(p => (string)p["name"]);
		}

		/// <summary>
		/// Returns object types in the diagram's stored order, which the tests compare as is.
		/// </summary>
		public static string[] ObjectTypes(Item page)
		{
			return page.Ref("diagram").RefList("diagram-objects").Select(o => o.Type).ToArray();
		}

		/// <summary>
		/// Single throws unless exactly one object of that type is on the page.
		/// </summary>
		public static Item Object(Item page, string type)
		{
			return page.Ref("diagram").RefList("diagram-objects").Single(o => o.Type == type);
		}

		/// <summary>
		/// The page's notes, which the conversion moves into the "Default" field of its annotation.
		/// </summary>
		public static void AssertNotes(Item page, string notes)
		{
			// Finds the key whose name text is Default and compares the value stored under that
			// same key.
			Item annotation = page.Ref("annotation");
			Assert.Equal("PageFragment", annotation["annotation-field-set-type"]);
			Dictionary<object, object> names = (Dictionary<object, object>)annotation["property-name-id-to-name-text"];
			Dictionary<object, object> values = (Dictionary<object, object>)annotation["property-name-id-to-value"];
			object defaultId = names.Single(n => (string)n.Value == "Default").Key;
			Assert.Equal(notes, values[defaultId]);
		}

		/// <summary>
		/// The object's old link, which the conversion turns into an OnClick case that opens the
		/// target page in the current window.
		/// </summary>
		public static void AssertLinksTo(Item linking, string description, Item page)
		{
			// The interaction map must hold exactly one case, whose description is checked, and
			// exactly one current-window link action, whose target names the page's Guid.
			Item[] nodes = linking.Ref("interactionmap").RefValues("node-table").ToArray();
			Assert.Equal(description, nodes.Single(n => n.Type == "Quaratia:InteractionCase")["description"]);
			Item target = nodes.Single(n => n.Type == "Quaratia:InteractionLinkCurrentAction").Ref("target");
			Assert.Equal(page.Id, target["target-page-id"]);
		}
	}

	[Collection("FileIO")]
	public class Version3ConversionTests : IClassFixture<ConvertedVersion3>
	{
		private readonly ConvertedDocument _Doc;

		public Version3ConversionTests(ConvertedVersion3 converted)
		{
			_Doc = converted.Document;
		}

		[Fact]
		public void ConvertsPagesObjectsNotesLinkMapsConfigurationsAndThumbnails()
		{
			Item root = _Doc.Root;
			Assert.Equal("Quaratia:SiteTreeMap", root.Ref("sitemap").Type);
			Assert.Equal("Quaratia:MasterTreeMap", root.Ref("mastermap").Type);
			Dictionary<string, Item> pages = Converted.Pages(_Doc);
			// Page names are sorted before comparing, so the result does not depend on node-table
			// order.
			Assert.Equal(new[] { "Contact", "Home" }, pages.Keys.OrderBy(n => n));

			Item home = pages["Home"], contact = pages["Contact"];
			// Home's objects must come out as a rectangle and then a text box, in diagram order.
			Assert.Equal(new[] { "Quaratia:DiagramObject:Rectangle", "Quaratia:DiagramObject:TextBox" }, Converted.ObjectTypes(home));
			Assert.Equal("you@example.com", Converted.Object(home, "Quaratia:DiagramObject:TextBox")["text-value"]);
			Item send = Converted.Object(contact, "Quaratia:DiagramObject:Button");
			Assert.Equal("Send", send["text-value"]);

			Converted.AssertNotes(home, "Greets the visitor.");
			// The Send button's link must lead to the Contact page, with a case described by that
			// page's name.
			Converted.AssertLinksTo(send, "Contact", contact);

			// The three generator configurations must appear in exactly this order.
			Assert.Equal(
				new[] { "Quaratia:HtmlPrototypeGeneratorConfiguration", "Quaratia:Word2000SpecificationGeneratorConfiguration", "Quaratia:CsvAnnotationReportGeneratorConfiguration" },
				root.RefList("generator-configurations").Select(c => c.Type));
			Item spec = root.Ref("default-specification-configuration");
			Assert.Equal("Master List", spec["masters-list-section-header"]);
			Assert.Equal("Masters", spec["master-list-header"]);
			// Each page must have exactly one package info, and its preview must decode as a 128
			// by 128 image.
			foreach (Item page in pages.Values)
			{
				Item packageInfo = root.RefList("package-infos").Single(p => p["package-id"].Equals(page.Id));
				using (Image thumbnail = Image.FromStream(new MemoryStream((byte[])packageInfo["preview"])))
					Assert.Equal(new Size(128, 128), thumbnail.Size);
			}
		}

		[Fact]
		public void ADocumentInInchesComesOutInPixels()
		{
			// The expected pixels use this machine's horizontal resolution: at 96 dpi, 0.5 inch is
			// 48 pixels and 2 inches is 192, compared to three decimal places.
			float dpi;
			using (Bitmap b = new Bitmap(1, 1))
			using (Graphics g = Graphics.FromImage(b))
				dpi = g.DpiX;
			// The document's unit setting changes to pixels along with its object coordinates.
			Assert.Equal("Pixels", _Doc.Root["measurement-units"]);
			Item banner = Converted.Object(Converted.Pages(_Doc)["Home"], "Quaratia:DiagramObject:Rectangle");
			Assert.Equal(0.5f * dpi, (float)banner["location-x"], 3);
			Assert.Equal(2f * dpi, (float)banner["size-width"], 3);
		}

		/// <summary>
		/// The report lists both "Link" and "Interactions": the "Interactions" property moves aside to
		/// "Interactions1" so that "Link" can take its name.
		/// </summary>
		[Fact]
		public void LinkAndInteractionsElementFieldsAreRenamed()
		{
			Item spec = _Doc.Root.Ref("default-specification-configuration");
			IEnumerable<object> fields = ((List<object>)spec["annotation-property-names"])
				.Select(f => ((Dictionary<object, object>)f)["element-string"]);
			Assert.Equal(new[] { "Interactions", "Interactions1" }, fields);
			// Only Default and Interactions1 remain as property names once the rename has been
			// done.
			Assert.Equal(new[] { "Default", "Interactions1" }, _Doc.OfType("Quaratia:PropertyName").Select(n => n["name"]).OrderBy(n => n));
		}

		[Fact]
		public void APropertyNameKeepsItsStoredId()
		{
			// The id is compared with a fixed value, so a rename that issued a fresh id would fail
			// this test.
			Item interactions = _Doc.OfType("Quaratia:PropertyName").Single(n => (string)n["name"] == "Interactions1");
			Assert.Equal("4a1e3c2b-5d6f-4789-9abc-def012345678", interactions["property-name-id"]);
		}

		[Fact]
		public void ATemplateUsedOnAPageBecomesABackgroundReferenceAndAMasterPackage()
		{
			// The background reference is expected to be the first of the Contact page's objects.
			Item background = Converted.Pages(_Doc)["Contact"].Ref("diagram").RefList("diagram-objects").First();
			Assert.Equal("Quaratia:DiagramObject:Reference", background.Type);
			// is-background is stored as the text True, not as a number or a boolean.
			Assert.Equal("True", background["is-background"]);
			Item master = background.Ref("referred-master");
			Assert.Equal("Quaratia:Master", master.Type);
			Assert.Equal("Master", master["name"]);
			Item package = _Doc.OfType("Quaratia:MasterPackageInfo").Single();
			// The master package is tied to the master by package-id and must carry a master-mode
			// of 1.
			Assert.Equal(master.Id, package["package-id"]);
			Assert.Equal(1, package["master-mode"]);
		}
	}

	[Collection("FileIO")]
	public class Version2ConversionTests : IClassFixture<ConvertedVersion2>
	{
		private readonly ConvertedDocument _Doc;

		public Version2ConversionTests(ConvertedVersion2 converted)
		{
			_Doc = converted.Document;
		}

		[Fact]
		public void ConvertsPagesObjectsTemplateStylesNotesAndLink()
		{
			Dictionary<string, Item> pages = Converted.Pages(_Doc);
			// Sorted for the same reason as in the version-3 test.
			Assert.Equal(new[] { "Details", "Start" }, pages.Keys.OrderBy(n => n));
			Item start = pages["Start"], details = pages["Details"];
			Assert.Equal(new[] { "Quaratia:DiagramObject:Button", "Quaratia:DiagramObject:TextArea" }, Converted.ObjectTypes(start));
			Assert.Equal(new[] { "Quaratia:DiagramObject:Rectangle" }, Converted.ObjectTypes(details));

			// The stylesheet's default styles are a dictionary; the rectangle's style is picked
			// out by its style-name.
			Item rectangleStyle = _Doc.Root.Ref("stylesheet").RefValues("default-styles")
				.Single(s => (string)s["style-name"] == "Quaratia:DiagramObject:Rectangle");
			// Equal compares boxed values, so the ARGB int only matches a stored int and 1f only
			// matches a stored float.
			Assert.Equal(Color.White.ToArgb(), rectangleStyle["fill-color"]);
			Assert.Equal(1f, rectangleStyle["border-width"]);

			Converted.AssertNotes(details, "Lists the order lines.");
			Converted.AssertLinksTo(Converted.Object(start, "Quaratia:DiagramObject:Button"), "Details", details);
		}

		/// <summary>
		/// Version-2 objects carry every style value: only those that differ from the template's
		/// default style for the type are kept, as overrides.
		/// </summary>
		[Fact]
		public void InlineStylesThatDifferFromTheTemplateBecomeOverrides()
		{
			Dictionary<string, Item> pages = Converted.Pages(_Doc);
			// The rectangle on Details differs from the default white fill, so its red fill is
			// kept as an override.
			Dictionary<object, object> rectangle = (Dictionary<object, object>)Converted.Object(pages["Details"], "Quaratia:DiagramObject:Rectangle")["style-overrides"];
			Assert.Equal(Color.Red.ToArgb(), rectangle["fill-color"]);
			// The button matches its default style, so its overrides dictionary exists but is
			// empty.
			Assert.Empty((Dictionary<object, object>)Converted.Object(pages["Start"], "Quaratia:DiagramObject:Button")["style-overrides"]);
		}
	}

	/// <summary>
	/// In the FileIO collection because Step2 loads into FileIO's static state.
	/// </summary>
	[Collection("FileIO")]
	public class LoadErrorTests
	{
		[Fact]
		public void LoadingAFileThatIsNotALegacyDocumentThrows()
		{
			string file = Path.GetTempFileName();
			File.WriteAllText(file, "not a design document");
			// Any exception type passes; the test only requires that loading does not succeed
			// quietly.
			Assert.ThrowsAny<Exception>(() => FileIO.Step2LoadLegacyFile(file));
			File.Delete(file);
		}
	}
}
