/*
 * Event data holding one row index, fixed at construction and read-only.
 */
using System;

namespace Quaratia.Legacy.Version3_1.DocumentModel.Objects {
	internal class RowEventArgs : EventArgs {
		private int _RowIndex;

		public RowEventArgs(int rowIndex) {
			_RowIndex = rowIndex;
		}

		public int RowIndex {
			get { return _RowIndex; }
		}
	}
}
