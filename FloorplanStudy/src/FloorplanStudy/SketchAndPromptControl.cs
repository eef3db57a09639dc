/*
 * A user control that stacks a read-only instruction box on top of a TimedInkPicture canvas
 * filling the rest. Its public members forward to those two child controls, which keeps the canvas
 * hidden from FloorplanForm.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace GALROREN.Ink.FloorplanStudy
{
	public class SketchAndPromptControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.GroupBox groupBox;
		private System.Windows.Forms.RichTextBox instructionTextBox;
		private System.Windows.Forms.GroupBox drawingGroupBox;
		private TimedInkPicture timedInkPicture;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public SketchAndPromptControl()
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
				if(components != null)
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
			this.groupBox = new System.Windows.Forms.GroupBox();
			this.instructionTextBox = new System.Windows.Forms.RichTextBox();
			this.drawingGroupBox = new System.Windows.Forms.GroupBox();
			this.timedInkPicture = new TimedInkPicture();
			this.groupBox.SuspendLayout();
			this.drawingGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox
			// 
			this.groupBox.Controls.AddRange(new System.Windows.Forms.Control[] {
																				   this.instructionTextBox});
			this.groupBox.Dock = System.Windows.Forms.DockStyle.Top;
			this.groupBox.Name = "groupBox";
			this.groupBox.Size = new System.Drawing.Size(640, 120);
			this.groupBox.TabIndex = 3;
			this.groupBox.TabStop = false;
			this.groupBox.Text = "Instructions";
			// 
			// instructionTextBox
			// 
			this.instructionTextBox.BackColor = System.Drawing.Color.Khaki;
			this.instructionTextBox.Cursor = System.Windows.Forms.Cursors.Default;
			this.instructionTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.instructionTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.instructionTextBox.Location = new System.Drawing.Point(3, 16);
			this.instructionTextBox.Name = "instructionTextBox";
			this.instructionTextBox.ReadOnly = true;
			this.instructionTextBox.Size = new System.Drawing.Size(634, 101);
			this.instructionTextBox.TabIndex = 3;
			this.instructionTextBox.TabStop = false;
			this.instructionTextBox.Text = "Instructions Apear Here";
			// 
			// drawingGroupBox
			// 
			this.drawingGroupBox.Controls.AddRange(new System.Windows.Forms.Control[] {
																						  this.timedInkPicture});
			this.drawingGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.drawingGroupBox.Location = new System.Drawing.Point(0, 120);
			this.drawingGroupBox.Name = "drawingGroupBox";
			this.drawingGroupBox.Size = new System.Drawing.Size(640, 256);
			this.drawingGroupBox.TabIndex = 4;
			this.drawingGroupBox.TabStop = false;
			this.drawingGroupBox.Text = "Draw Here:";
			// 
			// timedInkPicture
			// 
			this.timedInkPicture.BackColor = System.Drawing.Color.White;
			this.timedInkPicture.Dock = System.Windows.Forms.DockStyle.Fill;
			this.timedInkPicture.Location = new System.Drawing.Point(3, 16);
			this.timedInkPicture.MarginX = -2147483648;
			this.timedInkPicture.MarginY = -2147483648;
			this.timedInkPicture.Name = "timedInkPicture";
			this.timedInkPicture.Size = new System.Drawing.Size(634, 237);
			this.timedInkPicture.TabIndex = 0;
			// 
			// SketchAndPromptControl
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.drawingGroupBox,
																		  this.groupBox});
			this.Name = "SketchAndPromptControl";
			this.Size = new System.Drawing.Size(640, 376);
			this.groupBox.ResumeLayout(false);
			this.drawingGroupBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		public string InstructionText 
		{
			get => instructionTextBox.Text;
			set => instructionTextBox.Text = value;
		}

		public bool AllowErase 
		{
			get => timedInkPicture.AllowErase;
			set => timedInkPicture.AllowErase = value;
		}

    	/// <summary>
    	/// Returns whatever WriteInk reports; FloorplanForm treats false as nothing drawn.
    	/// </summary>
    	public bool SaveDrawing(System.IO.Stream output, Microsoft.Ink.PersistenceFormat format) 
		{
			return(timedInkPicture.WriteInk(output, format));
		}

    	/// <summary>
    	/// After the ink is cleared, Invalidate makes the canvas repaint blank straight away
    	/// instead of still showing the old strokes.
    	/// </summary>
    	public void ResetDrawing() 
		{
			timedInkPicture.ResetInk();
			this.timedInkPicture.Invalidate();
		}
	}
}
