// Stand-in for the Tablet PC library Microsoft.Ink (not to be had here): strokes, their packets,
// extended properties and drawing attributes. Ink space is HIMETRIC (0.01 mm).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace Microsoft.Ink
{
	/// <summary>
	/// Keeps each stroke's packets as one flat int list, packet after packet in the order of its
	/// packet description, and finds X and Y there by their Guids.
	/// </summary>
	public enum PenTip { Ball = 0, Rectangle = 1 }
	/// <summary>
	/// Three of the library's sixteen raster operations, with the library's values.
	/// </summary>
	public enum RasterOperation { Black = 1, CopyPen = 13, White = 16 }
	public enum CompressionMode { Default = 0, Maximum = 1, NoCompression = 2 }
	public enum ExtractFlags { CopyFromOriginal = 0, RemoveFromOriginal = 1 }
	/// <summary>
	/// Only two formats here; the library also has Base64 forms of both the serialized and the GIF
	/// format.
	/// </summary>
	public enum PersistenceFormat { InkSerializedFormat = 0, Gif = 2 }

	public class DrawingAttributes
	{
		public Color Color = Color.Black;
		public float Width = 53f;
		public float Height = 1f;
		public byte Transparency;
		public bool AntiAliased = true;
		public bool FitToCurve;
		public bool IgnorePressure;
		public PenTip PenTip = PenTip.Ball;
		public RasterOperation RasterOperation = RasterOperation.CopyPen;

		public DrawingAttributes() { }

		public DrawingAttributes(Color color) { Color = color; }

		internal DrawingAttributes Copy() { return (DrawingAttributes)MemberwiseClone(); }
	}

	public class ExtendedProperty
	{
		internal ExtendedProperty(Guid id, object data) { Id = id; Data = data; }

		public Guid Id { get; }
		public object Data { get; set; }
	}

	public class ExtendedProperties : IEnumerable
	{
		private readonly List<ExtendedProperty> m_list = new List<ExtendedProperty>();

		/// <summary>Adds the property, or replaces the value of one with the same Guid.</summary>
		public ExtendedProperty Add(Guid id, object data)
		{
			ExtendedProperty property = m_list.Find(p => p.Id == id);
			if (property != null)
				property.Data = data;
			else
				m_list.Add(property = new ExtendedProperty(id, data));
			return property;
		}

		public void Remove(Guid id) { m_list.RemoveAll(p => p.Id == id); }

		public bool DoesPropertyExist(Guid id) { return m_list.Exists(p => p.Id == id); }

		public ExtendedProperty this[Guid id]
		{
			get
			{
				ExtendedProperty property = m_list.Find(p => p.Id == id);
				if (property == null)
					throw new ArgumentException("No extended property " + id);
				return property;
			}
		}

		public int Count => m_list.Count;

		public IEnumerator GetEnumerator() { return m_list.GetEnumerator(); }
	}

	public class Stroke
	{
		private readonly Guid[] m_description;
		internal readonly List<int> Packets = new List<int>();

		internal Stroke(Ink ink, int id, Guid[] description, DrawingAttributes attributes)
		{
			Ink = ink;
			Id = id;
			m_description = (Guid[])description.Clone();
			DrawingAttributes = attributes;
		}

		public int Id { get; }
		public Ink Ink { get; internal set; }
		public ExtendedProperties ExtendedProperties { get; } = new ExtendedProperties();
		public DrawingAttributes DrawingAttributes { get; set; }
		public Guid[] PacketDescription => (Guid[])m_description.Clone();
		public int PacketSize => m_description.Length;
		internal int PacketCount => Packets.Count / PacketSize;

		public int[] GetPacketValuesByProperty(Guid id)
		{
			int index = Array.IndexOf(m_description, id);
			if (index < 0)
				throw new ArgumentException("The stroke has no packet property " + id);
			int[] values = new int[PacketCount];
			for (int i = 0; i < values.Length; i++)
				values[i] = Packets[i * PacketSize + index];
			return values;
		}

		/// <summary>The packets' points in ink space.</summary>
		internal Point[] GetPoints()
		{
			int x = Array.IndexOf(m_description, PacketProperty.X), y = Array.IndexOf(m_description, PacketProperty.Y);
			Point[] points = new Point[PacketCount];
			for (int i = 0; i < points.Length; i++)
				points[i] = new Point(Packets[i * PacketSize + x], Packets[i * PacketSize + y]);
			return points;
		}

		/// <summary>The box round the stroke's points, in ink space.</summary>
		public Rectangle GetBoundingBox()
		{
			Point[] points = GetPoints();
			if (points.Length == 0)
				return Rectangle.Empty;
			int left = int.MaxValue, top = int.MaxValue, right = int.MinValue, bottom = int.MinValue;
			foreach (Point p in points)
			{
				left = Math.Min(left, p.X); top = Math.Min(top, p.Y);
				right = Math.Max(right, p.X); bottom = Math.Max(bottom, p.Y);
			}
			return Rectangle.FromLTRB(left, top, right, bottom);
		}

		/// <summary>A copy for another ink, with the points mapped through map.</summary>
		internal Stroke CopyTo(Ink ink, int id, Func<Point, Point> map)
		{
			Stroke copy = new Stroke(ink, id, m_description, DrawingAttributes.Copy());
			copy.Packets.AddRange(Packets);
			int x = Array.IndexOf(m_description, PacketProperty.X), y = Array.IndexOf(m_description, PacketProperty.Y);
			for (int i = 0; i < PacketCount; i++)
			{
				Point p = map(new Point(Packets[i * PacketSize + x], Packets[i * PacketSize + y]));
				copy.Packets[i * PacketSize + x] = p.X;
				copy.Packets[i * PacketSize + y] = p.Y;
			}
			foreach (ExtendedProperty property in ExtendedProperties)
				copy.ExtendedProperties.Add(property.Id, property.Data);
			return copy;
		}
	}

	public class Strokes : ICollection
	{
		private readonly List<Stroke> m_list;

		internal Strokes(Ink ink, IEnumerable<Stroke> strokes)
		{
			Ink = ink;
			m_list = new List<Stroke>(strokes);
		}

		public Ink Ink { get; }
		public int Count => m_list.Count;
		public Stroke this[int index] => m_list[index];
		internal List<Stroke> List => m_list;

		public void Add(Stroke stroke) { if (!m_list.Contains(stroke)) m_list.Add(stroke); }

		public void Remove(Stroke stroke) { m_list.Remove(stroke); }

		public bool Contains(Stroke stroke) { return m_list.Contains(stroke); }

		public Rectangle GetBoundingBox()
		{
			Rectangle box = Rectangle.Empty;
			foreach (Stroke stroke in m_list)
				box = box.IsEmpty ? stroke.GetBoundingBox() : Rectangle.Union(box, stroke.GetBoundingBox());
			return box;
		}

		/// <summary>Gives every stroke a copy of the attributes.</summary>
		public void ModifyDrawingAttributes(DrawingAttributes attributes)
		{
			foreach (Stroke stroke in m_list)
				stroke.DrawingAttributes = attributes.Copy();
		}

		public IEnumerator GetEnumerator() { return m_list.GetEnumerator(); }

		public void CopyTo(Array array, int index) { ((ICollection)m_list).CopyTo(array, index); }

		public bool IsSynchronized => false;
		public object SyncRoot => this;
	}
}
