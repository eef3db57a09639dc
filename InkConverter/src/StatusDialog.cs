/*
 * A progress window for the ink conversion run. Main writes straight into its public controls: it
 * fills convertedFilesBox as files finish, clears nowConvertingBox, and enables doneButton at the
 * end. Clicking Done closes the form, which ends Main's ShowDialog call.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace GALROREN.Ink
{
	/// <summary>
	/// A form to be displayed while the InkConverter console program is operating.
	/// </summary>
	public class StatusDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label convertingLabel;
		public System.Windows.Forms.TextBox convertedFilesBox;
		public System.Windows.Forms.Label nowConvertingBox;
		/// <summary>
		/// Starts disabled, and ControlBox is false, so this button is the only way to close the
		/// form. Main enables it once every file is done.
		/// </summary>
		public System.Windows.Forms.Button doneButton;
		/// <summary>
		/// Stays null, because InitializeComponent never assigns it. The null check in Dispose
		/// covers this.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label convertedLabel;

		public StatusDialog()
		{
			InitializeComponent();
		}
		protected override void Dispose( bool disposing )
		{
			// The component container is disposed only on an explicit Dispose, not during
			// finalization.
			if( disposing )
			{
				if (components != null) 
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(StatusDialog));
			this.convertingLabel = new System.Windows.Forms.Label();
			this.convertedFilesBox = new System.Windows.Forms.TextBox();
			this.nowConvertingBox = new System.Windows.Forms.Label();
			this.doneButton = new System.Windows.Forms.Button();
			this.convertedLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// convertingLabel
			// 
			this.convertingLabel.Location = new System.Drawing.Point(16, 32);
			this.convertingLabel.Name = "convertingLabel";
			this.convertingLabel.TabIndex = 0;
			this.convertingLabel.Text = "Converting File:";
			// 
			// convertedFilesBox
			// 
			this.convertedFilesBox.AcceptsReturn = true;
			this.convertedFilesBox.Cursor = System.Windows.Forms.Cursors.Default;
			this.convertedFilesBox.Location = new System.Drawing.Point(128, 64);
			this.convertedFilesBox.Multiline = true;
			this.convertedFilesBox.Name = "convertedFilesBox";
			this.convertedFilesBox.ReadOnly = true;
			this.convertedFilesBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.convertedFilesBox.Size = new System.Drawing.Size(248, 224);
			this.convertedFilesBox.TabIndex = 3;
			this.convertedFilesBox.Text = "";
			this.convertedFilesBox.WordWrap = false;
			// 
			// nowConvertingBox
			// 
			this.nowConvertingBox.Location = new System.Drawing.Point(128, 32);
			this.nowConvertingBox.Name = "nowConvertingBox";
			this.nowConvertingBox.Size = new System.Drawing.Size(248, 23);
			this.nowConvertingBox.TabIndex = 2;
			// 
			// doneButton
			// 
			this.doneButton.Enabled = false;
			this.doneButton.Location = new System.Drawing.Point(155, 296);
			this.doneButton.Name = "doneButton";
			this.doneButton.TabIndex = 1;
			this.doneButton.Text = "Done";
			this.doneButton.Click += new System.EventHandler(this.doneButton_Click);
			// 
			// convertedLabel
			// 
			this.convertedLabel.Location = new System.Drawing.Point(16, 72);
			this.convertedLabel.Name = "convertedLabel";
			this.convertedLabel.TabIndex = 4;
			this.convertedLabel.Text = "Converted Files:";
			// 
			// StatusDialog
			// 
			this.AcceptButton = this.doneButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(384, 334);
			this.ControlBox = false;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.convertedLabel,
																		  this.doneButton,
																		  this.nowConvertingBox,
																		  this.convertedFilesBox,
																		  this.convertingLabel});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "StatusDialog";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "Conversion Status";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Closing returns control from ShowDialog in Main.
		/// </summary>
		private void doneButton_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
