/*
 * Holds a character range and attaches to at most one RichTextBox at a time, recording that
 * editor's last selection start and length whenever its selection changes. BindTo detaches the
 * handlers from the previous editor before attaching them to the new one. The text-changed and
 * key-press handlers do nothing.
 */
using System;
using System.Windows.Forms;

namespace Quaratia.Legacy.Version3_1
{
	internal class TextMarkRegion 
	{
		private RichTextBox _Editor;
		private int _FirstCharIndex;
		private int _Length;
		private int _LastSelectionStart;
		private int _LastSelectionLength;
		
		public TextMarkRegion() 
		{
		}

		#region Public Properties
		public int FirstCharIndex 
		{
			get {return _FirstCharIndex;}
			set{_FirstCharIndex=value;}
		}

		public int Length
		{
			get {return _Length;}
			set{_Length=value;}
		}
		#endregion
		#region Public Methods
		/// <summary>
		/// Rebinding the same editor does nothing, and passing null detaches from the current
		/// editor and leaves none bound.
		/// </summary>
		public void BindTo(RichTextBox rtb) 
		{
			if(_Editor!=null) 
			{
				if(rtb == _Editor)
				{
					return;
				}
				UnBindEvents();
			}

			_Editor = rtb;

			if(rtb!=null) 
			{
				BindEvents();
			}
		}
		#endregion
		#region Bind and Unbind events
		/// <summary>
		/// Calling this twice on the same editor subscribes every handler twice, so BindTo is the
		/// way to change editors.
		/// </summary>
		public void BindEvents() 
		{
			_Editor.TextChanged += new EventHandler(Editor_TextChanged);
			_Editor.KeyPress += new KeyPressEventHandler(Editor_KeyPress);
			_Editor.SelectionChanged += new EventHandler(Editor_SelectionChanged);
		}

		public void UnBindEvents() 
		{
			// Removing a freshly created delegate works because delegates compare equal when their
			// target and method match.
			_Editor.TextChanged -= new EventHandler(Editor_TextChanged);
			_Editor.KeyPress -= new KeyPressEventHandler(Editor_KeyPress);
			_Editor.SelectionChanged -= new EventHandler(Editor_SelectionChanged);
		}
		#endregion
		#region Event Handlers
		public void Editor_TextChanged(object sender, EventArgs ea) 
		{

		}
		public void Editor_KeyPress(object sender, KeyPressEventArgs ea) 
		{

		}

		public void Editor_SelectionChanged(object sender, EventArgs e) 
		{
			// The selection is only recorded here; nothing in this class reads these fields.
			_LastSelectionStart = _Editor.SelectionStart;
			_LastSelectionLength = _Editor.SelectionLength;
		}
		#endregion
	}
}
