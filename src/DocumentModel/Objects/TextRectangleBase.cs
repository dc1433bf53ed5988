/*
 * Draws text inside a padded rectangle. It keeps a rich text panel as its first child and copies
 * its own style, font and size changes onto that panel. Every access to the panel goes through
 * DiagramObjects[0], so the panel has to stay the first child. A resize gives the panel the
 * container's width minus one padding on each side. Each panel resize moves the panel to one
 * padding from the left and to a height set by VerticalAlignment. The panel's Resized handler is
 * attached again after Copy and after load, whether the panel was restored or newly created.
 */
using System;
using System.Drawing;
using Quaratia.Legacy.Version3_1.DocumentModel.Interaction;
using Quaratia.Legacy.Version3_1.DocumentModel.Saving;
using Quaratia.Legacy.Version3_1.Drawing;

namespace Quaratia.Legacy.Version3_1.DocumentModel.Objects
{
	internal abstract class TextRectangleBase : RectangularDiagramContainer
	{
		public abstract bool AllowTransparentFillColor
		{
			get;
		}

		private const float _PADDING = 2f;

		private bool _IsEmpty = false;
		private const float _MIN_WIDTH = 20f;

		public TextRectangleBase (PersistableDocument doc) : base(doc)
		{
			// The panel can't be selected or moved by itself; its location comes from
			// UpdateRichTextLocation.
			RichTextPanel txtPanel = new RichTextPanel(this.ContainingDocument);
			txtPanel.Text = "";
			txtPanel.CanBeSelected = false;
			this.DiagramObjects.Add(txtPanel);
			UpdateRichTextLocation();
			txtPanel.Resized += new EventHandler(RichTextPanel_Resized);
			txtPanel.AllowMove = false;
		}

		public TextRectangleBase(PersistableDocument doc, Guid id) : base(doc, id)
		{
			//Don't restore the rich text panel here, do it in LoadObjectData. 
			//If we create one here, there will often be 2
		}

		public override DiagramObject Copy(PersistableDocument newDoc)
		{
			// The copied panel is hooked to the new container's handler, so its resizes move it
			// inside the copy and not inside the source.
			TextRectangleBase newObject = (TextRectangleBase)base.Copy(newDoc);
			RichTextPanel newTextPanel = (RichTextPanel)(newObject.DiagramObjects[0]);
			newTextPanel.Resized += new EventHandler(newObject.RichTextPanel_Resized);
			return newObject;
		}

		public override Style CustomStyle
		{
			get { return base.CustomStyle; }
			set
			{
				// The panel takes the same style, and then its location is recomputed for the
				// current alignment.
				base.CustomStyle = value;
				RichTextPanel txtPanel = (RichTextPanel)this.DiagramObjects[0];
				txtPanel.CustomStyle = value;
				UpdateRichTextLocation();
			}
		}

		/// <summary>
		/// This setter and the text setters after it store the value and also pass it to the panel,
		/// which draws the text.
		/// </summary>
		public override string FontName			
		{
			get { return base.FontName; }
			set
			{
				base.FontName = value;
				RichTextPanel txtPanel = (RichTextPanel)this.DiagramObjects[0];
				txtPanel.FontName = value;
			}
		}

		public override float FontSize
		{
			get { return base.FontSize; }
			set
			{
				base.FontSize = value;
				RichTextPanel txtPanel = (RichTextPanel)this.DiagramObjects[0];
				txtPanel.FontSize = value;
			}
		}

		public override Color ForeColor
		{
			get { return base.ForeColor; }
			set
			{
				base.ForeColor = value;
				RichTextPanel txtPanel = (RichTextPanel)this.DiagramObjects[0];
				txtPanel.ForeColor = value;
			}
		}

		public override System.Drawing.StringAlignment HorizontalAlignment
		{
			get { return base.HorizontalAlignment; }
			set
			{
				base.HorizontalAlignment = value;
				RichTextPanel txtPanel = (RichTextPanel)this.DiagramObjects[0];
				txtPanel.HorizontalAlignment = value;
			}
		}

