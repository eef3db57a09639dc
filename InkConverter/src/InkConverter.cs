using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Ink;
using System.IO;
namespace GALROREN.Ink
{
	/// <summary>
	/// Converter which takes an input file containing an Ink Collection
	/// and outputs a .drs file containing the same information in a simpler format.
	/// </summary>
	partial class InkConverter
	{
		string m_inputFileName, m_outputFileName;
		Stream m_inputStream;
		StreamWriter m_outputStream;
		int m_numInterpolatedStrokes = 0;
		int m_numNonInkStrokes = 0;
		int m_numTimelessStrokes = 0;
		Microsoft.Ink.Ink m_ink;
		Graphics m_graphics;

		[STAThread]
		static void Main(string[] args)
		{
			// args = {fileNameWildards}
			if (args.Length == 0)
			{
				Console.WriteLine("Usage: InkConverter input1.ink.gif [input2.ink.gif... ]");
				return;
			}
			StatusDialog sd = new StatusDialog();
			sd.convertedFilesBox.Text = "";				// re-clear the form.
			sd.Show();
			Graphics g = sd.CreateGraphics();
			foreach (string arg in args)
			{
				string outputFileName;
				// ".ink.gif" must be tested before ".gif", so "pen.ink.gif" becomes "pen.drs"
				// rather than "pen.ink.drs".
				if (arg.EndsWith(".ink.gif"))
					outputFileName = arg.Replace(".ink.gif", ".drs");
				else if (arg.EndsWith(".gif"))
					outputFileName = arg.Replace(".gif", ".drs");
				else 
					outputFileName = arg + ".drs";
				
				// Initialized because an assignment inside the try does not count as definite for
				// the code after the catch.
				InkConverter conv = null;
				try
				{
					// The constructor runs the whole conversion. A failure is reported, and the
					// loop moves on to the next file.
					conv = new InkConverter(arg, outputFileName, g);
				}
				catch(Exception e)
				{
					Console.WriteLine("Trouble with file: " + arg);
					Console.WriteLine(e);
					continue;
				}
				// Counts are final here because conversion finished inside the constructor.
				if (conv.NumTimelessStrokes > 0)
				{
					Console.WriteLine("Warning {0} strokes missing timestamps: {1}",
						conv.NumTimelessStrokes, arg);
				}
				if (conv.NumNonInkStrokes > 0)
				{
					Console.WriteLine("Warning {0} non-ink strokes were ignored in: {1}",
						conv.NumNonInkStrokes, arg);
				}
				if (conv.NumInterpolatedStrokes > 0)
				{
					Console.WriteLine("Warning {0} strokes with interpolated timestamps in: {1}",
						conv.NumInterpolatedStrokes, arg);
				}
				// The newest file goes on top.
				sd.convertedFilesBox.Text = outputFileName + "\r\n" + sd.convertedFilesBox.Text;
			}
			// re-hide, empty dialog to show that we're done & let user close it.
			sd.Visible = false;
			sd.nowConvertingBox.Text = "";
			sd.doneButton.Enabled = true;
			// Mono's ShowDialog also disables a form that was shown before, so it is enabled
			// again once it shows.
			sd.VisibleChanged += delegate { sd.Enabled = true; };
			// ShowDialog cannot be called on a visible form, hence the hide above. It blocks until
			// Done closes the form, so the Graphics is disposed only afterwards.
			sd.ShowDialog();
			g.Dispose();
		}
		public InkConverter(string inName, string outName, Graphics g)
		{
			m_inputFileName = inName;
			m_outputFileName = outName;
			m_graphics = g;
			m_inputStream = new FileStream(inName, FileMode.Open);
			m_outputStream = new StreamWriter(new FileStream(outName, 
				FileMode.Create));
			// The ink must be loaded before ConvertInk, which closes both streams. Should either
			// fail, they are closed here before the error goes on to Main.
			try
			{
				m_ink = LoadInk();
				ConvertInk();
			}
			catch
			{
				m_inputStream.Close();
				m_outputStream.Close();
				throw;
			}
		}
		private Microsoft.Ink.Ink LoadInk()
		{
			if (m_inputStream == null || m_outputStream == null)
				throw new System.ApplicationException("empty input stream");
			byte[] bytes = new byte[m_inputStream.Length];
			m_inputStream.Read(bytes, 0, (int)m_inputStream.Length);
			Microsoft.Ink.Ink ink = new Microsoft.Ink.Ink();
			ink.Load(bytes);
			return ink;
		}

