/*
 * Exercises drawing plates, text, images, captions and supers by checking their laid-out pixel
 * sizes, offsets, colours and alpha in the scene dump. Of picks an object's line and the component
 * line under it out of the dump, and Place parses numbers from that text, so the assertions depend
 * on the dump's exact format. Plate builds a base with a text and an image as its children. Most
 * tests start from Plate, and their pixel values assume the 1280 x 720 screen.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using DrawingHelper;
using UnityEngine;
using Xunit;

// The dump's screen is 1280 x 720.
public class DrawingTests
{
	static readonly string Data = Application.dataPath + "/../tests/data/draw";
	/// <summary>
	/// The base is 80% wide and 15% high, with its centre 40% of the height below the screen
	/// centre; the text and the image take it as their parent.
	/// </summary>
	const string Plate = "drawing: openbase(name=b1, x=0%, y=-40%, width=80%, height=15%, color=#203040)\n"
		+ "drawing: settext(name=t1, parent=b1, text=\"Breaking news: the long text of a headline that wraps\")\n"
		+ "drawing: setimage(name=i1, parent=b1, filename=logo.png, width=10%)\n";

	// The component line under the first object of that name.
	static string Of(string name)
	{
		string[] lines = Host.DumpScene().Split('\n');
		// Matches the name followed by " [" after trimming the indentation, so b1 does not match
		// b10.
		int i = Array.FindIndex(lines, l => l.TrimStart().StartsWith(name + " ["));
		// Returns null when no line matches, which the tests use to check that an object is gone.
		return i < 0 ? null : lines[i] + "\n" + lines[i + 1];
	}

	[Fact]
	public void PlateTextAndImageAreLaidOutOnThePlate()
	{
		Stage s = new Stage(Plate + "drawing: setimage(name=i2, parent=b1, filename=none.png)\ndirect: wait(time=0.2)\n", Data);
		s.RunToEnd();
		// 80% x 15% of the screen, its centre 40% below the screen's.
		Assert.Contains("color=(0.13, 0.19, 0.25, 1.00) pixelInset=(128.00, 18.00, 1024.00, 108.00)", Of("b1"));
		// 10% of the screen high, wrapped to the plate's width, centred on it.
		Assert.Contains("text=\"Breaking news: the long text\\nof a headline that wraps\" fontSize=72 pixelOffset=(640.00, 144.00) anchor=UpperCenter", Of("t1"));
		// The 8 x 4 image fits 10% of the plate's width, keeping its shape.
		Assert.Contains("texture=logo.png color=(1.00, 1.00, 1.00, 1.00) pixelInset=(588.80, 46.40, 102.40, 51.20)", Of("i1"));
		// The missing none.png is reported, but the rest of the plate is still laid out.
		Assert.Contains("none.png", s.Engine.getErrorMessage());
	}

	// The left edge and the alpha of a plate or image.
	static float[] Place(string name)
	{
		// The alpha is the last colour value before pixelInset and the left edge is the first
		// inset value; Place returns them in the order left edge, then alpha, parsed with the
		// invariant culture to match the dump's dot decimals.
		Match m = Regex.Match(Of(name), @", ([\d.]+)\) pixelInset=\(([\d.]+)");
		return new[] { float.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture), float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) };
	}

	[Fact]
	public void DisplayMoveFadeStopAndDelete()
	{
		Stage s = new Stage(Plate + "drawing: display(name=b1, switch=off)\ndirect: wait(time=0.2)\ndrawing: display(name=b1, switch=on)\n"
			+ "drawing: move(name=b1, x=10%, y=-40%, speed=2, wait=yes)\ndrawing: fade(name=b1, transparent=50%, speed=0.5)\n"
			+ "direct: wait(time=1)\ndrawing: stop(name=b1)\ndirect: wait(time=1)\ndrawing: delete(name=b1)\n", Data);
		// At 0.2 s the display-off line has hidden b1.
		s.Run(0.2f);
		Assert.Contains("b1 [inactive]", Of("b1"));
		s.Run(0.55f);
		Assert.Contains("b1 [active]", Of("b1"));
		// At 0.75 s the move from 0% to 10% is under way, so the left edge lies between 128 and
		// 256.
		Assert.InRange(Place("b1")[0], 140, 245);
		// Half a second at speed 2 moves it 10% of the width; the fade to 50% takes two seconds.
		s.Run(0.75f);
		// The left edge ends at 128 + 10% of 1280 = 256, while the fade has lowered the alpha only
		// partway.
		Assert.Equal(256, Place("b1")[0]);
		Assert.InRange(Place("b1")[1], 0.8f, 0.95f);
		s.Run(0.7f);
		float stopped = Place("b1")[1];
		Assert.InRange(stopped, 0.6f, 0.8f);
		// After the stop the alpha is held, and the child image i1 carries the same alpha as its
		// plate.
		Assert.Equal(stopped, Place("i1")[1]);
		s.Run(0.6f);
		// The alpha is unchanged 0.6 s later, so the fade no longer runs.
		Assert.Equal(stopped, Place("b1")[1]);
		s.RunToEnd();
		Assert.Null(Of("b1"));
		Assert.Null(Of("t1"));
		Assert.Empty(s.Engine.getErrorMessage());
		// Deleting b1 removes its children too and empties DrawingServer.
		Assert.Empty(tvmlengine.drawingdb.DrawingServer);

		// Skipped, a move and a fade are laid out at their end at once, the children with their plate.
		s = new Stage(Plate + "direct: skipscript(switch=on)\ndrawing: move(name=b1, x=30%, y=-40%)\ndrawing: fade(name=b1, transparent=50%)\n", Data);
		s.RunToEnd();
		// At 30% the left edge is 128 + 384 = 512, and the image's corner moves by the same 384,
		// from 588.8 to 972.8.
		Assert.Equal(new[] { 512, 0.5f }, Place("b1"));
		Assert.Equal(new[] { 972.8f, 0.5f }, Place("i1"));
	}

	[Fact]
	public void CaptionOfATalkIsLaidOutOutlinedAndGoesAfterItsTime()
	{
		// The caption is set to show for 2.9 s, in yellow, 8% high, 30% below the centre, with a
		// 2-pixel border.
		Stage s = new Stage("character: openmodel(model=bob, filename=bob)\ncharacter: casting(name=BOB, model=bob)\n"
			+ "direct: setcaption(displaytime=2.9, color=#ffff00, fontsize=8%, y=-30%, border=on, borderwidth=2)\n"
			+ "character: talk(name=BOB, text=\"Hello there, this is a rather long caption line that should wrap across the screen width\")\n"
			+ "direct: wait(time=4)\ncharacter: talk(name=BOB, text=Again)\ndirect: wait(time=0.5)\ndirect: setcaption(switch=off)\n", CharacterTests.Data);
		s.Run(1.0f);
		// 8% of the 50% high area; 30% of the height below the centre; wrapped to 95% of the width.
		Assert.Contains("GUIText enabled text=\"Hello there, this is a rather long caption line that should wrap across the screen w\\nidth\" fontSize=29 pixelOffset=(640.00, 144.00) anchor=MiddleCenter color=(1.00, 1.00, 0.00, 1.00)", Of("SubtitleText"));
		// The border copy is drawn in black, shifted 2 pixels in x and y from (640, 144).
		Assert.Contains("pixelOffset=(642.00, 146.00) anchor=MiddleCenter color=(0.00, 0.00, 0.00, 1.00)", Host.DumpScene());
		s.Run(2.0f);
		Assert.Contains("GUIText enabled", Of("SubtitleText"));
		s.Run(0.6f);
		// The caption is still shown after 3.0 s and hidden after 3.6 s, which brackets its
		// display time; no SubtitleBorder object remains once it is hidden.
		Assert.Contains("GUIText disabled", Of("SubtitleText"));
		Assert.Null(Of("SubtitleBorder"));
		s.Run(1.0f);
		Assert.Contains("GUIText enabled text=\"Again\"", Of("SubtitleText"));
		s.RunToEnd();
		// setcaption(switch=off) hides the caption before its display time ends and leaves its
		// text in place.
		Assert.Contains("GUIText disabled text=\"Again\"", Of("SubtitleText"));
	}

	[Fact]
	public void SuperTakesTheLargestSizeThatFitsAndOffClearsIt()
	{
		Stage s = new Stage("super: on(x=0, y=30, text=\"Chapter 1\")\ndirect: wait(time=0.2)\n"
			+ "super: on(x=-10, y=0, text=\"Chapter two: a title far too long to be set at the largest size\")\ndirect: wait(time=0.2)\nsuper: off\n");
		s.Run(0.1f);
		// y=30 puts the text at 360 + 30% of 720 = 576, and x=0 is the horizontal centre, 640.
		Assert.Contains("GUIText enabled text=\"Chapter 1\" fontSize=50 pixelOffset=(640.00, 576.00)", Of("SuperObj"));
		s.Run(0.2f);
		// 63 characters at half the size each under 90% of 1280 pixels.
		Assert.Contains("fontSize=36 pixelOffset=(512.00, 360.00)", Of("SuperObj"));
		s.RunToEnd();
		// super: off keeps the object but empties its text.
		Assert.Contains("text=\"\"", Of("SuperObj"));
	}

	[Fact]
	public void ANewViewportLaysDrawingsAndCaptionsOutAgain()
	{
		Stage s = new Stage(CharacterTests.Cast + "character: talk(name=BOB, text=\"Hello there\")\n" + Plate.Replace("logo.png", "draw/logo.png"), CharacterTests.Data);
		s.RunToEnd();
		// Halves the viewport in both directions, so the 1280 x 720 layout is redone at 640 x 360.
		s.Engine.setPlayerViewPortRect(0, 0, 0.5f, 0.5f);
		s.Run(0.1f);
		Assert.Contains("text=\"Hello there\" fontSize=18 pixelOffset=(320.00, 18.00)", Of("SubtitleText"));
		// Every plate length halves: 128, 18, 1024 and 108 become 64, 9, 512 and 54.
		Assert.Contains("pixelInset=(64.00, 9.00, 512.00, 54.00)", Of("b1"));
		// The text's font size halves from 72 to 36.
		Assert.Contains("fontSize=36 pixelOffset=(320.00, 72.00)", Of("t1"));
	}

	[Fact]
	public void LengthsInPercentOrPixelsAndPositionsFromTheCentre()
	{
		float w, h, x, y;
		// 95% of 1280 is 1216; a bare number such as 100 is taken as pixels.
		DrawingAccessories.GetPlaneSize("95%", "100", 1280, 720, out w, out h);
		Assert.Equal(new[] { 1216f, 100f }, new[] { w, h });
		// Percent positions count from the centre: -50% of 1280 from 640 gives 0, and -45% of 720
		// from 360 gives 36.
		DrawingAccessories.GetXYPosition("-50%", "-45%", 1280, 720, out x, out y);
		Assert.Equal(new[] { 0f, 36f }, new[] { x, y });
		// A bare 100 is used as a pixel coordinate as it stands, and an empty y falls back to the
		// centre, 360.
		DrawingAccessories.GetXYPosition("100", "", 1280, 720, out x, out y);
		Assert.Equal(new[] { 100f, 360f }, new[] { x, y });
		// 10% of 360 is 36; a bare number is a pixel size as given.
		Assert.Equal(36, DrawingAccessories.GetFontSize("10%", 360));
		Assert.Equal(24, DrawingAccessories.GetFontSize("24", 360));
	}
}
