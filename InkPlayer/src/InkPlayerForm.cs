/*
 * Loads ink from a file or the clipboard, puts its strokes in replay order and lets the user step
 * through them one at a time. UpdateStrokes copies the strokes into myStrokes, sorts them with
 * StrokeComparer and sizes the track bar to match. Toolbar buttons, arrow and page keys and the
 * track bar all move the position through the StrokeIndex setter. That setter clamps the position,
 * moves the track bar and calls UpdateStatus, which enables the buttons and invalidates the panel.
 * The paint handler then draws the replayed strokes normally, the current one in red and the rest
 * faded.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Ink;

namespace GALROREN.Ink
{
	/// <summary>
	/// Main window that replays ink strokes one at a time.
	/// </summary>
	public class InkPlayerForm : System.Windows.Forms.Form
	{
		
		/// <summary>
		/// Transparency for strokes not yet replayed; Ink uses 0 for opaque up to 255 for fully
		/// transparent.
		/// </summary>
		private const int TRANSPARENCY = 200;
		
		private Microsoft.Ink.Ink myInk;
		/// <summary>
		/// Sorted copy of myInk's strokes in replay order; UpdateStrokes rebuilds it and ClearInk
		/// empties it.
		/// </summary>
		private ArrayList myStrokes;
		/// <summary>
		/// Count of strokes treated as replayed, from 0 to myStrokes.Count; the current stroke is
		/// at m_strokeIndex-1.
		/// </summary>
		private int m_strokeIndex=0;
		private bool m_flagCurrent = false;

		private System.Windows.Forms.ToolBarButton toolBarStepForward;
		private System.Windows.Forms.ToolBarButton toolBarStepBackward;
		private System.Windows.Forms.ToolBarButton toolBarRestart;
		private System.Windows.Forms.ToolBar toolBar;
		private System.Windows.Forms.MenuItem menuItemFile;
		private System.Windows.Forms.MenuItem menuItemLoad;
		private System.Windows.Forms.MenuItem menuItemPaste;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.Panel displayPanel;
		private System.Windows.Forms.ToolBarButton toolBarFlagCurrent;
		private System.Windows.Forms.MenuItem menuItemClear;
		private TrackBar trackBar;
		
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public InkPlayerForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			myInk = new Microsoft.Ink.Ink();
			myStrokes = new ArrayList();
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
		    System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(InkPlayerForm));
		    this.toolBar = new System.Windows.Forms.ToolBar();
		    this.toolBarStepForward = new System.Windows.Forms.ToolBarButton();
		    this.toolBarStepBackward = new System.Windows.Forms.ToolBarButton();
		    this.toolBarRestart = new System.Windows.Forms.ToolBarButton();
		    this.toolBarFlagCurrent = new System.Windows.Forms.ToolBarButton();
		    this.mainMenu = new System.Windows.Forms.MainMenu();
		    this.menuItemFile = new System.Windows.Forms.MenuItem();
		    this.menuItemLoad = new System.Windows.Forms.MenuItem();
		    this.menuItemPaste = new System.Windows.Forms.MenuItem();
		    this.menuItemClear = new System.Windows.Forms.MenuItem();
		    this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
		    this.displayPanel = new System.Windows.Forms.Panel();
		    this.trackBar = new System.Windows.Forms.TrackBar();
		    this.displayPanel.SuspendLayout();
		    ((System.ComponentModel.ISupportInitialize) (this.trackBar)).BeginInit();
		    this.SuspendLayout();
		    // 
		    // toolBar
		    // 
		    this.toolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
		                                                                               this.toolBarStepForward,
		                                                                               this.toolBarStepBackward,
		                                                                               this.toolBarRestart,
		                                                                               this.toolBarFlagCurrent});
		    this.toolBar.DropDownArrows = true;
		    this.toolBar.Name = "toolBar";
		    this.toolBar.ShowToolTips = true;
		    this.toolBar.Size = new System.Drawing.Size(292, 39);
		    this.toolBar.TabIndex = 0;
		    this.toolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar_ButtonClick);
		    // 
		    // toolBarStepForward
		    // 
		    this.toolBarStepForward.Enabled = false;
		    this.toolBarStepForward.Text = "Step";
		    // 
		    // toolBarStepBackward
		    // 
		    this.toolBarStepBackward.Enabled = false;
		    this.toolBarStepBackward.Text = "Back";
		    // 
		    // toolBarRestart
		    // 
		    this.toolBarRestart.Enabled = false;
		    this.toolBarRestart.Text = "Restart";
		    // 
		    // toolBarFlagCurrent
		    // 
		    this.toolBarFlagCurrent.Text = "Flag";
		    this.toolBarFlagCurrent.ToolTipText = "Draw box around the current stroke";
		    // 
		    // mainMenu
		    // 
		    this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
		                                                                             this.menuItemFile});
		    // 
		    // menuItemFile
		    // 
		    this.menuItemFile.Index = 0;
		    this.menuItemFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
		                                                                                 this.menuItemLoad,
		                                                                                 this.menuItemPaste,
		                                                                                 this.menuItemClear});
		    this.menuItemFile.Text = "File";
		    this.menuItemFile.Popup += new System.EventHandler(this.menuItemFile_Popup);
		    // 
		    // menuItemLoad
		    // 
		    this.menuItemLoad.Index = 0;
		    this.menuItemLoad.Shortcut = System.Windows.Forms.Shortcut.CtrlL;
		    this.menuItemLoad.Text = "Load...";
		    this.menuItemLoad.Click += new System.EventHandler(this.menuItemLoad_Click);
		    // 
		    // menuItemPaste
		    // 
		    this.menuItemPaste.Index = 1;
		    this.menuItemPaste.Shortcut = System.Windows.Forms.Shortcut.CtrlV;
		    this.menuItemPaste.Text = "Paste from clipboard";
		    this.menuItemPaste.Click += new System.EventHandler(this.menuItemPaste_Click);
		    // 
		    // menuItemClear
		    // 
		    this.menuItemClear.Index = 2;
		    this.menuItemClear.Text = "Clear screen";
		    this.menuItemClear.Click += new System.EventHandler(this.menuItemClear_Click);
		    // 
		    // openFileDialog
		    // 
		    this.openFileDialog.DefaultExt = "ink.gif";
		    this.openFileDialog.FileName = "InkData1.ink";
		    this.openFileDialog.Filter = "Ink Data|*.ink.gif|All files|*.*";
		    // 
		    // displayPanel
		    // 
		    this.displayPanel.BackColor = System.Drawing.Color.White;
		    this.displayPanel.Controls.AddRange(new System.Windows.Forms.Control[] {
		                                                                               this.trackBar});
		    this.displayPanel.Dock = System.Windows.Forms.DockStyle.Fill;
		    this.displayPanel.Location = new System.Drawing.Point(0, 39);
		    this.displayPanel.Name = "displayPanel";
		    this.displayPanel.Size = new System.Drawing.Size(292, 227);
		    this.displayPanel.TabIndex = 1;
		    this.displayPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.DrawPanel_Paint);
		    // 
		    // trackBar
		    // 
		    this.trackBar.Dock = System.Windows.Forms.DockStyle.Bottom;
		    this.trackBar.Location = new System.Drawing.Point(0, 182);
		    this.trackBar.Name = "trackBar";
		    this.trackBar.Size = new System.Drawing.Size(292, 45);
		    this.trackBar.TabIndex = 0;
		    this.trackBar.Scroll += new System.EventHandler(this.trackBar_Scroll);
		    // 
		    // InkPlayerForm
		    // 
		    this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
		    this.ClientSize = new System.Drawing.Size(292, 266);
		    this.Controls.AddRange(new System.Windows.Forms.Control[] {
		                                                                  this.displayPanel,
		                                                                  this.toolBar});
		    this.Icon = ((System.Drawing.Icon) (resources.GetObject("$this.Icon")));
		    this.Menu = this.mainMenu;
		    this.Name = "InkPlayerForm";
		    this.Text = "Ink Player";
		    this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.InkPlayerForm_KeyUp);
		    this.displayPanel.ResumeLayout(false);
		    ((System.ComponentModel.ISupportInitialize) (this.trackBar)).EndInit();
		    this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new InkPlayerForm());
		}
		
		/// <summary>
		/// The stream is closed in the finally block even when LoadInk throws.
		/// </summary>
		private void menuItemLoad_Click(object sender, System.EventArgs e)
		{
			if( openFileDialog.ShowDialog() == DialogResult.OK )
			{
				System.IO.Stream stream = openFileDialog.OpenFile();
				if( stream != null )
				{
					try
					{
						LoadInk( stream );
					}
					finally
					{
						stream.Close();
					}
				}
			}
		}

		private void UpdateStrokes()
		{
			// With 3 strokes Maximum becomes 3, so track bar positions 0 to 3 match every value
			// StrokeIndex can hold.
			myStrokes = new ArrayList( myInk.Strokes );
			myStrokes.Sort( new StrokeComparer() );
			trackBar.Minimum = 0;
			trackBar.Maximum = myStrokes.Count;
			UpdateStatus();
		}

		/// <summary>
		/// Forward, Backward and GoTo all assign through StrokeIndex, so they return the clamped
		/// value: with 3 strokes at index 2, Forward(5) asks for 7 and returns 3.
		/// </summary>
		public int Forward( int num )
		{
			StrokeIndex = StrokeIndex + num;
			UpdateStatus();
			return StrokeIndex;
		}
		public int Backward( int num )
		{
			StrokeIndex = StrokeIndex - num;
			UpdateStatus();
			return StrokeIndex;
		}
		public int GoTo( int num )
		{
			StrokeIndex = num;
			UpdateStatus();
			return StrokeIndex;
		}

		public bool FlagCurrent
		{
			get{ return m_flagCurrent; }
			set 
			{
				m_flagCurrent = value;
				UpdateStatus();
			}
		}

		public int StrokeIndex
		{
			get{ return m_strokeIndex; }
			set
			{
				// The value is clamped before it reaches trackBar.Value, since TrackBar throws for
				// values outside Minimum to Maximum; for example -2 becomes 0.
				if( value < 0 )
					m_strokeIndex = 0;
				else if( value > myStrokes.Count )
					m_strokeIndex = myStrokes.Count;
				else
					m_strokeIndex = value;

				trackBar.Value = m_strokeIndex;
				UpdateStatus();
			}
		}

		/// <summary>
		/// Reads the whole stream into a buffer sized from its Length. ClearInk runs first so Load
		/// works on a fresh, empty Ink object.
		/// </summary>
		private void LoadInk( System.IO.Stream theStream )
		{
			byte[] inBuffer = new byte[theStream.Length];
			theStream.Read(inBuffer, 0, (int) theStream.Length);
			ClearInk();
			myInk.Load( inBuffer );
			UpdateStrokes();
		}

		private void toolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			if( e.Button == this.toolBarStepForward )
				this.Forward( 1 );
			else if( e.Button == this.toolBarStepBackward )
				this.Backward( 1 );
			else if( e.Button == this.toolBarRestart )
				this.GoTo( 0 );
			else if (e.Button == this.toolBarFlagCurrent)
				this.FlagCurrent = !this.FlagCurrent;
		}

		/// <summary>
		/// Step stays enabled while strokes remain; Back and Restart both need an index above 0.
		/// Invalidate makes the panel repaint with the new position.
		/// </summary>
		private void UpdateStatus()
		{
			this.toolBarStepForward.Enabled = 
				this.StrokeIndex < myStrokes.Count;
			this.toolBarStepBackward.Enabled = 
				this.StrokeIndex > 0;
			this.toolBarRestart.Enabled = 
				this.toolBarStepBackward.Enabled;

			displayPanel.Invalidate();
		}
		

		private void DrawPanel_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// With no strokes loaded the panel stays blank.
			if( myStrokes.Count <= 0 )
				return;

			Graphics g = e.Graphics;
			Microsoft.Ink.Renderer myRenderer = new Microsoft.Ink.Renderer();

			// draw all previous strokes normally
			int  i=0;
			// With StrokeIndex 3, strokes 0 and 1 are drawn normally here, stroke 2 is drawn in
			// red below, and strokes from 3 on are drawn faded.
			for(i=0;i<StrokeIndex-1; i++)
				myRenderer.Draw( g, (Stroke)myStrokes[i] );

			// draw current stroke in red
			if( StrokeIndex-1 >= 0 )
			{
				DrawingAttributes myDrawingAttributes = new DrawingAttributes( Color.Red );
				Microsoft.Ink.Stroke current = ((Microsoft.Ink.Stroke)myStrokes[StrokeIndex-1]);
				myRenderer.Draw( g, 
					current,
					myDrawingAttributes );

				if( m_flagCurrent )
				{
					int minDim = 10;
					// Find bounding box of stroke, in screen coordinates
					Rectangle r = myRenderer.Measure( current );
					Point topLeft = r.Location;
					Point botRight = topLeft + r.Size;
					myRenderer.InkSpaceToPixel( g, ref topLeft );
					myRenderer.InkSpaceToPixel( g, ref botRight );

					// GDI rectangle are integer based, so we should still get good aliasing
					Rectangle dashRect = 
						new Rectangle( topLeft.X, topLeft.Y, (botRight.X-topLeft.X), (botRight.Y-topLeft.Y) );
					// Pads 10 pixels on each side, so a 4 by 2 pixel stroke gets a 24 by 22 box.
					dashRect.Inflate( 10, 10 );

					if( dashRect.Width < minDim )
					{
						int adjust = minDim-dashRect.Width;
						dashRect.X -= adjust/2;
						dashRect.Height += adjust;
					}
					if( dashRect.Height < minDim )
					{
						int adjust = minDim-dashRect.Width;
						dashRect.Y -= adjust/2;
						dashRect.Width += adjust;
					}

					Pen thick = new Pen( Color.HotPink, 3 );
					thick.DashStyle = System.Drawing.Drawing2D.DashStyle.DashDot;
					g.DrawRectangle( thick, dashRect );
					// The pen is disposed right after drawing, since a new one is made on each
					// paint.
					thick.Dispose();
				}
			}

			// draw the remaining strokes in a transparent way
			DrawingAttributes transparent = new DrawingAttributes();
			transparent.Transparency = TRANSPARENCY;
			for(i=StrokeIndex;i<myStrokes.Count; i++)
				myRenderer.Draw( g, (Stroke)myStrokes[i], transparent );
		}

		private void InkPlayerForm_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Logs each key release to the console before handling it.
			System.Console.WriteLine("Handling keystrokes: " + e.KeyCode );
			switch( e.KeyCode )
			{
				case Keys.PageDown:
					Forward( 5 );
					break;
				case Keys.PageUp:
					Backward( 5 );
					break;
				case Keys.Right:
					Forward( 1 );
					break;
				case Keys.Left:
					Backward( 1 );
					break;
			}
		}

		private void menuItemFile_Popup(object sender, System.EventArgs e)
		{
			// Paste is enabled only when the clipboard holds data the Ink object can paste.
			menuItemPaste.Enabled = myInk.CanPaste();
		}

		private void menuItemPaste_Click(object sender, System.EventArgs e)
		{
			if( myInk.CanPaste() )
			{
				// Clearing first makes the pasted strokes replace the old ones instead of joining
				// them.
				ClearInk();
				myInk.ClipboardPaste();
				UpdateStrokes();
			}
		}

		public void ClearInk()
		{
			// A fresh Ink object and an empty list; setting StrokeIndex to 0 also resets the track
			// bar.
			myInk = new Microsoft.Ink.Ink();
			myStrokes = new ArrayList();
			this.StrokeIndex = 0;
			UpdateStatus();
		}

		private void menuItemClear_Click(object sender, System.EventArgs e)
		{
			ClearInk();
		}

		private void trackBar_Scroll(object sender, System.EventArgs e)
		{
			// Routing the track bar through StrokeIndex keeps the buttons and the drawing in step
			// with it.
			this.StrokeIndex = trackBar.Value;
		}

	}


	/// <summary>
	/// Orders strokes by the start time stored as a long in an extended property, keyed by
	/// TimedInkPicture.startTimeGuid. If either stroke lacks that property, it orders them by Id.
	/// It throws ArgumentException if either object is not a Stroke.
	/// </summary>
	public class StrokeComparer : IComparer
	{
		public int Compare( object x, object y )
		{
			if( !(x is Stroke) || !(y is Stroke) )
				throw new ArgumentException( 
					"The objects to compare must be of type 'Stroke'" );

			Stroke a = (Stroke) x;
			Stroke b = (Stroke) y;

			Guid startTimeId = TimedInkPicture.startTimeGuid;

			if( a.ExtendedProperties.DoesPropertyExist(startTimeId) && 
				b.ExtendedProperties.DoesPropertyExist(startTimeId) ) 
			{
				// note that this only works because DateTime.Ticks is a long property,
				// and can be cast as one.
				return ( (long) a.ExtendedProperties[startTimeId].Data ).CompareTo(
					(long) b.ExtendedProperties[startTimeId].Data );
			}
			else
			{
				// this might not be a safe method to use, since the id number should be furthest 
				// from unique on a restart.
				System.Console.WriteLine("No property tocompare in stroke start time found in StrokeComparer");
				// Strokes with Ids 5 and 8 give -3, so stroke 5 sorts first.
				return a.Id - b.Id;
			}
		}
	}
}
