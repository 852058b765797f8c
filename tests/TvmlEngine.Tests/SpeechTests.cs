/*
 * Tests speech and face animation on BOB: text-to-speech talk, talk without sound, talkfile of a
 * WAV, expressions, blinking and a blend-shape face model. Play runs a script while it collects
 * each new clip on BOB's AudioSource and the widest jaw angle. WriteTone makes the WAV files used
 * here and in SoundTests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class SpeechTests
{
	const string Hello = "text=\"Hello there, how are you?\"";

	static TCharacter Bob()
	{
		return tvmlengine.characterdb.getCharacterByname("BOB");
	}

	/// <summary>
	/// Plays to the end; gives each clip BOB played with its length, the widest jaw angle and the
	/// script time.
	/// </summary>
	static float Play(Stage s, List<float> clips, out float jaw)
	{
		float t = 0;
		jaw = 0;
		AudioClip last = null;
		// The 20 s bound keeps a talk that never ends from hanging the test.
		while (s.Engine.getStatusPlay() && t < 20) {
			Host.RunFrame(Stage.Step);
			t += Stage.Step;
			// BOB is cast by the script's first lines, so the earliest frames may find no
			// character.
			if (Bob() == null) {
				continue;
			}
			AudioClip clip = Bob().GetComponent<AudioSource>().clip;
			// A clip is recorded once, on the first frame it differs from the one seen before.
			if (clip != null && clip != last) {
				clips.Add(clip.length);
				last = clip;
			}
			jaw = Math.Max(jaw, Bob().mandata.node[(int)E_NODE.Jaw].rx);
		}
		return t;
	}

	[Fact]
	public void TalkSpeaksHoldsTheNextLineAndMovesTheJawWhileSpeaking()
	{
		Stage s = new Stage(CharacterTests.Cast + "character: setvoice(name=BOB, voicetype=espeak:en)\n"
			+ "character: talk(name=BOB, " + Hello + ", wait=yes)\ncharacter: talk(name=BOB, " + Hello + ", speed=1.5, caption=\"Hi\", wait=yes)\n", CharacterTests.Data);
		List<float> clips = new List<float>();
		float jaw;
		float t = Play(s, clips, out jaw);
		Assert.Equal(2, clips.Count);
		Assert.InRange(clips[0], 1.0f, 3.0f);
		// speed=1.5 makes the second clip between half and 0.8 of the first's length.
		Assert.InRange(clips[1], 0.5f * clips[0], 0.8f * clips[0]);
		Assert.True(t >= clips[0] + clips[1]);
		Assert.InRange(jaw, 2.0f, 30.0f);
		// The jaw is back at 0 once speaking has ended.
		Assert.Equal(0.0f, Bob().mandata.node[(int)E_NODE.Jaw].rx);
		Assert.Contains("GUIText enabled text=\"Hi\"", Host.DumpScene());
	}

	[Fact]
	public void TalkWithoutSoundMovesTheMouthByTheTextAndGoesOn()
	{
		Stage s = new Stage(CharacterTests.Cast + "character: setvoice(name=BOB, voicetype=NoTTS)\ncharacter: talk(name=BOB, " + Hello + ", wait=yes)\n", CharacterTests.Data);
		List<float> clips = new List<float>();
		float jaw;
		float t = Play(s, clips, out jaw);
		Assert.Empty(clips);
		Assert.InRange(t, 1.5f, 3.0f);
		// With NoTTS there is no clip, but the mouth still moves by the text and reaches 30
		// degrees.
		Assert.Equal(30.0f, jaw);
	}

	[Fact]
	public void TalkfilePlaysTheFileWithLipSyncAndAMissingFileLetsTheScriptGoOn()
	{
		string wav = Path.Combine(Path.GetTempPath(), "speech-hello.wav");
		WriteTone(wav, 0.6f);
		Stage s = new Stage(CharacterTests.Cast + "character: talkfile(name=BOB, filename=" + wav + ", wait=yes)\n"
			+ "character: talkfile(name=BOB, filename=/nowhere/missing.wav, wait=yes)\n", CharacterTests.Data);
		List<float> clips = new List<float>();
		float jaw;
		float t = Play(s, clips, out jaw);
		Assert.Equal(0.6f, clips[0], 3);
		Assert.InRange(t, 0.6f, 2.0f);
		Assert.True(jaw > 5.0f);
		// The missing second file is reported as a download error, and the script still ends.
		Assert.Contains("DownLoadError", s.Engine.getErrorMessage());
	}

	[Fact]
	public void ATalkfileOfAnUnknownFormatIsReportedAndTheNextTalkStillEnds()
	{
		Stage s = new Stage(CharacterTests.Cast + "character: setvoice(name=BOB, voicetype=NoTTS)\n"
			+ "character: talkfile(name=BOB, filename=/nowhere/hello.wa, wait=yes)\ncharacter: talk(name=BOB, " + Hello + ", wait=yes)\n", CharacterTests.Data);
		// The .wa file is rejected as an unexpected format, and the following talk still ends
		// within the range.
		Assert.InRange(s.RunToEnd(20), 1.5f, 3.5f);
		Assert.Contains("Unexpected file format", s.Engine.getErrorMessage());
	}

	internal static void WriteTone(string path, float seconds)
	{
		// n samples at 8000 Hz give the requested length; for 0.6 s, n = 4800 and the data chunk
		// holds 9600 bytes.
		int rate = 8000, n = (int)(rate * seconds);
		using (BinaryWriter w = new BinaryWriter(File.Create(path))) {
			w.Write("RIFF".ToCharArray()); w.Write(36 + 2 * n); w.Write("WAVEfmt ".ToCharArray());
			// Standard PCM WAV header fields: format 1, one channel, the rate, byte rate 2*rate,
			// block align 2 and 16 bits per sample.
			w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(rate); w.Write(2 * rate); w.Write((short)2); w.Write((short)16);
			w.Write("data".ToCharArray()); w.Write(2 * n);
			for (int i = 0; i < n; i++) {
				// Each sample is a 220 Hz sine at amplitude 20000, which fits the 16-bit range.
				w.Write((short)(20000 * Math.Sin(2 * Math.PI * 220 * i / rate)));
			}
		}
	}

	[Fact]
	public void OpenmouthExpressionAndBlinkPutTheFaceBonesWhereTheXmlSays()
	{
		Stage s = new Stage(CharacterTests.Cast + "character: openmouth(name=BOB, switch=on, degree=0.5, wait=yes)\n"
			+ "character: expression(name=BOB, type=happy, degree=1, wait=yes)\ncharacter: blink(name=BOB, switch=on, frequency=2)\n"
			+ "direct: wait(time=10)\ncharacter: expression(name=BOB, type=neutral, wait=yes)\n", CharacterTests.Data);
		s.Run(1.0f);
		// The jaw angle for degree=0.5 and the lip corner for happy are the values given in the
		// character's XML data.
		Assert.Equal(21.0f, Bob().mandata.node[(int)E_NODE.Jaw].rx, 3);
		Assert.Equal(new Vector3(0.024f, 0.006f, 0.09f), Bob().getBone(E_NODE.LeftLipCorner).localPosition);
		int closes = 0;
		bool closed = false;
		for (int i = 0; i < 300; i++) {
			Host.RunFrame(Stage.Step);
			// The eye counts as closed when the upper lid is below 0.075, and closes grows on each
			// change from open to closed.
			bool now = Bob().getBone(E_NODE.LeftEyelidUpper).localPosition.y < 0.075f;
			closes += now && !closed ? 1 : 0;
			closed = now;
		}
		// Over these 300 frames, 10 s, the test expects exactly four closes.
		Assert.Equal(4, closes);
		s.RunToEnd();
		// neutral returns the lip corner to its rest position.
		Assert.Equal(new Vector3(0.02f, 0.0f, 0.09f), Bob().getBone(E_NODE.LeftLipCorner).localPosition);
	}

	[Fact]
	public void ABlendShapeModelOpensTheMouthAndClosesTheEyesByItsBlendShapes()
	{
		Stage s = new Stage("character: openmodel(model=face, filename=face)\ncharacter: casting(name=F, model=face)\n"
			+ "character: openmouth(name=F, switch=on, wait=yes)\ncharacter: blink(name=F, switch=on, frequency=0.5)\n", CharacterTests.Data + "/speech");
		s.RunToEnd();
		// On a blend-shape model, openmouth sets blend shape 3 to 60.
		Assert.Contains("SkinnedMeshRenderer enabled texture=none blendshape3=60.00", Host.DumpScene());
		bool closed = false;
		for (int i = 0; i < 30; i++) {
			Host.RunFrame(Stage.Step);
			// A blink is seen if blend shape 5 reaches 100 in any of the 30 frames.
			closed |= Host.DumpScene().Contains("blendshape5=100.00");
		}
		Assert.True(closed);
	}

	[Fact]
	public void ADefaultTalkSpeedTakesTheSetvoiceSpeedAndAGivenOneDoesNot()
	{
		Stage s = new Stage(CharacterTests.Cast + "character: setvoice(name=BOB, voicetype=espeak:en, speed=2)\n"
			+ "character: talk(name=BOB, " + Hello + ", wait=yes)\ncharacter: talk(name=BOB, " + Hello + ", speed=1, wait=yes)\n", CharacterTests.Data);
		List<float> clips = new List<float>();
		float jaw;
		Play(s, clips, out jaw);
		// setvoice speed=2 makes the first talk shorter, while the second talk's own speed=1
		// overrides it.
		Assert.InRange(clips[0], 0.3f * clips[1], 0.65f * clips[1]);
	}
}
