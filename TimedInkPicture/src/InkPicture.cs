//----------------------------------------------------------------------------
// FILE: InkPicture.cs
//
// Contents:
// Ink collection control with additional properties
//
//----------------------------------------------------------------------------
// timed ink tracing
//   individual packet timestamps are stored

using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Collections;
using System.Windows.Forms;
using Microsoft.Ink;



namespace GALROREN.Ink
{
	public enum StrokeTypes : int { Ink = 0, Deletion = 1, DeletedInk = 2 };

	/// <summary>
	/// TimedInkPicture : Class holding the ink collection object and with wizard properties.
	/// Introduces new ink properties for storing time stamps.
	/// Ink collection properties are stored as ISF as extended properties (GUIDs).
	/// Stroke properties are stored as ISF as extended properties (GUIDs).
	/// Packet properties are stored as ISF as added properties to the default.
	/// </summary>
	public class TimedInkPicture : InkPicture
	{
		// inseview constants (as called by Microsoft)
#if SESSION_FILETIME_AS_XDATETIME
		public static readonly Guid oldStartTimeGuid = new Guid("27111E73-0AB6-4f00-9525-4AD3641C9071");
#else	// SESSION_FILETIME_AS_XDATETIME
		public static readonly Guid oldStartTimeGuid = new Guid("27111E73-0AB6-4f00-9525-4AD3641C9078");
#endif	// SESSION_FILETIME_AS_XDATETIME
		public static readonly Guid oldTimeStampsGuid = new Guid("27111E73-0AB6-4f00-9525-4AD3641C9079");

		public static readonly Guid startTimeGuid = new Guid("27111E73-0AB6-4f00-9525-4AD3641C9071");
		public static readonly Guid sampleRateGuid = new Guid("27111E73-0AB6-4f00-9525-4AD3641C9072");
		public static readonly Guid strokeTypeGuid = new Guid("27111E73-0AB6-4f00-9525-4AD3641C9073");

		/// <summary>
		/// The sample rate of the digitizer. We would normally query this from the tablet class,
		/// but all of our current tablets are 120Hz
		/// </summary>
		internal const float SAMPLE_RATE = 120.0f;

		private const int XPacketIndex = 0;
		private const int YPacketIndex = 1;

		private const float HitTestRadius = 30.0f;

		private Tablet m_tablet;

		long m_strokeStartTime;

        private Guid[] m_properties;

		Microsoft.Ink.Ink m_erasedInk;

		#region Initialization and Cleanup

		/// <summary>
		/// Public effecting IC constructor.
		/// </summary>
		public TimedInkPicture()
		{
			InitializeComponent();

			SetTablet(new Microsoft.Ink.Tablets().DefaultTablet);

			DefaultInkProperties();

			// Initialize the transparent ink buffer
			m_erasedInk = new Microsoft.Ink.Ink();

			this.Stroke += new InkCollectorStrokeEventHandler(this.TimedInkPicture_Stroke);
			this.CursorDown += new InkCollectorCursorDownEventHandler(this.TimedInkPicture_CursorDown);
		}

		#endregion


		#region Timed Ink

		public bool IsInkEmpty()
		{
			return (this.Ink.Strokes.Count <= 0);
		}

		public bool WriteInk(System.IO.Stream theStream, PersistenceFormat format)
		{
            // don't save if no ink
			if (this.Ink.Strokes.Count <= 0) return false;


			// Combine the erased ink and a copy of the visual ink to create the complete set of ink,
			// so the visual ink itself never takes in the erased strokes
			Microsoft.Ink.Ink completeInk = this.Ink.ExtractStrokes(this.Ink.Strokes, ExtractFlags.CopyFromOriginal);
			if (m_erasedInk.Strokes.Count > 0)
			{
				// Playback script requires that the erased ink be invisible
				DrawingAttributes attributes = new DrawingAttributes();
				attributes.Transparency = 255;
				m_erasedInk.Strokes.ModifyDrawingAttributes(attributes);

				completeInk.AddStrokesAtRectangle(m_erasedInk.Strokes, m_erasedInk.Strokes.GetBoundingBox());
			}

			byte[] binaryInk = completeInk.Save( format, CompressionMode.Maximum );
			theStream.Write(binaryInk, 0, binaryInk.Length);

			return true;
		}


