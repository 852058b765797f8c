/*
 * Tests poses and motion capture on BOB from CharacterTests.Cast, reading joint values from BOB's
 * mandata nodes. Most tests build a Stage, run part of it to catch a blend in progress, then run
 * to the end and check the final angles, the script time and the error message. The last two tests
 * call the mocap database directly after a Stage has opened walk.bvh as m1.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class PoseTests
{
	/// <summary>
	/// Prepended by several tests so that motion m1 is open before their own lines run.
	/// </summary>
	const string Open = "character: openmocap(motion=m1, filename=pose/walk.bvh)\n";

	static Node Joint(E_NODE node)
	{
		// Reads the live node of a joint by its E_NODE index, so a value read mid-run shows a
		// blend in progress.
		return tvmlengine.characterdb.getCharacterByname("BOB").mandata.node[(int)node];
	}

	[Fact]
	public void PoseMovesTheJointsItRecordsAndRelativeAddsToThem()
	{
		Stage s = new Stage(CharacterTests.Cast +
			"character: definepose(name=BOB, pose=p1, joint=RightShoulder, rz=-60)\n" +
			"character: definepose(name=BOB, pose=p1, joint=RightElbow, rx=30)\n" +
			"character: definepose(name=BOB, pose=p1, joint=Nose, rx=30)\n" +
			"character: definepose(name=BOB, pose=p2, joint=RightShoulder, rz=-10, relative=on)\n" +
			"character: pose(name=BOB, pose=p1, wait=yes)\n" +
			"character: pose(name=BOB, pose=p2, speed=2, wait=yes)\n", CharacterTests.Data);
		s.Run(0.8f);
		// At 0.8 s the move toward p1's -60 is still under way, so rz lies strictly between rest
		// and target.
		Assert.InRange(Joint(E_NODE.RightShoulder).rz, -59f, -1f);
		s.RunToEnd();
		// p2 is relative, so its -10 adds to p1's -60 and gives -70. The Nose line of p1 is
		// rejected, and Head stays at 0.
		Assert.Equal(-70f, Joint(E_NODE.RightShoulder).rz, 3);
		Assert.Equal(0f, Joint(E_NODE.RightShoulder).rx);
		Assert.Equal(30f, Joint(E_NODE.RightElbow).rx, 3);
		Assert.Equal(0f, Joint(E_NODE.Head).ry);
		Assert.Contains("Nose is not a joint", s.Engine.getErrorMessage());
	}

	[Fact]
	public void SequenceposePassesThroughEachPoseAndWaitsForTheLast()
	{
		Stage s = new Stage(CharacterTests.Cast +
			"character: definepose(name=BOB, pose=p1, joint=RightShoulder, rz=-60)\n" +
			"character: definepose(name=BOB, pose=p2, joint=RightShoulder, rz=-30)\n" +
			"character: definepose(name=BOB, pose=p2, joint=LeftShoulder, rz=60)\n" +
			"character: definesequencepose(name=BOB, sequencepose=s1, pose=p1, speed=2)\n" +
			"character: definesequencepose(name=BOB, sequencepose=s1, pose=p2, speed=2, type=uniform)\n" +
			"character: sequencepose(name=BOB, sequencepose=s1, wait=yes)\n", CharacterTests.Data);
		s.Run(0.4f);
		float lowest = 0, t = 0.4f;
		while (s.Engine.getStatusPlay()) {
			Host.RunFrame(Stage.Step);
			t += Stage.Step;
			lowest = Math.Min(lowest, Joint(E_NODE.RightShoulder).rz);
		}
		// The lowest rz seen shows that the sequence reached p1's -60 before it ended on p2's
		// values.
		Assert.Equal(-60f, lowest, 3);
		Assert.Equal(-30f, Joint(E_NODE.RightShoulder).rz, 3);
		Assert.Equal(60f, Joint(E_NODE.LeftShoulder).rz, 3);
		Assert.InRange(t, 1.2f, 1.6f);
	}

	[Fact]
	public void MocapPlaysTheFramesMovesTheHipsAndWaitsForTheMotion()
	{
		// m2 names a file that does not exist, so it never opens and its mocap line only adds an
		// error.
		Stage s = new Stage(CharacterTests.Cast + Open +
			"character: openmocap(motion=m2, filename=nothere.bvh)\n" +
			"character: mocap(name=BOB, motion=m1, wait=yes)\n" +
			"character: mocap(name=BOB, motion=m2, wait=yes)\n" +
			"character: mocap(name=BOB, motion=m1, from=1, to=2, repeat=2, wait=yes)\n", CharacterTests.Data);
		s.Run(0.6f);
		Assert.InRange(Joint(E_NODE.Hips).mx, 0.01f, 0.37f);
		float t = s.RunToEnd();
		Assert.InRange(t, 0.6f, 0.8f);
		Assert.Equal(-40f, Joint(E_NODE.RightShoulder).rz, 3);
		// The last line plays m1 from 1 to 2 twice, and the hips end at the values of that range's
		// end.
		Assert.Equal(0.1f * 0.95f, Joint(E_NODE.Hips).mx, 3);
		Assert.Equal(-0.1f * 0.95f, Joint(E_NODE.Hips).my, 3);
		Assert.Contains("motion m2 is not open", s.Engine.getErrorMessage());
	}

	[Fact]
	public void MocapBlendsInOverPreresettimeAndWithStopmodeResetGoesBackToRest()
	{
		Stage s = new Stage(CharacterTests.Cast + Open +
			"character: definepose(name=BOB, pose=p1, joint=RightShoulder, rz=40)\n" +
			"character: pose(name=BOB, pose=p1, speed=10, wait=yes)\n" +
			"character: mocap(name=BOB, motion=m1, preresettime=0.5, resettime=0.5, stopmode=reset, wait=yes)\n", CharacterTests.Data);
		s.Run(0.8f);
		// At 0.8 s BOB is blending from the pose's 40 toward the motion over preresettime, so rz
		// is between the two.
		Assert.InRange(Joint(E_NODE.RightShoulder).rz, 5f, 35f);
		float lowest = 0, t = 0.8f;
		while (s.Engine.getStatusPlay()) {
			Host.RunFrame(Stage.Step);
			t += Stage.Step;
			lowest = Math.Min(lowest, Joint(E_NODE.RightShoulder).rz);
		}
		// The lowest rz shows the motion's -60 was reached; stopmode=reset then brings rz and the
		// hips offset back to 0 by the end.
		Assert.Equal(-60f, lowest, 3);
		Assert.InRange(t, 1.9f, 2.1f);
		Assert.Equal(0f, Joint(E_NODE.RightShoulder).rz, 3);
		Assert.Equal(0f, Joint(E_NODE.Hips).mx, 3);
	}

	[Fact]
	public void GetMotiondataBlendsFramesButNotJumpsOver179DegreesAndHoldsTheLastFramePastTo()
	{
		Stage s = new Stage(Open, CharacterTests.Data);
		s.RunToEnd();
		TMocap db = tvmlengine.mocapdb;
		int id = db.getMocapID("m1");
		ManData md = new ManData();
		md.node = new Node[50];
		// At 0.15 s the joints are blended between frames, which gives -30 and 0.15. Chest ry
		// stays at 170 because its change between frames exceeds 179 degrees and is not blended.
		Assert.Equal(1, db.getMotiondata(id, ref md, 0.15f, 0, 4, false));
		Assert.Equal(-30f, md.node[(int)E_NODE.RightShoulder].rz, 3);
		Assert.Equal(0.15f, md.node[(int)E_NODE.Hips].mx, 3);
		Assert.Equal(170f, md.node[(int)E_NODE.Chest].ry, 3);
		// A time of 5.0 s lies past to=3, so the call returns 0 and md holds the last frame's
		// values.
		Assert.Equal(0, db.getMotiondata(id, ref md, 5.0f, 0, 3, false));
		Assert.Equal(-40f, md.node[(int)E_NODE.RightShoulder].rz, 3);
		Assert.Equal(0.2f, md.node[(int)E_NODE.Hips].mx, 3);
	}

	[Fact]
	public void OpenmocapAgainReadsALongerFileAndReturnsTheMotionsIdInAnyCulture()
	{
		Stage s = new Stage(Open, CharacterTests.Data);
		s.RunToEnd();
		string[] lines = File.ReadAllLines(CharacterTests.Data + "/pose/walk.bvh");
		string longer = Path.GetTempFileName();
		// Writes a copy that claims 8 frames and appends the frame lines after "Frame Time" again,
		// so the file holds twice the motion.
		File.WriteAllLines(longer, lines.Select(l => l.Replace("Frames: 4", "Frames: 8")).Concat(lines.SkipWhile(l => !l.StartsWith("Frame Time")).Skip(1)));
		CultureInfo culture = CultureInfo.CurrentCulture;
		// A culture with comma decimals shows that reading the file's numbers does not depend on
		// the current culture.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try {
			TMocap db = tvmlengine.mocapdb;
			// A new name gets the next id, 1. Reopening m1 gives back its existing id, 0, and
			// rereads the file.
			Assert.Equal(1, db.Openmocap("m2", longer));
			Assert.Equal(0, db.Openmocap("m1", longer));
			// Motion 0 now totals 0.8 s, which shows that m1 was reloaded from the longer file.
			Assert.Equal(0.8f, db.getTotaltime(0, 0, -1), 3);
		} finally {
			// The culture is restored even if an assertion fails, so later tests run under the
			// original culture.
			CultureInfo.CurrentCulture = culture;
		}
	}
}
