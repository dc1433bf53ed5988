/*
 * Draws a single-selection drop-down list object, either on a GDI+ Graphics surface or as an HTML
 * SELECT element, depending on the rendering context type. The Graphics path paints a sunken box
 * and combo button in raw device pixels, then draws the first selected option's text back in world
 * coordinates. When loaded, it subscribes once to the document's FinishedLoading event and resets
 * its height to 22 pixels, converted to the document's units, while keeping the width.
 */
namespace Quaratia.Legacy.Version3_1.DocumentModel.Objects {
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;
	using Quaratia.Legacy.Version3_1.Drawing;

	internal class ComboBox : ListObject {
		
		#region Public Constructors

		public ComboBox(PersistableDocument doc) : base(doc) {}
		public ComboBox(PersistableDocument doc, Guid id) : base(doc, id) {}
		
		#endregion

		#region Public Methods

		public override void Render(Quaratia.Legacy.Version3_1.DocumentModel.DiagramEditor.DiagramRenderingContext ctx) {
      // Each context type gets its own drawing. For both, the base Render runs afterwards.
      if (ctx.Type == DiagramEditor.DiagramRenderType.Graphics)
        Render((Graphics)ctx.Context);
      else if (ctx.Type == DiagramEditor.DiagramRenderType.Html)
        Render((DiagramEditor.HtmlRenderingContext)ctx.Context);

      base.Render(ctx);
		}



    private void Render(DiagramEditor.HtmlRenderingContext hrc) {
      // Each option's text is HTML-encoded and written as an OPTION. It is marked selected when
      // its Selected flag is set, so several can carry the attribute even though the box shows
      // only one.
      hrc.Html.AppendFormat(String.Format("\r\n<SELECT id={0} style=\"{1}; {2}\">",hrc.CurrentScriptObjectId,GetBaseStyles(hrc.ContainingReference),GetFontStyles()));
      foreach (SelectObject o in Options)
        hrc.Html.Append(String.Format("\r\n<OPTION {1}>{0}</OPTION>",System.Net.WebUtility.HtmlEncode(o.TextValue),(o.Selected ? "selected" : "")));
      hrc.Html.Append("\r\n</SELECT>\r\n");
    }




		/// <summary>
		/// Move rendering only has a Graphics form. Other context types draw nothing while moving.
		/// </summary>
		public override void RenderMove(Quaratia.Legacy.Version3_1.DocumentModel.DiagramEditor.DiagramRenderingContext ctx) {
      if (ctx.Type == DiagramEditor.DiagramRenderType.Graphics)
        RenderMove((Graphics)ctx.Context);
		}
		
		#endregion

    private void Render(Graphics gfx) {
      Render(gfx,Rectangle);
    }

    /// <summary>
    /// Uses the same drawing as Render but with MovedRectangle, so a drag preview looks identical
    /// to the placed control.
    /// </summary>
    private void RenderMove(Graphics g) {
      Render(g,MovedRectangle);
    }

    private void Render(Graphics gfx, RectangleF rect) {
      Brush textBrush = new SolidBrush(ForeColor);

      gfx.FillRectangle(Brushes.White,rect);
      // The rectangle is converted to device pixels and grown by one pixel in width and height
      // before the border and button are drawn.
      DualRectangle deviceSpace = DrawingFunctions.TransformRectangle(CoordinateSpace.Device,CoordinateSpace.World,(DualRectangle)rect,gfx);
      Rectangle drawRectangle = (Rectangle)deviceSpace;
      drawRectangle.Width++;
      drawRectangle.Height++;

      // The state is saved and the transform reset so the fill, border and button use raw display
      // units. Restore afterwards returns to the world transform before the text is drawn.
      GraphicsState restoreState = gfx.Save();
      gfx.PageUnit = GraphicsUnit.Display;
      gfx.ResetTransform();

      Brush br = new SolidBrush(FillColor);
      gfx.FillRectangle(br,drawRectangle);
      br.Dispose();

      ControlPaint.DrawBorder3D(gfx,drawRectangle,Border3DStyle.Sunken);

      Size border = SystemInformation.Border3DSize;
      int scrollbarWidth = SystemInformation.HorizontalScrollBarThumbWidth;
      // The button sits at the right, inside the 3D border. For a 100x22 box at (0,0) with border
      // 2 and thumb width 16: x = 100-16-2 = 82, y = 2, height = 22-4 = 18.
      Rectangle scrollRectangle = new Rectangle(drawRectangle.X + drawRectangle.Width - scrollbarWidth - border.Width,drawRectangle.Y + border.Width,scrollbarWidth,drawRectangle.Height - 2*border.Height);
      ControlPaint.DrawComboButton(gfx,scrollRectangle,ButtonState.Normal);

      gfx.Restore(restoreState);

      SelectObject[] selected = SelectedObjects;
      // Only the first selected option is shown. With nothing selected, no text is drawn.
      SelectObject item = (selected.Length > 0 ? selected[0] : null);
      if (item != null) {
        // The text area excludes the button width and is converted back to world space. It is then
        // cut to one line, measured with the sample string "a", so long text is trimmed by
        // character.
        DualRectangle paintArea = new DualRectangle(drawRectangle.X,drawRectangle.Y,drawRectangle.Width-scrollbarWidth,drawRectangle.Height);
        DualRectangle paintAreaTrans = DrawingFunctions.TransformRectangle(CoordinateSpace.World,CoordinateSpace.Device,paintArea,gfx);
        paintAreaTrans.Height = ((DualSize)gfx.MeasureString("a",Font,1)).Height;
        StringFormat f = new StringFormat();
        f.Trimming = StringTrimming.Character;
        gfx.DrawString(item.TextValue,Font,textBrush,paintAreaTrans,f);
        f.Dispose();
      }
      
      textBrush.Dispose();
    }


    public override bool AllowMultiple {
      get { return false; }
    }

		public override string TypeName {
			get { return "Quaratia:DiagramObject:ComboBox"; }
		}

    public override void LoadObjectData() {
      // The handler is attached before base loading, so the height reset waits until the whole
      // document has finished loading.
      ContainingDocument.FinishedLoading += new EventHandler(ContainingDocument_FinishedLoading);
      base.LoadObjectData();
    }

    private void ContainingDocument_FinishedLoading(object sender, EventArgs e) {
      // 22 pixels converted to the document's measurement units becomes the height. Only the
      // height component of the DualSize is used.
      float newHeight = Quaratia.Legacy.Version3_1.Drawing.UnitFunctions.Convert(ContainingDocument.MeasurementUnits,DiagramUnits.Pixels,new DualSize(0f,22f)).Height;
      DualSize oldSize = Size;
      SetSize(new DualSize(oldSize.Width,newHeight));


      // A new delegate for the same method and target compares equal, so this unsubscribes and the
      // reset runs only on the first FinishedLoading.
      ContainingDocument.FinishedLoading -= new EventHandler(ContainingDocument_FinishedLoading);
    }
	}
}