		public override bool Bold
		{
			get { return base.Bold; }
			set
			{
				base.Bold = value;
				RichTextPanel txtPanel = (RichTextPanel)this.DiagramObjects[0];
				txtPanel.Bold= value;
			}
		}
		
		public override bool Italic
		{
			get { return base.Italic; }
			set
			{
				base.Italic = value;
				RichTextPanel txtPanel = (RichTextPanel)this.DiagramObjects[0];
				txtPanel.Italic = value;
			}
		}

		public override bool Underline
		{
			get { return base.Underline; }
			set
			{
				base.Underline = value;
				RichTextPanel txtPanel = (RichTextPanel)this.DiagramObjects[0];
				txtPanel.Underline = value;
			}
		}

		public override Color FillColor 
		{ 
			get { return base.FillColor; } 
			set 
			{
				// When transparency isn't allowed the alpha is dropped. FromArgb with three
				// components gives alpha 255, so ARGB (128,255,0,0) is stored as (255,255,0,0).
				Color newColor = value;
				if(!this.AllowTransparentFillColor)
					newColor = Color.FromArgb(value.R, value.G, value.B);
				base.FillColor = newColor;
			}
		}		

		/// <summary>
		/// The fixed padding of 2 goes through UnitFunctions.Convert with the document's
		/// MeasurementUnits and Pixels. It is recomputed on every read, so a change of units
		/// applies at once.
		/// </summary>
		private float ConvertedPadding
		{
			get 
			{ 
				return UnitFunctions.Convert(
					this.ContainingDocument.MeasurementUnits, DiagramUnits.Pixels, 
					_PADDING); 
			}
		}
		protected override void OnStylePropertyChanged(EventArgs e)
		{
			UpdateRichTextLocation();
			base.OnStylePropertyChanged(e);
		}



		public bool IsEmpty
		{
			get { return _IsEmpty; }
			set 
			{
				_IsEmpty = value;
				// Setting true resets both this object and the panel to default style and empty
				// text. Setting false only records the flag and leaves the content as it is.
				if(value)
				{
					RichTextPanel txtPanel = (RichTextPanel)this.DiagramObjects[0];
					txtPanel.ClearStyleOverrides();
					this.ClearStyleOverrides();

					txtPanel.CustomStyle = null;
					// This goes through the CustomStyle override, so the panel's style is set to
					// null again and its location is recomputed.
					this.CustomStyle = null;
				
					txtPanel.Text = "";
				}
			}
		}

		public override void SetSize(DualSize s)
		{
			DiagramObject child = this.DiagramObjects[0];
			if(child is RichTextPanel)
			{
				RichTextPanel richText = child as RichTextPanel;
				// The panel gets a height of 0 and the width minus a padding on each side before
				// ResetSize. With a ConvertedPadding of 2, a width of 200 gives the panel 196.
				DualSize textSize = s;
				textSize.Height = 0f;
				textSize.Width -= 2*ConvertedPadding;
				richText.SetSize(textSize);
				richText.ResetSize();
			}

			base.SetSize(s);
		}

		protected override void OnResized(EventArgs e)
		{
			DiagramObject child = this.DiagramObjects[0];
			if(child is RichTextPanel)
			{
				RichTextPanel richText = child as RichTextPanel;
				DualSize textSize = this.Size;
				textSize.Height = 0f;
				textSize.Width -= 2*ConvertedPadding;
				richText.SetSize(textSize);
				richText.ResetSize();
			}

			base.OnResized (e);
		}
		#region Event Handlers

		private void RichTextPanel_Resized(object sender, EventArgs e)
		{
			this.UpdateRichTextLocation();
		}

		#endregion

