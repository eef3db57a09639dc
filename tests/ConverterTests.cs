/*
 * Tests two converter programs, each loaded under its own extern alias. Each test draws ink,
 * writes it as a GIF, and runs the converter's Main or constructor, found by name through
 * reflection. It then checks the messages and the files written: .drs text for InkConverter, and
 * ink with current extended-property keys for InkToInkConverter. Everything lives in a temporary
 * folder that Dispose deletes.
 */
extern alias Converter;
extern alias InkToInk;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Converter::GALROREN.Ink;
using Microsoft.Ink;
using Xunit;
using InkToInkPicture = InkToInk::GALROREN.Ink.TimedInkPicture;

public class ConverterTests : IDisposable
{
	readonly string m_dir = Ui.TempDir();

	public void Dispose() => Directory.Delete(m_dir, true);

	static readonly Type InkConverterType = typeof(StatusDialog).Assembly.GetType("GALROREN.Ink.InkConverter");

	/// <summary>Saves what was drawn on a fresh TimedInkPicture, as the ink programs do.</summary>
	static string Save(string path, Action<TimedInkPicture> draw)
	{
		using (TimedInkPicture picture = new TimedInkPicture { AllowErase = true })
		using (FileStream file = new FileStream(path, FileMode.Create))
		{
			draw(picture);
			picture.WriteInk(file, PersistenceFormat.Gif);
		}
		return path;
	}

	[Fact]
	public void J8_InkConverterWritesADrsPerFileAndGoesOnPastBadOnes()
	{
		// a, b and c hold the same ink, so each naming rule can be checked: a.ink.gif gives a.drs,
		// b.gif gives b.drs, and c, with no extension, gives c.drs. gone.gif does not exist and
		// must be reported without stopping the rest.
		string a = Save(Path.Combine(m_dir, "a.ink.gif"), p => Ui.Line(p));
		string b = Path.Combine(m_dir, "b.gif"), c = Path.Combine(m_dir, "c");
		File.Copy(a, b);
		File.Copy(a, c);
		string listed = null;
		string printed = Ui.Console(() => Ui.Answering(() => Ui.Call(InkConverterType, "Main", new object[] { new[] { a, Path.Combine(m_dir, "gone.gif"), b, c } }), f =>
		{
			listed = ((StatusDialog)f).convertedFilesBox.Text;
			((StatusDialog)f).doneButton.PerformClick();
			return true;
		}));
		Assert.Contains("Trouble with file: " + Path.Combine(m_dir, "gone.gif"), printed);
		// The dialog lists the outputs in reverse of the argument order, one per line.
		Assert.Equal(new[] { c + ".drs", b.Replace(".gif", ".drs"), a.Replace(".ink.gif", ".drs") }, listed.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries));
		string[] lines = File.ReadAllLines(a.Replace(".ink.gif", ".drs"));
		Assert.Equal(new[] { "version=v2.1", "timeConversion=1.0", "name=" + a.Replace(".ink.gif", ".drs") }, lines.Take(3));
		// Line four holds the first stroke as (x y time) groups. The time is in Unix milliseconds,
		// so it must fall within the minute before the check.
		string[] packets = lines[3].Trim('{', '}', ' ').Split(new[] { ")(" }, StringSplitOptions.None);
		Assert.Equal(3, packets.Length);
		Assert.StartsWith("(10 10 ", packets[0]);
		Assert.StartsWith("30 20 ", packets[1]);
		long start = long.Parse(packets[0].Split(' ')[2]);
		Assert.InRange(start, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - 60000, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
		// Apart from the name line, the same ink under another file name gives identical text.
		Assert.Equal(File.ReadAllText(a.Replace(".ink.gif", ".drs")).Replace("name=" + a.Replace(".ink.gif", ".drs"), ""),
			File.ReadAllText(c + ".drs").Replace("name=" + c + ".drs", ""));
	}

