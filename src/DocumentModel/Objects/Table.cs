/*
 * Models a diagram table as a grid of TableCell children, with two parallel lists holding one
 * height per row and one width per column. UpdateTableCells turns those lists into cell locations
 * and sizes, then grows any row too short for its content. Insert, delete and border-move
 * operations change the grid, the size lists and the table's own Size together, setting
 * _SuppressResizeHandler so that OnResized does not also fold the change into the last row or
 * column. Rendering draws grid lines to Graphics or writes a positioning div plus cell output as
 * HTML, and save/load stores the cells row by row beside both size lists. The nested edit classes
 * snapshot these fields so each change can be committed, re-committed and rolled back.
 */
#region Using Directives

using System;
using System.Collections;
using System.Drawing;

using Quaratia.Legacy.Version3_1.Drawing;
using Quaratia.Legacy.Version3_1.Tools;
using Quaratia.Legacy.Version3_1.DocumentModel.Edit;

using DiagramRenderingContext = Quaratia.Legacy.Version3_1.DocumentModel.DiagramEditor.DiagramRenderingContext;
using HtmlRenderingContext    = Quaratia.Legacy.Version3_1.DocumentModel.DiagramEditor.HtmlRenderingContext;
using DiagramRenderType       = Quaratia.Legacy.Version3_1.DocumentModel.DiagramEditor.DiagramRenderType;

using Saveable       = Quaratia.Legacy.Version3_1.DocumentModel.Saving.Saveable;
using Scalar         = Quaratia.Legacy.Version3_1.DocumentModel.Saving.Scalar;
using OrderedList    = Quaratia.Legacy.Version3_1.DocumentModel.Saving.OrderedList;
using ObjectReference = Quaratia.Legacy.Version3_1.DocumentModel.Saving.ObjectReference;

#endregion

namespace Quaratia.Legacy.Version3_1.DocumentModel.Objects
{
	/// <summary>
	/// A flows table. Similar in some aspects to a RectangleContainer.
	/// </summary>
	internal class Table : RectangularDiagramContainer
	{
        /// <summary>
        /// Chooses which of InsertRow, InsertColumn, DeleteRow or DeleteColumn a RowColumnEdit runs
        /// on its first commit.
        /// </summary>
        internal enum RowColumnEditAction { InsertRow, InsertColumn, DeleteRow, DeleteColumn }
        
        /// <summary>
        /// Tells BorderMoveEdit whether to call MoveRowBorder or MoveColumnBorder.
        /// </summary>
        internal enum BorderType { Row, Column }
        
        #region decl
        
        /// <summary>
        /// Set around SetSize calls made by the table itself, so OnResized skips adding the size
        /// change to the last row and column; those callers have already updated the size lists.
        /// </summary>
        private bool _SuppressResizeHandler = false;
        /// <summary>
        /// Cell grid indexed [row, column]; its Rows and Columns counts are the table's dimensions.
        /// It stays null after the id constructor until LoadObjectData builds it.
        /// </summary>
        private ArrayList2D _TableCells;

        private bool _Initialized;

        /// <summary>
        /// Boxed floats in document units, one per grid row in the same order. Each size-changing
        /// method also changes Size by the same amount, so their sum follows the table height.
        /// </summary>
        private ArrayList _RowHeights    = new ArrayList();
        private ArrayList _ColumnWidths  = new ArrayList();
        /// <summary>
        /// Size as of the previous OnResized call; the next call subtracts it from the new Size to
        /// get the resize delta.
        /// </summary>
        private DualSize  _OldSize;
        #endregion

		/// <summary>
		/// Initializes a new instance of the Table class.
		/// </summary>
		public Table(PersistableDocument doc) : base(doc)
		{
			// A new table starts as one row by one column, with the single cell covering the whole
			// table.
			_TableCells = new ArrayList2D(1,1);
    		TableCell tc = new TableCell(ContainingDocument);
            _TableCells[0,0] = tc;
            // Cells are added to DiagramObjects as well as the grid; Copy and
            // RowColumnEdit.SetDiagramObjects expect both collections to hold the same cells.
            DiagramObjects.Add(tc); 
            // Only the Right, Bottom and BottomRight handles remain movable, so user resizes
            // change only the right and bottom edges, which matches OnResized putting the delta
            // into the last column and last row.
            ResizeBoxes[ResizeBoxPosition.TopLeft].AllowUserMove    = false;
            ResizeBoxes[ResizeBoxPosition.Left].AllowUserMove       = false;
            ResizeBoxes[ResizeBoxPosition.Top].AllowUserMove        = false;
            ResizeBoxes[ResizeBoxPosition.BottomLeft].AllowUserMove = false;
            ResizeBoxes[ResizeBoxPosition.TopRight].AllowUserMove   = false;

            // Seeds the size lists from the current Size so the single row and column exactly fill
            // the table.
            _OldSize = Size;
            _RowHeights.Add(_OldSize.Height);
            _ColumnWidths.Add(_OldSize.Width);
            // Keeps the stored row heights and column widths in the document's units whenever
            // those units change.
            doc.MeasurementUnitsChanged += new
                MeasurementUnitsChangedEventHandler(Document_MeasurementUnitsChanged);
		}		

		/// <summary>
		/// Creates no cells and no sizes; _TableCells stays null, so UpdateTableCells and
		/// UpdateRowHeightsToMinimum do nothing until LoadObjectData fills the fields.
		/// </summary>
		public Table(PersistableDocument doc, Guid id) : base(doc,id)
		{
            doc.MeasurementUnitsChanged += new
                MeasurementUnitsChangedEventHandler(Document_MeasurementUnitsChanged);
		}

        public override DiagramObject Copy( PersistableDocument newDoc )
        {
            // The copy gets its own handler for newDoc's unit changes, separate from the one on
            // this table's document.
            Table copy = (Table) base.Copy( newDoc );
            newDoc.MeasurementUnitsChanged += new
                MeasurementUnitsChangedEventHandler(copy.Document_MeasurementUnitsChanged);
            // Rebuilds the copy's grid by position. Each cell's index in this table's
            // DiagramObjects picks the copy's child at the same index, so this relies on base.Copy
            // keeping child order.
            copy._TableCells = new ArrayList2D(Rows,Columns);
            
            for(int row=0; row<Rows; row++)
            {
                for(int col=0; col<Columns; col++)
                {
                    TableCell tc  = (TableCell) _TableCells[row,col];
                    int tableCellIndex = DiagramObjects.IndexOf(tc);
                    copy._TableCells[row,col] = copy.DiagramObjects[tableCellIndex];
                }
            }
            
            // ArrayList.Clone is shallow, but boxed floats are immutable, so the copy's lists can
            // change without affecting this table.
            copy._RowHeights   = (ArrayList)_RowHeights.Clone();
            copy._ColumnWidths = (ArrayList)_ColumnWidths.Clone();
            
            // need to convert measurement units as necessary
            
            for(int i=0; i<_RowHeights.Count; i++)
            {
                // Converts each cloned height between this document's units and newDoc's units, so
                // the sizes agree with the units of the document that holds the copy.
                copy._RowHeights[i] = UnitFunctions.Convert(
                    newDoc.MeasurementUnits,
                    this.ContainingDocument.MeasurementUnits,
                    (float)copy._RowHeights[i]);
            }
            
            for(int i=0; i<_ColumnWidths.Count; i++)
            {
                copy._ColumnWidths[i] = UnitFunctions.Convert(
                    newDoc.MeasurementUnits,
                    this.ContainingDocument.MeasurementUnits,
                    (float)copy._ColumnWidths[i]);
            }
            
            return copy;
        }
		