		private void UpdateRichTextLocation()
		{
			RichTextPanel child = (RichTextPanel)this.DiagramObjects[0];
			DualSize textSize = child.Size;
			DualSize size = this.Size;

			DualPoint location = DualPoint.Empty;
			location.X = ConvertedPadding;
			// X is always one padding, and Y follows VerticalAlignment. Take a height of 100, a
			// text height of 40 and a padding of 2. Near gives 2, Center gives 30 because it has
			// no padding term, and Far gives 58.
			if(this.VerticalAlignment == StringAlignment.Near)
			{
				location.Y = ConvertedPadding;
			}
			else if(this.VerticalAlignment == StringAlignment.Center)
			{
				location.Y = (size.Height - textSize.Height)/2f;
			}
			else
			{
				//Far
				location.Y = size.Height - textSize.Height - ConvertedPadding;
			}

			child.Location = location;
		}

		public override RectangleF GetInvalidRectangle(Graphics gfx, bool selected)
		{
			DualRectangle rect1 = (DualRectangle)base.GetInvalidRectangle(gfx, selected);
			DualRectangle rect2 = (DualRectangle)this.DiagramObjects[0].GetInvalidRectangle(gfx, selected);
			// The panel's rectangle is relative to this object, matching the translation in
			// ApplyCurrentTransform. It is therefore shifted by Location before the union.
			rect2.Location += this.Location;
			return DrawingFunctions.Union(rect1, rect2);
		}

		public override RectangleF GetInvalidMovedRectangle(Graphics gfx, bool selected)
		{
			DualRectangle rect1 = (DualRectangle)base.GetInvalidMovedRectangle(gfx, selected);
			DualRectangle rect2 = (DualRectangle)this.DiagramObjects[0].GetInvalidMovedRectangle(gfx, selected);
			rect2.Location += this.Location;
			return DrawingFunctions.Union(rect1, rect2);
		}

		#region Persistence Methods

		public override void CommitObjectData()
		{
			// This is saved as the bool's text ("True" or "False"), which bool.Parse reads back in
			// LoadObjectData. Without the entry, _IsEmpty stays false.
			AssociatedContext.SaveEntry("is-empty", _IsEmpty.ToString());
			base.CommitObjectData();	
		}

		public override void LoadObjectData()
		{			
			base.LoadObjectData();

			Scalar isEmpty = (Scalar)AssociatedContext.GetEntry("is-empty");
			if(isEmpty != null)
				_IsEmpty = bool.Parse(isEmpty.Value.ToString());

			// When no child was saved, the panel is created here. FinishedLoading then gives it an
			// interaction map and sizes it once the whole document has loaded.
			if(this.DiagramObjects.Count == 0)
			{
				RichTextPanel txtPanel = new RichTextPanel(this.ContainingDocument);
				txtPanel.Text = "";
				txtPanel.CanBeSelected = false;
				this.DiagramObjects.Add(txtPanel);
				txtPanel.Resized += new EventHandler(RichTextPanel_Resized);
				txtPanel.AllowMove = false;
				this.ContainingDocument.FinishedLoading += new EventHandler(ContainingDocument_FinishedLoading);
			}
			else
			{
				// A restored panel needs the Resized handler attached again so that its resizes
				// keep moving it.
				RichTextPanel txtPanel = (RichTextPanel)this.DiagramObjects[0];
				txtPanel.Resized += new EventHandler(RichTextPanel_Resized);
			}
		}
		#endregion

		private void ContainingDocument_FinishedLoading(object sender, EventArgs e)
		{
			// This runs once per load because the handler removes itself at the end. A panel
			// without an interaction map gets one, with a single OnClick event added at the tree
			// root. OnResized then lays out the panel against the fully loaded document.
			RichTextPanel txtPanel = this.DiagramObjects[0] as RichTextPanel;
			if(txtPanel.InteractionMap == null)
			{
				//Convert previous implementation to use shapes on a page
				txtPanel.InteractionMap = new InteractionTreeMap(this.ContainingDocument);

				InteractionEvent ievent = new InteractionEvent(this.ContainingDocument);
				ievent.EventType = InteractionEventType.OnClick;
				txtPanel.InteractionMap.AddNode(null, txtPanel.InteractionMap.Tree, 0, ievent);
			}
			this.OnResized(System.EventArgs.Empty);
			ContainingDocument.FinishedLoading -= new EventHandler(ContainingDocument_FinishedLoading);
		}
	}
}
