using System.IO;
using UnityEngine;
using Xunit;

public class PlayerTests
{
	[Fact]
	public void SamplePlaysToItsEndWithTheDefaultCamera()
	{
		Stage stage = new Stage(File.ReadAllText("../../../../../examples/TvmlPlayer/sample.tvml"));
		float t = stage.RunToEnd();
		Assert.InRange(t, 1.5f, 2.0f);
		Assert.Equal("", stage.Engine.getErrorMessage());
		string dump = Host.DumpScene();
		Assert.Contains("tvml [active]", dump);
		Assert.Contains("Acam [active] pos=(0.00, 1.00, 2.00) rot=(0.00, 180.00, 0.00)", dump);
		Assert.Contains("Camera enabled fov=50.00", dump);
	}
}