		public void LoadInk(System.IO.Stream theStream)
		{
			// Read out of the stream into a byte array
			byte [] binaryInk = new byte[theStream.Length];

			theStream.Read(binaryInk, 0, (int) theStream.Length);

			// Create a new ink of an ISF data
			Microsoft.Ink.Ink persistedInk = new Microsoft.Ink.Ink();
			persistedInk.Load(binaryInk);

			// Change over to the new, ISF-data based ink
			base.InkEnabled = false;
			base.Ink = persistedInk;

			// Move the transparent ink into the separate buffer
			// Create a new strokes collection
			Strokes strokes = base.Ink.CreateStrokes();

			// Extract all of the strokes that are marked as deletion or deleted strokes
			foreach (Stroke stroke in base.Ink.Strokes)
			{
				if (stroke.ExtendedProperties.DoesPropertyExist(strokeTypeGuid))
				{
					if ((StrokeTypes) stroke.ExtendedProperties[strokeTypeGuid].Data != StrokeTypes.Ink)
					{
						strokes.Add(stroke);
					}
				}
			}

			// Add the extracted strokes to the transparent ink buffer
			m_erasedInk = base.Ink.ExtractStrokes(strokes, ExtractFlags.RemoveFromOriginal);

			base.InkEnabled = true;

			// Update the form to show the loaded ink
			this.Invalidate();
		}

		public void ResetInk()
		{
			base.InkEnabled = false;
			m_erasedInk.DeleteStrokes();
			base.Ink.DeleteStrokes();
			base.Invalidate();
			base.InkEnabled = true;
		}

		public bool AllowErase
		{
			get { return m_allowErase; }
			set { m_allowErase = value; }
		}

		#endregion


		#region Ink

		public bool PasteInk()
		{
			if (this.Ink.CanPaste())
			{
				this.Ink.ClipboardPaste();
				this.Invalidate();

				return true;
			}
			else
			{
				return false;
			}

		}

		#endregion


        #region Timed Ink Events

		protected override void OnStroke(InkCollectorStrokeEventArgs e)
		{
			if (!m_isStartValid)
			{ throw new System.ApplicationException("Invalid State: Stroke fired but there is no start time"); }

			// store extra extended properties in the ink
			e.Stroke.ExtendedProperties.Add(startTimeGuid, m_strokeStartTime);
			e.Stroke.ExtendedProperties.Add(sampleRateGuid, SAMPLE_RATE);
			m_isStartValid = false;				// reset the flag

			// Get the timestamps as an array of integers
			int[] timeStamps = e.Stroke.GetPacketValuesByProperty(PacketProperty.TimerTick);

			// Copy the erased ink into a different buffer
			if (IsErasing(e.Cursor))
			{
				e.Stroke.ExtendedProperties.Add(strokeTypeGuid, StrokeTypes.Deletion);
			
				Strokes strokes = e.Stroke.Ink.CreateStrokes();
				strokes.Add(e.Stroke);
				m_erasedInk.AddStrokesAtRectangle(strokes, e.Stroke.GetBoundingBox());

				e.Cancel = true;	// for now, don't add to Ink, and don't fire this event
			}
			else
			{
				e.Stroke.ExtendedProperties.Add(strokeTypeGuid, StrokeTypes.Ink);
			}

			base.OnStroke(e);
		}

		private void TimedInkPicture_Stroke(object sender, InkCollectorStrokeEventArgs e)
		{
		}

		private void TimedInkPicture_CursorDown(object sender, InkCollectorCursorDownEventArgs e)
		{
		}

		private void DefaultInkProperties()
		{
			base.DefaultDrawingAttributes.FitToCurve = false;
			base.DefaultDrawingAttributes.AntiAliased = true;
			base.DefaultDrawingAttributes.Color = Color.Blue;
			base.DefaultDrawingAttributes.IgnorePressure = false;
			base.DefaultDrawingAttributes.PenTip = PenTip.Ball;		//default
			base.DefaultDrawingAttributes.RasterOperation = RasterOperation.CopyPen;
			base.DefaultDrawingAttributes.Transparency = 0;
			base.DefaultDrawingAttributes.Width = 50.0f;
			base.DefaultDrawingAttributes.Height = 1.0f;
		}

