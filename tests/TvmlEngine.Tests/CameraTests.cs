/*
 * Drives camera script lines through a Stage and checks the camera named C1 through its transform,
 * its Camera component and the scene dump. Each test builds one script from the shared Place
 * prefix, which positions C1 and switches to it. The test then runs the script to its end, or for
 * set spans of time, and compares the result with the expected poses. Positions are compared
 * through Near with a small tolerance, because moves advance frame by frame.
 */
using UnityEngine;
using Xunit;

public class CameraTests
{
	/// <summary>
	/// Puts C1 at (0, 1.5, 4), turned 180 degrees about y so that it looks along -z toward the
	/// origin, and makes it the active camera; later lines in several tests return the camera to
	/// this pose.
	/// </summary>
	const string Place = "camera: position(name=C1, x=0, y=1.5, z=4, ry=180)\ncamera: switch(name=C1)\n";

	static Transform Cam()
	{
		// Looks C1 up again on each call, so a test sees whatever camera the engine holds under
		// that name at that moment.
		return tvmlengine.cameradb.getCameraByname("C1").transform;
	}

	static void Near(Vector3 expected, Vector3 actual)
	{
		// Compares the length of the difference vector, so 0.02 is a distance in world units, or
		// in degrees when Euler angles are passed in.
		Assert.True((expected - actual).magnitude < 0.02f, "expected " + expected.x + "," + expected.y + "," + expected.z
			+ " got " + actual.x + "," + actual.y + "," + actual.z);
	}

	[Fact]
	public void AMoveKeepsTheValuesNotGivenAndTheLineWaitsForIt()
	{
		// The first move gives only x and the second gives only vangle; the assertions show that
		// y, z and the rotation keep their placed values and that vangle becomes the field of
		// view.
		Stage stage = new Stage(Place + "camera: move(name=C1, x=1, speed=2, wait=yes)\ncamera: move(name=C1, vangle=30, wait=yes)\n");
		float t = stage.RunToEnd();
		// Both moves wait, so the run lasts as long as the two together; the range allows for
		// frame stepping.
		Assert.InRange(t, 2.9f, 3.3f);
		string dump = Host.DumpScene();
		Assert.Contains("C1 [active] pos=(1.00, 1.50, 4.00) rot=(0.00, 180.00, 0.00)", dump);
		Assert.Contains("Camera enabled fov=30.00", dump);
		// Acam, which the script never names, keeps its own pose with its Camera disabled once C1
		// is switched in.
		Assert.Contains("Acam [active] pos=(0.00, 1.00, 2.00) rot=(0.00, 180.00, 0.00) scale=(1.00, 1.00, 1.00)\n  Camera disabled", dump);
	}

	[Fact]
	public void ImmediateCutsAtOnceContinuousMovesAndStopLeavesItBetween()
	{
		Stage stage = new Stage(Place + "camera: move(name=C1, x=-1, transition=immediate)\n"
			+ "direct: wait(time=0.2)\ncamera: move(name=C1, x=1, type=uniform)\n"
			+ "direct: wait(time=1)\ncamera: stop(name=C1)\n");
		// At 0.15 s the following wait has not ended, yet the immediate move has already put C1 at
		// x=-1.
		stage.Run(0.15f);
		Near(new Vector3(-1, 1.5f, 4), Cam().position);
		// By 0.75 s the uniform move toward x=1 has begun, so C1 reports moving and lies partway
		// between -1 and 1.
		stage.Run(0.6f);
		Assert.True(tvmlengine.cameradb.getCameraByname("C1").getStatusMove());
		Assert.InRange(Cam().position.x, -0.8f, -0.4f);
		stage.RunToEnd();
		// One more second after the stop line must not carry the camera further: it stays near the
		// middle and no longer reports moving.
		stage.Run(1);
		Assert.False(tvmlengine.cameradb.getCameraByname("C1").getStatusMove());
		Assert.InRange(Cam().position.x, -0.2f, 0.2f);
	}

