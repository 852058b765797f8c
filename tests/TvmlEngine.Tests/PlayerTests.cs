/*
 * Plays TVML scripts through Stage and checks the results in the scene dump and the camera
 * database. The shipped sample must end with the default camera set up, and a camera switch and a
 * viewport change must reach every camera.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class PlayerTests
{
	[Fact]
	public void SamplePlaysToItsEndWithTheDefaultCamera()
	{
		Stage stage = new Stage(File.ReadAllText(Application.dataPath + "/../examples/TvmlPlayer/sample.tvml"));
		float t = stage.RunToEnd();
		Assert.InRange(t, 1.5f, 2.0f);
		Assert.Equal("", stage.Engine.getErrorMessage());
		string dump = Host.DumpScene();
		Assert.Contains("tvml [active]", dump);
		Assert.Contains("Acam [active] pos=(0.00, 1.00, 2.00) rot=(0.00, 180.00, 0.00)", dump);
		Assert.Contains("Camera enabled fov=50.00", dump);
	}

	[Fact]
	public void SwitchLeavesOneCameraOnAndTheViewportReachesEveryCamera()
	{
		Stage stage = new Stage("camera: position(name=Bcam, x=1)\ncamera: position(name=Ccam)\ncamera: switch(name=Bcam)\n");
		stage.RunToEnd();
		TCameraDB db = tvmlengine.cameradb;
		Assert.Same(db.getCameraByname("Bcam"), db.getActiveCamera());
		for (int i = 0; i < db.numcam; i++) {
			// Each camera's Camera component is enabled exactly when it is the active camera, so
			// only Bcam renders.
			Assert.Equal(db.getCameraByid(i) == db.getActiveCamera(), db.getCameraByid(i).GetComponent<Camera>().enabled);
		}
		stage.Engine.setPlayerViewPortRect(0.5f, 0.0f, 0.5f, 1.0f);
		stage.Run(0.1f);
		// Ccam is not active, yet its pixel width still follows the new half-width viewport.
		Assert.Equal(640, db.getCameraByname("Ccam").GetComponent<Camera>().pixelWidth);
		Assert.False(db.CameraRectIsChanged);
	}
}
