/*
 * Holds the settings for a pop-up window and writes them to, and reads them from, the object's
 * saving context under fixed "popup-" keys. There are eight on/off flags for window features and
 * centering, plus four float measures for size and position. CommitObjectData stores each flag as
 * the text from bool.ToString and each measure as a float scalar. LoadObjectData reverses this,
 * reading the same keys, so renaming a key on one side breaks files saved with the other. Neither
 * method calls a base implementation, unlike the action classes.
 */
using System;
using Quaratia.Legacy.Version3_1.DocumentModel.Saving;

namespace Quaratia.Legacy.Version3_1.DocumentModel.Interaction
{
	internal class InteractionPopup : PersistableObject
	{
		/// <summary>
		/// Every flag starts true and the window starts at 500 by 500, placed at 100,100; these
		/// defaults hold until LoadObjectData overwrites them.
		/// </summary>
		private bool _PopupShowStatus = true;
		private bool _PopupShowToolbar = true;
		private bool _PopupShowLocation = true;
		private bool _PopupShowMenubar = true;
		private bool _PopupShowDirectories = true;
		private bool _PopupIsResizable = true;
		private bool _PopupShowScrollbars = true;
		private float _PopupHeight = 500;
		private float _PopupWidth = 500;
		private float _PopupLeft = 100;
		private float _PopupTop = 100;
		private bool _PopupCenterWindow = true;		

		public InteractionPopup(PersistableDocument doc) : base(doc)
		{
		}

		public InteractionPopup(PersistableDocument doc, Guid id) : base(doc, id)
		{
		}

		public override void CommitObjectData()
		{
			// Each flag is saved as the text "True" or "False", which LoadObjectData checks
			// against the exact string "False".
			this.AssociatedContext.SaveEntry("popup-showstatus", new Scalar(_PopupShowStatus.ToString(), this.AssociatedContext.DocumentContext));
			this.AssociatedContext.SaveEntry("popup-showtoolbar", new Scalar(_PopupShowToolbar.ToString(), this.AssociatedContext.DocumentContext));
			this.AssociatedContext.SaveEntry("popup-showlocation", new Scalar(_PopupShowLocation.ToString(), this.AssociatedContext.DocumentContext));
			this.AssociatedContext.SaveEntry("popup-showmenubar", new Scalar(_PopupShowMenubar.ToString(), this.AssociatedContext.DocumentContext));
			this.AssociatedContext.SaveEntry("popup-showdirectories", new Scalar(_PopupShowDirectories.ToString(), this.AssociatedContext.DocumentContext));
			this.AssociatedContext.SaveEntry("popup-isresizable", new Scalar(_PopupIsResizable.ToString(), this.AssociatedContext.DocumentContext));
			this.AssociatedContext.SaveEntry("popup-showscrollbars", new Scalar(_PopupShowScrollbars.ToString(), this.AssociatedContext.DocumentContext));
			this.AssociatedContext.SaveEntry("popup-centerwindow", new Scalar(_PopupCenterWindow.ToString(), this.AssociatedContext.DocumentContext));
			// Measures are passed as floats rather than text, which is why LoadObjectData casts
			// Value straight back to float.
			this.AssociatedContext.SaveEntry("popup-height", new Scalar(_PopupHeight, this.AssociatedContext.DocumentContext));
			this.AssociatedContext.SaveEntry("popup-width", new Scalar(_PopupWidth, this.AssociatedContext.DocumentContext));
			this.AssociatedContext.SaveEntry("popup-left", new Scalar(_PopupLeft, this.AssociatedContext.DocumentContext));
			this.AssociatedContext.SaveEntry("popup-top", new Scalar(_PopupTop, this.AssociatedContext.DocumentContext));
		}

		/// <summary>
		/// Restores instance.
		/// </summary>
		public override void LoadObjectData()
		{
			// Only the exact text "False" gives false; "false", "0" or any other text reads as
			// true. Each entry must be a Scalar or the cast throws.
			_PopupShowStatus = !((Scalar)this.AssociatedContext.GetEntry("popup-showstatus")).Value.Equals("False");
			_PopupShowToolbar = !((Scalar)this.AssociatedContext.GetEntry("popup-showtoolbar")).Value.Equals("False");
			_PopupShowLocation = !((Scalar)this.AssociatedContext.GetEntry("popup-showlocation")).Value.Equals("False");
			_PopupShowMenubar = !((Scalar)this.AssociatedContext.GetEntry("popup-showmenubar")).Value.Equals("False");
			_PopupShowDirectories = !((Scalar)this.AssociatedContext.GetEntry("popup-showdirectories")).Value.Equals("False");
			_PopupIsResizable = !((Scalar)this.AssociatedContext.GetEntry("popup-isresizable")).Value.Equals("False");
			_PopupShowScrollbars = !((Scalar)this.AssociatedContext.GetEntry("popup-showscrollbars")).Value.Equals("False");
			_PopupCenterWindow = !((Scalar)this.AssociatedContext.GetEntry("popup-centerwindow")).Value.Equals("False");
			// The cast needs Value to hold a float, as CommitObjectData saved it; width is read
			// before height here, but the keys, not the order, decide which field gets which
			// value.
			_PopupWidth = (float) ((Scalar)this.AssociatedContext.GetEntry("popup-width")).Value;
			_PopupHeight = (float) ((Scalar)this.AssociatedContext.GetEntry("popup-height")).Value;
			_PopupLeft = (float) ((Scalar)this.AssociatedContext.GetEntry("popup-left")).Value;
			_PopupTop = (float) ((Scalar)this.AssociatedContext.GetEntry("popup-top")).Value;
		}

		public override string TypeName
		{
			get
			{
				return "Quaratia:InteractionPopup";
			}
		}

		public bool PopupCenterWindow
		{
			get { return _PopupCenterWindow; }
			set { _PopupCenterWindow = value; }
		}

		public bool PopupShowStatus
		{
			get { return _PopupShowStatus; }
			set { _PopupShowStatus = value; }
		}

		public bool PopupShowToolbar
		{
			get { return _PopupShowToolbar; }
			set { _PopupShowToolbar = value; }
		}

		public bool PopupShowLocation
		{
			get { return _PopupShowLocation; }
			set { _PopupShowLocation = value; }
		}

		public bool PopupShowMenubar
		{
			get { return _PopupShowMenubar; }
			set { _PopupShowMenubar = value; }
		}

		public bool PopupShowDirectories
		{
			get { return _PopupShowDirectories; }
			set { _PopupShowDirectories = value; }
		}

		public bool PopupIsResizable
		{
			get { return _PopupIsResizable; }
			set { _PopupIsResizable = value; }
		}
		
		public bool PopupShowScrollbars
		{
			get { return _PopupShowScrollbars; }
			set { _PopupShowScrollbars = value; }
		}	
		
		/// <summary>
		/// There is no range check, so zero or negative sizes are stored and saved as given.
		/// </summary>
		public float PopupHeight
		{
			get { return _PopupHeight; }
			set { _PopupHeight = value; }
		}
		

		public float PopupWidth
		{
			get { return _PopupWidth; }
			set { _PopupWidth = value; }
		}
	
		public float PopupLeft
		{
			get { return _PopupLeft; }
			set { _PopupLeft = value; }
		}
		public float PopupTop
		{
			get { return _PopupTop; }
			set { _PopupTop = value; }
		}

	}
}
