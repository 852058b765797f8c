/*
 * Tests the script sequencer: wait, end, reset, skipscript, error reporting, pause and stepping,
 * nested interrupts, sound and file-path lookup, and runmethod. Each test builds a Stage and
 * advances Host frames of Stage.Step. Until runs frames up to a bound when a state's timing is not
 * fixed. Tests that set the static TFilePath.datasearchpath set it back to empty at the end.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Counts its Ping calls in a static field; the runmethod test resets the count before it plays.
/// </summary>
public class Pinged : MonoBehaviour
{
	public static int Count;
	public void Ping() { Count++; }
}

public class SequencerTests
{
	/// <summary>
	/// Four one-second waits, so the main script's line advances about once a second.
	/// </summary>
	const string Waits = "direct: wait(time=1)\ndirect: wait(time=1)\ndirect: wait(time=1)\ndirect: wait(time=1)\n";

	static void Until(Func<bool> done)
	{
		// Runs at most 600 frames, 20 s at 30 fps, and stops as soon as done holds; the assertion
		// fails if it never does.
		for (int i = 0; i < 600 && !done(); i++) {
			Host.RunFrame(Stage.Step);
		}
		Assert.True(done());
	}

	static TCamera Cam(string name)
	{
		return tvmlengine.cameradb.getCameraByname(name);
	}

	[Fact]
	public void WaitHoldsTheNextLineAndEndStops()
	{
		Stage s = new Stage("direct: wait(time=1.5)\nsuper: on(text=A)\ndirect: end\nsuper: off()\n");
		s.Run(1.4f);
		// At 1.4 s the 1.5 s wait still holds back the super line.
		Assert.False(s.Engine.supercommand.isActive);
		Assert.InRange(s.RunToEnd(), 0.05f, 0.3f);
		Assert.True(s.Engine.supercommand.isActive);
		// end stops playback before "super: off". getLinenumber counts from 0, so 2 is the end
		// line.
		Assert.Equal(2, s.Engine.getLinenumber());
	}

	[Fact]
	public void ResetClearsTheSceneAndStops()
	{
		Stage s = new Stage("camera: position(name=Bcam, x=1)\ndirect: reset\ncamera: position(name=Ccam)\n");
		s.RunToEnd();
		// reset clears the cameras made before it and stops, so Ccam is never made; the default
		// Acam remains.
		Assert.Null(Cam("Bcam"));
		Assert.Null(Cam("Ccam"));
		Assert.NotNull(Cam("Acam"));
	}

	[Fact]
	public void SkipScriptPassesWaitsUntilSwitchedOff()
	{
		Stage s = new Stage("direct: skipscript(switch=on)\ndirect: wait(time=5)\ndirect: skipscript(switch=off)\ndirect: wait(time=1)\n");
		// While skipping, the 5 s wait passes at once, so only the last one-second wait takes
		// time.
		Assert.InRange(s.RunToEnd(), 0.9f, 1.3f);
	}

	[Fact]
	public void ErrorNamesTheBadLineUntilReset()
	{
		Stage s = new Stage("super: on(text=A)\ncharacter: tlak(name=BOB)\nsuper: off()\n");
		s.RunToEnd();
		// Error messages count lines from 1 and quote the line's text. The message stays until
		// resetErrorMessage.
		Assert.Contains("line 2 \"character: tlak(name=BOB)\"", s.Engine.getErrorMessage());
		Assert.False(s.Engine.supercommand.isActive);
		s.Engine.resetErrorMessage();
		Assert.Equal("", s.Engine.getErrorMessage());
	}

	[Fact]
	public void PlayScriptResetsAndPlayScriptNoResetKeeps()
	{
		Stage s = new Stage("camera: position(name=Bcam)\n");
		s.RunToEnd();
		s.Engine.playScriptNoReset("camera: position(name=Ccam)\n");
		s.RunToEnd();
		// playScriptNoReset keeps Bcam, while playScript clears the scene before it plays.
		Assert.NotNull(Cam("Bcam"));
		Assert.NotNull(Cam("Ccam"));
		s.Engine.playScript("direct: wait(time=0.1)\n");
		s.RunToEnd();
		Assert.Null(Cam("Bcam"));
	}

	[Fact]
	public void PauseHoldsStepAdvancesPlayResumesStopEnds()
	{
		Stage s = new Stage("camera: position(name=Bcam)\n" + Waits);
		s.Run(0.2f);
		// stepForwardLine leaves the current wait and goes on to the next line.
		s.Engine.stepForwardLine();
		s.Run(0.1f);
		Assert.Equal(2, s.Engine.getLinenumber());
		s.Engine.pause();
		// While paused, 1.5 s pass without the line advancing.
		s.Run(1.5f);
		Assert.Equal(2, s.Engine.getLinenumber());
		s.Engine.play();
		s.Run(0.1f);
		Assert.Equal(3, s.Engine.getLinenumber());
		s.Engine.pause();
		// restart resumes from the pause, and one second later the next wait has begun.
		s.Engine.restart();
		s.Run(1.0f);
		Assert.Equal(4, s.Engine.getLinenumber());
		s.Engine.stop();
		Assert.False(s.Engine.getStatusPlay());
		// stop ends playback and removes the cameras that the script made.
		Assert.Null(Cam("Bcam"));
	}

	[Fact]
	public void InterruptsReturnToTheirCallersNextLine()
	{
		Stage s = new Stage(Waits);
		tvmlengine e = s.Engine;
		s.Run(0.1f);
		// The interrupt holds the main script; a second interrupt inside it raises the depth to 2.
		e.interruptScript("direct: wait(time=0.5)\ndirect: wait(time=0.5)\n");
		s.Run(0.1f);
		e.interruptScript("direct: wait(time=0.2)\n");
		Assert.Equal(2, e.getInterruptDepth());
		Until(() => e.getInterruptDepth() == 1);
		s.Run(0.1f);
		Assert.Equal(1, e.getLinenumber());
		Until(() => e.getInterruptDepth() == 0);
		s.Run(0.1f);
		Assert.Equal(1, e.getLinenumber());

		// This interrupt also returns to main's next line, here 2.
		e.interruptScriptThenReturnToMain("direct: wait(time=0.2)\n");
		Until(() => e.getInterruptDepth() == 0);
		s.Run(0.1f);
		Assert.Equal(2, e.getLinenumber());

		// ThenIdling keeps the interrupt idling until returnToMainScript; main then goes on at its
		// next line, 3.
		e.interruptScriptThenIdling("direct: wait(time=5)\n");
		s.Run(0.1f);
		e.returnToMainScript();
		s.Run(0.1f);
		Assert.Equal(3, e.getLinenumber());

		e.interruptScriptThenIdling("direct: wait(time=0.2)\n");
		// With main already ended, the idling interrupt plays only its 0.2 s and playback stops.
		Assert.InRange(s.RunToEnd(), 0.15f, 0.4f);

		e.playScriptNoReset(Waits);
		e.interruptScriptThenIdling("direct: wait(time=0.2)\n");
		e.interruptScript("direct: wait(time=0.1)\n");
		Assert.InRange(s.RunToEnd(), 0.3f, 1.0f);
	}

	[Fact]
	public void RelativeSoundIsFoundInTheDataFolderAndWaitYesHoldsUntilItEnds()
	{
		string dir = Directory.CreateTempSubdirectory().FullName;
		Directory.CreateDirectory(Path.Combine(dir, "snd"));
		using (BinaryWriter w = new BinaryWriter(File.Create(Path.Combine(dir, "snd", "beep.wav")))) {
			int n = 8000;
			// Writes a RIFF WAV header followed by 8000 silent 16-bit samples, one second long.
			// The chunk size is 36 plus the data bytes; the format is PCM (1), mono, 8000 Hz, byte
			// rate 16000, block align 2.
			w.Write("RIFF".ToCharArray()); w.Write(36 + n * 2); w.Write("WAVEfmt ".ToCharArray());
			w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(16000);
			w.Write((short)2); w.Write((short)16); w.Write("data".ToCharArray()); w.Write(n * 2);
			w.Write(new byte[n * 2]);
		}
		// snd/beep.wav is relative and is found under dir. wait=yes holds the script for about the
		// clip's one second.
		Stage s = new Stage("sound: open(S, snd/beep.wav)\nsound: play(S, wait=yes)\nsound: play(S)\n", dir);
		Assert.InRange(s.RunToEnd(), 0.9f, 1.4f);
		Assert.Equal("", s.Engine.getErrorMessage());
		// Clears the static search path so that later tests start without it.
		TFilePath.datasearchpath = "";
	}

	[Fact]
	public void FilePathKeepsModelNamesWithoutExtensionAndFallsBackToResources()
	{
		// Clears the scene, because this test makes its component directly instead of through a
		// Stage.
		Host.Reset();
		string dir = Directory.CreateTempSubdirectory().FullName;
		File.WriteAllText(Path.Combine(dir, "boy.unity3d"), "");
		File.WriteAllText(Path.Combine(dir, "boy.xml"), "");
		TFilePath.datasearchpath = dir;
		TFilePath f = new GameObject("f").AddComponent<TFilePath>();
		string[] paths = { "boy", "chars\\girl.png", "http://host/a.ogg", "/data/m.ogv" };
		string[] want = { "file://" + dir + "/boy", "chars/girl", "http://host/a.ogg", "file:///data/m.ogv" };
		TFILE_TYPE[] types = { TFILE_TYPE.LOCALFILE, TFILE_TYPE.RESOURCE, TFILE_TYPE.URL, TFILE_TYPE.LOCALFILE };
		for (int i = 0; i < paths.Length; i++) {
			// Starts at ANOTHER so that each case shows FILENAME_PATH setting the type.
			TFILE_TYPE type = TFILE_TYPE.ANOTHER;
			f.FILENAME_PATH(ref paths[i], ref type);
			Assert.Equal(want[i], paths[i]);
			Assert.Equal(types[i], type);
		}
		TFilePath.datasearchpath = "";
	}

	[Fact]
	public void RunmethodCallsTheNamedObjectAndLogsAMissingOne()
	{
		// The second runmethod uses named arguments; the third passes positional ones and names an
		// object that does not exist.
		Stage s = new Stage("direct: wait(time=0.1)\ndevelopper: runmethod(name=target, method=Ping)\ndevelopper: runmethod(nobody, Ping)\n");
		Pinged.Count = 0;
		new GameObject("target").AddComponent<Pinged>();
		s.RunToEnd();
		Assert.Equal(1, Pinged.Count);
		// Only the named object's Ping ran, and the missing object is reported for the script's
		// third line.
		Assert.Contains("line 3", s.Engine.getErrorMessage());
	}
}
