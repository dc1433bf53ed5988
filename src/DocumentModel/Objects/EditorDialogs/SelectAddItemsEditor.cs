/*
 * A fixed-size modal dialog with one multiline text box for entering values, one per line. Callers
 * read the text back through ListText after the dialog closes. The OK and Cancel buttons set the
 * form's DialogResult, and Escape triggers Cancel. ListText returns the raw text without splitting
 * it into lines.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Quaratia.Legacy.Version3_1.DocumentModel;
using Quaratia.Legacy.Version3_1.DocumentModel.Objects;

namespace Quaratia.Legacy.Version3_1.DocumentModel.Objects.EditorDialogs {
    internal class SelectAddItemsEditor : System.Windows.Forms.Form {
        #region Fields

        private System.Windows.Forms.Label SelectListLabel;
        private System.Windows.Forms.Button OKButton;
        private System.Windows.Forms.TextBox ListTextBox;
        private System.Windows.Forms.Button CancelBtn;

        private System.ComponentModel.Container components;

        #endregion

        #region Construction

        /// <summary>
        /// InitializeComponent must run first, because it creates ListTextBox.
        /// </summary>
        public SelectAddItemsEditor(string listtext) {
            InitializeComponent();
            this.ListTextBox.Text = listtext;
        }

        public SelectAddItemsEditor() {
            InitializeComponent();
            this.ListTextBox.Text = "";
        }

        #endregion

        #region Properties

        public string ListText {
            get { return this.ListTextBox.Text; }
        }

        #endregion

        #region Destruction

        /// <summary>
        /// The designer component container is disposed only on an explicit dispose.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion

        private void InitializeComponent() {
            this.SelectListLabel = new System.Windows.Forms.Label();
            this.ListTextBox = new System.Windows.Forms.TextBox();
            this.OKButton = new System.Windows.Forms.Button();
            this.CancelBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // SelectListLabel
            // 
            this.SelectListLabel.Location = new System.Drawing.Point(8, 8);
            this.SelectListLabel.Name = "SelectListLabel";
            this.SelectListLabel.Size = new System.Drawing.Size(160, 16);
            this.SelectListLabel.TabIndex = 0;
            this.SelectListLabel.Text = "Enter the values (one per line):";
            // 
            // ListTextBox
            // 
            this.ListTextBox.Location = new System.Drawing.Point(8, 24);
            this.ListTextBox.Multiline = true;
            this.ListTextBox.Name = "ListTextBox";
            this.ListTextBox.Size = new System.Drawing.Size(160, 120);
            this.ListTextBox.TabIndex = 2;
            this.ListTextBox.Text = "";
            // 
            // OKButton
            // 
            this.OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OKButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.OKButton.Location = new System.Drawing.Point(16, 152);
            this.OKButton.Name = "OKButton";
            this.OKButton.TabIndex = 3;
            this.OKButton.Text = "OK";
            // 
            // CancelBtn
            // 
            this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.CancelBtn.Location = new System.Drawing.Point(96, 152);
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.TabIndex = 4;
            this.CancelBtn.Text = "Cancel";
            // 
            // SelectAddItemsEditor
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.CancelBtn;
            this.ClientSize = new System.Drawing.Size(178, 184);
            this.Controls.Add(CancelBtn);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.ListTextBox);
            this.Controls.Add(this.SelectListLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectAddItemsEditor";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Add List";
            this.ResumeLayout(false);

        }
    }
}
