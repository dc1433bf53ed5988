using System;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

using Quaratia.Legacy.Version3_1.Drawing;
using Quaratia.Legacy.Version3_1.DocumentModel.Saving;
using Quaratia.Legacy.Version3_1.DocumentModel.DiagramEditor;

namespace Quaratia.Legacy.Version3_1.DocumentModel.Objects {
	internal class TableCellBorder {
		private float _Width;
		public TableCellBorder(float width) {
			_Width = width;
		}

		public float Width {
			get { return _Width; }
			set { _Width = value; }
		}

		/// <summary>
		/// A width of zero or less means the border is not drawn. Negative widths are stored
		/// unchanged.
		/// </summary>
		public bool IsVisible {
			get { return (_Width > 0); }
		}
	}

	/// <summary>
	/// Holds the index as given. It cannot be changed after construction.
	/// </summary>
	internal class ColumnEventArgs : EventArgs {
		private int _ColumnIndex;

		public ColumnEventArgs(int columnIndex) {
			_ColumnIndex = columnIndex;
		}

		public int ColumnIndex {
			get { return _ColumnIndex; }
		}
	}

	/// <summary>
	/// Holds the index as given. It cannot be changed after construction.
	/// </summary>
	internal class RowEventArgs : EventArgs {
		private int _RowIndex;

		public RowEventArgs(int RowIndex) {
			_RowIndex = RowIndex;
		}

		public int RowIndex {
			get { return _RowIndex; }
		}
	}
}
