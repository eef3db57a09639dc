// Stand-in for the Tablet PC library Microsoft.Ink (not to be had here): the ink, its strokes,
// hit testing, the clipboard and persistence. A saved GIF is a picture of the strokes that carries
// the whole ink in an application extension block, so that Load gives the same strokes back.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace Microsoft.Ink
{
	/// <summary>
	/// Keeps strokes in memory with ids counting up from 1, and saves them in a byte layout of its
	/// own, bare or carried inside a GIF. That layout is not the library's Ink Serialized Format
	/// encoding, so only this stub can load what it saves.
	/// </summary>
	public class Ink
	{
		/// <summary>The clipboard data format that holds saved ink.</summary>
		private const string InkSerializedFormat = "Ink Serialized Format";
		private const string Magic = "GINK1";
		private static readonly byte[] GifApplicationId = Encoding.ASCII.GetBytes("GALINK01ISF");

		private readonly List<Stroke> m_strokes = new List<Stroke>();
		private int m_nextId = 1;

		public Strokes Strokes => new Strokes(this, m_strokes);

		public Strokes CreateStrokes() { return new Strokes(this, new Stroke[0]); }

		internal Stroke CreateStroke(Guid[] description, DrawingAttributes attributes)
		{
			Stroke stroke = new Stroke(this, m_nextId++, description, attributes);
			m_strokes.Add(stroke);
			return stroke;
		}

		/// <summary>Adds copies of the strokes, mapped from their bounding box into the rectangle.</summary>
		public void AddStrokesAtRectangle(Strokes strokes, Rectangle rectangle)
		{
			Rectangle box = strokes.GetBoundingBox();
			double sx = box.Width == 0 ? 1 : (double)rectangle.Width / box.Width;
			double sy = box.Height == 0 ? 1 : (double)rectangle.Height / box.Height;
			foreach (Stroke stroke in strokes.List)
				m_strokes.Add(stroke.CopyTo(this, m_nextId++, p => new Point(
					rectangle.X + (int)Math.Round((p.X - box.X) * sx), rectangle.Y + (int)Math.Round((p.Y - box.Y) * sy))));
		}

		public Ink ExtractStrokes(Strokes strokes, ExtractFlags flags)
		{
			Ink extracted = new Ink();
			foreach (Stroke stroke in strokes.List)
				extracted.m_strokes.Add(stroke.CopyTo(extracted, extracted.m_nextId++, p => p));
			if (flags == ExtractFlags.RemoveFromOriginal)
				DeleteStrokes(strokes);
			return extracted;
		}

		public void DeleteStroke(Stroke stroke) { m_strokes.Remove(stroke); }

		public void DeleteStrokes() { m_strokes.Clear(); }

		public void DeleteStrokes(Strokes strokes)
		{
			foreach (Stroke stroke in strokes.List)
				m_strokes.Remove(stroke);
		}

		/// <summary>The strokes that pass within radius (plus half their pen width) of the point.</summary>
		public Strokes HitTest(Point point, float radius)
		{
			Strokes hits = CreateStrokes();
			foreach (Stroke stroke in m_strokes)
			{
				Point[] p = stroke.GetPoints();
				double reach = radius + stroke.DrawingAttributes.Width / 2;
				for (int i = 0; i < p.Length; i++)
				{
					if (Distance(point, p[i], p[Math.Min(i + 1, p.Length - 1)]) <= reach)
					{
						hits.Add(stroke);
						break;
					}
				}
			}
			return hits;
		}

		private static double Distance(Point p, Point a, Point b)
		{
			double dx = b.X - a.X, dy = b.Y - a.Y, length = dx * dx + dy * dy;
			double t = length == 0 ? 0 : Math.Max(0, Math.Min(1, ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / length));
			double ex = a.X + t * dx - p.X, ey = a.Y + t * dy - p.Y;
			return Math.Sqrt(ex * ex + ey * ey);
		}

		public bool CanPaste()
		{
			IDataObject data = Clipboard.GetDataObject();
			return data != null && data.GetDataPresent(InkSerializedFormat);
		}

		/// <summary>Adds the clipboard's ink, in its own place.</summary>
		public void ClipboardPaste()
		{
			// ClipboardPaste returns nothing in this stub, unlike the library's, which returns the
			// pasted strokes.
			if (!CanPaste())
				return;
			object data = Clipboard.GetDataObject().GetData(InkSerializedFormat);
			byte[] bytes = data as byte[] ?? ((MemoryStream)data).ToArray();
			Ink pasted = new Ink();
			pasted.Load(bytes);
			foreach (Stroke stroke in pasted.m_strokes)
				m_strokes.Add(stroke.CopyTo(this, m_nextId++, p => p));
		}

		public byte[] Save(PersistenceFormat format) { return Save(format, CompressionMode.Default); }

		/// <summary>
		/// The compression mode is ignored here, so every mode gives the same bytes; in the library
		/// it sets how far the saved ink is compressed.
		/// </summary>
		public byte[] Save(PersistenceFormat format, CompressionMode compression)
		{
			byte[] serialized = Serialize();
			return format == PersistenceFormat.Gif ? ToGif(serialized) : serialized;
		}

		/// <summary>Replaces the strokes with those of saved ink, serialized or in a GIF.</summary>
		public void Load(byte[] data)
		{
			if (data.Length > 6 && Encoding.ASCII.GetString(data, 0, 3) == "GIF")
				data = FromGif(data);
			Deserialize(data);
		}

		private byte[] Serialize()
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter w = new BinaryWriter(stream);
			w.Write(Encoding.ASCII.GetBytes(Magic));
			w.Write(m_strokes.Count);
			foreach (Stroke stroke in m_strokes)
			{
				Guid[] description = stroke.PacketDescription;
				w.Write(description.Length);
				foreach (Guid g in description)
					w.Write(g.ToByteArray());
				w.Write(stroke.Packets.Count);
				foreach (int value in stroke.Packets)
					w.Write(value);
				DrawingAttributes a = stroke.DrawingAttributes;
				w.Write(a.Color.ToArgb()); w.Write(a.Width); w.Write(a.Height); w.Write(a.Transparency);
				w.Write(a.AntiAliased); w.Write(a.FitToCurve); w.Write(a.IgnorePressure);
				w.Write((int)a.PenTip); w.Write((int)a.RasterOperation);
				w.Write(stroke.ExtendedProperties.Count);
				foreach (ExtendedProperty property in stroke.ExtendedProperties)
				{
					w.Write(property.Id.ToByteArray());
					WriteValue(w, property.Data);
				}
			}
			return stream.ToArray();
		}

		/// <summary>Writes a type code and the value; an enum is kept as its int.</summary>
		private static void WriteValue(BinaryWriter w, object value)
		{
			if (value is Enum) value = Convert.ToInt32(value);
			if (value is int i) { w.Write((byte)0); w.Write(i); }
			else if (value is long l) { w.Write((byte)1); w.Write(l); }
			else if (value is float f) { w.Write((byte)2); w.Write(f); }
			else if (value is double d) { w.Write((byte)3); w.Write(d); }
			else if (value is string s) { w.Write((byte)4); w.Write(s); }
			else if (value is bool b) { w.Write((byte)5); w.Write(b); }
			else if (value is byte[] bytes) { w.Write((byte)6); w.Write(bytes.Length); w.Write(bytes); }
			else if (value is short h) { w.Write((byte)7); w.Write(h); }
			else if (value is byte u) { w.Write((byte)8); w.Write(u); }
			else throw new ArgumentException("An extended property cannot hold a " + value.GetType());
		}

		private static object ReadValue(BinaryReader r)
		{
			switch (r.ReadByte())
			{
				case 0: return r.ReadInt32();
				case 1: return r.ReadInt64();
				case 2: return r.ReadSingle();
				case 3: return r.ReadDouble();
				case 4: return r.ReadString();
				case 5: return r.ReadBoolean();
				case 6: return r.ReadBytes(r.ReadInt32());
				case 7: return r.ReadInt16();
				case 8: return r.ReadByte();
				default: throw new ArgumentException("The data is not ink.");
			}
		}

		private void Deserialize(byte[] data)
		{
			BinaryReader r = new BinaryReader(new MemoryStream(data));
			if (data.Length < Magic.Length || Encoding.ASCII.GetString(r.ReadBytes(Magic.Length)) != Magic)
				throw new ArgumentException("The data is not ink.");
			List<Stroke> strokes = new List<Stroke>();
			for (int n = r.ReadInt32(); n > 0; n--)
			{
				Guid[] description = new Guid[r.ReadInt32()];
				for (int i = 0; i < description.Length; i++)
					description[i] = new Guid(r.ReadBytes(16));
				Stroke stroke = new Stroke(this, 0, description, new DrawingAttributes());
				for (int count = r.ReadInt32(); count > 0; count--)
					stroke.Packets.Add(r.ReadInt32());
				DrawingAttributes a = stroke.DrawingAttributes;
				a.Color = Color.FromArgb(r.ReadInt32()); a.Width = r.ReadSingle(); a.Height = r.ReadSingle();
				a.Transparency = r.ReadByte(); a.AntiAliased = r.ReadBoolean(); a.FitToCurve = r.ReadBoolean();
				a.IgnorePressure = r.ReadBoolean(); a.PenTip = (PenTip)r.ReadInt32(); a.RasterOperation = (RasterOperation)r.ReadInt32();
				for (int count = r.ReadInt32(); count > 0; count--)
					stroke.ExtendedProperties.Add(new Guid(r.ReadBytes(16)), ReadValue(r));
				strokes.Add(stroke);
			}
			m_strokes.Clear();
			foreach (Stroke stroke in strokes)
				m_strokes.Add(stroke.CopyTo(this, m_nextId++, p => p));
		}

		/// <summary>A GIF picture of the strokes with the serialized ink in an application extension.</summary>
		private byte[] ToGif(byte[] serialized)
		{
			Rectangle box = Rectangle.Empty;
			using (Bitmap probe = new Bitmap(1, 1))
			using (Graphics g = Graphics.FromImage(probe))
			{
				Renderer renderer = new Renderer();
				foreach (Stroke stroke in m_strokes)
				{
					Rectangle r = renderer.Measure(stroke);
					Point topLeft = r.Location, bottomRight = r.Location + r.Size;
					renderer.InkSpaceToPixel(g, ref topLeft);
					renderer.InkSpaceToPixel(g, ref bottomRight);
					r = Rectangle.FromLTRB(topLeft.X, topLeft.Y, bottomRight.X, bottomRight.Y);
					box = box.IsEmpty ? r : Rectangle.Union(box, r);
				}
			}
			MemoryStream gif = new MemoryStream();
			using (Bitmap picture = new Bitmap(Math.Max(1, box.Width + 4), Math.Max(1, box.Height + 4)))
			{
				using (Graphics g = Graphics.FromImage(picture))
				{
					g.Clear(Color.White);
					g.TranslateTransform(2 - box.X, 2 - box.Y);
					Renderer renderer = new Renderer();
					foreach (Stroke stroke in m_strokes)
						renderer.Draw(g, stroke);
				}
				picture.Save(gif, ImageFormat.Gif);
			}
			byte[] image = gif.ToArray();
			image[4] = (byte)'9';	// GIF89a, the version that has extension blocks
			MemoryStream result = new MemoryStream();
			int start = GifBlocksStart(image);
			result.Write(image, 0, start);
			result.WriteByte(0x21);
			result.WriteByte(0xFF);
			result.WriteByte((byte)GifApplicationId.Length);
			result.Write(GifApplicationId, 0, GifApplicationId.Length);
			for (int offset = 0; offset < serialized.Length; offset += 255)
			{
				int length = Math.Min(255, serialized.Length - offset);
				result.WriteByte((byte)length);
				result.Write(serialized, offset, length);
			}
			result.WriteByte(0);
			result.Write(image, start, image.Length - start);
			return result.ToArray();
		}

		/// <summary>Where the blocks begin: after the header, screen descriptor and global colour table.</summary>
		private static int GifBlocksStart(byte[] gif)
		{
			return 13 + ((gif[10] & 0x80) != 0 ? 3 << ((gif[10] & 7) + 1) : 0);
		}

		/// <summary>The serialized ink from the GIF's application extension.</summary>
		private static byte[] FromGif(byte[] gif)
		{
			int pos = GifBlocksStart(gif);
			while (pos + 1 < gif.Length && gif[pos] == 0x21)
			{
				byte label = gif[pos + 1];
				pos += 2;
				MemoryStream blocks = new MemoryStream();
				bool ours = false, first = true;
				for (int length = gif[pos]; length > 0; length = gif[pos])
				{
					if (first && label == 0xFF && length == GifApplicationId.Length)
						ours = Encoding.ASCII.GetString(gif, pos + 1, length) == Encoding.ASCII.GetString(GifApplicationId);
					else
						blocks.Write(gif, pos + 1, length);
					first = false;
					pos += length + 1;
				}
				pos++;
				if (ours)
					return blocks.ToArray();
			}
			throw new ArgumentException("The GIF holds no ink.");
		}
	}
}
