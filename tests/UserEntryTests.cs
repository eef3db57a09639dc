/*
 * Tests the user entry form: starting it through Main with error reports for bad arguments, naming
 * the participant folder, undoing strokes, and saving each drawing before the next instruction and
 * scenario image are shown. A timer answers the modal windows, and each test works in its own
 * temporary folder.
 */
extern alias UserEntry;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using UserEntry::GALROREN.Ink;
using UserEntry::GALROREN.Ink.FloorplanStudy;
using Xunit;

public class UserEntryTests : IDisposable
{
	/// <summary>
	/// xUnit makes a new instance for each test, so each test gets its own folder, removed in
	/// Dispose.
	/// </summary>
	readonly string m_dir = Ui.TempDir();
	UserEntryForm m_form;

	public void Dispose()
	{
		// The form is disposed before its output folder is deleted.
		m_form?.Dispose();
		Directory.Delete(m_dir, true);
	}

	/// <summary>A fresh copy of a sample file, since Main leaves its input files open.</summary>
	string Copy(string sample)
	{
		// The Guid prefix keeps every copy of the same sample distinct.
		string copy = Path.Combine(m_dir, Guid.NewGuid() + sample);
		File.Copy(Ui.Sample(sample), copy);
		return copy;
	}

	/// <summary>
	/// Main is reached by reflection, with the arguments passed as its one string array.
	/// </summary>
	static void Main(params string[] args) => Ui.Call(typeof(UserEntryForm), "Main", new object[] { args });

	UserEntryForm Open(params string[] names)
	{
		UserEntryInstructionSet set = new UserEntryInstructionSet(new StringReader(File.ReadAllText(Ui.Sample("instructions.txt"))),
			new StringReader(File.ReadAllText(Ui.Sample("images.txt"))));
		// The output folder is passed with a trailing separator.
		m_form = new UserEntryForm(set, m_dir + Path.DirectorySeparatorChar);
		// Show opens the name dialog, which is answered with the given names.
		Ui.Answering(m_form.Show, Ui.Names(names));
		return m_form;
	}

	static TimedInkPicture Canvas(UserEntryForm form) => Ui.Get<TimedInkPicture>(form, "timedInkPicture");
	static string Prompt(UserEntryForm form) => Ui.Get<RichTextBox>(form, "instructionTextBox").Text;
	/// <summary>
	/// Pixel (5, 5) of the background image gives the scenario's colour.
	/// </summary>
	static Color Scenario(UserEntryForm form) => ((Bitmap)Canvas(form).BackgroundImage).GetPixel(5, 5);

	[Fact]
	public void J13_StartShowsTheFirstInstructionOverTheFirstScenarioOrReportsEachError()
	{
		string prompt = null;
		Color scenario = Color.Empty;
		int imageNames = 0;
		// The callback reads the form's state while the first modal window is open, then returns
		// false so that window is cancelled.
		Ui.Answering(() => Main(Copy("instructions.txt"), m_dir, Copy("images.txt")), f =>
		{
			UserEntryForm form = Application.OpenForms.OfType<UserEntryForm>().Single();
			prompt = Prompt(form);
			scenario = Scenario(form);
			imageNames = Ui.Get<UserEntryInstructionSet>(form, "m_instructionSet").ImageNames.Count;
			return false;
		});
		Assert.Equal("Draw the floorplan of your home.", prompt);
		Assert.Equal(Color.White.ToArgb(), scenario.ToArgb());
		Assert.Equal(3, imageNames);

		string duplicate = Path.Combine(m_dir, "dup.txt");
		// Two entries share id 1, which Main reports as an error.
		File.WriteAllText(duplicate, "Set\nS\n1 a\n1 b\n");
		Assert.StartsWith("Invocation Error: You must pass", Ui.Answering(() => Main()).Single());
		Assert.Contains("same id: 1", Ui.Answering(() => Main(duplicate, m_dir)).Single());
		Assert.Contains("directory does not exist", Ui.Answering(() => Main(Copy("instructions.txt"), m_dir + "/none")).Single());
		Assert.StartsWith("Error loading instructions: ", Ui.Answering(() => Main(Path.Combine(m_dir, "none.txt"), m_dir)).Single());
	}

	[Fact]
	public void J14_ParticipantNameMakesAFolderAndAUsedNameIsAskedAgain()
	{
		// A folder that already exists makes the first name be asked again; spaces in a name
		// become underscores.
		Directory.CreateDirectory(Path.Combine(m_dir, "Ann_Lee"));
		UserEntryInstructionSet set = new UserEntryInstructionSet(new StringReader(File.ReadAllText(Ui.Sample("instructions.txt"))));
		m_form = new UserEntryForm(set, m_dir + Path.DirectorySeparatorChar);
		var seen = Ui.Answering(m_form.Show, Ui.Names("Ann Lee", "Bob Ray"));
		Assert.Contains("Directory exists: That username has already been used.  Please try a different one", seen);
		Assert.Equal(Path.Combine(m_dir, "Bob_Ray") + Path.DirectorySeparatorChar, Ui.Get<string>(m_form, "m_outputPath"));
		Assert.True(Directory.Exists(Path.Combine(m_dir, "Bob_Ray")));
	}

	[Fact]
	public void J15_UndoRemovesTheNewestStrokeAndDoneSavesShowsNextInstructionAndImage()
	{
		UserEntryForm form = Open("Ann Lee");
		Ui.Line(Canvas(form));
		Ui.Line(Canvas(form), 100, 60);
		Rectangle first = Canvas(form).Ink.Strokes[0].GetBoundingBox();
		Ui.Click(form, "undo_button_Click");
		// Undo removes the newest stroke, leaving the bounds of the first.
		Assert.Equal(first, Canvas(form).Ink.Strokes.GetBoundingBox());
		Ui.Click(form, "doneButton_Click");
		// The first save goes to a numbered file in the participant's folder.
		string saved = Path.Combine(m_dir, "Ann_Lee", "Ann_Lee-S1-1.ink.gif");
		Microsoft.Ink.Ink ink = new Microsoft.Ink.Ink();
		ink.Load(File.ReadAllBytes(saved));
		Assert.Equal(1, ink.Strokes.Count);
		Assert.True(Canvas(form).IsInkEmpty());
		Assert.StartsWith("Draw the floorplan of your office,", Prompt(form));
		Assert.Equal(Color.FromArgb(230, 240, 255).ToArgb(), Scenario(form).ToArgb());

		Assert.StartsWith("Nothing to save...", Ui.Answering(() => Ui.Click(form, "doneButton_Click")).Single());
		Ui.Line(Canvas(form));
		string folder = Path.Combine(m_dir, "Ann_Lee");
		// With the folder moved away the save fails, and the ink and the prompt are kept.
		Directory.Move(folder, folder + "-away");
		Assert.StartsWith("Trouble saving file", Ui.Answering(() => Ui.Click(form, "doneButton_Click")).Single());
		Assert.False(Canvas(form).IsInkEmpty());
		Assert.StartsWith("Draw the floorplan of your office,", Prompt(form));
		Directory.Move(folder + "-away", folder);
		Ui.Click(form, "doneButton_Click");
		Assert.True(File.Exists(Path.Combine(m_dir, "Ann_Lee", "Ann_Lee-S1-2.ink.gif")));
		Ui.Line(Canvas(form));
		// The last Done thanks the participant and disposes the form.
		Assert.Equal(new[] { "Thank you: Thank you for your time." }, Ui.Answering(() => Ui.Click(form, "doneButton_Click")));
		Assert.True(form.IsDisposed);
	}
}
