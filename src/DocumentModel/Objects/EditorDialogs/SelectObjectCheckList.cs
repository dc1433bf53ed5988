/*
 * A user control that edits a caller-supplied ArrayList of SelectObject items, shown as a checked
 * list. The ArrayList is the source of truth. Every button handler changes the ArrayList first and
 * then calls PopulateCheckList, which rebuilds the box so that list indices match box indices.
 * ItemCheck writes each check change back to the matching item. Document must be set before adding
 * or moving items, because every new SelectObject is built with it.
 */
namespace Quaratia.Legacy.Version3_1.DocumentModel.Objects.EditorDialogs
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// Summary description for SelectObjectCheckList.
	/// </summary>
	internal class SelectObjectCheckList : System.Windows.Forms.UserControl
	{


		/// <summary>
		/// The array is held by reference, so each edit made here changes the caller's list
		/// directly.
		/// </summary>
		ArrayList _SelectObjectArrayList;
		PersistableDocument _Document;
        private System.Windows.Forms.CheckedListBox CheckList;
        private System.Windows.Forms.Panel ButtonPanel;
        private System.Windows.Forms.Button MoveUpButton;
        private System.Windows.Forms.Button MoveDownButton;
        private System.Windows.Forms.Button DeleteButton;
        private System.Windows.Forms.Panel AddPanel;
        private System.Windows.Forms.Button AddButton;
        private System.Windows.Forms.TextBox FieldNameTextBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button EditButton;
        private System.Windows.Forms.Button AddListButton;
		/// <summary>
		/// Required designer variable.
		/// </summary>
        private System.Windows.Forms.Button DeleteAllButton;
        private System.ComponentModel.Container components = null;

		/// <summary>
		/// InitializeComponent must run first, because the Show* setters change the visibility of
		/// controls that it creates.
		/// </summary>
		public SelectObjectCheckList(bool showadd, bool showremove, bool showedit)
		{

			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			ShowAdd = showadd;
			ShowRemove = showremove;
			ShowEdit = showedit;
		}

        public SelectObjectCheckList()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.CheckList = new System.Windows.Forms.CheckedListBox();
            this.ButtonPanel = new System.Windows.Forms.Panel();
            this.DeleteButton = new System.Windows.Forms.Button();
            this.MoveDownButton = new System.Windows.Forms.Button();
            this.MoveUpButton = new System.Windows.Forms.Button();
            this.AddPanel = new System.Windows.Forms.Panel();
            this.AddButton = new System.Windows.Forms.Button();
            this.FieldNameTextBox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.EditButton = new System.Windows.Forms.Button();
            this.AddListButton = new System.Windows.Forms.Button();
            this.DeleteAllButton = new System.Windows.Forms.Button();
            this.ButtonPanel.SuspendLayout();
            this.AddPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // CheckList
            // 
            this.CheckList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.CheckList.Location = new System.Drawing.Point(0, 40);
            this.CheckList.Name = "CheckList";
            this.CheckList.Size = new System.Drawing.Size(208, 184);
            this.CheckList.TabIndex = 0;
            this.CheckList.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.CheckList_ItemCheck);
            // 
            // ButtonPanel
            // 
            this.ButtonPanel.Controls.Add(this.DeleteAllButton);
            this.ButtonPanel.Controls.Add(this.EditButton);
            this.ButtonPanel.Controls.Add(this.DeleteButton);
            this.ButtonPanel.Controls.Add(this.MoveDownButton);
            this.ButtonPanel.Controls.Add(this.MoveUpButton);
            this.ButtonPanel.Dock = System.Windows.Forms.DockStyle.Right;
            this.ButtonPanel.Location = new System.Drawing.Point(208, 40);
            this.ButtonPanel.Name = "ButtonPanel";
            this.ButtonPanel.Size = new System.Drawing.Size(96, 184);
            this.ButtonPanel.TabIndex = 1;
            // 
            // DeleteButton
            // 
            this.DeleteButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.DeleteButton.Location = new System.Drawing.Point(8, 96);
            this.DeleteButton.Name = "DeleteButton";
            this.DeleteButton.TabIndex = 7;
            this.DeleteButton.Text = "Remove";
            this.DeleteButton.Size = new System.Drawing.Size(80, 23);
            this.DeleteButton.Click += new System.EventHandler(this.DeleteButton_Click);
            // 
            // MoveDownButton
            // 
            this.MoveDownButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.MoveDownButton.Location = new System.Drawing.Point(8, 32);
            this.MoveDownButton.Name = "MoveDownButton";
            this.MoveDownButton.Size = new System.Drawing.Size(80, 24);
            this.MoveDownButton.TabIndex = 1;
            this.MoveDownButton.Text = "Move Down";
            this.MoveDownButton.Click += new System.EventHandler(this.MoveDownButton_Click);
            // 
            // MoveUpButton
            // 
            this.MoveUpButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.MoveUpButton.Location = new System.Drawing.Point(8, 0);
            this.MoveUpButton.Name = "MoveUpButton";
            this.MoveUpButton.Size = new System.Drawing.Size(80, 24);
            this.MoveUpButton.TabIndex = 0;
            this.MoveUpButton.Text = "Move Up";
            this.MoveUpButton.Click += new System.EventHandler(this.MoveUpButton_Click);
            // 
            // AddPanel
            // 
            this.AddPanel.Controls.Add(this.AddListButton);
            this.AddPanel.Controls.Add(this.AddButton);
            this.AddPanel.Controls.Add(this.FieldNameTextBox);
            this.AddPanel.Controls.Add(this.label1);
            this.AddPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.AddPanel.Location = new System.Drawing.Point(0, 0);
            this.AddPanel.Name = "AddPanel";
            this.AddPanel.Size = new System.Drawing.Size(304, 40);
            this.AddPanel.TabIndex = 2;
            // 
            // AddButton
            // 
            this.AddButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.AddButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.AddButton.Location = new System.Drawing.Point(128, 8);
            this.AddButton.Name = "AddButton";
            this.AddButton.TabIndex = 7;
            this.AddButton.Text = "Add";
            this.AddButton.Size = new System.Drawing.Size(80, 23);
            this.AddButton.Click += new System.EventHandler(this.AddButton_Click);
            // 
            // FieldNameTextBox
            // 
            this.FieldNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.FieldNameTextBox.Location = new System.Drawing.Point(8, 8);
            this.FieldNameTextBox.Name = "FieldNameTextBox";
            this.FieldNameTextBox.Size = new System.Drawing.Size(112, 20);
            this.FieldNameTextBox.TabIndex = 8;
            this.FieldNameTextBox.Text = "";
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.Location = new System.Drawing.Point(8, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(88, 23);
            this.label1.TabIndex = 6;
            this.label1.Text = "Add new option";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // EditButton
            // 
            this.EditButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.EditButton.Location = new System.Drawing.Point(8, 64);
            this.EditButton.Name = "EditButton";
            this.EditButton.Size = new System.Drawing.Size(80, 24);
            this.EditButton.TabIndex = 8;
            this.EditButton.Text = "Edit";
            this.EditButton.Click += new System.EventHandler(this.EditButton_Click);
            // 
            // AddListButton
            // 
            this.AddListButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.AddListButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.AddListButton.Location = new System.Drawing.Point(216, 9);
            this.AddListButton.Name = "AddListButton";
            this.AddListButton.Size = new System.Drawing.Size(80, 23);
            this.AddListButton.TabIndex = 9;
            this.AddListButton.Text = "Add List";
            this.AddListButton.Click += new System.EventHandler(this.AddListButton_Click);
            // 
            // DeleteAllButton
            // 
            this.DeleteAllButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.DeleteAllButton.Location = new System.Drawing.Point(8, 128);
            this.DeleteAllButton.Name = "DeleteAllButton";
            this.DeleteAllButton.Size = new System.Drawing.Size(80, 23);
            this.DeleteAllButton.TabIndex = 9;
            this.DeleteAllButton.Text = "Remove All";
            this.DeleteAllButton.Click += new System.EventHandler(this.DeleteAllButton_Click);
            // 
            // SelectObjectCheckList
            // 
            this.Controls.Add(this.CheckList);
            this.Controls.Add(this.ButtonPanel);
            this.Controls.Add(this.AddPanel);
            this.Name = "SelectObjectCheckList";
            this.Size = new System.Drawing.Size(304, 224);
            this.ButtonPanel.ResumeLayout(false);
            this.AddPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

		public ArrayList SelectObjectArrayList
		{
			get
			{
				return _SelectObjectArrayList;
			}
			// A null value is stored, but the box is not rebuilt, so it keeps showing the previous
			// items.
			set
			{
				_SelectObjectArrayList = value;
				if(value == null) return;
				PopulateCheckList();
			}
		}

		public PersistableDocument Document
		{
			get
			{
				return _Document;
			}
			set
			{
				_Document = value;
			}

		}

		public bool ShowAdd
		{
			set
			{
				AddPanel.Visible = value;
			}
			get
			{
				return AddPanel.Visible;
			}
		}


		public bool ShowRemove
		{
			set
			{
				DeleteButton.Visible = value;
                DeleteAllButton.Visible = value;
			}
			get
			{
				return DeleteButton.Visible;
			}
		}

		public bool ShowEdit
		{
			set
			{
				EditButton.Visible = value;
			}
			get
			{
				return EditButton.Visible;
			}
		}
	
		/// <summary>
		/// Clears the box and re-adds every item with its Selected state, so the box's indices
		/// match the list's indices.
		/// </summary>
		void  PopulateCheckList()
		{
			CheckList.Items.Clear();
			foreach(SelectObject so in _SelectObjectArrayList)
			{
				CheckList.Items.Add(so.TextValue, so.Selected);
			}
		}

		/// <summary>
		/// ItemCheck fires before the check state changes, so NewValue is read instead of
		/// CheckedIndices. Unchecked and Indeterminate both set Selected to false.
		/// </summary>
		private void CheckList_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			SelectObject so = (SelectObject) _SelectObjectArrayList[e.Index];
			if(e.NewValue == CheckState.Checked)
			{
				so.Selected = true;
			}
			else
				so.Selected = false;
		}

		/// <summary>
		/// A copy is inserted one slot up, then the original, now shifted down by one, is removed.
		/// For example, with [A,B,C] and C selected at index 2, inserting at 1 gives [A,C,B,C], and
		/// removing index 3 gives [A,C,B].
		/// </summary>
		private void MoveUpButton_Click(object sender, System.EventArgs e)
		{
			int selIndex = CheckList.SelectedIndex;
			if(selIndex != -1 && selIndex > 0)
			{
				string text = (string) CheckList.Items[selIndex];
				bool check = CheckList.CheckedIndices.Contains(selIndex);

				_SelectObjectArrayList.Insert(selIndex-1, new SelectObject(Document, text, check));
				_SelectObjectArrayList.RemoveAt(selIndex+1);

				PopulateCheckList();
				CheckList.SelectedIndex = selIndex-1;
				
			}
		}

		/// <summary>
		/// A copy is inserted two slots down, then the original is removed. For example, with
		/// [A,B,C] and A selected at index 0, inserting at 2 gives [A,B,A,C], and removing index 0
		/// gives [B,A,C].
		/// </summary>
		private void MoveDownButton_Click(object sender, System.EventArgs e)
		{
			int selIndex = CheckList.SelectedIndex;
			if(selIndex != -1 && selIndex < CheckList.Items.Count - 1)
			{
				string text = (string) CheckList.Items[selIndex];
				bool check = CheckList.CheckedIndices.Contains(selIndex);

				_SelectObjectArrayList.Insert(selIndex+2, new SelectObject(Document, text, check));
				_SelectObjectArrayList.RemoveAt(selIndex);

				PopulateCheckList();
				CheckList.SelectedIndex = selIndex+1;
				
			}
		}

		/// <summary>
		/// Empty text does nothing. The new item goes right after the selection. With no selection
		/// (-1) it goes at index 0, and with the last item selected it is appended. In every case
		/// the new item ends up selected. For example, with 3 items and index 2 selected, the item
		/// is appended, the count becomes 4, and index 3 is selected.
		/// </summary>
		private void AddButton_Click(object sender, System.EventArgs e)
		{
			if(FieldNameTextBox.Text.Length > 0)
			{
				int selIndex = CheckList.SelectedIndex;
				if(selIndex != _SelectObjectArrayList.Count - 1)
				{
					_SelectObjectArrayList.Insert(selIndex + 1, new SelectObject(Document, FieldNameTextBox.Text, false));
				}
				else
				{
					_SelectObjectArrayList.Add(new SelectObject(Document, FieldNameTextBox.Text, false));
				}
				PopulateCheckList();
				if(selIndex != _SelectObjectArrayList.Count - 1)
				{
					CheckList.SelectedIndex = selIndex+1;
				}
				FieldNameTextBox.Text = "";
			}
		}

		/// <summary>
		/// Splitting on both '\n' and '\r' turns "x\r\ny" into "x", "" and "y". The empty pieces
		/// are skipped. Each item goes after the previous one, so the entered order is kept. For
		/// example, with [A,B] and index 0 selected, the list becomes [A,x,B] and then [A,x,y,B],
		/// and y ends up selected.
		/// </summary>
		private void AddListButton_Click(object sender, System.EventArgs e)
		{
			SelectAddItemsEditor add = new SelectAddItemsEditor();
			if(add.ShowDialog() == DialogResult.OK)
			{
				int selIndex = CheckList.SelectedIndex;

				string txtList = add.ListText;
				string[] items = txtList.Split(new char[] {'\n','\r'});
				foreach(string val in items)
				{
					if(val.Length > 0)
					{
						if(selIndex != -1 && selIndex != _SelectObjectArrayList.Count - 1)
						{
							_SelectObjectArrayList.Insert(selIndex + 1, new SelectObject(Document, val, false));
							selIndex++;
						}
						else if(selIndex == -1)
						{
							_SelectObjectArrayList.Add(new SelectObject(Document, val, false));
							selIndex = _SelectObjectArrayList.Count - 1;
						}
						else
						{
							_SelectObjectArrayList.Add(new SelectObject(Document, val, false));
							selIndex++;
						}
					}
				}
				
				PopulateCheckList();
				if(selIndex != 0)
				{
					CheckList.SelectedIndex = selIndex;
				}
				else
					CheckList.SelectedIndex = selIndex;
			}
		}

		/// <summary>
		/// The selected item's text is changed in place. Cancelling or entering empty text leaves
		/// the item as it was. The box is rebuilt and the same index is selected again.
		/// </summary>
		private void EditButton_Click(object sender, System.EventArgs e)
		{
			if(CheckList.SelectedIndex != -1)
			{
				int index = CheckList.SelectedIndex;
				SelectObject so = (SelectObject)_SelectObjectArrayList[index];
				SelectItemEditor sie = new SelectItemEditor();
				sie.NameValue = so.TextValue;
				if(sie.ShowDialog() == DialogResult.OK && sie.NameValue.Length > 0)
				{
					so.TextValue = sie.NameValue;
					PopulateCheckList();
					CheckList.SelectedIndex = index;
				}
			}

		}

		/// <summary>
		/// After removal, the same index stays selected. If the last item was removed, the new last
		/// item is selected instead, and nothing is selected when the list is empty.
		/// </summary>
		private void DeleteButton_Click(object sender, System.EventArgs e)
		{
			if(CheckList.SelectedIndex != -1)
			{
				int index = CheckList.SelectedIndex;
				_SelectObjectArrayList.RemoveAt(index);
				PopulateCheckList();
				if(index < CheckList.Items.Count)
				{
					CheckList.SelectedIndex = index;
				}
				else if(CheckList.Items.Count > 0)
				{
					CheckList.SelectedIndex = CheckList.Items.Count-1;
				}
			}
		}


		
		/// <summary>
		/// This empties the caller's shared list itself, not a copy of it.
		/// </summary>
		private void DeleteAllButton_Click(object sender, System.EventArgs e)
		{
			_SelectObjectArrayList.Clear();
			PopulateCheckList();
		}

        /// <summary>
        /// Pressing Enter while the text box has focus runs the Add handler. Returning true
        /// consumes the key, and every other key goes to the base handler.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData.Equals(Keys.Return) && FieldNameTextBox.Focused)
            {
                AddButton_Click(this, EventArgs.Empty);
                return true;
            }
            else
                return base.ProcessCmdKey(ref msg, keyData);
        }
        
    }
}
