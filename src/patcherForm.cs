/*
 * Builds the fixed-size window with the path box, the Browse and Start buttons, the picture and
 * the info label, and connects their Click and Load handlers to the code in Patcher.cs.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Patcher
{
    public partial class patcherForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private Label infoLabel;
        private Label pathLabel;
        private TextBox pathTextBox;
        private Button browseButton;
        private Button startButton;
        private PictureBox picPictureBox;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(patcherForm));
            infoLabel = new Label();
            pathLabel = new Label();
            pathTextBox = new TextBox();
            browseButton = new Button();
            startButton = new Button();
            picPictureBox = new PictureBox();
            ((System.ComponentModel.ISupportInitialize)picPictureBox).BeginInit();
            SuspendLayout();

            infoLabel.AutoSize = true;
            infoLabel.Cursor = Cursors.Help;
            infoLabel.Location = new Point(81, 66);
            infoLabel.Name = "infoLabel";
            infoLabel.Size = new Size(196, 13);
            infoLabel.TabIndex = 4;
            infoLabel.Text = "Fan Team, www.fanproject.example, v2.03";
            infoLabel.Click += new EventHandler(infoLabel_Click);

            pathLabel.AutoSize = true;
            pathLabel.Location = new Point(80, 12);
            pathLabel.Name = "pathLabel";
            pathLabel.Size = new Size(112, 13);
            pathLabel.TabIndex = 3;
            pathLabel.Text = "Dieses ROM patchen:";

            pathTextBox.Location = new Point(83, 28);
            pathTextBox.MaxLength = 254;
            pathTextBox.Name = "pathTextBox";
            pathTextBox.Size = new Size(244, 20);
            pathTextBox.TabIndex = 2;
            pathTextBox.Text = "Seiken Densetsu 3 (J).sfc";

            browseButton.Location = new Point(333, 26);
            browseButton.Name = "browseButton";
            browseButton.Size = new Size(90, 23);
            browseButton.TabIndex = 0;
            browseButton.Text = "Durchsuchen...";
            browseButton.UseVisualStyleBackColor = true;
            browseButton.Click += new EventHandler(browseButton_Click);

            startButton.Location = new Point(333, 55);
            startButton.Name = "startButton";
            startButton.Size = new Size(90, 23);
            startButton.TabIndex = 1;
            startButton.Text = "Start";
            startButton.UseVisualStyleBackColor = true;
            startButton.Click += new EventHandler(startButton_Click);

            picPictureBox.Image = (Image)resources.GetObject("picPictureBox.Image");
            picPictureBox.Location = new Point(12, 12);
            picPictureBox.Name = "picPictureBox";
            picPictureBox.Size = new Size(62, 67);
            picPictureBox.SizeMode = PictureBoxSizeMode.AutoSize;
            picPictureBox.TabIndex = 5;
            picPictureBox.TabStop = false;

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(434, 91);
            Controls.Add(picPictureBox);
            Controls.Add(startButton);
            Controls.Add(browseButton);
            Controls.Add(pathTextBox);
            Controls.Add(pathLabel);
            Controls.Add(infoLabel);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "patcherForm";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Seiken Densetsu 3 / Secret of Mana 2 - Deutsche Fanübersetzung";
            Load += new EventHandler(patcherForm_Load);
            ((System.ComponentModel.ISupportInitialize)picPictureBox).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
