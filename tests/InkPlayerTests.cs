/*
 * Tests the ink player form: strokes saved from the program's TimedInkPicture are loaded or
 * pasted, ordered, and played one at a time through toolbar buttons, the slider and keys, while
 * its Paint handler is checked by counting coloured pixels. The helpers build saved ink, read the
 * player's private stroke list and call its private handlers.
 */
extern alias Player;
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Ink;
using Player::GALROREN.Ink;
using Xunit;

public class InkPlayerTests
{
	/// <summary>The ink of strokes drawn on the program's TimedInkPicture, as saved.</summary>
	static byte[] Drawn(int strokes, Action<Microsoft.Ink.Ink> change = null)
	{
		// Each stroke is a three-packet mouse line, placed 60 pixels right of the one before, so
		// stroke i starts at x = 10 + 60i.
		using (TimedInkPicture picture = new TimedInkPicture())
		{
			for (int i = 0; i < strokes; i++)
				Ui.Line(picture, 10 + 60 * i, 10);
			// The change runs before saving, so properties it adds or removes are part of the
			// saved bytes.
			change?.Invoke(picture.Ink);
			MemoryStream saved = new MemoryStream();
			picture.WriteInk(saved, PersistenceFormat.Gif);
			return saved.ToArray();
		}
	}

	/// <summary>
	/// The player's private list of strokes in the order it plays them.
	/// </summary>
	static ArrayList Strokes(InkPlayerForm player) => Ui.Get<ArrayList>(player, "myStrokes");

	/// <summary>
	/// Runs the toolbar click handler as if the named button had been clicked.
	/// </summary>
	static void Press(InkPlayerForm player, string button) =>
		Ui.Call(player, "toolBar_ButtonClick", null, new ToolBarButtonClickEventArgs(Ui.Get<ToolBarButton>(player, button)));

	static void Key(InkPlayerForm player, Keys key) => Ui.Call(player, "InkPlayerForm_KeyUp", null, new KeyEventArgs(key));

	/// <summary>
	/// Paints onto a white 300 by 100 bitmap and counts the pixels the colour test accepts.
	/// </summary>
	static int Painted(InkPlayerForm player, Func<Color, bool> match) => Ui.Pixels(player, "DrawPanel_Paint", new Size(300, 100), match);

	[Fact]
	public void J10_LoadedStrokesPlayStepByStepWithSliderKeysAndFlag()
	{
		using (InkPlayerForm player = new InkPlayerForm())
		{
			Ui.Call(player, "LoadInk", new MemoryStream(Drawn(3)));
			Assert.Equal(3, Strokes(player).Count);
			// The slider's maximum equals the stroke count, so its positions run from 0 to 3.
			Assert.Equal(3, Ui.Get<TrackBar>(player, "trackBar").Maximum);
			// Before any step no strong red is painted, but greyish pixels are.
			Assert.Equal(0, Painted(player, c => c.R > 200 && c.G < 80 && c.B < 80));
			Assert.NotEqual(0, Painted(player, c => c.R == c.G && c.R > 150 && c.R < 250));

			Press(player, "toolBarStepForward");
			Press(player, "toolBarStepForward");
			Assert.Equal(2, player.StrokeIndex);
			Press(player, "toolBarStepBackward");
			Assert.Equal(1, player.StrokeIndex);
			// Once a stroke is current, strong red pixels appear.
			Assert.NotEqual(0, Painted(player, c => c.R > 200 && c.G < 80 && c.B < 80));
			// The pink range shows nothing until the current stroke is flagged.
			Assert.Equal(0, Painted(player, c => c.R > 230 && c.G > 80 && c.G < 130 && c.B > 150 && c.B < 210));
			Press(player, "toolBarFlagCurrent");
			Assert.NotEqual(0, Painted(player, c => c.R > 230 && c.G > 80 && c.G < 130 && c.B > 150 && c.B < 210));
			Press(player, "toolBarRestart");
			Assert.Equal(0, player.StrokeIndex);
			Assert.False(Ui.Get<ToolBarButton>(player, "toolBarStepBackward").Enabled);

			// Setting Value does not run the handler by itself, so the scroll handler is called
			// after it.
			Ui.Get<TrackBar>(player, "trackBar").Value = 2;
			Ui.Click(player, "trackBar_Scroll");
			Assert.Equal(2, player.StrokeIndex);
			// PageDown jumps to the last index, 3, and disables step forward.
			Key(player, Keys.PageDown);
			Assert.Equal(3, player.StrokeIndex);
			Assert.False(Ui.Get<ToolBarButton>(player, "toolBarStepForward").Enabled);
			Key(player, Keys.Left);
			Assert.Equal(2, player.StrokeIndex);
			Key(player, Keys.PageUp);
			Assert.Equal(0, player.StrokeIndex);
			// The slider follows key moves: Right from 0 sets it to 1.
			Key(player, Keys.Right);
			Assert.Equal(1, Ui.Get<TrackBar>(player, "trackBar").Value);
		}
	}

