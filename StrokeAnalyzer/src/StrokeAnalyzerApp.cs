using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Ink;

namespace GALROREN.Ink
{
	public partial class StrokeAnalyzerApp : System.Windows.Forms.Form
	{
		public StrokeAnalyzerApp()
		{
			//
			// Required for Windows Form Designer support
			//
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
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.timedInkPicture = new GALROREN.Ink.TimedInkPicture();
			this.SuspendLayout();
			// 
			// timedInkPicture
			// 
			this.timedInkPicture.BackColor = System.Drawing.Color.White;
			this.timedInkPicture.Dock = System.Windows.Forms.DockStyle.Fill;
			this.timedInkPicture.MarginX = -2147483648;
			this.timedInkPicture.MarginY = -2147483648;
			this.timedInkPicture.Name = "timedInkPicture";
			this.timedInkPicture.Size = new System.Drawing.Size(292, 266);
			this.timedInkPicture.TabIndex = 0;
			this.timedInkPicture.Stroke += new Microsoft.Ink.InkCollectorStrokeEventHandler(this.timedInkPicture_Stroke);
			//
			// StrokeAnalyzerApp
			//
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 266);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {this.timedInkPicture});
			this.Name = "StrokeAnalyzerApp";
			this.Text = "Stroke Analyzer";
			this.Load += new System.EventHandler(this.StrokeAnalyzerApp_Load);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// STAThread on Main is needed because Windows Forms and the ink controls require a
			// single-threaded apartment.
			Application.Run(new StrokeAnalyzerApp());
		}

		/// <summary>
		/// Runs once per completed pen stroke and hands it to the analysis window. It relies on the
		/// Load handler having already created that window; a stroke arriving before Load would
		/// find the field still null.
		/// </summary>
		private void timedInkPicture_Stroke(object sender, Microsoft.Ink.InkCollectorStrokeEventArgs e)
		{
			m_strokeAnalyzer.Stroke = e.Stroke;
		}

		/// <summary>
		/// The analysis window is opened on Load rather than in the constructor so it appears after
		/// the main form is created.
		/// </summary>
		private void StrokeAnalyzerApp_Load(object sender, System.EventArgs e)
		{
			m_strokeAnalyzer = new StrokeAnalyzerForm();
			m_strokeAnalyzer.Show();
		}
	}
}
