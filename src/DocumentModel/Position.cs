/*
 * Immutable row and column pair stored as 16-bit values; only the constructor sets them, and a
 * default instance reads as row 0, column 0.
 */
namespace Quaratia.Legacy.Version3_1.DocumentModel
{
	/// <summary>
	/// Summary description for Position.
	/// </summary>
	internal struct Position
	{
		private short _RowPosition;
		private short _ColumnPosition;
		public Position(short rowPosition, short columnPosition)
		{
			_RowPosition = rowPosition;
			_ColumnPosition = columnPosition;
		}
		public short RowPosition
		{
			get { return _RowPosition; }
		}
		public short ColumnPosition
		{
			get { return _ColumnPosition; }
		}
	}
}
