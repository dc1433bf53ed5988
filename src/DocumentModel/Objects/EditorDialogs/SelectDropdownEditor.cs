/*
 * Dialog for editing a list of select options and a multiple-selection flag. The constructor hands
 * the document and options list to the embedded SelectObjectCheckList, which does the editing, and
 * Options reads the list back from that control. The Allow multiple checkbox updates Multiple
 * whenever it changes. OK raises AcceptChanges and has DialogResult OK; Cancel has DialogResult
 * Cancel and raises nothing.
 */
namespace Quaratia.Legacy.Version3_1.DocumentModel.Objects.EditorDialogs {
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Drawing;
	using System.Runtime.CompilerServices;
	using System.Windows.Forms;

	internal class SelectDropdownEditor : System.Windows.Forms.Form {

		#region Private Fields

		private Button DoneButton;
		private CheckBox MultipleCheckBox;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;

		private bool _Multiple;
		private PersistableDocument _Document;
		private SelectObjectCheckList SelectObjectCheckList;
		private Button cancelButton;
		
		#endregion

		#region Private Events

		/// <summary>
		/// Backing delegate for AcceptChanges. It is null when there are no subscribers.
		/// </summary>
		private EventHandler _AcceptChanges;

		#endregion

		#region Public Constructors

		/// <summary>
		/// doc is stored before InitializeComponent, but options is checked only after it, so the
		/// controls are already built when a null list throws.
		/// </summary>
		public SelectDropdownEditor(PersistableDocument doc, ArrayList options, bool multiple) {
			_Document = doc;

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			if(options == null)
				throw new InvalidOperationException("A document object must be specified.");

			_Multiple = multiple;
			// Setting Checked to true fires CheckedChanged, whose handler writes the same value
			// back into _Multiple.
			MultipleCheckBox.Checked = _Multiple;

			//
			// Setup the list control
			//
			SelectObjectCheckList.Document = _Document;
			SelectObjectCheckList.SelectObjectArrayList = options;
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Write-only. It hides or shows the checkbox without changing the Multiple value.
		/// </summary>
		public bool ShowMultiple {
			set {
				MultipleCheckBox.Visible = value;
			}
		}

		public ArrayList Options {
			get {
				return SelectObjectCheckList.SelectObjectArrayList;
			}
		}

		/// <summary>
		/// Holds the checkbox's latest state, because the CheckedChanged handler updates it on
		/// every change.
		/// </summary>
		public bool Multiple {
			get {
				return _Multiple;
			}
		}
		
		#endregion
		#region Public Methods

		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion
		#region Private Methods

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.DoneButton = new System.Windows.Forms.Button();
            this.MultipleCheckBox = new System.Windows.Forms.CheckBox();
            this.SelectObjectCheckList = new Quaratia.Legacy.Version3_1.DocumentModel.Objects.EditorDialogs.SelectObjectCheckList();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // DoneButton
            // 
            this.DoneButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.DoneButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.DoneButton.Location = new System.Drawing.Point(128, 208);
            this.DoneButton.Name = "DoneButton";
            this.DoneButton.Size = new System.Drawing.Size(80, 23);
            this.DoneButton.TabIndex = 5;
            this.DoneButton.Text = "OK";
            this.DoneButton.Click += new System.EventHandler(this.DoneButton_Click);
            // 
            // MultipleCheckBox
            // 
            this.MultipleCheckBox.Location = new System.Drawing.Point(8, 208);
            this.MultipleCheckBox.Name = "MultipleCheckBox";
            this.MultipleCheckBox.Size = new System.Drawing.Size(96, 24);
            this.MultipleCheckBox.TabIndex = 12;
            this.MultipleCheckBox.Text = "Allow multiple";
            this.MultipleCheckBox.CheckedChanged += new System.EventHandler(this.MultipleCheckBox_CheckedChanged);
            // 
            // SelectObjectCheckList
            // 
            this.SelectObjectCheckList.Document = null;
            this.SelectObjectCheckList.Location = new System.Drawing.Point(8, 0);
            this.SelectObjectCheckList.Name = "SelectObjectCheckList";
            this.SelectObjectCheckList.SelectObjectArrayList = null;
            this.SelectObjectCheckList.ShowAdd = true;
            this.SelectObjectCheckList.ShowEdit = true;
            this.SelectObjectCheckList.ShowRemove = true;
            this.SelectObjectCheckList.Size = new System.Drawing.Size(296, 200);
            this.SelectObjectCheckList.TabIndex = 14;
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cancelButton.Location = new System.Drawing.Point(216, 208);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(80, 23);
            this.cancelButton.TabIndex = 15;
            this.cancelButton.Text = "Cancel";
            // 
            // SelectDropdownEditor
            // 
            this.AcceptButton = this.DoneButton;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(306, 240);
            this.Controls.Add(this.MultipleCheckBox);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.SelectObjectCheckList);
            this.Controls.Add(this.DoneButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectDropdownEditor";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Edit Options";
            this.ResumeLayout(false);

		}
		
		#endregion

		public event EventHandler AcceptChanges {
			// Synchronized add and remove lock on the form instance, so concurrent subscriptions
			// don't lose handlers.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				_AcceptChanges += value;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				_AcceptChanges -= value;
			}
		}

		/// <summary>
		/// Raises AcceptChanges with the form as sender. With no subscribers, nothing happens.
		/// </summary>
		private void OnAcceptChanges(EventArgs e) {
			if(_AcceptChanges != null)
				_AcceptChanges(this, e);
		}
		#region UI Event Handlers

		private void MultipleCheckBox_CheckedChanged(object sender, System.EventArgs e) {
			// Update our internal state to reflect whatever the checkbox shows.
			_Multiple = MultipleCheckBox.Checked;
		}

		/// <summary>
		/// Only OK notifies listeners. Closing by Cancel leaves them uninformed.
		/// </summary>
		private void DoneButton_Click(object sender, System.EventArgs e) {
			OnAcceptChanges(e);
		}
		#endregion
	}
}
