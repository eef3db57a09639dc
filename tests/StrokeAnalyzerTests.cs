/*
 * Tests the stroke analyzer: a stroke drawn on the app's picture is passed to the analyzer, which
 * lists the chosen packet property's values as text and graphs them in blue.
 */
extern alias Analyzer;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Analyzer::GALROREN.Ink;
using Microsoft.Ink;
using Xunit;

public class StrokeAnalyzerTests
{
	[Fact]
	public void J12_DrawnStrokeIsListedAndGraphedForTheChosenProperty()
	{
		using (StrokeAnalyzerApp app = new StrokeAnalyzerApp())
		{
			app.Show();
			StrokeAnalyzerForm analyzer = Ui.Get<StrokeAnalyzerForm>(app, "m_strokeAnalyzer");
			Panel graph = Ui.Get<Panel>(analyzer, "graphPanel");
			// With no stroke, the graph paints no blue.
			Assert.Equal(0, Ui.Pixels(analyzer, "StrokeAnalyzer_Paint", graph.ClientSize, c => c.B > 200 && c.R < 80));

			TimedInkPicture picture = Ui.Get<TimedInkPicture>(app, "timedInkPicture");
			Ui.Line(picture);
			Stroke stroke = picture.Ink.Strokes[0];
			// Drawing on the picture hands the new stroke itself to the analyzer.
			Assert.Same(stroke, analyzer.Stroke);
			ComboBox properties = Ui.Get<ComboBox>(analyzer, "parameterComboBox");
			Assert.Equal(new[] { "X values", "Y values", "Packet Status", "Timer Tick" }, properties.Items.Cast<object>().Select(properties.GetItemText));
			RichTextBox text = Ui.Get<RichTextBox>(analyzer, "strokeTextBox");
			// The text is a header line followed by one value per line.
			Assert.Equal("Stroke Data:\n" + string.Join("\n", stroke.GetPacketValuesByProperty(PacketProperty.X)), text.Text);

			// Setting SelectedIndex alone does not run the commit handler, so it is called after
			// it.
			properties.SelectedIndex = 1;
			Ui.Click(analyzer, "parameterComboBox_SelectionChangeCommitted");
			Assert.Equal(PacketProperty.Y, analyzer.StrokeProperty);
			Assert.Equal("Stroke Data:\n" + string.Join("\n", stroke.GetPacketValuesByProperty(PacketProperty.Y)), text.Text);
			using (Bitmap drawn = new Bitmap(graph.ClientSize.Width, graph.ClientSize.Height))
			{
				using (Graphics g = Graphics.FromImage(drawn))
					Ui.Call(analyzer, "StrokeAnalyzer_Paint", null, new PaintEventArgs(g, new Rectangle(Point.Empty, drawn.Size)));
				Color blue = Color.Blue;
				// The Y values of the test line rise over its three packets, so the blue graph
				// reaches the bottom-left and top-right corners of the panel.
				Assert.Equal(blue.ToArgb(), drawn.GetPixel(0, drawn.Height - 1).ToArgb());
				Assert.Equal(blue.ToArgb(), drawn.GetPixel(drawn.Width - 1, 0).ToArgb());
			}
		}
	}
}
