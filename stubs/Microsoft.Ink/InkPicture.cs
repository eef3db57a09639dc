// Stand-in for the Tablet PC library Microsoft.Ink (not to be had here): the ink collecting picture
// box, with the mouse as the pen. Left button = pen tip, right button = the pen's inverted (eraser)
// end, moving with no button = in-air packets.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.Ink
{
	public static class PacketProperty
	{
		public static readonly Guid X = new Guid("6A1E0000-0000-4000-8000-000000000001");
		public static readonly Guid Y = new Guid("6A1E0000-0000-4000-8000-000000000002");
		public static readonly Guid Z = new Guid("6A1E0000-0000-4000-8000-000000000003");
		public static readonly Guid PacketStatus = new Guid("6A1E0000-0000-4000-8000-000000000004");
		public static readonly Guid TimerTick = new Guid("6A1E0000-0000-4000-8000-000000000005");
		public static readonly Guid SerialNumber = new Guid("6A1E0000-0000-4000-8000-000000000006");
		public static readonly Guid NormalPressure = new Guid("6A1E0000-0000-4000-8000-000000000007");
		public static readonly Guid TangentPressure = new Guid("6A1E0000-0000-4000-8000-000000000008");
		public static readonly Guid ButtonPressure = new Guid("6A1E0000-0000-4000-8000-000000000009");
		public static readonly Guid XTiltOrientation = new Guid("6A1E0000-0000-4000-8000-00000000000A");
		public static readonly Guid YTiltOrientation = new Guid("6A1E0000-0000-4000-8000-00000000000B");
		public static readonly Guid AzimuthOrientation = new Guid("6A1E0000-0000-4000-8000-00000000000C");
		public static readonly Guid AltitudeOrientation = new Guid("6A1E0000-0000-4000-8000-00000000000D");
		public static readonly Guid TwistOrientation = new Guid("6A1E0000-0000-4000-8000-00000000000E");
		public static readonly Guid PitchRotation = new Guid("6A1E0000-0000-4000-8000-00000000000F");
		public static readonly Guid RollRotation = new Guid("6A1E0000-0000-4000-8000-000000000010");
		public static readonly Guid YawRotation = new Guid("6A1E0000-0000-4000-8000-000000000011");
	}

	/// <summary>The mouse, standing in for the tablet.</summary>
	public class Tablet
	{
		public bool IsPacketPropertySupported(Guid id)
		{
			// Reports support only for X, Y, PacketStatus and TimerTick, whatever the hardware, so
			// SetTablet in TimedInkPicture builds a four-entry DesiredPacketDescription; the real
			// Tablet answers from the properties the digitizer actually reports, such as pressure
			// or tilt.
			return id == PacketProperty.X || id == PacketProperty.Y || id == PacketProperty.PacketStatus || id == PacketProperty.TimerTick;
		}
	}

	public class Tablets
	{
		public Tablet DefaultTablet { get; } = new Tablet();
	}

	public class Cursor
	{
		internal Cursor(bool inverted) { Inverted = inverted; }

		/// <summary>True for the pen's eraser end (the right mouse button).</summary>
		public bool Inverted { get; }
	}

	public class InkCollectorCursorDownEventArgs : CancelEventArgs
	{
		public InkCollectorCursorDownEventArgs(Cursor cursor, Stroke stroke) { Cursor = cursor; Stroke = stroke; }
		public Cursor Cursor { get; }
		public Stroke Stroke { get; }
	}

	public class InkCollectorStrokeEventArgs : CancelEventArgs
	{
		public InkCollectorStrokeEventArgs(Cursor cursor, Stroke stroke, bool cancel) : base(cancel) { Cursor = cursor; Stroke = stroke; }
		public Cursor Cursor { get; }
		public Stroke Stroke { get; }
	}

	public class InkCollectorNewPacketsEventArgs : EventArgs
	{
		public InkCollectorNewPacketsEventArgs(Cursor cursor, Stroke stroke, int packetCount, int[] packetData)
		{ Cursor = cursor; Stroke = stroke; PacketCount = packetCount; PacketData = packetData; }
		public Cursor Cursor { get; }
		public Stroke Stroke { get; }
		public int PacketCount { get; }
		/// <summary>Packet after packet, Stroke.PacketSize values each.</summary>
		public int[] PacketData { get; }
	}

	public class InkCollectorNewInAirPacketsEventArgs : EventArgs
	{
		public InkCollectorNewInAirPacketsEventArgs(Cursor cursor, int packetCount, int[] packetData)
		{ Cursor = cursor; PacketCount = packetCount; PacketData = packetData; }
		public Cursor Cursor { get; }
		public int PacketCount { get; }
		public int[] PacketData { get; }
	}

	public delegate void InkCollectorCursorDownEventHandler(object sender, InkCollectorCursorDownEventArgs e);
	public delegate void InkCollectorStrokeEventHandler(object sender, InkCollectorStrokeEventArgs e);
	public delegate void InkCollectorNewPacketsEventHandler(object sender, InkCollectorNewPacketsEventArgs e);
	public delegate void InkCollectorNewInAirPacketsEventHandler(object sender, InkCollectorNewInAirPacketsEventArgs e);

	public class InkPicture : PictureBox
	{
		private Stroke m_current;
		private Cursor m_cursor;
		/// <summary>The screen's dots per inch, read once.</summary>
		private SizeF m_dpi;

		public event InkCollectorCursorDownEventHandler CursorDown;
		public event InkCollectorStrokeEventHandler Stroke;
		public event InkCollectorNewPacketsEventHandler NewPackets;
		public event InkCollectorNewInAirPacketsEventHandler NewInAirPackets;

		public Ink Ink { get; set; } = new Ink();
		public bool InkEnabled { get; set; } = true;
		public DrawingAttributes DefaultDrawingAttributes { get; set; } = new DrawingAttributes();
		public Guid[] DesiredPacketDescription { get; set; } = { PacketProperty.X, PacketProperty.Y };
		public int MarginX { get; set; }
		public int MarginY { get; set; }

		/// <summary>
		/// Ignores the tablet and changes nothing in this stub, whereas the real InkPicture limits
		/// ink collection to the given tablet.
		/// </summary>
		public void SetSingleTabletIntegratedMode(Tablet tablet) { }

		protected virtual void OnCursorDown(InkCollectorCursorDownEventArgs e) { CursorDown?.Invoke(this, e); }

		/// <summary>Raises Stroke unless the stroke is cancelled; a cancelled stroke then leaves the ink.</summary>
		protected virtual void OnStroke(InkCollectorStrokeEventArgs e)
		{
			if (!e.Cancel)
				Stroke?.Invoke(this, e);
		}

		/// <summary>One packet at the mouse position, its X and Y turned from pixels into ink space.</summary>
		private int[] Packet(Point location, bool down)
		{
			if (m_dpi.IsEmpty)
				using (Graphics g = CreateGraphics()) m_dpi = new SizeF(g.DpiX, g.DpiY);
			Guid[] description = m_current != null ? m_current.PacketDescription : DesiredPacketDescription;
			int[] packet = new int[description.Length];
			for (int i = 0; i < packet.Length; i++)
			{
				if (description[i] == PacketProperty.X) packet[i] = (int)Math.Round(location.X * 2540 / m_dpi.Width);
				else if (description[i] == PacketProperty.Y) packet[i] = (int)Math.Round(location.Y * 2540 / m_dpi.Height);
				else if (description[i] == PacketProperty.PacketStatus) packet[i] = down ? 1 : 0;
				else if (description[i] == PacketProperty.TimerTick) packet[i] = Environment.TickCount;
			}
			return packet;
		}

		private void AddPacket(Point location)
		{
			int[] packet = Packet(location, true);
			m_current.Packets.AddRange(packet);
			NewPackets?.Invoke(this, new InkCollectorNewPacketsEventArgs(m_cursor, m_current, 1, packet));
			Invalidate();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (!InkEnabled || m_current != null || (e.Button != MouseButtons.Left && e.Button != MouseButtons.Right))
				return;
			m_cursor = new Cursor(e.Button == MouseButtons.Right);
			m_current = Ink.CreateStroke(DesiredPacketDescription, DefaultDrawingAttributes.Copy());
			OnCursorDown(new InkCollectorCursorDownEventArgs(m_cursor, m_current));
			AddPacket(e.Location);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (m_current != null)
				AddPacket(e.Location);
			else if (InkEnabled)
				NewInAirPackets?.Invoke(this, new InkCollectorNewInAirPacketsEventArgs(new Cursor(false), 1, Packet(e.Location, false)));
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (m_current == null)
				return;
			Stroke stroke = m_current;
			m_current = null;
			InkCollectorStrokeEventArgs args = new InkCollectorStrokeEventArgs(m_cursor, stroke, false);
			OnStroke(args);
			if (args.Cancel)
				stroke.Ink.DeleteStroke(stroke);
			Invalidate();
		}

		/// <summary>Paints the strokes, the one being drawn included, over the background image.</summary>
		protected override void OnPaint(PaintEventArgs pe)
		{
			base.OnPaint(pe);
			Renderer renderer = new Renderer();
			foreach (Stroke stroke in Ink.Strokes)
				renderer.Draw(pe.Graphics, stroke);
		}
	}
}