	[Fact]
	public void J11_PasteShowsTheClipboardInkAndClearEmptiesThePlayer()
	{
		using (InkPlayerForm player = new InkPlayerForm())
		{
			MenuItem paste = Ui.Get<MenuItem>(player, "menuItemPaste");
			Clipboard.Clear();
			Ui.Click(player, "menuItemFile_Popup");
			Assert.False(paste.Enabled);
			byte[] copied = Drawn(2);
			Clipboard.SetData("Ink Serialized Format", copied);
			Ui.Click(player, "menuItemFile_Popup");
			Assert.True(paste.Enabled);
			Ui.Click(player, "menuItemPaste_Click");
			Assert.Equal(2, Strokes(player).Count);
			Microsoft.Ink.Ink original = new Microsoft.Ink.Ink();
			original.Load(copied);
			Assert.Equal(original.Strokes[1].GetBoundingBox(), ((Stroke)Strokes(player)[1]).GetBoundingBox());
			player.StrokeIndex = 2;
			Ui.Click(player, "menuItemClear_Click");
			Assert.Equal(0, Strokes(player).Count);
			Assert.Equal(0, player.StrokeIndex);
		}
	}

	[Fact]
	public void PlayerOrdersByStartTimeElseByIdAndKeepsTheIndexInRange()
	{
		using (InkPlayerForm player = new InkPlayerForm())
		{
			Ui.Call(player, "LoadInk", new MemoryStream(Drawn(3, ink =>
			{
				for (int i = 0; i < 3; i++)
					ink.Strokes[i].ExtendedProperties.Add(TimedInkPicture.startTimeGuid, new[] { 300L, 100L, 200L }[i]);
			})));
			// Start times 300, 100 and 200 are given to strokes 0, 1 and 2; the player plays them
			// by ascending start time.
			Assert.Equal(new[] { 100L, 200L, 300L }, Strokes(player).Cast<Stroke>().Select(s => (long)s.ExtendedProperties[TimedInkPicture.startTimeGuid].Data));

			Ui.Call(player, "LoadInk", new MemoryStream(Drawn(3, ink =>
			{
				foreach (Stroke s in ink.Strokes)
					s.ExtendedProperties.Remove(TimedInkPicture.startTimeGuid);
			})));
			// Without start times the drawing order holds; ink units of 0.01 mm are turned back to
			// 96 DPI pixels, so x = 70 pixels reads back as about 1852 units.
			Assert.Equal(new[] { 10, 70, 130 }, Strokes(player).Cast<Stroke>().Select(s => (int)Math.Round(s.GetBoundingBox().X * 96 / 2540.0)));

			// The index is clamped to the range 0 to the stroke count, whether it is set, moved by
			// Forward or jumped to with GoTo.
			player.StrokeIndex = -5;
			Assert.Equal(0, player.StrokeIndex);
			Assert.Equal(3, player.Forward(10));
			Assert.Equal(3, player.GoTo(4));
		}
	}
}
