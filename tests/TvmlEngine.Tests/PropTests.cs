/*
 * Tests props loaded from tests/data/props: models, image plates and animation plates that are
 * placed, moved, attached to BOB's joints and linked to a URL. Each test builds a Stage and runs
 * it to the end. It checks the transform and renderer lines of Host.DumpScene, the prop database
 * and the error message. Later steps go through playScriptNoReset, so the props already made stay
 * in the scene.
 */
using UnityEngine;
using Xunit;

public class PropTests
{
	/// <summary>
	/// Passed to Stage as the data search path, so the file names in the scripts are relative to
	/// this folder.
	/// </summary>
	static readonly string Data = Application.dataPath + "/../tests/data/props";

	static TProp Prop(string name)
	{
		return tvmlengine.propdb.getPropByname(name);
	}

	static Texture Shown(string name)
	{
		// Texture of the first MeshRenderer under the prop; the animation test uses its name to
		// tell which frame is shown.
		return Prop(name).GetComponentInChildren<MeshRenderer>().sharedMaterial.mainTexture;
	}

	[Fact]
	public void ModelLoadsIsPlacedHiddenPlaysItsClipAndIsDeleted()
	{
		Stage stage = new Stage("prop: openmodel(name=cup, filename=cup)\n"
			+ "prop: position(name=cup, x=0.5, y=1, z=0, ry=45, scale=2)\n"
			+ "prop: visible(name=cup, switch=off)\n"
			+ "prop: action(name=cup, action=spin, wait=yes)\n", Data);
		float t = stage.RunToEnd();
		Assert.InRange(t, 1.0f, 1.5f);
		// visible switch=off disables the renderer but leaves the object active, with its
		// transform as placed.
		Assert.Contains("cup [active] pos=(0.50, 1.00, 0.00) rot=(0.00, 45.00, 0.00) scale=(2.00, 2.00, 2.00)", Host.DumpScene());
		Assert.Contains("MeshRenderer disabled", Host.DumpScene());
		Assert.Equal("", stage.Engine.getErrorMessage());
		// Opening cup again under the same name adds no error.
		stage.Engine.playScriptNoReset("prop: openmodel(name=cup, filename=cup)\n");
		stage.RunToEnd();
		Assert.Equal("", stage.Engine.getErrorMessage());
		stage.Engine.playScriptNoReset("prop: delete(name=cup)\n");
		stage.RunToEnd();
		// delete removes the prop both from the database and from the scene.
		Assert.Null(Prop("cup"));
		Assert.DoesNotContain("cup", Host.DumpScene());
	}

	[Fact]
	public void ImagePlateShowsTheImageAndAMissingImageLetsTheScriptGoOn()
	{
		Stage stage = new Stage("prop: openimageplate(name=gone, filename=nothere.png)\n"
			+ "prop: openimageplate(name=pic, filename=photo.png, hsize=1.6, vsize=0.9)\n", Data);
		// Runs for at most 5 s. The missing image only records an error, and the next line still
		// runs to the end of the script.
		stage.RunToEnd(5);
		Assert.False(stage.Engine.getStatusPlay());
		// hsize and vsize become the plate's x and y scale, and the loaded image is shown as its
		// texture.
		Assert.Contains("scale=(1.60, 0.90, 1.00)\n    MeshRenderer enabled texture=photo 16x9", Host.DumpScene());
		Assert.Contains("nothere.png", stage.Engine.getErrorMessage());
	}

	[Fact]
	public void AnimationPlateStepsThroughItsFramesUntilSwitchedOff()
	{
		Stage stage = new Stage("prop: openanimationplate(name=anim, jsonfile=frames.json, fps=10)\n", Data);
		stage.RunToEnd();
		Assert.Equal("photo", Shown("anim").name);
		stage.Engine.playScriptNoReset("prop: animationplay(name=anim, switch=on)\n");
		// At fps=10 each 0.1 s run advances one frame, so the texture goes photo, dot, photo.
		stage.Run(0.1f);
		Assert.Equal("dot", Shown("anim").name);
		stage.Run(0.1f);
		Assert.Equal("photo", Shown("anim").name);
		stage.Engine.playScriptNoReset("prop: animationplay(name=anim, switch=off)\n");
		// After switch=off the texture stays on the frame last shown.
		stage.Run(0.3f);
		Assert.Equal("photo", Shown("anim").name);
	}

