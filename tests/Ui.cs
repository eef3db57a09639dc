using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Test helpers: the mouse as the pen, the programs' private members, and a timer that answers
/// the modal windows (message boxes, name dialog, status dialog) that a job opens.
/// </summary>
static class Ui
{
	const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

	public static T Get<T>(object o, string name) => (T)Field(o.GetType(), name).GetValue(o);

	static FieldInfo Field(Type t, string name) => t.GetField(name, All) ?? Field(t.BaseType, name);

	static MethodInfo Method(Type t, string name) => t.GetMethod(name, All) ?? Method(t.BaseType, name);

	/// <summary>Calls a private method; a Type as target calls a static one.</summary>
	public static object Call(object o, string name, params object[] args) =>
		Method(o as Type ?? o.GetType(), name).Invoke(o is Type ? null : o, args);

	/// <summary>Calls an event handler as its control would, e.g. "doneButton_Click".</summary>
	public static void Click(object o, string handler) => Call(o, handler, null, EventArgs.Empty);

	/// <summary>Button down at the first point, moves through the rest, up at the last.</summary>
	public static void Draw(Control picture, MouseButtons button, params Point[] points)
	{
		Mouse(picture, "OnMouseDown", button, points[0]);
		foreach (Point p in points.Skip(1))
			Mouse(picture, "OnMouseMove", button, p);
		Mouse(picture, "OnMouseUp", button, points.Last());
	}

	static void Mouse(Control c, string name, MouseButtons b, Point p) =>
		Method(typeof(Control), name).Invoke(c, new object[] { new MouseEventArgs(b, 1, p.X, p.Y, 0) });

	/// <summary>A pen stroke of three packets, starting at (x, y).</summary>
	public static void Line(Control picture, int x = 10, int y = 10) =>
		Draw(picture, MouseButtons.Left, new Point(x, y), new Point(x + 20, y + 10), new Point(x + 40, y + 30));

	public static string TempDir()
	{
		string dir = Path.Combine(Path.GetTempPath(), "galroren-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	public static string Sample(string name) =>
		Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../sample", name));

	/// <summary>Answers name dialogs with the names in turn, then with Cancel.</summary>
	public static Func<Form, bool> Names(params string[] names)
	{
		Queue<string> queue = new Queue<string>(names);
		return f =>
		{
			if (f.Name != "GetNameDialog")
				return false;
			if (queue.Count == 0)
				return false;
			Get<TextBox>(f, "nameBox").Text = queue.Dequeue();
			f.DialogResult = DialogResult.OK;
			return true;
		};
	}

	/// <summary>
	/// Runs the action while a timer answers each modal window it opens: answer may handle the
	/// window, else it is cancelled. Gives "caption: text" of every window answered.
	/// </summary>
	public static List<string> Answering(Action action, Func<Form, bool> answer = null)
	{
		List<string> seen = new List<string>();
		HashSet<Form> answered = new HashSet<Form>();
		Timer timer = new Timer { Interval = 30 };
		timer.Tick += (s, e) =>
		{
			answered.RemoveWhere(f => !f.Visible);
			foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
			{
				if (!f.Modal || !f.Visible || !answered.Add(f))
					continue;
				seen.Add(f.Text + ": " + f.GetType().GetField("msgbox_text", All)?.GetValue(f));
				if (answer == null || !answer(f))
					f.DialogResult = DialogResult.Cancel;
			}
		};
		timer.Start();
		try { action(); }
		finally { timer.Dispose(); }
		return seen;
	}

	/// <summary>What the console printed while the action ran.</summary>
	public static string Console(Action action)
	{
		TextWriter oldOut = System.Console.Out, oldError = System.Console.Error;
		StringWriter text = new StringWriter();
		System.Console.SetOut(text);
		System.Console.SetError(text);
		try { action(); }
		finally { System.Console.SetOut(oldOut); System.Console.SetError(oldError); }
		return text.ToString();
	}

	/// <summary>Paints through a Paint handler into a bitmap and counts the pixels that match.</summary>
	public static int Pixels(object o, string paintHandler, Size size, Func<Color, bool> match)
	{
		using (Bitmap bitmap = new Bitmap(size.Width, size.Height))
		{
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				g.Clear(Color.White);
				Call(o, paintHandler, null, new PaintEventArgs(g, new Rectangle(Point.Empty, size)));
			}
			int count = 0;
			for (int x = 0; x < size.Width; x++)
				for (int y = 0; y < size.Height; y++)
					if (match(bitmap.GetPixel(x, y)))
						count++;
			return count;
		}
	}
}
