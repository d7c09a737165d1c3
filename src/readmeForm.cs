/*
 * Builds a fixed-size window holding one borderless, read-only, vertically scrolling monospace
 * text box, and hooks up readmeForm_Load, which fills it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Patcher
{
    public partial class readmeForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private TextBox readmeTextBox;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            readmeTextBox = new TextBox();
            SuspendLayout();

            readmeTextBox.BorderStyle = BorderStyle.None;
            readmeTextBox.Font = new Font("Courier New", 9.75F, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            readmeTextBox.Location = new Point(12, 12);
            readmeTextBox.Multiline = true;
            readmeTextBox.Name = "readmeTextBox";
            readmeTextBox.ReadOnly = true;
            readmeTextBox.ScrollBars = ScrollBars.Vertical;
            readmeTextBox.Size = new Size(529, 545);
            readmeTextBox.TabIndex = 0;

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(553, 569);
            Controls.Add(readmeTextBox);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "readmeForm";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "README.TXT";
            Load += new EventHandler(readmeForm_Load);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
