/*
 * Drives the floorplan study window. A form is built over an instruction set and an output folder,
 * a participant name is given, lines are drawn on its ink canvas and its button handlers are
 * invoked. The tests then check the saved .ink.gif files, thumbnails, prompt text and counters.
 * The instruction-file parser is also tested alone on small texts. Dispose removes the form and
 * the temporary folder.
 */
extern alias Floorplan;
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Floorplan::GALROREN.Ink;
using Floorplan::GALROREN.Ink.FloorplanStudy;
using Microsoft.Ink;
using Xunit;

public class FloorplanStudyTests : IDisposable
{
	readonly string m_dir = Ui.TempDir();
	FloorplanForm m_form;

	public void Dispose()
	{
		m_form?.Dispose();
		Directory.Delete(m_dir, true);
	}

	static UserEntryInstructionSet SampleSet() =>
		new UserEntryInstructionSet(new StringReader(File.ReadAllText(Ui.Sample("instructions.txt"))));

	/// <summary>The study window over the set (the sample set if none), opened by the participant of that name.</summary>
	FloorplanForm Open(string name = "Ann Lee", UserEntryInstructionSet set = null)
	{
		// The base folder ends in a separator, and m_outputPath, the participant folder under it,
		// ends in one too (see J2).
		m_form = new FloorplanForm(set ?? SampleSet(), m_dir + Path.DirectorySeparatorChar);
		Ui.Answering(m_form.Show, Ui.Names(name));
		return m_form;
	}

	TimedInkPicture Canvas => Ui.Get<TimedInkPicture>(Ui.Get<SketchAndPromptControl>(m_form, "sketchAndPromptControl"), "timedInkPicture");
	StrokePreviewStrip Strip => Ui.Get<StrokePreviewStrip>(m_form, "strokePreviewStrip");
	string Prompt => Ui.Get<SketchAndPromptControl>(m_form, "sketchAndPromptControl").InstructionText;
	/// <summary>
	/// Spaces in the participant's name become underscores, in both the folder and the file name.
	/// The last part is prompt id then sketch number, so Saved("1-2") is prompt 1's second sketch.
	/// </summary>
	string Saved(string name) => Path.Combine(m_dir, "Ann_Lee", "Ann_Lee-S1-" + name + ".ink.gif");

	static void Main(params string[] args) => Ui.Call(typeof(FloorplanForm), "Main", new object[] { args });

	[Fact]
	public void J1_StartLoadsTheSetOrReportsEachError()
	{
		string prompt = null;
		var seen = Ui.Answering(() => Main(Ui.Sample("instructions.txt"), m_dir), f =>
		{
			prompt = Ui.Get<SketchAndPromptControl>(Application.OpenForms.OfType<FloorplanForm>().Single(), "sketchAndPromptControl").InstructionText;
			return false;
		});
		Assert.Equal("Draw the floorplan of your home.", prompt);
		// Only the name prompt is seen, and no study form stays open afterwards.
		Assert.Equal(new[] { "Enter your name...: " }, seen);
		Assert.Empty(Application.OpenForms.OfType<FloorplanForm>());

		// A blank id line (one space) and two instructions with id 1 must each fail with a single
		// message. So must a missing argument list, folder or instructions file.
		string blankId = Path.Combine(m_dir, "blank.txt"), duplicate = Path.Combine(m_dir, "dup.txt");
		File.WriteAllText(blankId, "Set\n \n1 a\n");
		File.WriteAllText(duplicate, "Set\nS\n1 a\n1 b\n");
		Assert.StartsWith("Invocation Error: You must pass", Ui.Answering(() => Main()).Single());
		Assert.Contains("one is currently blank", Ui.Answering(() => Main(blankId, m_dir)).Single());
		Assert.Contains("same id: 1", Ui.Answering(() => Main(duplicate, m_dir)).Single());
		Assert.Contains("directory does not exist", Ui.Answering(() => Main(Ui.Sample("instructions.txt"), m_dir + "/none")).Single());
		Assert.StartsWith("Error loading instructions: ", Ui.Answering(() => Main(Path.Combine(m_dir, "none.txt"), m_dir)).Single());
	}

	[Fact]
	public void J2_ParticipantNameMakesAFolderAndAUsedNameIsAskedAgain()
	{
		// Ann_Lee already exists, so that name is refused and the next answer, Bob Ray, gets the
		// folder.
		Directory.CreateDirectory(Path.Combine(m_dir, "Ann_Lee"));
		m_form = new FloorplanForm(SampleSet(), m_dir + Path.DirectorySeparatorChar);
		var seen = Ui.Answering(m_form.Show, Ui.Names("Ann Lee", "Bob Ray"));
		Assert.Contains("Directory exists: That username has already been used.  Please try a different one", seen);
		Assert.True(Directory.Exists(Path.Combine(m_dir, "Bob_Ray")));
		Assert.Equal(Path.Combine(m_dir, "Bob_Ray") + Path.DirectorySeparatorChar, Ui.Get<string>(m_form, "m_outputPath"));
	}

	[Fact]
	public void J3_DrawAnotherSavesNumberedSketchWithThumbnailOrRefusesEmptyCanvas()
	{
		Open();
		Ui.Line(Canvas);
		// Next saves sketch 1-1, adds a thumbnail, clears the canvas and moves the sketch counter
		// to 2. On an empty canvas it only warns.
		Ui.Click(m_form, "nextButton_Click");
		Assert.True(File.Exists(Saved("1-1")));
		Assert.Equal(1, Ui.Get<ImageList>(Strip, "imageList").Images.Count);
		Assert.True(Canvas.IsInkEmpty());
		Assert.Equal(2, Ui.Get<int>(m_form, "m_subTaskCounter"));

		var seen = Ui.Answering(() => Ui.Click(m_form, "nextButton_Click"));
		Assert.StartsWith("Nothing to save...", seen.Single());
		Assert.Equal(2, Ui.Get<int>(m_form, "m_subTaskCounter"));
		Assert.Equal(1, Ui.Get<ImageList>(Strip, "imageList").Images.Count);
	}

