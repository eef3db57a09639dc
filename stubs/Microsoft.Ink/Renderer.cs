// Stand-in for the Tablet PC library Microsoft.Ink (not to be had here): draws strokes with GDI+,
// turning ink space (HIMETRIC, 0.01 mm) into pixels through the Graphics' dpi.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Microsoft.Ink
{
	public class Renderer
	{
		public void Draw(Graphics g, Stroke stroke) { Draw(g, stroke, stroke.DrawingAttributes); }

		/// <summary>Lines through the stroke's points in the pen's width, colour and transparency.</summary>
		public void Draw(Graphics g, Stroke stroke, DrawingAttributes attributes)
		{
			Point[] points = stroke.GetPoints();
			if (points.Length == 0)
				return;
			PointF[] pixels = Array.ConvertAll(points, p => new PointF(p.X * g.DpiX / 2540f, p.Y * g.DpiY / 2540f));
			float width = Math.Max(1f, attributes.Width * g.DpiX / 2540f);
			Color color = Color.FromArgb(255 - attributes.Transparency, attributes.Color);
			g.SmoothingMode = attributes.AntiAliased ? SmoothingMode.AntiAlias : SmoothingMode.None;
			if (pixels.Length == 1)
			{
				using (Brush brush = new SolidBrush(color))
					g.FillEllipse(brush, pixels[0].X - width / 2, pixels[0].Y - width / 2, width, width);
				return;
			}
			using (Pen pen = new Pen(color, width))
			{
				pen.StartCap = pen.EndCap = LineCap.Round;
				pen.LineJoin = LineJoin.Round;
				g.DrawLines(pen, pixels);
			}
		}

		/// <summary>The stroke's box in ink space, pen width included.</summary>
		public Rectangle Measure(Stroke stroke)
		{
			Rectangle box = stroke.GetBoundingBox();
			int half = (int)Math.Ceiling(stroke.DrawingAttributes.Width / 2);
			box.Inflate(half, half);
			return box;
		}

		public void InkSpaceToPixel(Graphics g, ref Point point)
		{
			point = new Point((int)Math.Round(point.X * g.DpiX / 2540), (int)Math.Round(point.Y * g.DpiY / 2540));
		}
	}
}