		/// <summary>
		/// Only a flag set by Initialize and saved and loaded with the table; no layout in this
		/// class reads it.
		/// </summary>
		public bool Initialized
		{
			get {return _Initialized;}
		}
		
		public void Initialize()
		{
			_Initialized = true;
		}

		/// <summary>
		/// Occurs when colummn is being inserted.
		/// </summary>
        public event ColumnEventHandler ColumnInserted;

		/// <summary>
		/// Occurs when a column is being inserted.
		/// </summary>
		/// <param name="e"></param>
		private void OnColumnInserted(ColumnEventArgs e)
		{
            if (ColumnInserted != null)
                ColumnInserted(this, e);
		}


		/// <summary>
		/// Occurs when a row is being inserted.
		/// </summary>
        public event RowEventHandler RowInserted;

		/// <summary>
		/// Occurs when a row is being inserted.
		/// </summary>
		/// <param name="e"></param>
		private void OnRowInserted(RowEventArgs e)
		{
            if (RowInserted != null)
                RowInserted(this, e);
		}

        /// <summary>
        /// Passes every stored height and width through UnitFunctions.Convert, with e.OldUnits and
        /// the document's current units, so the lists use the same units as Size once the units
        /// switch.
        /// </summary>
        private void Document_MeasurementUnitsChanged( object sender, MeasurementUnitsChangedEventArgs e )
        {
            for(int i=0; i<_RowHeights.Count; i++)
            {
                _RowHeights[i] = UnitFunctions.Convert(
                    ContainingDocument.MeasurementUnits,
                    e.OldUnits,
                    (float)_RowHeights[i]);
            }

            for(int i=0; i<_ColumnWidths.Count; i++)
            {
                _ColumnWidths[i] = UnitFunctions.Convert(
                    ContainingDocument.MeasurementUnits,
                    e.OldUnits,
                    (float)_ColumnWidths[i]);
            }

        }        
        
        /// <summary>
        /// Lays out the cells before the base handler runs; UpdateTableCells skips positioning
        /// while Parent is null, so this is the first point at which layout can take effect.
        /// </summary>
        protected override void OnParentChanged( EventArgs e )
        {
            UpdateTableCells();
            base.OnParentChanged (e);
        }
        
        /// <summary>
        /// Zero-based indices passed straight to the grid indexer, with no range check here.
        /// </summary>
        public TableCell GetTableCell(int row, int column)
        {
			return (TableCell)_TableCells[row, column];
        }

		/// <summary>
		/// Returns a new array each call, so changing the array does not reorder the table; the
		/// cells inside it are the live children.
		/// </summary>
		public TableCell[] GetRow(int index)
		{
			TableCell[] temp = new TableCell[Columns];

			for(int i=0; i<temp.Length; i++)
			{
				temp[i] = (TableCell)_TableCells[index, i];
			}
			return temp;
		}

		/// <summary>
		/// Returns a column's cells top to bottom in a new array, like GetRow.
		/// </summary>
		public TableCell[] GetColumn(int index)
		{
			TableCell[] temp = new TableCell[Rows];

			for(int i=0; i<temp.Length; i++)
			{
				temp[i] = (TableCell)_TableCells[i, index];
			}
			return temp;
		}

        /// <summary>
        /// Builds a new row-major list on every read: for 2 rows and 3 columns the order is
        /// [0,0],[0,1],[0,2],[1,0],[1,1],[1,2]. The style setters below iterate it to reach every
        /// cell.
        /// </summary>
        public IList TableCellsList
        {get{
            ArrayList tableCells = new ArrayList(Rows*Columns);
            for(int row=0; row < Rows; row++)
            {
                for(int col=0; col < Columns; col++)
                {
                    tableCells.Add(_TableCells[row,col]);
                }
            }
            return tableCells;
         }}


        /// <summary>
        /// Runs at the end of nearly every size change: it positions cells from the size lists,
        /// then calls UpdateRowHeightsToMinimum, which can grow rows and call back here once with
        /// its guard set.
        /// </summary>
        private void UpdateTableCells()
        {
            // don't do anything if not installed in ddo yet
            if((Parent != null) && (_TableCells != null) && !ContainingDocument.Loading)
            {
                // Cell locations are relative to the table. With widths [40,60] and heights
                // [20,30], cell [1,1] is placed at (40,20) with size 60 by 30.
                float stopY = 0f;
			    
			    for(int row=0; row<Rows; row++)
			    {
                    float stopX = 0f;
				    for(int col=0; col<Columns; col++)
				    {
                        TableCell tc = (TableCell)_TableCells[row,col];
                        // The call below sets each cell's size explicitly, so cells always match
                        // the lists and do not keep sizes of their own.
                        tc.Location = new DualPoint(stopX, stopY);
                        tc.SetSize(new DualSize(((float)_ColumnWidths[col]), (float)_RowHeights[row]));
                        stopX += (float)_ColumnWidths[col];
				    }
				    stopY += (float)_RowHeights[row];
			    }
            }
            
            // now make sure text doesn't get chopped off
            UpdateRowHeightsToMinimum();
		}

		/// <summary>
		/// Handles resizes that arrive from outside the table (the resize handles, or the
		/// unsuppressed SetSize in MoveColumnBorder) by putting the whole change into the last row
		/// and last column.
		/// </summary>
		protected override void OnResized(EventArgs e)
		{
            if (!_SuppressResizeHandler)
            {
                if( (Rows > 0) && (Columns > 0) )
                {
                    DualSize newSize = Size;
                    //row heights - this might break if a row got deleted
                    float      oldH  = (float) _RowHeights[Rows-1];
                    // Example: height grows from 200 to 230 while the last row is 50, so deltaH is
                    // 30 and the last row becomes 80; earlier rows keep their heights.
                    float      deltaH= newSize.Height - _OldSize.Height;
                    float      newH  = oldH + deltaH;
                    _RowHeights[Rows-1] = newH;
                    
                    float      oldW  = (float) _ColumnWidths[Columns-1];
                    float      deltaW= newSize.Width - _OldSize.Width;
                    float      newW  = oldW + deltaW;
                    _ColumnWidths[Columns-1] = newW;
                }            

                UpdateTableCells();
            }
            
            // Recorded even when the handler is suppressed, so an internal SetSize is not counted
            // again by the next external resize.
            _OldSize = Size;
            
			base.OnResized (e);
		}		