	[Fact]
	public void MoveWithWaitHoldsTheScriptForItsDuration()
	{
		Stage stage = new Stage("prop: openmodel(name=cup, filename=cup)\n", Data);
		stage.RunToEnd();
		stage.Engine.playScriptNoReset("prop: move(name=cup, x=1, tspeed=2, wait=yes)\n");
		float t = stage.RunToEnd();
		// Moving 1 unit at tspeed=2 is expected to take about half a second, and wait=yes holds
		// the script until then.
		Assert.InRange(t, 0.45f, 0.7f);
		Assert.Equal(1.0f, Prop("cup").transform.position.x, 3);
	}

	[Fact]
	public void MoveKeepsTheAxesNotGiven()
	{
		Stage stage = new Stage("prop: openmodel(name=cup, filename=cup)\n"
			+ "prop: position(name=cup, x=0.5, y=1, z=2, rx=10, rz=20, scale=2)\n"
			+ "prop: move(name=cup, x=1, wait=yes)\n", Data);
		stage.RunToEnd();
		// A move that gives only x keeps the y, z, rotation and scale set by position.
		Assert.Contains("cup [active] pos=(1.00, 1.00, 2.00) rot=(10.00, 0.00, 20.00) scale=(2.00, 2.00, 2.00)", Host.DumpScene());
		stage.Engine.playScriptNoReset("prop: move(name=cup, ry=90, wait=yes)\n");
		stage.RunToEnd();
		// A move that gives only ry changes that one angle and keeps rx and rz.
		Assert.Contains("cup [active] pos=(1.00, 1.00, 2.00) rot=(10.00, 90.00, 20.00) scale=(2.00, 2.00, 2.00)", Host.DumpScene());
	}

	[Fact]
	public void AttachedPropFollowsTheJointAndAnUnknownJointLeavesItWhereItIs()
	{
		Stage stage = new Stage(CharacterTests.Cast + "prop: openmodel(name=cup, filename=props/cup)\n"
			+ "prop: attach(name=cup, target=BOB, joint=RightWrist, switch=on, y=0.05)\n"
			+ "prop: attach(name=cup, target=BOB, joint=RightThumb, switch=on)\n"
			+ "character: position(name=BOB, x=1, z=-2)\n", CharacterTests.Data);
		stage.RunToEnd();
		Vector3 hand = tvmlengine.characterdb.getCharacterByname("BOB").getBone(E_NODE.RightWrist).position;
		// The cup follows the wrist plus the y=0.05 offset. The failed RightThumb attach leaves
		// the wrist attachment in place.
		Assert.Equal(hand.x, Prop("cup").transform.position.x, 3);
		Assert.Equal(hand.y + 0.05f, Prop("cup").transform.position.y, 3);
		Assert.Equal(-2.0f, Prop("cup").transform.position.z, 3);
		Assert.Contains("RightThumb", stage.Engine.getErrorMessage());
	}

	[Fact]
	public void AttachurlMakesThePropPickableWithOneUrl()
	{
		Stage stage = new Stage("prop: openmodel(name=cup, filename=cup)\n"
			+ "prop: attachurl(name=cup, url=http://example.org/a)\n"
			+ "prop: attachurl(name=cup, url=http://example.org/b)\n", Data);
		stage.RunToEnd();
		// The second attachurl replaces the first, leaving one event with the last URL, and the
		// model gets a MeshCollider so it can be picked.
		Assert.Single(stage.Engine.propeventdb);
		Assert.Equal("http://example.org/b", stage.Engine.propeventdb[0].url);
		Assert.NotNull(Prop("cup").GetComponentInChildren<MeshCollider>());
	}
}
