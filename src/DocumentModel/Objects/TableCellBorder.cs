/*
 * Holds a mutable border width; the border counts as visible only while the width exceeds zero.
 */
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

		public bool IsVisible {
			get { return (_Width > 0); }
		}
	}
}
