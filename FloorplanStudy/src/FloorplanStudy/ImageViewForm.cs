/*
 * A topmost, resizable window with a size grip that shows one image, stretched to fill its panel,
 * above a hint and a close button. The Image property hands the image straight to the PictureBox.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace GALROREN.Ink.FloorplanStudy
{
	public class ImageViewForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button closeButton;
		private System.Windows.Forms.PictureBox pictureBox;
		private System.Windows.Forms.Panel imageScrollPanel;
		private System.Windows.Forms.Panel buttonPanel;
		private System.Windows.Forms.Label instructions;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ImageViewForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ImageViewForm));
			this.pictureBox = new System.Windows.Forms.PictureBox();
			this.closeButton = new System.Windows.Forms.Button();
			this.buttonPanel = new System.Windows.Forms.Panel();
			this.imageScrollPanel = new System.Windows.Forms.Panel();
			this.instructions = new System.Windows.Forms.Label();
			this.buttonPanel.SuspendLayout();
			this.imageScrollPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// pictureBox
			// 
			this.pictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pictureBox.Name = "pictureBox";
			this.pictureBox.Size = new System.Drawing.Size(272, 158);
			this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox.TabIndex = 0;
			this.pictureBox.TabStop = false;
			// 
			// closeButton
			// 
			this.closeButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.closeButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.closeButton.Location = new System.Drawing.Point(72, 40);
			this.closeButton.Name = "closeButton";
			this.closeButton.Size = new System.Drawing.Size(128, 24);
			this.closeButton.TabIndex = 1;
			this.closeButton.Text = "Close this window";
			this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
			// 
			// buttonPanel
			// 
			this.buttonPanel.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this.instructions,
																					  this.closeButton});
			this.buttonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.buttonPanel.Location = new System.Drawing.Point(8, 166);
			this.buttonPanel.Name = "buttonPanel";
			this.buttonPanel.Size = new System.Drawing.Size(272, 64);
			this.buttonPanel.TabIndex = 2;
			// 
			// imageScrollPanel
			// 
			this.imageScrollPanel.AutoScroll = true;
			this.imageScrollPanel.Controls.AddRange(new System.Windows.Forms.Control[] {
																						   this.pictureBox});
			this.imageScrollPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.imageScrollPanel.Location = new System.Drawing.Point(8, 8);
			this.imageScrollPanel.Name = "imageScrollPanel";
			this.imageScrollPanel.Size = new System.Drawing.Size(272, 158);
			this.imageScrollPanel.TabIndex = 3;
			// 
			// instructions
			// 
			this.instructions.Dock = System.Windows.Forms.DockStyle.Top;
			this.instructions.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.instructions.Name = "instructions";
			this.instructions.Size = new System.Drawing.Size(272, 40);
			this.instructions.TabIndex = 2;
			this.instructions.Text = "You can resize this window and keep drawing";
			this.instructions.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// ImageViewForm
			// 
			this.AcceptButton = this.closeButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(288, 238);
			this.ControlBox = false;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.imageScrollPanel,
																		  this.buttonPanel});
			this.DockPadding.All = 8;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "ImageViewForm";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Floorplan Viewer";
			this.TopMost = true;
			this.buttonPanel.ResumeLayout(false);
			this.imageScrollPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		public System.Drawing.Image Image
		{
			get
			{
				return this.pictureBox.Image;
			}
			set
			{
				this.pictureBox.Image = value;
			}
		}

		/// <summary>
		/// Hide leaves the form and its image undisposed, so the same instance can be shown again.
		/// </summary>
		private void closeButton_Click(object sender, System.EventArgs e)
		{
			this.Hide();
		}
	}
}