        public override string TypeName
        {get{return "Quaratia:DiagramObject:Table";}}
        
        /// <summary>
        /// Copies the boxed list into a new float array; the Graphics renderer reads this snapshot.
        /// </summary>
        public float[] RowHeights
        {get{return (float[])_RowHeights.ToArray(typeof(float));}}
        
        public float[] ColumnWidths
        {get{return (float[])_ColumnWidths.ToArray(typeof(float));}}
        
        /// <summary>
        /// Tallest minimum height reported by any cell in the row, and 0 when there are no columns.
        /// </summary>
        public float GetMinimumRowHeight(int index)
        {
            float min = 0;
            for(int col=0; col < Columns; col++)
            {
                TableCell tc  = (TableCell)_TableCells[index,col];
                min = System.Math.Max(tc.GetMinCellHeight(),min);
            }
            return min;
        }

        /// <summary>
        /// Widest minimum width reported by any cell in the column; MinWidth, MoveZeroColumnBorder
        /// and MoveColumnBorder use this limit.
        /// </summary>
        public float GetMinimumColumnWidth(int index)
        {
            float min = 0;
            for(int row=0;row<Rows;row++)
            {
                TableCell tc  = (TableCell)_TableCells[row,index];
                min = System.Math.Max(tc.GetMinCellWidth(),min);
            }
            return min;
        }

		/// <summary>
		/// Changing the count adds or removes rows only at the bottom, one at a time. Example:
		/// going from 5 to 3 deletes row 4 and then row 3; going from 3 to 5 inserts at 3 and then
		/// 4.
		/// </summary>
		public int Rows
		{ 
			get{return _TableCells.Rows;} 
			set
            {
                int currentRows = Rows;
                
                if(currentRows > value)
                {
                    for(int i=currentRows; i>value; i--)
                        DeleteRow(i-1);
                }
                else if(currentRows < value)
                {
                    for(int i=currentRows; i<value; i++)
                        InsertRow(i);
                }
                else
                    return;
                
                // Each InsertRow or DeleteRow already lays out the cells; this final call runs
                // once more after the whole batch.
                UpdateTableCells();
            }
		}
		
		/// <summary>
		/// Works like Rows but on columns, adding or removing at the right edge only.
		/// </summary>
		public int Columns
		{ 
			get{return _TableCells.Columns;} 
			set
            {
                int currentCols = Columns;

                if(currentCols > value)
                {
                    for(int i=currentCols; i>value; i--)
                        DeleteColumn(i-1);
                }
                else if(currentCols < value)
                {
                    for(int i=currentCols; i<value; i++)
                        InsertColumn(i);
                }
                else
                    return;

                UpdateTableCells();
            }
		}

		/// <summary>
		/// Get the position of a tablecell within the table.
		/// </summary>
		/// <param name="c"></param>
		/// <param name="row"></param>
		/// <param name="col"></param>
        public void GetPosition(TableCell c, out int row, out int col)
		{
			// Compares with Equals in row-major order and returns the first match; if the cell is
			// not in the grid, both outputs are -1.
			for(row = 0; row < Rows; row++)
			{
				for(col = 0; col < Columns; col++)
				{
					if(_TableCells[row, col].Equals(c))
						return;
				}
			}
			row = -1;
			col = -1;
		}
        /// <summary>
        /// Inserts a row at index, moving later rows down. The new row starts at height 0, and the
        /// final UpdateTableCells raises it to the tallest minimum height of its new cells.
        /// </summary>
        public void InsertRow(int index)
        {
            DualRectangle rect  = Rectangle;
            // Because the row starts at 0, the table height does not change here; it grows later
            // only by what UpdateRowHeightsToMinimum adds.
            float         newRowH = 0;

            _TableCells.InsertRow(index);
    		for(int col=0; col<Columns; col++)
			{
				TableCell tc = new TableCell(ContainingDocument);
                _TableCells[index,col] = tc;
				DiagramObjects.Add(tc);
			}
            
            _RowHeights.Insert(index,newRowH);
            rect.Height += newRowH;
            // Suppressed so OnResized does not also add this change to the last row.
            _SuppressResizeHandler = true;
            SetSize(rect.Size);
            _SuppressResizeHandler = false;
            UpdateTableCells();
        }
        
        /// <summary>
        /// Removes the row's cells from DiagramObjects, then from the grid and the height list, and
        /// shrinks the table by that row's height so the rows still add up to the table height.
        /// </summary>
        public void DeleteRow(int index)
        {
            float deletedRowHeight = (float) _RowHeights[index];
            for(int col=0; col<Columns; col++)
			{
				TableCell tc = (TableCell) _TableCells[index,col];
				DiagramObjects.Remove(tc);
			}
            _SuppressResizeHandler = true;
            _TableCells.RemoveRow(index);
            _RowHeights.RemoveAt(index);
            DualSize tableSize = Size;
            SetSize(new DualSize(tableSize.Width, tableSize.Height - deletedRowHeight));
            _SuppressResizeHandler = false;
            UpdateTableCells();
        }
        
        /// <summary>
        /// Inserts a column at index, moving later columns right; the table widens by the new
        /// column's width, so existing columns keep their widths.
        /// </summary>
        public void InsertColumn(int index)
        {
            DualRectangle rect  = Rectangle;
            // Columns still holds the old count here. Example: a 300-wide table with 3 columns
            // gets a new 100-wide column and becomes 400 wide.
            float         newColW = rect.Width / Columns;
            
            _TableCells.InsertColumn(index);
    		for(int row=0; row<Rows; row++)
			{
				TableCell tc = new TableCell(ContainingDocument);
                _TableCells[row,index] = tc;
				DiagramObjects.Add(tc);
			}
            
            _ColumnWidths.Insert(index,newColW);
            rect.Width += newColW;
            _SuppressResizeHandler = true;
            SetSize(rect.Size);
            _SuppressResizeHandler = false;
            UpdateTableCells();
        }
        
