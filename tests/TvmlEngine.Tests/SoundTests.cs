/*
 * Plays a one-second tone through open, play with from and repeat, stop and fade, with a missing
 * file in between. It checks the total script time and the volume part way through the final
 * fade-in.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class SoundTests
{
	[Fact]
	public void PlayRepeatsItsRangeAReplayCountsAgainAndAFadeRisesFromSilence()
	{
		string wav = Path.Combine(Path.GetTempPath(), "sound-tone.wav");
		SpeechTests.WriteTone(wav, 1.0f);
		Stage s = new Stage("sound: open(name=S, filename=" + wav + ")\nsound: open(name=G, filename=/nowhere/gone.wav)\n"
			+ "sound: play(name=S, repeat=0)\ndirect: wait(time=1.5)\nsound: stop(name=S)\nsound: play(name=S, from=0.5, repeat=3, wait=yes)\n"
			+ "sound: play(name=G, wait=yes)\nsound: fade(name=S, level=off, speed=0, wait=yes)\nsound: play(name=S, repeat=0)\n"
			+ "sound: fade(name=S, level=on, speed=1)\ndirect: wait(time=0.5)\n");
		Assert.InRange(s.RunToEnd(), 3.8f, 4.4f);
		// Half a second into the one-second fade-in from silence, the volume is expected to be
		// between 0.5 and 0.8.
		Assert.InRange(GameObject.Find("S").GetComponent<AudioSource>().volume, 0.5f, 0.8f);
	}
}
