/*
 * Drives character motion lines and checks both the joint angles the engine keeps for each
 * character and the parent transform that position, move and turn drive. Joint reads a node by its
 * E_NODE index, while Parent and Yaw read the parent object. Several tests run the script in steps
 * to catch a motion midway. The skip tests check that skipscript leaves each motion in its final
 * state almost at once.
 */
using UnityEngine;
using Xunit;

public class MotionTests
{
	static readonly string Data = CharacterTests.Data;
	const string Cast = CharacterTests.Cast;

	static TCharacter Character(string name)
	{
		return tvmlengine.characterdb.getCharacterByname(name);
	}

	static Node Joint(string name, E_NODE n)
	{
		// Reads the angles held in the character's node table at that joint's index.
		return Character(name).mandata.node[(int)n];
	}

	static Vector3 Parent(string name)
	{
		return Character(name).transform.parent.position;
	}

	static float Yaw(string name)
	{
		return Character(name).transform.parent.eulerAngles.y;
	}

	[Fact]
	public void GazeThenLookFollowsAMovingCharacterAndTurnsBackForward()
	{
		Stage s = new Stage(Cast + "character: casting(name=ANN, model=bob)\ncharacter: position(name=ANN, x=2, z=2)\n"
			+ "character: gaze(name=BOB, ry=30, wait=yes)\ndirect: wait(time=1)\ncharacter: look(name=BOB, target=ANN, track=on)\n"
			+ "character: move(name=ANN, x=-2, wait=yes)\ndirect: wait(time=0.5)\n", Data);
		s.Run(1.2f);
		// The gaze angle is shared between neck and head, so their sum is compared with 30.
		Assert.Equal(30.0f, Joint("BOB", E_NODE.Neck).ry + Joint("BOB", E_NODE.Head).ry, 2);
		s.RunToEnd();
		// ANN ends at (-2, 2) relative to BOB at the origin, 45 degrees to one side, so the summed
		// yaw is -45.
		Assert.Equal(-45.0f, Joint("BOB", E_NODE.Neck).ry + Joint("BOB", E_NODE.Head).ry, 1);
		// Acam at x=2 and head height stands straight to BOB's side, so looking at it turns the
		// head 90 degrees.
		s = new Stage(Cast + "camera: position(name=Acam, x=2, y=1.6)\ncharacter: look(name=BOB, target=Acam, wait=yes)\ndirect: wait(time=1)\n"
			+ "character: look(name=BOB, target=lookforward, wait=yes)\n", Data);
		s.Run(1.2f);
		Assert.Equal(90.0f, Joint("BOB", E_NODE.Neck).ry + Joint("BOB", E_NODE.Head).ry, 1);
		s.RunToEnd();
		// lookforward brings the head back to 0.
		Assert.Equal(0.0f, Joint("BOB", E_NODE.Head).ry, 2);
	}

	[Fact]
	public void TurnTumbleAndBowEndWhereToldAndALineWaitsOnlyWhenAsked()
	{
		Stage s = new Stage(Cast + "character: turn(name=BOB, d=90, wait=yes)\ncharacter: tumble(name=BOB, rx=10, wait=yes)\n"
			+ "character: bow(name=BOB, level=30, wait=yes)\n", Data);
		// By 3.4 s the turn and the tumble have finished, and the bow is still bent over.
		s.Run(3.4f);
		Assert.Equal(90.0f, Yaw("BOB"), 2);
		Assert.Equal(10.0f, Character("BOB").transform.parent.eulerAngles.x, 2);
		Assert.True(Joint("BOB", E_NODE.Spine).rx > 20.0f);
		// What remains of the run is the bow coming back up, about a second.
		Assert.InRange(s.RunToEnd(), 0.8f, 1.3f);
		Assert.Equal(0.0f, Joint("BOB", E_NODE.Spine).rx, 2);

		// Without wait, the turn runs while ANN is cast; wait_turn then holds the script until the
		// turn ends.
		s = new Stage(Cast + "character: turn(name=BOB, d=-90)\ncharacter: casting(name=ANN, model=bob)\ncharacter: wait_turn(name=BOB)\n", Data);
		s.Run(0.5f);
		Assert.NotNull(Character("ANN"));
		Assert.True(s.Engine.getStatusPlay());
		s.RunToEnd();
		// A turn of -90 ends at a yaw of 270, because eulerAngles reports 0 to 360.
		Assert.Equal(270.0f, Yaw("BOB"), 2);
	}