        /// <summary>
        /// Removes the column's cells from DiagramObjects and the grid, drops its width and narrows
        /// the table by that width.
        /// </summary>
        public void DeleteColumn(int index)
        {
            float deletedColWidth = (float) _ColumnWidths[index];
            for(int row=0; row<Rows; row++)
			{
				TableCell tc = (TableCell) _TableCells[row,index];
				DiagramObjects.Remove(tc);
			}
            _SuppressResizeHandler = true;
            _TableCells.RemoveColumn(index);
            _ColumnWidths.RemoveAt(index);
            DualSize tableSize = Size;
            SetSize(new DualSize(tableSize.Width - deletedColWidth, tableSize.Height));
            _SuppressResizeHandler = false;
            UpdateTableCells();
        }

        /// <summary>
        /// Stops the recursion between this method and UpdateTableCells, and lets BorderMoveEdit
        /// restore saved row heights without them being raised again.
        /// </summary>
        private bool _SuppressRowMinHeightCheck = false;
        /// <summary>
        /// Raises each row shorter than its tallest cell minimum and grows the table by the total
        /// raise. Example: heights [10,40] with minimums [25,30] become [25,40], and the table
        /// grows by 15.
        /// </summary>
        public void UpdateRowHeightsToMinimum()
        {
            if (_SuppressRowMinHeightCheck)
                return;
            
            if(_TableCells == null)
                return;

            float delta = 0f;
            for(int row=0; row<Rows; row++)
            {
                float minRowHeight = GetMinimumRowHeight(row);
                float rowHeight    = (float) _RowHeights[row];
                if(rowHeight < minRowHeight)
                {
                    _RowHeights[row] = minRowHeight;
                    delta += minRowHeight - rowHeight;
                }
            }

            // The size lists already include the growth, so the resize handler must not add it to
            // the last row a second time.
            _SuppressResizeHandler = true;
            DualSize oldSize = Size;
            oldSize.Height += delta;
            SetSize(oldSize);
            _SuppressResizeHandler = false;

            // UpdateTableCells calls this method again at its end; with the guard set, that inner
            // call returns at once.
            _SuppressRowMinHeightCheck = true;
            UpdateTableCells();
			_SuppressRowMinHeightCheck = false;
        }

        /// <summary>
        /// Moves the left edge of the table: a positive dx shrinks column 0 from the left, down to
        /// its minimum width, and shifts the table right by the same amount, so the other columns
        /// stay where they are on the page.
        /// </summary>
        private void MoveZeroColumnBorder( float dx )
        {
            float oldWidth = (float)_ColumnWidths[0];
            float newWidth = oldWidth - dx;
            newWidth = System.Math.Max(newWidth,GetMinimumColumnWidth(0));

            // Example: width 100, dx 30, minimum 20 gives a new width of 70 and deltaW of 30, so
            // the table narrows by 30 and moves 30 to the right. With dx 90, the width stops at 20
            // and deltaW is 80.
            float deltaW = oldWidth - newWidth;
            DualSize size = Size;
            size.Width -= deltaW;
            _ColumnWidths[0] = newWidth;
            _SuppressResizeHandler = true;
            SetSize(size);
            _SuppressResizeHandler = false;
            //reposition table to give the illusion of the first column not moving
            DualPoint loc = Location;
            DualPoint newLoc = new DualPoint(loc.X + deltaW, loc.Y);
            this.Location = newLoc;
            UpdateTableCells();
        }

        /// <summary>
        /// Border index i lies between columns i-1 and i, so 0 is the left edge and Columns is the
        /// right edge. Inner borders move width from one neighbour to the other and leave the table
        /// width unchanged.
        /// </summary>
        public void MoveColumnBorder( int index, float dx )
        {
            if(index == Columns)
            {
                //if this is the last border, then resize the complete table
                DualSize size = Size;
                size.Width += dx;
                // Left unsuppressed on purpose: OnResized then adds dx to the last column's width.
                SetSize(size);
                return;
            }
            else if (index == 0)
            {
                MoveZeroColumnBorder(dx);
                return;
            }
            
            // Reading these before the edge cases would fail at index 0 or Columns, which is why
            // those cases return first.
            float oldWidth1 = (float)_ColumnWidths[index-1];
            float oldWidth2 = (float)_ColumnWidths[index];
            
            float minLeft  = 0;
            float minRight = 0;

            for(int row=0; row<Rows; row++)
            {
                TableCell left  = (TableCell)_TableCells[row,index-1];
                TableCell right = (TableCell)_TableCells[row,index];
                
                minLeft  =  System.Math.Max(minLeft,  left.GetMinCellWidth() );
                minRight =  System.Math.Max(minRight, right.GetMinCellWidth());
            }            
            
            float newWidth1 = oldWidth1 + dx;
            float newWidth2 = oldWidth2 - dx;
            
            // Each clamp keeps oldWidth1 + oldWidth2 constant. Example: widths 100 and 80, dx 50,
            // minRight 40 gives 150 and 30; the second check sets 40 and 140.
            if(newWidth1 < minLeft)
            {
                newWidth1 = minLeft;
                newWidth2 = oldWidth1 + oldWidth2 - newWidth1;
            }
            
            if(newWidth2 < minRight)
            {
                newWidth2 = minRight;
                newWidth1 = oldWidth1 + oldWidth2 - newWidth2;
            }

            _ColumnWidths[index-1] = newWidth1;
            _ColumnWidths[index]   = newWidth2;
            UpdateTableCells();
        }

        /// <summary>
        /// Row border i is the bottom of row i-1. Moving it changes only that row, so the rows
        /// below move with it and the table height changes by the same amount; the top border (0)
        /// cannot be moved.
        /// </summary>
        public void MoveRowBorder( int index, float dy )
        {
            if(index <= 0)
                throw new Exception("Cannot move the zero border!");
            
            float minTopRow  = 0;
            for(int col=0; col<Columns; col++)
            {
                TableCell topRow   = (TableCell)_TableCells[index-1,col];
                minTopRow   = System.Math.Max(minTopRow,   topRow.GetMinCellHeight());
            }
            float oldHeight = (float)_RowHeights[index-1];            
            
            // Example: row height 40, dy -30, tallest cell minimum 25 gives 10, which is raised to
            // 25, so the table shrinks by 15.
            float newHeight = oldHeight + dy;
            
            if(newHeight < minTopRow )
            {
                newHeight = minTopRow;
            }
            
            _RowHeights[index-1] = newHeight;
            _SuppressResizeHandler = true;
            DualSize size = Size;
            
            SetSize(new DualSize(size.Width, size.Height + (newHeight - oldHeight)) );
            _SuppressResizeHandler = false;
            UpdateTableCells();
        }
        