		private void SetTablet(Microsoft.Ink.Tablet tablet)
		{
			m_tablet = tablet;

			base.InkEnabled = false;

			base.SetSingleTabletIntegratedMode(m_tablet);

			m_properties = new Guid[]
			{
				PacketProperty.X,
				PacketProperty.Y,
				PacketProperty.PacketStatus,
				PacketProperty.AltitudeOrientation,
				PacketProperty.AzimuthOrientation,
				PacketProperty.ButtonPressure,
				PacketProperty.NormalPressure,
				PacketProperty.PitchRotation,
				PacketProperty.RollRotation,
				PacketProperty.SerialNumber,
				PacketProperty.TangentPressure,
				PacketProperty.TimerTick,
				PacketProperty.TwistOrientation,
				PacketProperty.XTiltOrientation,
				PacketProperty.YawRotation,
				PacketProperty.YTiltOrientation,
				PacketProperty.Z,
			};

			System.Collections.ArrayList supportedProperties = new System.Collections.ArrayList();

			for (int i = 0; i < m_properties.Length; i++)
			{
				if (m_tablet.IsPacketPropertySupported(m_properties[i]))
					supportedProperties.Add(m_properties[i]);
			}

			base.DesiredPacketDescription = (Guid[])supportedProperties.ToArray(typeof(Guid));

			// we've changed the packet state, turn the collector back on
			base.InkEnabled = true;
		}

		#endregion


		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.NewPackets += new InkCollectorNewPacketsEventHandler(this.TimedInkPicture_NewPackets);
		}
		#endregion

		protected override void OnCursorDown(InkCollectorCursorDownEventArgs e)
		{
			if (IsErasing(e.Cursor))
				e.Stroke.DrawingAttributes.Transparency = 255;	// makes the Ink transparent during collect, but we'll copy it

			m_strokeStartTime = System.DateTime.Now.ToFileTime();
			m_isStartValid = true;

			m_strokeCounter++;

			base.OnCursorDown(e);
		}

		public Guid[] getGUID()
		{
			return m_properties;
		}

		private void TimedInkPicture_NewPackets(object sender,Microsoft.Ink.InkCollectorNewPacketsEventArgs e)
		{
			if (IsErasing(e.Cursor))
			{
				int packetSize = e.Stroke.PacketSize;
				Point pt = Point.Empty;
				
				// If we are erasing, move the points to the erased ink with the matching points
				for (int i = 0; i < e.PacketCount; i++)
				{
				          pt.X = e.PacketData[ i * packetSize + XPacketIndex ];
				          pt.Y = e.PacketData[ i * packetSize + YPacketIndex ];
						  EraseStrokes(pt, e.Stroke);
				}
			}
		}

		private void EraseStrokes(Point pt, Microsoft.Ink.Stroke currentStroke)
		{
			Strokes strokes = base.Ink.HitTest(pt, HitTestRadius);

			// remove the ep's stroke, the app needs to see it collecting until mouse up
			if (currentStroke != null && strokes.Contains(currentStroke))
				strokes.Remove(currentStroke);

			// if there are still strokes, we've erased
			if (strokes.Count > 0)
			{
				foreach (Stroke stroke in strokes)
				{
					stroke.ExtendedProperties.Add(strokeTypeGuid, StrokeTypes.DeletedInk);
				}
				
				m_erasedInk.AddStrokesAtRectangle(strokes, strokes.GetBoundingBox());
				base.Ink.DeleteStrokes(strokes);

				// Invalidate the picture so that it is repainted without the deleted stuff
				this.Refresh();
			}
		}

		protected bool IsErasing(Microsoft.Ink.Cursor cursor)
		{
			return AllowErase && cursor.Inverted;
		}

		private int m_strokeCounter = 0;
		private bool m_isStartValid = false;	// to make sure the properties won't be confused

		private bool m_allowErase = false;
}
}