	[Fact]
	public void CloseupFramesTheHeadFromInFrontAndTracksIt()
	{
		Stage stage = new Stage(CharacterTests.Cast + Place + "camera: closeup(name=C1, target=BOB, wait=yes)\n"
			+ "character: position(name=BOB, x=1)\ndirect: wait(time=0.5)\n" + Place, CharacterTests.Data);
		// At 2.3 s the camera sits in front of BOB's head, about 1.6 high and 0.54 ahead of him,
		// looking back along -z.
		stage.Run(2.3f);
		Near(new Vector3(0, 1.6f, 0.54f), Cam().position);
		Near(new Vector3(0, 180, 0), Cam().eulerAngles);
		// By 0.4 s later the camera has followed BOB sideways to x=1 at the same height and
		// distance.
		stage.Run(0.4f);
		Near(new Vector3(1, 1.6f, 0.54f), Cam().position);
		// Placing the camera ends the tracking.
		stage.RunToEnd();
		stage.Run(0.5f);
		Near(new Vector3(0, 1.5f, 4), Cam().position);
	}

	[Fact]
	public void TwoshotFramesBothSideBySideAtOnceWhenImmediate()
	{
		Stage stage = new Stage(CharacterTests.Cast + "character: casting(name=ANN, model=bob)\ncharacter: position(name=ANN, x=1)\n"
			+ Place + "camera: twoshot(name=C1, target1=BOB, target2=ANN, transition=immediate)\n"
			+ "camera: twoshot(name=C1, target1=BOB, target2=NOBODY)\n", CharacterTests.Data);
		stage.RunToEnd();
		// An x of 0.5 is the midpoint between BOB at 0 and ANN at 1.
		Near(new Vector3(0.5f, 1.6f, 0.9f), Cam().position);
		Near(new Vector3(0, 180, 0), Cam().eulerAngles);
	}

	[Fact]
	public void CatchTurnsAndClosesInFromItsOwnSide()
	{
		Stage stage = new Stage(CharacterTests.Cast + "character: position(name=BOB, x=3, ry=90)\n" + Place
			+ "camera: catch(name=C1, target=BOB, wait=yes)\n", CharacterTests.Data);
		stage.RunToEnd();
		// away is the camera's offset from the point (3, 1.6, 0) at BOB's head height; its length
		// shows the camera closed in to about 2.1 to 2.2, and the signs of x and z show it stayed
		// on the side it started from.
		Vector3 away = Cam().position - new Vector3(3, 1.6f, 0);
		Assert.InRange(away.magnitude, 2.1f, 2.2f);
		Assert.True(away.z > 0 && away.x < 0);
		// The camera's forward vector must point back along that offset, straight at the point.
		Near(away.normalized * -1, Cam().rotation * Vector3.forward);
	}

	[Fact]
	public void RevolveEndsAQuarterTurnAroundTheTarget()
	{
		Stage stage = new Stage(CharacterTests.Cast + Place + "camera: revolve(name=C1, ry=90, target=BOB, wait=yes)\n", CharacterTests.Data);
		stage.RunToEnd();
		// A 90-degree revolve around BOB at the origin carries C1 from (0, 1.5, 4) to (4, 1.5, 0),
		// keeping its height and its radius of 4.
		Near(new Vector3(4, 1.5f, 0), Cam().position);
	}

	[Fact]
	public void WithoutDollyTheCameraOnlyTurnsAndZoomsOnAProp()
	{
		Stage stage = new Stage(Place + "prop: openmodel(name=cup, filename=cup)\nprop: position(name=cup, x=0, y=1, z=0)\n"
			+ "camera: closeup(name=C1, target=cup, dolly=off, transition=immediate)\n", CharacterTests.Data + "/props");
		stage.RunToEnd();
		Near(new Vector3(0, 1.5f, 4), Cam().position);
		// 4.03 is the distance from (0, 1.5, 4) to the cup at (0, 1, 0), since the square root of
		// 16.25 is about 4.03; scaling forward by it gives (0, -0.5, -4), so the camera aims
		// straight at the cup.
		Near(new Vector3(0, -0.5f, -4), Cam().rotation * Vector3.forward * 4.03f);
		// With dolly off, the framing comes from the field of view alone, narrowed to about 7
		// degrees.
		Assert.InRange(tvmlengine.cameradb.getCameraByname("C1").GetComponent<Camera>().fieldOfView, 7.0f, 7.2f);
	}

	[Fact]
	public void EditCameraSetsOrthographicSizeAndClipPlanes()
	{
		Stage stage = new Stage(Place + "camera: editcamera(name=C1, mode=orthographic, size=3, farClipPlane=50)\n");
		stage.RunToEnd();
		// Only farClipPlane is given, so the near plane keeps 0.30.
		Assert.Contains("orthographic size=3.00 clip=0.30..50.00", Host.DumpScene());
	}
}