        /// <summary>
        /// Only the last row can shrink when the table is resized, so every other row counts at its
        /// current height and the last row at its content minimum.
        /// </summary>
        public override float MinHeight
        {get {
            float height = 0f;
            for(int i=0; i < Rows-1; i++)
                height += (float) _RowHeights[i];
            height += GetMinimumRowHeight(Rows-1);
            return  height;
        }}
        
        /// <summary>
        /// Works like MinHeight: every column but the last counts at its current width, and the
        /// last column at its content minimum.
        /// </summary>
        public override float MinWidth
        {get {
            float width = 0f;
            for(int i=0; i < Columns-1; i++)
                width += (float) _ColumnWidths[i];
            width += GetMinimumColumnWidth(Columns-1);
            return width;
        }}

        public override TextEditCapabilities TextEditCapabilities
        {get{ 
             // Flag set of the text and style edits this table accepts; the setters below pass
             // each one on to every cell.
             return (    TextEditCapabilities.FontFamily      |
                                  TextEditCapabilities.FontSize        |
                                  TextEditCapabilities.Bold            |
                                  TextEditCapabilities.Italic          |
                                  TextEditCapabilities.Underline       |
                                  TextEditCapabilities.FontColor       |
                                  TextEditCapabilities.FillColor       |
                                  TextEditCapabilities.HorizontalAlignLeft    |
                                  TextEditCapabilities.HorizontalAlignCenter |
                                  TextEditCapabilities.HorizontalAlignRight  |
                                  TextEditCapabilities.VerticalAlignTop    |
                                  TextEditCapabilities.VerticalAlignMiddle |
                                  TextEditCapabilities.VerticalAlignBottom  |
                                  TextEditCapabilities.BorderColor     |
                                  TextEditCapabilities.BorderWidth     |
                                  TextEditCapabilities.StyleName);
        }}    
        
        /// <summary>
        /// Each of these setters stores the value on the table and then copies it to every cell, so
        /// the table's value and its cells' values agree right after a set.
        /// </summary>
        public override Style CustomStyle
        {
            get{return base.CustomStyle;}
            set { 
                base.CustomStyle = value;
                foreach(TableCell tc in TableCellsList)
                    tc.CustomStyle = value; 
            }
        }
        
        public override string FontName
        {
            get {return base.FontName;}
            set { 
                base.FontName = value;
                foreach(TableCell tc in TableCellsList)
                    tc.FontName = value; 
            }
        }
        
        public override float FontSize
        {
            get {return base.FontSize;}
            set {
                base.FontSize = value;
                foreach(TableCell tc in TableCellsList)
                    tc.FontSize = value; 
            }
        }

        public override Color ForeColor
        {
            get {return base.ForeColor;}
            set {
                base.ForeColor = value;
                foreach(TableCell tc in TableCellsList)
                    tc.ForeColor = value; 
            }
        }        
        public override System.Drawing.StringAlignment HorizontalAlignment
        {
            get {return base.HorizontalAlignment;}
            set{
                base.HorizontalAlignment = value;
                foreach(TableCell tc in TableCellsList)
                    tc.HorizontalAlignment = value; 
            }
        }

        public override System.Drawing.StringAlignment VerticalAlignment
        {
            get {return base.VerticalAlignment;}
            set{
                base.VerticalAlignment = value;
                foreach(TableCell tc in TableCellsList)
                    tc.VerticalAlignment = value; 
            }
        }        
        
        public override bool Bold
        {
            get {return base.Bold;}
            set{ 
                base.Bold = value;
                foreach(TableCell tc in TableCellsList)
                    tc.Bold = value; 
            }
        }
        
        public override bool Italic
        {
            get {return base.Italic;}
            set { 
                base.Italic = value;
                foreach(TableCell tc in TableCellsList)
                    tc.Italic = value; 
            }
        }
        
        public override bool Underline
        {
            get {return base.Underline;}
            set {
                base.Underline = value;
                foreach(TableCell tc in TableCellsList)
                    tc.Underline = value; 
            }
        }

        /// <summary>
        /// The table itself stores the colour as fully opaque, because FromArgb with three
        /// components sets alpha to 255, while each cell gets the value exactly as given.
        /// </summary>
        public override Color FillColor
        {
            get {return base.FillColor;}
            set { 
                Color newColor = Color.FromArgb(value.R, value.G, value.B);
                base.FillColor = newColor;
                foreach(TableCell tc in TableCellsList)
                    tc.FillColor = value; 
            }
        }        
        

		#region Rendering

        public override bool DelayRender { get { return true; } }

        /// <summary>
        /// Handles the Graphics and Html contexts and ignores other types, then always lets the
        /// base class render for every type.
        /// </summary>
        public override void Render(DiagramRenderingContext ctx)
        {
            switch(ctx.Type)
            {
                case DiagramRenderType.Graphics:
                    Render((Graphics)ctx.Context);
                    break;

                case DiagramRenderType.Html:
                    Render((HtmlRenderingContext)ctx.Context);
                    break;

                default:
                    break;
            }

            base.Render(ctx);
        }

        /// <summary>
        /// Writes an empty div whose inline style holds the table position, then renders each cell
        /// row by row with that cell as CurrentObject, and sets the table back as CurrentObject at
        /// the end.
        /// </summary>
        private void Render(HtmlRenderingContext hrc)
        {
			// This div holds the table positioning information that needs to be updated during run time.
            hrc.Html.AppendFormat
                (
@"
<DIV id={0} style=""{1}""></DIV>
",
                 hrc.CurrentScriptObjectId,
                 GetTableOffsetStyles(hrc.ContainingReference)
                );
            
            for(int i = 0; i < Rows; i++)
            {
                for(int j = 0; j < Columns; j++)
                {
                    TableCell t = (TableCell) _TableCells[i,j];
                    hrc.CurrentObject = t;
                    t.Render(new DiagramRenderingContext(hrc, DiagramRenderType.Html));
                }
            }

            hrc.CurrentObject = this;
        }

