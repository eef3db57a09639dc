/*
 * Tests that TimedInkPicture stamps each stroke with a start time, a sample rate and a stroke
 * type, and that it keeps erased strokes. Saving, loading, resetting and pasting are checked
 * against these.
 */
extern alias Floorplan;
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Floorplan::GALROREN.Ink;
using Microsoft.Ink;
using Xunit;

public class TimedInkPictureTests
{
	[Fact]
	public void J7_StrokesAreTimedAndInkIsWrittenLoadedResetAndPasted()
	{
		using (TimedInkPicture picture = new TimedInkPicture { AllowErase = true })
		{
			// With no ink, WriteInk writes nothing and returns false.
			Assert.False(picture.WriteInk(new MemoryStream(), PersistenceFormat.Gif));
			long before = DateTime.Now.ToFileTime();
			Ui.Line(picture);
			Stroke stroke = picture.Ink.Strokes[0];
			// The start time is a file time taken while the stroke was drawn.
			Assert.InRange((long)stroke.ExtendedProperties[TimedInkPicture.startTimeGuid].Data, before, DateTime.Now.ToFileTime());
			Assert.Equal(120.0f, stroke.ExtendedProperties[TimedInkPicture.sampleRateGuid].Data);
			Assert.Equal(StrokeTypes.Ink, (StrokeTypes)stroke.ExtendedProperties[TimedInkPicture.strokeTypeGuid].Data);
			// One timer tick is recorded for each of the line's three packets.
			Assert.Equal(3, stroke.GetPacketValuesByProperty(PacketProperty.TimerTick).Length);

			Ui.Line(picture, 100, 100);
			// A right-button drag acts as the eraser, so after it one live stroke remains.
			Ui.Draw(picture, MouseButtons.Right, new Point(30, 20), new Point(31, 21));
			MemoryStream saved = new MemoryStream();
			Assert.True(picture.WriteInk(saved, PersistenceFormat.Gif));
			Assert.Equal(1, picture.Ink.Strokes.Count);
			saved.Position = 0;
			using (TimedInkPicture loaded = new TimedInkPicture())
			{
				loaded.LoadInk(saved);
				Assert.Equal(1, loaded.Ink.Strokes.Count);
				Assert.Equal(StrokeTypes.Ink, (StrokeTypes)loaded.Ink.Strokes[0].ExtendedProperties[TimedInkPicture.strokeTypeGuid].Data);
				// The saved file carries erased strokes as well: loading it gives one live stroke
				// and two in m_erasedInk.
				Assert.Equal(2, Ui.Get<Microsoft.Ink.Ink>(loaded, "m_erasedInk").Strokes.Count);
			}

			// ResetInk clears both the live ink and the erased ink.
			picture.ResetInk();
			Assert.True(picture.IsInkEmpty());
			Assert.Equal(0, Ui.Get<Microsoft.Ink.Ink>(picture, "m_erasedInk").Strokes.Count);

			Clipboard.Clear();
			// PasteInk returns false when the clipboard holds no ink.
			Assert.False(picture.PasteInk());
			Clipboard.SetData("Ink Serialized Format", saved.ToArray());
			Assert.True(picture.PasteInk());
			// The pasted ink has three strokes, more than the one live stroke that loading gives
			// back.
			Assert.Equal(3, picture.Ink.Strokes.Count);
		}
	}
}
