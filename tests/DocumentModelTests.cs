/*
 * Unit tests of the in-memory document model: tree nodes, undoable edits, stacking order of
 * diagram objects, annotations, templates, HTML rendering, property keys and element-field lists.
 * xUnit builds a new class instance for each test, so each test starts from its own new
 * DesignDocument, and Home is that document's first sitemap page. Several tests count raised
 * events through lambdas to check that notifications fire the expected number of times.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Quaratia.Legacy.Version3_1.DocumentModel;
using Quaratia.Legacy.Version3_1.DocumentModel.DiagramEditor;
using Quaratia.Legacy.Version3_1.DocumentModel.Edit;
using Quaratia.Legacy.Version3_1.DocumentModel.Generators;
using Quaratia.Legacy.Version3_1.DocumentModel.Objects;
using Quaratia.Legacy.Version3_1.Libraries;
using Xunit;

namespace Quaratia.Legacy.Version3_1.Tests
{
	/// <summary>
	/// The rules of a design document that loading and the conversion stages rest on, run on a new
	/// document in memory. They share the global object registry with the conversions.
	/// </summary>
	[Collection("FileIO")]
	public class DocumentModelTests
	{
		private readonly DesignDocument _Doc = new DesignDocument();

		/// <summary>
		/// Assumes a new document's sitemap tree already holds at least one child; indexing fails
		/// otherwise.
		/// </summary>
		private Node Home
		{
			get { return _Doc.Sitemap.Tree.Children[0]; }
		}

		[Fact]
		public void CopiedNodesGetTheirOwnIdentity()
		{
			// Home gets one child first, so the copy's child count shows that DeepCopy took the
			// subtree with it.
			Home.AddChild();
			Node copy = Home.DeepCopy();
			Assert.Equal(1, copy.NumberChildren);
			Assert.NotEqual(Home.UniqueIdentifier, copy.UniqueIdentifier);
			// CopyAsChild must also issue a fresh identifier rather than reuse Home's.
			Assert.NotEqual(Home.UniqueIdentifier, _Doc.Sitemap.Tree.CopyAsChild(Home).UniqueIdentifier);
		}

		[Fact]
		public void APrunedNodeIsARootAndANodeCannotMoveUnderItsOwnChild()
		{
			Node child = Home.AddChild();
			Node grandChild = child.AddChild();
			// Calling MoveNode on child with its own grandchild throws, and child is still under
			// Home afterwards.
			Assert.Throws<InvalidOperationException>(() => child.MoveNode(grandChild, 0));
			Assert.Same(Home, child.ParentNode);

			// Pruning detaches child, leaving Home with no children and child as a root.
			child.PruneNode();
			Assert.True(child.IsRootNode);
			Assert.Equal(0, Home.NumberChildren);
		}

		[Fact]
		public void UndoingAPageDeletionBringsItsAnnotationBack()
		{
			Page page = _Doc.Sitemap.GetPage(Home);
			Annotation annotation = _Doc.Annotate(page);
			TreeEdit delete = new TreeEdit(TreeEditType.DeleteNode, Home);
			// Committing the deletion removes the page's annotation; RollBack must restore that
			// same Annotation instance, not an equal copy.
			delete.Commit();
			Assert.False(_Doc.IsAnnotated(page));
			delete.RollBack();
			Assert.Same(annotation, _Doc.GetAnnotation(page));
		}

		/// <summary>
		/// A minimal edit over a one-element array shared by the test and the edit, so that its
		/// changes can be observed.
		/// </summary>
		private class SetValueEdit : DocumentEdit
		{
			private readonly int[] _Value;
			private readonly int _Old, _New;

			public SetValueEdit(int[] value, int newValue)
			{
				_Value = value;
				// The old value is captured when the edit is built, not when it commits, so each
				// edit has to be made after the previous one has committed.
				_Old = value[0];
				_New = newValue;
			}

			public override void Commit() { _Value[0] = _New; }
			public override void RollBack() { _Value[0] = _Old; }
		}

		[Fact]
		public void ACompositeEditRollsBackLastEditFirst()
		{
			int[] value = { 0 };
			SetValueEdit first = new SetValueEdit(value, 1);
			first.Commit();
			SetValueEdit second = new SetValueEdit(value, 2);
			second.Commit();
			// Trace: first keeps old 0 and sets 1; second, built after that, keeps old 1 and sets
			// 2. Rolling back second and then first ends at 0, while rolling back in list order
			// would end at 1.
			new CompositeEdit(new DocumentEdit[] { first, second }).RollBack();
			Assert.Equal(0, value[0]);
		}

		[Fact]
		public void MovingAdjacentObjectsOneLevelKeepsTheirOrder()
		{
			RectangleObject a = new RectangleObject(_Doc), b = new RectangleObject(_Doc), c = new RectangleObject(_Doc), d = new RectangleObject(_Doc);
			DiagramObjectCollection objects = new DiagramObjectCollection(new DiagramObject[] { a, b, c, d });
			// Sending c and d back one step moves the pair past b as a block, so a, b, c, d
			// becomes a, c, d, b; lower indices are further back.
			objects.SendBackOneLevel(new DiagramObjectCollection(new DiagramObject[] { c, d }));
			Assert.Equal(new DiagramObject[] { a, c, d, b }, objects.Cast<DiagramObject>());
			// Bringing a and c forward one step moves them past d: a, c, d, b becomes d, a, c, b,
			// with a still before c.
			objects.BringForwardOneLevel(new DiagramObjectCollection(new DiagramObject[] { a, c }));
			Assert.Equal(new DiagramObject[] { d, a, c, b }, objects.Cast<DiagramObject>());
		}

		/// <summary>
		/// The footnote list follows the annotations of the objects on the page, nested ones too,
		/// and a copy of the page's diagram leaves the original's listeners in place.
		/// </summary>
		[Fact]
		public void TheFootnoteListFollowsAnnotatedObjects()
		{
			Diagram diagram = _Doc.Sitemap.GetPage(Home).Diagram;
			int updated = 0;
			diagram.AnnLinkListUpdated += (s, e) => updated++;
			diagram.Copy(_Doc);
			// The copy is made before counting starts, so only events raised by the later edits on
			// the original are counted.
			updated = 0;
			RectangleObject outer = new RectangleObject(_Doc), inner = new RectangleObject(_Doc);
			diagram.DiagramObjects.Add(outer);
			// inner is nested inside outer rather than added to the diagram directly, so the check
			// covers nested objects.
			outer.DiagramObjects.Add(inner);
			_Doc.Annotate(inner);
			Assert.True(diagram.IsAnnotatedOrLinked(inner));
			Assert.NotEqual(0, updated);
			// Removing the outer object takes its nested child out of the footnote list as well.
			diagram.DiagramObjects.Remove(outer);
			Assert.False(diagram.IsAnnotatedOrLinked(inner));
		}

		[Fact]
		public void ATemplateAddedUnderATakenNameGetsAFreeOne()
		{
			DesignDocument target = new DesignDocument();
			Template existing = new Template(target);
			existing.Name = "Master";
			TemplateLibraryElement taken = new TemplateLibraryElement(target);
			taken.ContainedTemplate = existing;
			// target already holds a template named Master in its library, so the incoming
			// template has to be renamed.
			target.TemplateLibrary.AddElement(taken);
			Template master = new Template(_Doc);
			master.Name = "Master";
			Template added = master.AddTemplateToDocument(target, false);
			// The free name appends a space and a number to the taken one, and both templates stay
			// in the library.
			Assert.Equal("Master 1", added.Name);
			Assert.Equal(2, target.TemplateLibrary.Elements.Length);
		}

		[Fact]
		public void HtmlStyleNumbersDoNotFollowTheCulture()
		{
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			// de-DE formats 1.5 as 1,5, so the assertion fails if rendering uses the current
			// culture.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				HorizontalLine line = new HorizontalLine(_Doc);
				line.BorderWidth = 1.5f;
				HtmlRenderingContext html = new HtmlRenderingContext();
				html.CurrentObject = line;
				line.Render(new DiagramRenderingContext(html, DiagramRenderType.Html));
				Assert.Contains("solid 1.5px", html.Html.ToString());
			}
			finally
			{
				// Restoring the culture in finally keeps the German culture from leaking into
				// later tests on the same thread.
				Thread.CurrentThread.CurrentCulture = culture;
			}
		}

		[Fact]
		public void ARenamedPropertyIsNoLongerKnownByItsOldName()
		{
			DocumentPropertyKey key = _Doc.GetPropertyKey("Quaratia::DiagramObject");
			key.AddProperty("Interactions", DocumentDataType.Text);
			key.RenameProperty("Interactions", "Interactions1");
			// After the rename only the new name is defined; the old name is not kept as an alias.
			Assert.False(key.IsPropertyDefined("Interactions"));
			Assert.True(key.IsPropertyDefined("Interactions1"));
		}

		[Fact]
		public void ACopiedObjectPassesOnChangesOfItsLinksFirstTarget()
		{
			RectangleObject rectangle = new RectangleObject(_Doc);
			// The original gets a link with one target before it is copied, so the copy has a
			// first target to change.
			rectangle.AddLink().AddTarget();
			DiagramObject copy = rectangle.Copy(_Doc);
			int raised = 0;
			copy.FirstTargetChanged += (s, e) => raised++;
			// Only the copy's handler is attached, and it must fire exactly once for one text
			// change.
			copy.GetEditingLink().Targets[0].Text = "Next";
			Assert.Equal(1, raised);
		}

		[Fact]
		public void AssociatingAndDissociatingAContextRaiseTheirEvents()
		{
			int associated = 0, dissociated = 0;
			Home.ContextAssociated += (s, e) => associated++;
			Home.ContextDissociated += (s, e) => dissociated++;
			// Associate accepts null here and still raises ContextAssociated once.
			Home.Associate(null);
			Home.Dissociate();
			Assert.Equal(1, associated);
			Assert.Equal(1, dissociated);
		}

		/// <summary>
		/// Reads the list on a worker task and fails after ten seconds, so a read that never
		/// returns stops this test instead of hanging the run; the items must be SelectObject
		/// instances and are compared by TextValue.
		/// </summary>
		private static string[] Fields(Func<ArrayList> read)
		{
			ArrayList fields = null;
			Assert.True(Task.Run(() => fields = read()).Wait(10000), "reading the fields does not end");
			return fields.Cast<SelectObject>().Select(f => f.TextValue).ToArray();
		}

		/// <summary>
		/// The prototype, the report and the prototype generator each keep their element fields in
		/// step with the property key: "Label" first, and a field listed twice only once.
		/// </summary>
		[Fact]
		public void ElementFieldsKeepLabelAndDropRepeats()
		{
			// Adding Status to the diagram-object key makes it the second element field, after
			// Label.
			_Doc.GetPropertyKey("Quaratia::DiagramObject").AddProperty("Status", DocumentDataType.Text);
			Prototype prototype = new Prototype(_Doc);
			Assert.Equal(new[] { "Label", "Status" }, Fields(() => prototype.ElementFields));
			// A second Label added by hand is dropped when the list is read again.
			prototype.ElementFields.Add(new SelectObject(_Doc, "Label", true));
			Assert.Equal(new[] { "Label", "Status" }, Fields(() => prototype.ElementFields));

			ApplicationFiles.Initialize();
			Report report = new Report(_Doc);
			report.ElementTableFields = new ArrayList { new SelectObject(_Doc, "Link", true), new SelectObject(_Doc, "Link", false) };
			// The report keeps its own Link first, drops the repeated Link, and appends Label and
			// Status from the key.
			Assert.Equal(new[] { "Link", "Label", "Status" }, Fields(() => report.ElementTableFields));

			_Doc.ConvertFor35Stage1();
			HtmlPrototypeGeneratorConfiguration generator = new HtmlPrototypeGeneratorConfiguration(_Doc);
			generator.ElementFields = new ArrayList { new SelectObject(_Doc, "Label", true), new SelectObject(_Doc, "Label", false) };
			// Whatever other fields the generator lists, Label must appear exactly once.
			Assert.Single(Fields(() => generator.ElementFields), f => f == "Label");
			ApplicationFiles.Cleanup();
		}
	}
}