        /// <summary>
        /// Builds the CSS position for the HTML div using _BaseCulture, so numbers keep the same
        /// decimal separator whatever culture the thread uses. The containing reference's offset is
        /// added only when one is given.
        /// </summary>
        public string GetTableOffsetStyles(ReferenceDiagramObject containingReference)
        {
            string units = UnitFunctions.HtmlUnits(ContainingDocument.MeasurementUnits);
            DualRectangle topLeftOffset = GetContainingReferenceOffset(containingReference);
            DualRectangle parentOffset = GetParentOffsetRectangle();

			float left = 10;
			float top = 10;
			
			// The width and height slots take a fixed 10-by-10 value, passed through
			// UnitFunctions.Convert between pixels and inches or centimetres when the document
			// uses those units.
			if(units.Equals("in"))
			{
				DualPoint converter = UnitFunctions.Convert(DiagramUnits.Inches, DiagramUnits.Pixels, new DualPoint(left, top));
				left = converter.X;
				top = converter.Y;
			}
			else if(units.Equals("cm"))
			{
				DualPoint converter = UnitFunctions.Convert(DiagramUnits.Centimeters, DiagramUnits.Pixels, new DualPoint(left, top));
				left = converter.X;
				top = converter.Y;
			}

			float paddingTop = 0;
			// The pixel offsets apply only when the units are pixels. Example: Left 50, no parent
			// offset and width 200 gives paddingLeft 195 and a left value of 245, with top moved
			// up by 10.
			if(units.Equals("px"))
			{
				paddingTop = -10;
			}

			float paddingLeft = 0;
			if(units.Equals("px"))
			{
				DualRectangle	rect;
				rect = this.BoundingRectangle;
				paddingLeft = RoundSingle(rect.Width) - 5;
			}

            return String.Format(_BaseCulture, @"position:absolute; left:{0}" + units + @"; top:{1}"+ units +@"; width:{2}" + units + @"; height:{3}" + units,
								(containingReference == null) ? RoundSingle(Rectangle.Left + parentOffset.Left + paddingLeft) : RoundSingle(Rectangle.Left + parentOffset.Left + topLeftOffset.Left + paddingLeft),
								(containingReference == null) ? RoundSingle(Rectangle.Top + parentOffset.Top + paddingTop) : RoundSingle(Rectangle.Top + parentOffset.Top + topLeftOffset.Top + paddingTop),
								left,
								top);
        }
             
        /// <summary>
        /// Only Graphics contexts are handled; the grid is drawn at MovedRectangle, so the lines
        /// follow the table while it is being dragged.
        /// </summary>
        public override void RenderMove(DiagramRenderingContext ctx)
        {
            switch(ctx.Type)
            {
                case DiagramRenderType.Graphics:
                    RenderMove((Graphics)ctx.Context);
                    break;
                    
                default:
                    break;
            }
        }       
        
        private void Render(Graphics gfx)
        {
            Render(gfx, Rectangle);
        }
        
        private void RenderMove(Graphics gfx)
        {
            Render(gfx, MovedRectangle);
        }
        
        
        /// <summary>
        /// Draws grid lines only; cell text and fills come from the cells. A negative BorderWidth
        /// draws nothing, and 0 uses a 0-width pen, which GDI+ draws as a thin line.
        /// </summary>
        private void Render(Graphics gfx, DualRectangle rect)
        {
            if(BorderWidth < 0)
                return;
            
            
            Pen pen;
            if(BorderWidth > 0)
            {
                // GetWorldBorderSize turns BorderWidth into a pen width for the current Graphics.
                DualSize size = GetWorldBorderSize(gfx);
                pen = new Pen(this.BorderColor, size.Width);
            }
            else
                pen = new Pen(this.BorderColor, 0f);

            
            float[] rowHeights = RowHeights;
            int i = 0;
            // Draws one line per row boundary, top edge included. Example: Y 100 with heights
            // [20,30] draws lines at 100, 120 and 150. Lines that fall below rect.Bottom are
            // skipped.
            float yPos = rect.Y;
            
            while(true)
            {
                if(yPos <= rect.Bottom)
                    gfx.DrawLine(pen, rect.X, yPos, rect.X + rect.Width, yPos);
                if(i == rowHeights.Length)
                    break;
                yPos += rowHeights[i++];
            }
            
            float[] colWidths = ColumnWidths;
            i = 0;
            float xPos = rect.X;
            
            // Vertical lines use the same pattern as the row lines, at each column boundary
            // starting from the left edge.
            while(true)
            {
                if(xPos <= rect.Right)
                    gfx.DrawLine(pen, xPos, rect.Y, xPos, rect.Y + rect.Height);
                if(i == colWidths.Length)
                    break;
                xPos += colWidths[i++];
            }
            
            pen.Dispose();
        }
		#endregion

        #region Save and Load
        /// <summary>
        /// Reads the entries written by CommitObjectData under the same names. The cells list is
        /// stored row by row, so each reference is placed by a column counter that wraps to the
        /// next row when it reaches cols.
        /// </summary>
        public override void LoadObjectData()
        {
            base.LoadObjectData();
                       
            // The flag is saved as its ToString text ("True" or "False"), so it is read back with
            // bool.Parse.
            _Initialized = bool.Parse(((Scalar)AssociatedContext.GetEntry("initialized")).Value.ToString());
            int rows=(int)((Scalar)AssociatedContext.GetEntry("rows")).Value;
            int cols=(int)((Scalar)AssociatedContext.GetEntry("columns")).Value;
            _TableCells = new ArrayList2D(rows, cols);
            OrderedList cells = (OrderedList)AssociatedContext.GetEntry("cells");
            {
                int row = 0, col = 0;
                foreach(Saveable obj in cells.Entries)
                {
                    ObjectReference objRef  = (ObjectReference)obj;
                    _TableCells[row,col] = objRef.ReferredObject;
                    // Example: with cols 3, the fourth entry goes to [1,0]. The cells list must
                    // therefore hold rows times columns references.
                    if((++col) == cols) {col = 0;row++;}
                }
            }
            
            {
                // Values are added to the existing lists, so these lines assume the lists are
                // still empty when loading starts, as they are after the id constructor.
                OrderedList heights = (OrderedList)AssociatedContext.GetEntry("row-heights");
                foreach(Saveable obj in heights.Entries)
                {
                    Scalar height = (Scalar)obj;
                    _RowHeights.Add(height.Value);
                }
            }
            {
                OrderedList widths = (OrderedList)AssociatedContext.GetEntry("column-widths");
                foreach(Saveable obj in widths.Entries)
                {
                    Scalar width = (Scalar)obj;
                    _ColumnWidths.Add(width.Value);
                }
            }
        }

		/// <summary>
		/// Saves the grid dimensions, one reference per cell in row-major order, and both size
		/// lists, all under the names LoadObjectData reads.
		/// </summary>
		public override void CommitObjectData()
		{
            base.CommitObjectData ();
            
            AssociatedContext.SaveEntry("initialized", _Initialized.ToString());
            AssociatedContext.SaveEntry("rows", new Scalar(Rows,  AssociatedContext.DocumentContext));
            AssociatedContext.SaveEntry("columns", new Scalar(Columns, AssociatedContext.DocumentContext));
            OrderedList cells = new OrderedList(AssociatedContext.DocumentContext);
            AssociatedContext.SaveEntry("cells", cells);
            {
                for(int row =0; row < Rows; row++)
                    for(int col = 0; col < Columns; col++)
                        cells.SaveEntry(new ObjectReference((PersistableObject)_TableCells[row,col], AssociatedContext.DocumentContext));
            }
            {
                OrderedList heights = new OrderedList(AssociatedContext.DocumentContext);
                AssociatedContext.SaveEntry("row-heights", heights);
                foreach(float f in _RowHeights)
                    heights.SaveEntry(new Scalar(f, AssociatedContext.DocumentContext));
            }
            {
                OrderedList widths = new OrderedList(AssociatedContext.DocumentContext);
                AssociatedContext.SaveEntry("column-widths", widths);
                foreach(float f in _ColumnWidths)
                    widths.SaveEntry(new Scalar(f, AssociatedContext.DocumentContext));
            }
		}
        #endregion

