/*
 * Tests BOB's locomotion, walking to a point or by steps and then stop, step, sit, stand and jump,
 * through the transforms printed by Host.DumpScene and the script time.
 */
using UnityEngine;
using Xunit;

public class WalkTests
{
	static Stage Play(string lines)
	{
		// Every script starts with the cast lines and reads from the character data folder.
		return new Stage(CharacterTests.Cast + lines, CharacterTests.Data);
	}

	static Transform Bob()
	{
		// The parent transform is the one moved by walking and positioning, so its position is
		// BOB's place in the scene.
		return tvmlengine.characterdb.getCharacterByname("BOB").transform.parent;
	}

	[Fact]
	public void WalkEndsOnThePointFacingTheWayWithTheLegsTogetherAndSpeedTwoHalvesTheTime()
	{
		Stage s = Play("character: walk(name=BOB, x=2, z=3, wait=yes)\n");
		float t1 = s.RunToEnd();
		string dump = Host.DumpScene();
		// Facing (2, 3) gives atan2(2, 3) = 33.69 degrees about y. The feet end 0.1 to either side
		// of the pelvis, across the facing direction.
		Assert.Contains("BOB [active] pos=(2.00, 0.00, 3.00) rot=(0.00, 33.69, 0.00)", dump);
		Assert.Contains("pelvis [active] pos=(2.00, 0.95, 3.00) rot=(0.00, 33.69, 0.00)", dump);
		Assert.Contains("foot.L [active] pos=(2.08, 0.06, 2.94) rot=(0.00, 33.69, 0.00)", dump);
		Assert.Contains("foot.R [active] pos=(1.92, 0.06, 3.06) rot=(0.00, 33.69, 0.00)", dump);
		float t2 = Play("character: walk(name=BOB, x=2, z=3, speed=2, wait=yes)\n").RunToEnd();
		// speed=2 finishes the same walk about two seconds sooner.
		Assert.InRange(t1 - t2, 1.9f, 2.1f);
		Assert.Contains("BOB [active] pos=(2.00, 0.00, 3.00)", Host.DumpScene());
	}

	[Fact]
	public void StepsGoStraightAheadByTheStrideTheScriptGivesOverTheCharactersOwn()
	{
		Stage s = Play("character: walk(name=BOB, step=4, wait=yes)\ndirect: wait(time=1)\ncharacter: walk(name=BOB, step=2, stride=0.3, wait=yes)\n");
		// By 3.3 s the four steps reach z=2, 0.5 per step. The two steps at stride=0.3 then add
		// 0.6, giving 2.6.
		s.Run(3.3f);
		Assert.Contains("BOB [active] pos=(0.00, 0.00, 2.00)", Host.DumpScene());
		s.RunToEnd();
		Assert.Contains("BOB [active] pos=(0.00, 0.00, 2.60)", Host.DumpScene());
	}

	[Fact]
	public void AWalkToWhereTheCharacterStandsEndsAtOnce()
	{
		Stage s = Play("character: walk(name=BOB, x=0, z=0, wait=yes)\ncharacter: position(name=BOB, x=1)\n");
		s.Run(0.4f);
		// A walk to where BOB already stands ends at once, so position x=1 has run by 0.4 s.
		Assert.Equal(1.0f, Bob().position.x);
		Assert.Contains("pelvis [active] pos=(1.00, 0.95, 0.00)", Host.DumpScene());
	}

	[Fact]
	public void StopEndsTheWalkAtTheNextFootfallWithTheFeetTogether()
	{
		Stage s = Play("character: walk(name=BOB, x=5)\ndirect: wait(time=1)\ncharacter: stop(name=BOB, wait=yes)\n");
		s.RunToEnd();
		string dump = Host.DumpScene();
		// Walking toward x=5 faces 90 degrees. The walk stops at the next footfall, x=1.5, with
		// the feet 0.1 to either side.
		Assert.Contains("BOB [active] pos=(1.50, 0.00, 0.00) rot=(0.00, 90.00, 0.00)", dump);
		Assert.Contains("foot.L [active] pos=(1.50, 0.06, -0.10)", dump);
		Assert.Contains("foot.R [active] pos=(1.50, 0.06, 0.10)", dump);
	}

	[Fact]
	public void StepMovesOneStepToTheSideWithoutTurning()
	{
		Play("character: step(name=BOB, x=0.3, wait=yes)\n").RunToEnd();
		string dump = Host.DumpScene();
		Assert.Contains("BOB [active] pos=(0.30, 0.00, 0.00) rot=(0.00, 0.00, 0.00)", dump);
		// step x=0.3 moves sideways without turning, and the feet end 0.1 either side of 0.3 along
		// x.
		Assert.Contains("foot.L [active] pos=(0.40, 0.06, 0.00)", dump);
		Assert.Contains("foot.R [active] pos=(0.20, 0.06, 0.00)", dump);
	}

	[Fact]
	public void SitLowersTheHipsOverTheFeetAndStandRaisesThemToTheirLevel()
	{
		Stage s = Play("character: sit(name=BOB, wait=yes)\ndirect: wait(time=1)\ncharacter: stand(name=BOB, wait=yes)\n");
		s.Run(1.8f);
		string dump = Host.DumpScene();
		// Sitting brings the pelvis down to height 0 and 0.3 behind, while the feet stay where
		// they were.
		Assert.Contains("pelvis [active] pos=(0.00, 0.00, -0.30)", dump);
		Assert.Contains("foot.L [active] pos=(0.10, 0.06, 0.00)", dump);
		s.RunToEnd();
		Assert.Contains("pelvis [active] pos=(0.00, 0.95, 0.00) rot=(0.00, 0.00, 0.00)", Host.DumpScene());
	}

	[Fact]
	public void JumpArcsToThePointAtItsHeightAndLandsTurned()
	{
		Stage s = Play("character: jump(name=BOB, x=1, height=0.5, d=180, wait=yes)\n");
		s.Run(0.4f);
		float top = 0;
		while (s.Engine.getStatusPlay()) {
			s.Run(Stage.Step);
			top = System.Math.Max(top, Bob().position.y);
		}
		// The highest point sampled once per frame lies just under the height of 0.5, and d=180
		// leaves BOB turned on landing.
		Assert.InRange(top, 0.49f, 0.5f);
		Assert.Contains("BOB [active] pos=(1.00, 0.00, 0.00) rot=(0.00, 180.00, 0.00)", Host.DumpScene());
		Assert.Contains("pelvis [active] pos=(1.00, 0.95, 0.00)", Host.DumpScene());
	}
}
