/*
 * Tests HTML cleaning and the editor panel's capability tracking. CleanHtml must remove
 * event-handler attributes and script tags in any letter case, and a ControlledPanel must take on
 * the capabilities of the text box it holds.
 */
using Quaratia.Legacy.Version3_1.Editors;
using Xunit;

namespace Quaratia.Legacy.Version3_1.Tests
{
	public class HtmlAndEditorTests
	{
		[Fact]
		public void CleaningHtmlDropsScriptWhateverItsCase()
		{
			// The attribute is cut out but the space before it stays, which leaves a space before
			// the bracket; the second case keeps two.
			Assert.Equal("<p >Hi</p>", HtmlFunctions.CleanHtml("<p onClick=\"go()\">Hi</p>"));
			Assert.Equal("<p  >Hi</p>", HtmlFunctions.CleanHtml("<p ONMOUSEOVER=go() >Hi</p>"));
			Assert.Equal("<b>Hi</b>", HtmlFunctions.CleanHtml("<b>Hi</b><SCRIPT src=x.js>"));
		}

		/// <summary>
		/// The panel's capabilities are those of its child editors, and each change is raised.
		/// </summary>
		[Fact]
		public void APanelRaisesCapabilityChangesWhenEditorsComeAndGo()
		{
			using (ControlledPanel panel = new ControlledPanel())
			using (ControlledTextBox box = new ControlledTextBox())
			{
				int raised = 0;
				panel.CapabilitiesChanged += (s, e) => raised++;
				panel.Controls.Add(box);
				Assert.Equal(box.Capabilities, panel.Capabilities);
				panel.Controls.Remove(box);
				Assert.Equal(TextEditCapabilities.None, panel.Capabilities);
				// One event for the add and one for the remove.
				Assert.Equal(2, raised);
			}
		}
	}
}