        #region Edits
        
        /// <summary>
        /// Base for the table's edits; it only keeps a typed reference to the edited table.
        /// </summary>
        internal class TableEdit : DiagramObjectEdit
        {
            private Table _EditedTable;

            public TableEdit(Table t) : base(t)
            {
                _EditedTable  = t;
            }
            
            public Table EditedTable
            {get {return _EditedTable;}}
        }

        /// <summary>
        /// Undoable row or column insert or delete. The first Commit runs the operation and takes
        /// snapshots before and after it; later Commits and RollBacks copy a snapshot back instead
        /// of running the operation again.
        /// </summary>
        internal class RowColumnEdit : TableEdit
        {
            private int _Index;
            private RowColumnEditAction _Action;
            private ArrayList2D _TableCellsBefore = null;
            private ArrayList2D _TableCellsAfter  = null;

            private ArrayList _RowHeightsBefore   = null;
            private ArrayList _RowHeightsAfter    = null;
            private ArrayList _ColumnWidthsBefore = null;
            private ArrayList _ColumnWidthsAfter  = null;

            private DualSize _SizeBefore;
            private DualSize _SizeAfter;

            /// <summary>
            /// Annotations of the cells about to be deleted, keyed by cell, so RollBack can attach
            /// them to the restored cells again.
            /// </summary>
            private Hashtable _AnnotationsBefore = new Hashtable();

            public RowColumnEdit(Table t, int index, RowColumnEditAction action) : base(t)
            {
                _Index = index;
                _Action = action;
            }
            
            public int Index
            {get{return _Index;}}
            
            public RowColumnEditAction Action
            {get{ return _Action;}}

            /// <summary>
            /// Makes the table's DiagramObjects hold exactly the cells in the given grid: cells not
            /// in the grid are removed and grid cells that are missing are added. The removal loop
            /// iterates a shallow copy because it changes the collection it walks.
            /// </summary>
            private void SetDiagramObjects(ArrayList2D l)
            {
                DiagramObjectCollection diagObjects = new DiagramObjectCollection();
                for(int row = 0; row < l.Rows; row++)
                {
                    for(int col = 0; col < l.Columns; col++)
                    {
                        diagObjects.Add((DiagramObject)l[row,col]);    
                    }
        		}
        		//delete removed objects
                foreach(DiagramObject obj in ((DiagramObjectCollection)this.EditedTable.DiagramObjects.ShallowCopy()))
                {
                    if(!diagObjects.Contains(obj))
                        this.EditedTable.DiagramObjects.Remove(obj);
                }
                //add new objects
                foreach(DiagramObject obj in diagObjects)
                {
                    if(!this.EditedTable.DiagramObjects.Contains(obj))
                        this.EditedTable.DiagramObjects.Add(obj);
                }
            } 

            /// <summary>
            /// The before-snapshots must be taken before the operation runs; they are what RollBack
            /// restores.
            /// </summary>
            private void DoFirstCommit()
            {
                _TableCellsBefore = (ArrayList2D)this.EditedTable._TableCells.Clone();
                _RowHeightsBefore = (ArrayList)this.EditedTable._RowHeights.Clone();
                _ColumnWidthsBefore = (ArrayList)this.EditedTable._ColumnWidths.Clone();
                _SizeBefore       = this.EditedTable.Size;

			    switch(Action)
			    {
				    case RowColumnEditAction.InsertRow:
                        EditedTable.InsertRow(Index);
					    break;
				    case RowColumnEditAction.InsertColumn:
					    EditedTable.InsertColumn(Index);
					    break;
				    case RowColumnEditAction.DeleteRow:
                        // Annotations are recorded before DeleteRow removes the cells from the
                        // table.
                        for(int col=0; col < EditedTable.Columns; col++)
                        {
                            TableCell tc = (TableCell)EditedTable._TableCells[Index,col];
                            if(tc.Annotation != null)
                                this._AnnotationsBefore[tc] = tc.Annotation;
                        }
					    EditedTable.DeleteRow(Index);
					    break;
				    case RowColumnEditAction.DeleteColumn:
                        for(int row=0; row < EditedTable.Rows; row ++)
                        {
                            TableCell tc = (TableCell)EditedTable._TableCells[row,Index];
                            if(tc.Annotation != null)
                                this._AnnotationsBefore[tc] = tc.Annotation;
                        }
					    EditedTable.DeleteColumn(Index);
					    break;
			    }
                _SizeAfter       = this.EditedTable.Size;
                _TableCellsAfter  = (ArrayList2D)this.EditedTable._TableCells.Clone();
                _RowHeightsAfter = (ArrayList)this.EditedTable._RowHeights.Clone();
                _ColumnWidthsAfter = (ArrayList)this.EditedTable._ColumnWidths.Clone();
            }

            /// <summary>
            /// Copies the after-snapshots back in, sets the size without triggering OnResized, and
            /// resynchronises the children; the cells are the same objects that the first commit
            /// created.
            /// </summary>
            private void DoReCommit()
            {
                EditedTable._TableCells    = (ArrayList2D)this._TableCellsAfter.Clone();
                EditedTable._RowHeights    = (ArrayList)  this._RowHeightsAfter.Clone();
                EditedTable._ColumnWidths  = (ArrayList)  this._ColumnWidthsAfter.Clone();
                this.EditedTable._SuppressResizeHandler = true;
                this.EditedTable.SetSize(this._SizeAfter);
                this.EditedTable._SuppressResizeHandler = false;
                // Clones are assigned above, so changes made later to the table's fields do not
                // alter the stored snapshots.
                this.SetDiagramObjects(_TableCellsAfter);
            }
            
            public override void Commit()
            {
				// Before-snapshots are still null only when this edit has never been committed.
				if(this._TableCellsBefore == null)
					DoFirstCommit();
				else
					DoReCommit();
				
				// Runs after either path so cell positions and sizes match the restored lists.
				EditedTable.UpdateTableCells();
                base.Commit();
            }
            