	[Fact]
	public void ShakeSwingAndGestureMoveBonesWhileOnAndRestWhenOff()
	{
		Stage s = new Stage(Cast + "character: casting(name=ANN, model=bob)\ncharacter: autogesture(name=ANN)\n"
			+ "character: setvoice(name=ANN, voicetype=espeak:en)\n"
			+ "character: shake(name=BOB, switch=on)\ncharacter: swing(name=BOB, switch=on)\n"
			+ "character: gesture(name=BOB, switch=on)\ndirect: wait(time=3)\ncharacter: shake(name=BOB, switch=off)\n"
			+ "character: swing(name=BOB, switch=off)\ncharacter: gesture(name=BOB, switch=off)\n", Data);
		s.Run(0.7f);
		// ANN has autogesture and an espeak voice, but before she talks her elbow is still at
		// rest.
		Assert.Equal(0.0f, Joint("ANN", E_NODE.RightElbow).ry);
		// Talk is called directly on the character, so the speech starts outside the script.
		Character("ANN").Talk("", "Talking for a while, with gestures", 1, 1, 1, 1, 1, 0, "", 0, 0, 0, 0, 0, 0, 0, 0, "");
		s.Run(0.5f);
		Assert.NotEqual(0.0f, Joint("ANN", E_NODE.RightElbow).ry);
		Assert.NotEqual(0.0f, Joint("BOB", E_NODE.Head).ry);
		Assert.NotEqual(0.0f, Joint("BOB", E_NODE.Spine).rz);
		Assert.NotEqual(0.0f, Joint("BOB", E_NODE.RightElbow).ry);
		s.RunToEnd();
		// One more span after the switch-off lines lets the joints settle back to zero.
		s.Run(0.1f);
		Assert.Equal(0.0f, Joint("BOB", E_NODE.Head).ry);
		Assert.Equal(0.0f, Joint("BOB", E_NODE.Spine).rz);
		Assert.Equal(0.0f, Joint("BOB", E_NODE.RightElbow).ry);
		// The head bone's own transform is back at its rest pose as well, not only the node
		// values.
		Assert.Contains("head [active] pos=(0.00, 1.60, 0.00) rot=(0.00, 0.00, 0.00)", Host.DumpScene());
	}

	[Fact]
	public void ActionWaitsForItsClipThroughTheXmlMapAndAMissingOneIsPassedOver()
	{
		// dance has no clip and is skipped with an error; the bow action plays the clip named nod,
		// so action names map to clips through the model's XML.
		Stage s = new Stage(Cast + "character: action(name=BOB, action=wave, wait=yes)\ncharacter: action(name=BOB, action=dance, wait=yes)\n"
			+ "character: action(name=BOB, action=bow, wrapmode=loop)\n", Data);
		float t = s.RunToEnd();
		// The dance line adds no wait, so the run lasts about as long as the wave clip.
		Assert.InRange(t, 1.75f, 2.1f);
		Assert.Contains("dance", s.Engine.getErrorMessage());
		// With wrapmode=loop the nod clip is still playing two seconds later.
		s.Run(2.0f);
		Assert.Contains("playing=nod@", Host.DumpScene());
		Assert.True(Character("BOB").getStatusAction());
	}

