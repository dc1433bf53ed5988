/*
 * Stores objects in a fixed-size two-dimensional grid that can insert or remove one whole row or
 * column. Each change allocates a new array one larger or smaller and copies every old cell to a
 * position worked out by a small transform object. Removal transforms return -1 for cells in the
 * removed line, so Copy drops them. Clone gives the copy its own grid array, while the stored
 * objects themselves stay shared.
 */
using System;

namespace Quaratia.Legacy.Version3_1.Tools {
	internal class ArrayList2D : ICloneable {
		#region Private Member Variables

		private object[,] _ObjectTable;
		#endregion

		#region Constructor


		/// <summary>
		/// Starts as a 1×1 grid holding a single null cell.
		/// </summary>
		public ArrayList2D() : this(1, 1) {}


		public ArrayList2D(int rows, int columns) {
			_ObjectTable = new object[rows, columns];
		}
		#endregion

		#region Indexer

		/// <summary>
		/// Passes straight through to the array, so an index out of range throws
		/// IndexOutOfRangeException.
		/// </summary>
		public object this[int row, int column] {
			get {
				return _ObjectTable[row, column];
			}
			set {
				_ObjectTable[row, column] = value;
			}
		}
		#endregion

		#region ICloneable Members

		public object Clone() {
			ArrayList2D al = (ArrayList2D)this.MemberwiseClone();
			// MemberwiseClone alone would share _ObjectTable. Cloning the array keeps later
			// inserts and assignments separate, but the cell contents stay shared references.
			al._ObjectTable = (object[,])this._ObjectTable.Clone();

			return al;
		}
		#endregion

		#region Properties

		public int Rows {
			get {
				return _ObjectTable.GetLength(0);
			}
		}

		public int Columns {
			get {
				return _ObjectTable.GetLength(1);
			}
		}
		#endregion

		/// <summary>
		/// The new row at index is all null. For example, with 3 rows and index 1, old rows 0, 1
		/// and 2 go to 0, 2 and 3. The column count is unchanged.
		/// </summary>
		public void InsertRow(int index) {
			int oldRows = _ObjectTable.GetLength(0);
			int newRows = oldRows + 1;
			int cols = _ObjectTable.GetLength(1);

			object[,] newArray = new object[newRows, cols];

			Copy(_ObjectTable, newArray, new InsertRowTransform(index));
			_ObjectTable = newArray;
		}

		/// <summary>
		/// Same as InsertRow, applied to columns. The new column at index holds nulls.
		/// </summary>
		public void InsertColumn(int index) {
			int oldCols = _ObjectTable.GetLength(1);
			int rows = _ObjectTable.GetLength(0);
			int newCols = oldCols + 1;

			object[,] newArray = new object[rows, newCols];
			
			Copy(_ObjectTable, newArray, new InsertColumnTransform(index));
			_ObjectTable = newArray;
		}

		/// <summary>
		/// The index should lie between 0 and Rows-1, so exactly one row is dropped and the rest
		/// shift up by one.
		/// </summary>
		public void RemoveRow(int index) {
			int oldRows = _ObjectTable.GetLength(0);
			int newRows = oldRows - 1;
			int cols = _ObjectTable.GetLength(1);

			object[,] newArray = new object[newRows, cols];
			
			Copy(_ObjectTable, newArray, new RemoveRowTransform(index));
			_ObjectTable = newArray;
		}

		public void RemoveColumn(int index) {
			int oldCols = _ObjectTable.GetLength(1);
			int rows = _ObjectTable.GetLength(0);
			int newCols = oldCols - 1;

			object[,] newArray = new object[rows, newCols];
			
			Copy(_ObjectTable, newArray, new RemoveColumnTransform(index));
			_ObjectTable = newArray;
		}

		/// <summary>
		/// Walks every old cell and writes it where the transform says. Negative targets mark cells
		/// of the removed line, which are skipped.
		/// </summary>
		private void Copy(object[,] from, object[,] to, IArrayTransform2D transform) {
			for(int oldRow = 0; oldRow < from.GetLength(0); ++oldRow) {
				for(int oldCol = 0; oldCol < from.GetLength(1); ++oldCol) {
					int newRow, newCol;
					transform.GetNewIndex(oldRow, oldCol, out newRow, out newCol);
					if(newRow >= 0 && newCol >= 0) {
						to[newRow, newCol] = from[oldRow, oldCol];
					}
				}
			}
		}

		#region Supporting Classes
		private interface IArrayTransform2D {
			void GetNewIndex(int oldRow, int oldCol, out int newRow, out int newCol);
		}

		private class InsertRowTransform : IArrayTransform2D {
			private int index;

			public InsertRowTransform(int index) {
				this.index = index;
			}

			public void GetNewIndex(int oldRow, int oldCol, out int newRow, out int newCol) {
				newRow = oldRow < index ? oldRow : oldRow + 1;
				newCol = oldCol;
			}
		}

		private class RemoveRowTransform : IArrayTransform2D {
			private int index;

			public RemoveRowTransform(int index) {
				this.index = index;
			}

			public void GetNewIndex(int oldRow, int oldCol, out int newRow, out int newCol) {
				newCol = oldCol;
				if(oldRow < index) {
					newRow = oldRow;
					return;
				}
				else if(oldRow == index) {
					// Both values are set to -1 so that the check in Copy drops the cell.
					newRow = -1;
					newCol = -1;
					return;
				}
				else {
					newRow = oldRow - 1;
				}
			}
		}

		private class InsertColumnTransform : IArrayTransform2D {
			private int index;

			public InsertColumnTransform(int index) {
				this.index = index;
			}

			public void GetNewIndex(int oldRow, int oldCol, out int newRow, out int newCol) {
				newRow = oldRow;
				// Columns at or after index shift right by one, which leaves column index empty.
				newCol = oldCol < index ? oldCol : oldCol + 1;
			}
		}

		private class RemoveColumnTransform : IArrayTransform2D {
			private int index;

			public RemoveColumnTransform(int index) {
				this.index = index;
			}

			public void GetNewIndex(int oldRow, int oldCol, out int newRow, out int newCol) {
				newRow = oldRow;
				if(oldCol < index) {
					newCol = oldCol;
					return;
				}
				else if(oldCol == index) {
					// As in RemoveRowTransform, both values become -1 so the cell is skipped, and
					// later columns shift left by one.
					newCol = -1;
					newRow = -1;
					return;
				}
				else {
					newCol = oldCol - 1;
				}
			}
		}
		#endregion
	}
}
