/*
 * Checks light script lines against the scene dump: each kind of light and its settings, the
 * ambient colour, switching a light off, deleting one, and a line with no name.
 */
using UnityEngine;
using Xunit;

public class LightTests
{
	[Fact]
	public void PointFlatSpotAndAmbientShowInTheDump()
	{
		Stage stage = new Stage("light: point(name=L1, x=0, y=2, z=1, r=1, g=0.8, b=0.6, intensity=1.5, range=10)\n"
			+ "light: flat(name=L2, vx=0, vy=-1, vz=1)\n"
			+ "light: spot(name=L3, x=0, y=3, z=0, vx=0, vy=-1, vz=0, spotangle=30, linear=19.8)\n"
			+ "light: ambient(name=L4, r=0.3, g=0.3, b=0.3)\n");
		stage.RunToEnd();
		string dump = Host.DumpScene();
		Assert.Contains("ambient=(0.30, 0.30, 0.30, 1.00)", dump);
		Assert.Contains("L1 [active] pos=(0.00, 2.00, 1.00)", dump);
		Assert.Contains("Light enabled type=Point color=(1.00, 0.80, 0.60, 1.00) intensity=1.50 range=10.00", dump);
		// The direction (0, -1, 1) points forward and down at 45 degrees, so the flat light's x
		// rotation is 45.
		Assert.Contains("L2 [active] pos=(0.00, 0.00, 0.00) rot=(45.00, 0.00, 0.00)", dump);
		Assert.Contains("Light enabled type=Directional", dump);
		// Straight down, (0, -1, 0), gives an x rotation of 90.
		Assert.Contains("L3 [active] pos=(0.00, 3.00, 0.00) rot=(90.00, 0.00, 0.00)", dump);
		// 1/(1 + 19.8 d) falls to a hundredth at d = 5 m.
		Assert.Contains("Light enabled type=Spot color=(1.00, 1.00, 1.00, 1.00) intensity=1.00 range=5.00 spotAngle=30.00", dump);
		Assert.Contains("L4 [active]", dump);
		// Only the point, flat and spot lines add an enabled Light, so the ambient line does not
		// count here.
		Assert.Equal(3, dump.Split("Light enabled").Length - 1);
	}

	[Fact]
	public void SwitchOffDisablesDeleteRemovesAndANamelessLineIsDropped()
	{
		// The third point line has no name and is dropped without an error.
		Stage stage = new Stage("light: point(name=L1)\nlight: point(name=L2)\nlight: point(x=5)\n"
			+ "light: switch(name=L1, switch=off)\nlight: delete(name=L2)\n");
		stage.RunToEnd();
		string dump = Host.DumpScene();
		Assert.Contains("L1 [active] pos=(0.00, 0.00, 0.00) rot=(0.00, 0.00, 0.00) scale=(1.00, 1.00, 1.00)\n  Light disabled", dump);
		Assert.DoesNotContain("L2", dump);
		Assert.DoesNotContain("Light(Clone)", dump);
		// Only L1's disabled Light is left.
		Assert.Equal(1, dump.Split("Light ").Length - 1);
		Assert.Equal("", stage.Engine.getErrorMessage());
	}
}