	[Fact]
	public void InkConverterCountsNonInkTimelessAndInterpolatedStrokes()
	{
		string input = Save(Path.Combine(m_dir, "mixed.ink.gif"), p =>
		{
			Ui.Line(p);
			Ui.Line(p, 200, 10);
			Ui.Draw(p, MouseButtons.Right, new Point(220, 20), new Point(221, 21));
			using (InkPicture untimed = new InkPicture { DesiredPacketDescription = new[] { PacketProperty.X, PacketProperty.Y } })
			{
				Ui.Line(untimed, 100, 100);
				Ui.Line(untimed, 300, 100);
				p.Ink.AddStrokesAtRectangle(untimed.Ink.Strokes, untimed.Ink.Strokes.GetBoundingBox());
			}
			p.Ink.Strokes[2].ExtendedProperties.Add(TimedInkPicture.startTimeGuid, DateTime.Now.ToFileTime());
			p.Ink.Strokes[2].ExtendedProperties.Add(TimedInkPicture.sampleRateGuid, 60.0f);
		});
		using (Graphics g = new Form().CreateGraphics())
		{
			// Constructing the converter is all it takes: the .drs file is read straight after.
			object converter = Activator.CreateInstance(InkConverterType, input, input + ".drs", g);
			Assert.Equal(2, Ui.Get<int>(converter, "m_numNonInkStrokes"));
			Assert.Equal(1, Ui.Get<int>(converter, "m_numTimelessStrokes"));
			Assert.Equal(2, Ui.Get<int>(converter, "m_numInterpolatedStrokes"));
		}
		string[] lines = File.ReadAllLines(input + ".drs");
		Assert.Equal(6, lines.Length);
		Assert.Equal("{ (100 100 0)(120 110 8)(140 130 16) }", lines[4]);
		long[] times = lines[5].Trim('{', '}', ' ', '(', ')').Split(new[] { ")(" }, StringSplitOptions.None).Select(p => long.Parse(p.Split(' ')[2])).ToArray();
		// Gaps of 0, 16 and 33 ms match the 60-per-second rate set above, about 16.7 ms apart, cut
		// to whole milliseconds.
		Assert.Equal(new long[] { 0, 16, 33 }, times.Select(t => t - times[0]));
	}

	[Fact]
	public void J9_InkToInkConverterMovesOldStartTimesToTheNewKey()
	{
		Directory.CreateDirectory(Path.Combine(m_dir, "old"));
		string input = Path.Combine(m_dir, "old", "study.ink.gif");
		using (InkToInkPicture picture = new InkToInkPicture())
		using (FileStream file = new FileStream(input, FileMode.Create))
		{
			Ui.Line(picture);
			Ui.Line(picture, 100, 100);
			// Stroke 0 is put in the old layout, its current time keys swapped for the old ones.
			// Stroke 1 keeps the current layout and is reported as not old.
			ExtendedProperties old = picture.Ink.Strokes[0].ExtendedProperties;
			old.Remove(InkToInkPicture.startTimeGuid);
			old.Remove(InkToInkPicture.sampleRateGuid);
			old.Add(InkToInkPicture.oldStartTimeGuid, 1234567L);
			old.Add(InkToInkPicture.oldTimeStampsGuid, new byte[] { 1, 2, 3 });
			picture.WriteInk(file, PersistenceFormat.Gif);
		}
		string cwd = Environment.CurrentDirectory;
		// The output goes to convertedInk under the current directory, which is process-wide, so
		// it is restored in finally.
		Environment.CurrentDirectory = m_dir;
		string printed, rerun;
		try
		{
			Action<string[]> main = args => Ui.Call(typeof(InkToInkPicture).Assembly.GetType("GALROREN.Ink.InkToInkConverter"), "Main", new object[] { args });
			printed = Ui.Console(() => main(new[] { input, "notes.txt", "old/missing.ink" }));
			// A second run finds the converted file already there and cannot create it.
			rerun = Ui.Console(() => main(new[] { input, "old/missing.ink" }));
		}
		finally { Environment.CurrentDirectory = cwd; }
		Assert.Contains("Stroke is not in the old format", printed);
		Assert.Contains("Unknown extension, must be .ink or .ink.gif", printed);
		Assert.Contains("Couldn't find the file", printed);
		Assert.Contains("Couldn't create the file: " + Path.Combine("convertedInk", "study.ink.gif"), rerun);
		Assert.Contains("Couldn't find the file", rerun);

		Microsoft.Ink.Ink converted = new Microsoft.Ink.Ink();
		converted.Load(File.ReadAllBytes(Path.Combine(m_dir, "convertedInk", "study.ink.gif")));
		ExtendedProperties first = converted.Strokes[0].ExtendedProperties;
		// The old start time moves to the current key unchanged, a sample rate of 120 is added,
		// and both old keys are gone.
		Assert.Equal(1234567L, first[InkToInkPicture.startTimeGuid].Data);
		Assert.Equal(120.0f, first[InkToInkPicture.sampleRateGuid].Data);
		Assert.False(first.DoesPropertyExist(InkToInkPicture.oldTimeStampsGuid));
		Assert.False(first.DoesPropertyExist(InkToInkPicture.oldStartTimeGuid));
		Assert.Equal(2, converted.Strokes.Count);
	}
}
