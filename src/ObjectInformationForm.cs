/*
 * Builds a fixed-size window with a read-only, scrolling multiline text box above a property grid.
 * Both controls are public fields, so whoever opens the window fills them after construction.
 */
namespace Access_Control
{
    /// <summary>
    /// Modeless window that shows a security object's type chain and its properties.
    /// </summary>
    public class ObjectInformationForm : System.Windows.Forms.Form
    {
        public System.Windows.Forms.TextBox inheritanceTextBox;
        public System.Windows.Forms.PropertyGrid objectPropertyGrid;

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
            this.inheritanceTextBox = new System.Windows.Forms.TextBox();
            this.objectPropertyGrid = new System.Windows.Forms.PropertyGrid();
            this.SuspendLayout();
            // 
            // inheritanceTextBox
            // 
            this.inheritanceTextBox.Location = new System.Drawing.Point(12, 12);
            this.inheritanceTextBox.Multiline = true;
            this.inheritanceTextBox.Name = "inheritanceTextBox";
            this.inheritanceTextBox.ReadOnly = true;
            this.inheritanceTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.inheritanceTextBox.Size = new System.Drawing.Size(360, 100);
            this.inheritanceTextBox.TabIndex = 0;
            // 
            // objectPropertyGrid
            // 
            this.objectPropertyGrid.Location = new System.Drawing.Point(12, 118);
            this.objectPropertyGrid.Name = "objectPropertyGrid";
            this.objectPropertyGrid.Size = new System.Drawing.Size(360, 300);
            this.objectPropertyGrid.TabIndex = 1;
            // 
            // ObjectInformationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(384, 430);
            this.Controls.Add(this.inheritanceTextBox);
            this.Controls.Add(this.objectPropertyGrid);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "ObjectInformationForm";
            this.Text = "Object Information";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// This field is never assigned here, so Dispose skips it and only the base disposal runs.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public ObjectInformationForm()
        {
            InitializeComponent();
        }
    }
}
