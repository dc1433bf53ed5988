/*
 * Event data carrying one column index, set once in the constructor and read-only afterwards.
 */
using System;

namespace Quaratia.Legacy.Version3_1.DocumentModel.Objects {
	internal class ColumnEventArgs : EventArgs {
		private int _ColumnIndex;

		public ColumnEventArgs(int columnIndex) {
			_ColumnIndex = columnIndex;
		}

		public int ColumnIndex {
			get { return _ColumnIndex; }
		}
	}
}
