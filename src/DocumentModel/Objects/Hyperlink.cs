/*
 * Diagram object that shows its text as a link: for HTML output it writes a DIV holding an anchor,
 * and for Graphics output it forwards to a draw routine before handing over to the base render. It
 * always auto-sizes and saves its rich text data before the base data.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Quaratia.Legacy.Version3_1.Drawing;
using Quaratia.Legacy.Version3_1.DocumentModel.DiagramEditor;
using Quaratia.Legacy.Version3_1.DocumentModel.Saving;


namespace Quaratia.Legacy.Version3_1.DocumentModel.Objects
{
	internal class Hyperlink : PlainTextObject
	{
		public Hyperlink(PersistableDocument doc,Guid id) : base(doc, id) {}
		/// <summary>
		/// A new hyperlink starts without word wrap; the Guid constructor leaves Wordwrap to the
		/// base.
		/// </summary>
		public Hyperlink(PersistableDocument doc) : base(doc) { Wordwrap = false; }
		public override void Render(DiagramRenderingContext ctx)
		{
			if(ctx.Type==DiagramRenderType.Graphics)
				Render((Graphics)ctx.Context);
			else if(ctx.Type==DiagramRenderType.Html)
				Render((HtmlRenderingContext)ctx.Context);
			base.Render(ctx);
		}
		private void Render(HtmlRenderingContext hrc)
		{
			System.Text.StringBuilder sb=hrc.Html;
			// href "#" together with onclick returning false keeps the link from navigating when
			// clicked; the placeholders are the id, the DIV styles, the text and the anchor's font
			// styles.
			string format="\r\n<DIV style=\"{1}\">\r\n<A id={0} href=\"#\" onclick=\"return false\" style=\"{3}\">{2}</A>\r\n</DIV>\r\n";
			sb.Append(String.Format(format,new string[]{ hrc.CurrentScriptObjectId,GetBaseStyles(hrc.ContainingReference),TextAsHtml,GetFontStyles()}));
		}
		public override void RenderMove(DiagramRenderingContext ctx)
		{
			if(ctx.Type==DiagramRenderType.Graphics)
				RenderMove((Graphics)ctx.Context);
		}
		private void Render(Graphics gfx)
		{
			Render(gfx,Rectangle);
		}
		private void RenderMove(Graphics gfx)
		{
			Render(gfx,MovedRectangle);
		}
		private void Render(Graphics gfx, RectangleF rect)
		{
			
		}
		public override string TypeName
		{
			get
			{
				return "Quaratia:DiagramObject:Hyperlink";
			}
		}
		public override bool AutoSize
		{
			get
			{
				return true;
			}
		}
		public override void CommitObjectData()
		{
			SaveRichTextData();
			base.CommitObjectData ();
		}

	}
}