	[Fact]
	public void J4_DoneSavesAndMovesToTheNextPromptThenThanks()
	{
		Open();
		Ui.Line(Canvas);
		Ui.Click(m_form, "nextButton_Click");
		Ui.Line(Canvas);
		// Done saves sketch 1-2 and shows prompt 2, whose sketches count from 1 again. Done on the
		// third and last prompt thanks the participant and disposes the form.
		Ui.Click(m_form, "doneButton_Click");
		Assert.True(File.Exists(Saved("1-2")));
		Assert.StartsWith("Draw the floorplan of your office,", Prompt);
		Ui.Line(Canvas);
		Ui.Click(m_form, "doneButton_Click");
		Assert.True(File.Exists(Saved("2-1")));
		Ui.Line(Canvas);
		var seen = Ui.Answering(() => Ui.Click(m_form, "doneButton_Click"));
		Assert.True(File.Exists(Saved("3-1")));
		Assert.Equal(new[] { "Thank you: Thank you for your time." }, seen);
		Assert.True(m_form.IsDisposed);
	}

	[Fact]
	public void J4_EverySketchOfEveryPromptKeepsItsOwnFile()
	{
		// With ids 1 and 11, prompt 1's eleventh sketch is 1-11 and prompt 11's first is 11-1.
		// Twelve files show that none overwrote another.
		Open(set: new UserEntryInstructionSet(new StringReader("Set\nS1\n1 a\n11 b\n")));
		for (int sketch = 1; sketch <= 11; sketch++)
		{
			Ui.Line(Canvas);
			Ui.Click(m_form, sketch < 11 ? "nextButton_Click" : "doneButton_Click");
		}
		Ui.Line(Canvas);
		Ui.Answering(() => Ui.Click(m_form, "doneButton_Click"));
		Assert.Equal(12, Directory.GetFiles(Path.Combine(m_dir, "Ann_Lee")).Length);
	}

	[Fact]
	public void J5_ThumbnailOpensTheViewerAndCloseHidesIt()
	{
		Open();
		Ui.Line(Canvas);
		Ui.Click(m_form, "nextButton_Click");
		Ui.Get<ListView>(Strip, "imageListView").Items[0].Selected = true;
		Ui.Click(Strip, "imageListView_ItemActivate");
		ImageViewForm viewer = Ui.Get<ImageViewForm>(Strip, "m_imageViewer");
		Assert.True(viewer.Visible);
		// The viewer shows the very image object the strip stored.
		Assert.Same(Ui.Get<ArrayList>(Strip, "m_images")[0], viewer.Image);
		Ui.Click(viewer, "closeButton_Click");
		Assert.False(viewer.Visible);
	}

	[Fact]
	public void J6_EraserRemovesTouchedStrokesWhichAreSavedInvisible()
	{
		Open();
		Ui.Line(Canvas);
		Ui.Line(Canvas, 100, 100);
		// A right-button drag across the canvas erases the strokes it touches, leaving one.
		Ui.Draw(Canvas, MouseButtons.Right, new Point(5, 30), new Point(30, 20), new Point(40, 5));
		Assert.Equal(1, Canvas.Ink.Strokes.Count);
		Ui.Click(m_form, "nextButton_Click");

		Microsoft.Ink.Ink saved = new Microsoft.Ink.Ink();
		saved.Load(File.ReadAllBytes(Saved("1-1")));
		// The file keeps all three strokes, typed Ink, DeletedInk and Deletion. The last two are
		// saved fully transparent, at 255.
		Assert.Equal(new[] { "Ink", "DeletedInk", "Deletion" },
			saved.Strokes.Cast<Stroke>().Select(s => ((StrokeTypes)s.ExtendedProperties[TimedInkPicture.strokeTypeGuid].Data).ToString()));
		Assert.Equal(new byte[] { 0, 255, 255 }, saved.Strokes.Cast<Stroke>().Select(s => s.DrawingAttributes.Transparency));
	}

	[Fact]
	public void InstructionFileRules_QuotedTextJoinsLinesAndHeaderAndIdsAreChecked()
	{
		UserEntryInstructionSet set = SampleSet();
		Assert.Equal("Sample Floorplan Set", set.SetName);
		Assert.Equal(new[] { "1", "2", "3" }, set.Instructions.Cast<UserEntryInstruction>().Select(i => i.Id));
		// A quoted text may span lines: the break and the next line's leading spaces become one
		// space.
		Assert.Equal("Draw the kitchen", ((UserEntryInstruction)new UserEntryInstructionSet(
			new StringReader("Set\r\nS1\r\nK \"Draw the\r\n  kitchen\"\r\n")).Instructions[0]).InstructionText);
		// A blank first line (no set name) and a repeated id A1 are rejected. A1 and a1 differ
		// only in case and count as two ids.
		Assert.Throws<ApplicationException>(() => new UserEntryInstructionSet(new StringReader("\nS1\n1 a")));
		Assert.Throws<ApplicationException>(() => new UserEntryInstructionSet(new StringReader("Set\nS1\nA1 a\nA1 b")));
		Assert.Equal(2, new UserEntryInstructionSet(new StringReader("Set\nS1\nA1 a\na1 b")).Instructions.Count);
	}
}