	// Characters cast from one model keep their own state: each ends where it was sent.
	[Fact]
	public void TwoCharactersOfOneModelMoveAtOnceEachToItsOwnPoint()
	{
		Stage s = new Stage(Cast + "character: casting(name=ANN, model=bob)\ncharacter: position(name=BOB, z=0.5)\n"
			+ "character: move(name=BOB, x=3, type=uniform, speed=0.5)\ncharacter: move(name=ANN, z=-1, type=uniform, speed=0.5)\ndirect: wait(time=2.5)\n", Data);
		// Each character ends exactly at its own target, BOB from (0, 0, 0.5) to x=3 and ANN to
		// z=-1, so moves on characters cast from one model do not share state.
		s.RunToEnd();
		Assert.Equal(new Vector3(3, 0, 0.5f), Parent("BOB"));
		Assert.Equal(new Vector3(0, 0, -1), Parent("ANN"));
	}

	[Fact]
	public void MoveKeepsTheAxesNotGivenAndAThrowComesToRestOnTheFloor()
	{
		Stage s = new Stage(Cast + "character: position(name=BOB, x=1, y=0.5, z=-2, ry=45)\n"
			+ "character: move(name=BOB, x=2, type=uniform, wait=yes)\n", Data);
		s.Run(0.9f);
		// At 0.9 s the uniform move from x=1 to x=2 is partway.
		Assert.InRange(Parent("BOB").x, 1.3f, 1.7f);
		s.RunToEnd();
		// y, z and the yaw keep the values that position gave them.
		Assert.Equal(new Vector3(2, 0.5f, -2), Parent("BOB"));
		Assert.Equal(45.0f, Yaw("BOB"), 2);

		// A throw starting at 3 upward and 1 sideways under gravity 9.8, bouncing at half speed
		// and ending on the floor at y=0.
		s = new Stage(Cast + "character: move(name=BOB, type=throw, vx=1, vy=3, gravity=9.8, ylevel=0, bounce=0.5, wait=yes)\n", Data);
		s.Run(0.6f);
		// At 0.6 s the character is still in the air.
		Assert.True(Parent("BOB").y > 0.3f);
		float t = s.RunToEnd();
		// The waiting throw ends the run once it has come to rest, which takes between 0.6 and 1.6
		// s.
		Assert.InRange(t, 0.6f, 1.6f);
		Assert.Equal(0.0f, Parent("BOB").y);
		Assert.True(Parent("BOB").x > 0.7f);
		Assert.False(Character("BOB").getStatusMove());
	}

	[Fact]
	public void SkipModeEndsMotionsInTheirEndStateAndHoldsAnActionUntilItEnds()
	{
		Stage s = new Stage(Cast + "direct: skipscript(switch=on)\ncharacter: gaze(name=BOB, ry=20, wait=yes)\n"
			+ "character: turn(name=BOB, d=60, wait=yes)\ncharacter: move(name=BOB, z=3, wait=yes)\n"
			+ "character: bow(name=BOB, level=30, wait=yes)\ncharacter: action(name=BOB, action=wave)\n", Data);
		// In skip mode the whole script ends in under 0.6 s, yet each motion is left at its end
		// value.
		float t = s.RunToEnd();
		Assert.True(t < 0.6f);
		Assert.Equal(20.0f, Joint("BOB", E_NODE.Neck).ry + Joint("BOB", E_NODE.Head).ry, 2);
		Assert.Equal(60.0f, Yaw("BOB"), 2);
		Assert.Equal(3.0f, Parent("BOB").z, 3);
		Assert.Equal(0.0f, Joint("BOB", E_NODE.Spine).rx, 3);
		// The action's animation is left stopped, not playing.
		Assert.Contains("Animation enabled stopped", Host.DumpScene());

		s = new Stage(Cast + "direct: skipscript(switch=on)\ncharacter: action(name=BOB, action=wave)\ndirect: skipscript(switch=off)\n", Data);
		s.RunToEnd();
		// Once skip mode is turned off after the action, the wave clip is left playing.
		Assert.Contains("playing=wave@", Host.DumpScene());
	}
}