            /// <summary>
            /// Restores the before-snapshots and size, and lays out the cells before
            /// resynchronising the children, so deleted cells come back at their old positions.
            /// </summary>
            public override void RollBack()
            {
                this.EditedTable._TableCells    = (ArrayList2D)this._TableCellsBefore.Clone();
                this.EditedTable._RowHeights    = (ArrayList)  this._RowHeightsBefore.Clone();
                this.EditedTable._ColumnWidths  = (ArrayList)  this._ColumnWidthsBefore.Clone();
                this.EditedTable._SuppressResizeHandler = true;
                this.EditedTable.SetSize(this._SizeBefore);
                this.EditedTable._SuppressResizeHandler = false;
                this.EditedTable.UpdateTableCells();
                this.SetDiagramObjects(this._TableCellsBefore);
				
				// Re-attaches every annotation saved when the row or column was deleted; insert
				// edits save none.
				foreach(TableCell tc in _AnnotationsBefore.Keys)
				{
					this.EditedTable.ContainingDocument.AddAnnotation(tc, (Annotation)_AnnotationsBefore[tc]);
				}
				
                base.RollBack();
            }
        }

        /// <summary>
        /// Undoable border move. It records sizes and location before and after, because moving
        /// border 0 also moves the table and the other moves change its size.
        /// </summary>
        internal class BorderMoveEdit : TableEdit
        {
            private int  _Index;
            private float _Delta;
            private BorderType _BorderType;
            private ArrayList _RowSizesBefore    = null;
            private ArrayList _RowSizesAfter     = null;
            private ArrayList _ColSizesBefore    = null;
            private ArrayList _ColSizesAfter     = null;
            private DualSize _SizeBefore;
            private DualSize _SizeAfter;
            private DualPoint _LocationBefore;
            private DualPoint _LocationAfter;
            
            public BorderMoveEdit(Table t, int index, float delta, BorderType type) : base(t)
            {
                _Index      = index;
                _Delta      = delta;
                _BorderType = type;
            }
            
            /// <summary>
            /// The table's own move methods apply the minimum-size clamps, so the after-snapshot
            /// holds the clamped result and not the raw delta.
            /// </summary>
            private void DoFirstCommit()
            {
                _SizeBefore       = this.EditedTable.Size;
                _LocationBefore   = this.EditedTable.Location;
                _RowSizesBefore   = (ArrayList)this.EditedTable._RowHeights.Clone();
                _ColSizesBefore   = (ArrayList)this.EditedTable._ColumnWidths.Clone();

				// Column border indexes run from 0 (left edge) to Columns (right edge); row border
				// 0 makes MoveRowBorder throw.
				if(_BorderType == BorderType.Row)
					EditedTable.MoveRowBorder(_Index, _Delta);
				else //treat left (0) border as a border
					EditedTable.MoveColumnBorder(_Index, _Delta);

				_RowSizesAfter = (ArrayList)this.EditedTable._RowHeights.Clone();
                _ColSizesAfter = (ArrayList)this.EditedTable._ColumnWidths.Clone();
                _SizeAfter        = this.EditedTable.Size;
                _LocationAfter    = this.EditedTable.Location;
            }
            
            /// <summary>
            /// Restores the after-snapshot with both guards set, so UpdateTableCells neither raises
            /// rows nor triggers a resize that would change the last row or column.
            /// </summary>
            private void DoReCommit()
            {
                EditedTable._RowHeights   = (ArrayList)this._RowSizesAfter.Clone();
                EditedTable._ColumnWidths = (ArrayList)this._ColSizesAfter.Clone();
                
                this.EditedTable._SuppressRowMinHeightCheck = true;

				this.EditedTable._SuppressResizeHandler = true;
                this.EditedTable.UpdateTableCells();
                this.EditedTable.SetSize(this._SizeAfter);
				this.EditedTable._SuppressRowMinHeightCheck = false;
                this.EditedTable._SuppressResizeHandler = false;
                
                // Set last because the zero column border move shifts the table; for other moves
                // this restores the unchanged location.
                this.EditedTable.Location = _LocationAfter;
            }
            
            public override void Commit()
            {
				// _RowSizesAfter is null only before the first commit.
				if(_RowSizesAfter == null)
					DoFirstCommit();
				else
					DoReCommit();
                base.Commit();
            }
            
            /// <summary>
            /// Like DoReCommit but with the before-snapshot, so the earlier widths, heights, size
            /// and location come back without being clamped again.
            /// </summary>
            public override void RollBack()
            {
                this.EditedTable._RowHeights   = (ArrayList)this._RowSizesBefore.Clone();
                this.EditedTable._ColumnWidths = (ArrayList)this._ColSizesBefore.Clone();
				
                this.EditedTable._SuppressResizeHandler = true;
                this.EditedTable._SuppressRowMinHeightCheck = true;

				this.EditedTable.UpdateTableCells();
                this.EditedTable.SetSize(this._SizeBefore);
				
				this.EditedTable._SuppressRowMinHeightCheck = false;
                this.EditedTable._SuppressResizeHandler = false;
                this.EditedTable.Location = _LocationBefore;
                base.RollBack();
            }
        }
        
        /// <summary>
        /// Undoable clearing of cell text. It assumes each cell's first child is a RichTextPanel,
        /// and the cast throws if it is not.
        /// </summary>
        internal class DeleteCellEdit : TableEdit
        {
            private Hashtable _CellsToRtf;
            public DeleteCellEdit(Table t, DiagramObjectCollection cells) : base(t)
            {
                // The RTF is captured when the edit is built, so the edit must be created before
                // the text is cleared.
                _CellsToRtf = new Hashtable(cells.Count);
                foreach(TableCell tc in cells)
                {
                    RichTextPanel rtp = (RichTextPanel) tc.DiagramObjects[0];
                    _CellsToRtf[tc] = rtp.Rtf;
                }
            }
            
            /// <summary>
            /// Clears the plain text of each captured cell; the RTF saved earlier is kept for
            /// RollBack.
            /// </summary>
            public override void Commit()
            {
                RichTextPanel rtp;
                foreach(TableCell tc in _CellsToRtf.Keys)
                {
                    rtp = (RichTextPanel) tc.DiagramObjects[0];
                    rtp.Text = "";
                }
                base.Commit ();
            }
            
            /// <summary>
            /// Restores each cell's saved RTF into the same panel it was read from.
            /// </summary>
            public override void RollBack()
            {
                RichTextPanel rtp;
                foreach(TableCell tc in _CellsToRtf.Keys)
                {
                    rtp = (RichTextPanel) tc.DiagramObjects[0];
                    rtp.Rtf = (string)_CellsToRtf[tc];
                }
                base.RollBack ();
            }
        }
        #endregion
    }
}
