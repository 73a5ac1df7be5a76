/*
 * Builds a fixed dialog with a read-only three-column rule grid, a read-only SDDL box and a Close
 * button. ShowRuleData fills the caption, the SDDL text and the grid, then opens the dialog. Close
 * is both the accept and the cancel button, so Enter and Esc also close the dialog with OK.
 */
namespace Access_Control
{
    using System.Collections.Generic;

    /// <summary>
    /// Dialog that lists the access rules of one file or registry key, with its SDDL text.
    /// </summary>
    public class ShowRightsForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.DataGridView rulesDataGridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn typeColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn nameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn rightsColumn;
        private System.Windows.Forms.Label sddlLabel;
        private System.Windows.Forms.TextBox sddlTextBox;
        private System.Windows.Forms.Button closeButton;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.rulesDataGridView = new System.Windows.Forms.DataGridView();
            this.typeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.nameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.rightsColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.sddlLabel = new System.Windows.Forms.Label();
            this.sddlTextBox = new System.Windows.Forms.TextBox();
            this.closeButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.rulesDataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // rulesDataGridView
            // 
            this.rulesDataGridView.AllowUserToAddRows = false;
            this.rulesDataGridView.AllowUserToDeleteRows = false;
            this.rulesDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.typeColumn,
            this.nameColumn,
            this.rightsColumn});
            this.rulesDataGridView.Location = new System.Drawing.Point(12, 12);
            this.rulesDataGridView.Name = "rulesDataGridView";
            this.rulesDataGridView.ReadOnly = true;
            this.rulesDataGridView.RowHeadersVisible = false;
            this.rulesDataGridView.Size = new System.Drawing.Size(460, 180);
            this.rulesDataGridView.TabIndex = 0;
            // 
            // typeColumn
            // 
            this.typeColumn.HeaderText = "Type";
            this.typeColumn.Name = "typeColumn";
            this.typeColumn.Width = 60;
            // 
            // nameColumn
            // 
            this.nameColumn.HeaderText = "Name";
            this.nameColumn.Name = "nameColumn";
            this.nameColumn.Width = 200;
            // 
            // rightsColumn
            // 
            this.rightsColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.rightsColumn.HeaderText = "Rights";
            this.rightsColumn.Name = "rightsColumn";
            // 
            // sddlLabel
            // 
            this.sddlLabel.AutoSize = true;
            this.sddlLabel.Location = new System.Drawing.Point(9, 200);
            this.sddlLabel.Name = "sddlLabel";
            this.sddlLabel.Size = new System.Drawing.Size(36, 13);
            this.sddlLabel.TabIndex = 1;
            this.sddlLabel.Text = "SDDL:";
            // 
            // sddlTextBox
            // 
            this.sddlTextBox.Location = new System.Drawing.Point(12, 216);
            this.sddlTextBox.Multiline = true;
            this.sddlTextBox.Name = "sddlTextBox";
            this.sddlTextBox.ReadOnly = true;
            this.sddlTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.sddlTextBox.Size = new System.Drawing.Size(460, 64);
            this.sddlTextBox.TabIndex = 2;
            // 
            // closeButton
            // 
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.closeButton.Location = new System.Drawing.Point(397, 288);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(75, 23);
            this.closeButton.TabIndex = 3;
            this.closeButton.Text = "&Close";
            // 
            // ShowRightsForm
            // 
            this.AcceptButton = this.closeButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.closeButton;
            this.ClientSize = new System.Drawing.Size(484, 321);
            this.Controls.Add(this.rulesDataGridView);
            this.Controls.Add(this.sddlLabel);
            this.Controls.Add(this.sddlTextBox);
            this.Controls.Add(this.closeButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ShowRightsForm";
            this.ShowInTaskbar = false;
            this.Text = "Rights";
            ((System.ComponentModel.ISupportInitialize)(this.rulesDataGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.ComponentModel.IContainer components = null;

        public ShowRightsForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fills the dialog with one row per rule and shows it modally, so the caller's click
        /// returns only when the dialog is closed.
        /// </summary>
        public void ShowRuleData(string name, string sddl, List<RuleData> rules)
        {
            // The caption is replaced by the object's name, so the designer's "Rights" title never
            // shows once the dialog is filled.
            this.Text = name;
            sddlTextBox.Text = sddl;

            foreach (RuleData rule in rules)
            {
                // Rows are appended and never cleared, so a second call on the same instance lists
                // the earlier rules again. AllowUserToAddRows is off, so no blank row trails the
                // rules. A null list throws at the foreach before anything is shown.
                rulesDataGridView.Rows.Add(rule.Type, rule.Name, rule.Rights);
            }

            ShowDialog();
        }
    }
}