		public void ConvertInk()
		{
			WriteHeader();
			foreach (Stroke s in m_ink.Strokes)
				WriteStroke(s);
			// Closing the writer flushes it. Without this the .drs file can be left incomplete.
			m_inputStream.Close();
			m_outputStream.Close();
		}

		public int NumInterpolatedStrokes
		{
			get {return m_numInterpolatedStrokes;}
		}
		public int NumNonInkStrokes
		{
			get {return m_numNonInkStrokes;}
		}
		public int NumTimelessStrokes
		{
			get {return m_numTimelessStrokes;}
		}
		private void WriteHeader()
		{
			m_outputStream.WriteLine("version=v2.1");
			m_outputStream.WriteLine("timeConversion=1.0");
			m_outputStream.WriteLine("name=" + m_outputFileName);
		}
		/// <summary>
		/// Writes one ink stroke as a line of "(x y t)" packets: x and y in pixels, t in
		/// milliseconds since 1970-01-01 UTC. Strokes of another type are only counted.
		/// </summary>
		private void WriteStroke(Stroke theStroke)
		{
			if (theStroke.ExtendedProperties.DoesPropertyExist(TimedInkPicture.strokeTypeGuid)
				&& (StrokeTypes)theStroke.ExtendedProperties[TimedInkPicture.strokeTypeGuid].Data != StrokeTypes.Ink)
			{
				m_numNonInkStrokes++;
				return;
			}
			long startTime = 0;
			if (theStroke.ExtendedProperties.DoesPropertyExist(TimedInkPicture.startTimeGuid))
			{
				DateTime start = DateTime.FromFileTimeUtc((long)theStroke.ExtendedProperties[TimedInkPicture.startTimeGuid].Data);
				startTime = (long)(start - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
			}
			else
				m_numTimelessStrokes++;
			int[] ticks = null;
			float sampleRate = TimedInkPicture.SAMPLE_RATE;
			if (HasTimerTicks(theStroke))
				ticks = theStroke.GetPacketValuesByProperty(PacketProperty.TimerTick);
			else
			{
				m_numInterpolatedStrokes++;
				if (theStroke.ExtendedProperties.DoesPropertyExist(TimedInkPicture.sampleRateGuid))
					sampleRate = (float)theStroke.ExtendedProperties[TimedInkPicture.sampleRateGuid].Data;
			}
			int[] xs = theStroke.GetPacketValuesByProperty(PacketProperty.X);
			int[] ys = theStroke.GetPacketValuesByProperty(PacketProperty.Y);
			Renderer renderer = new Renderer();
			System.Text.StringBuilder line = new System.Text.StringBuilder("{ ");
			for (int i = 0; i < xs.Length; i++)
			{
				Point p = new Point(xs[i], ys[i]);
				renderer.InkSpaceToPixel(m_graphics, ref p);
				long t = startTime + (ticks != null ? ticks[i] - ticks[0] : (long)(i * 1000 / sampleRate));
				line.AppendFormat("({0} {1} {2})", p.X, p.Y, t);
			}
			m_outputStream.WriteLine(line.Append(" }").ToString());
		}
		/// <summary>
		/// True only when the stroke's packet layout includes the timer tick property.
		/// </summary>
		private bool HasTimerTicks(Stroke theStroke)
		{
			foreach (Guid g in theStroke.PacketDescription)
			{
				if (g == PacketProperty.TimerTick)
					return true;
			}
			return false;
		}
	}
}
