/*
 * Checks movie and webcam lines through the textures they drive. A movie plate's material shows
 * the movie texture, and play, pause, resume, stop and repeat change whether the texture plays and
 * how long a waiting play lasts. Data points at the props folder, whose clip.ogv lasts 1.5 s.
 * Follow-up lines go through playScriptNoReset and still find m1 and the plates built by the first
 * script.
 */
using UnityEngine;
using Xunit;

public class MovieTests
{
	static readonly string Data = Application.dataPath + "/../tests/data/props";
	const string Open = "movie: open(name=m1, filename=clip.ogv)\n";

	static MovieTexture Movie(string name)
	{
		return tvmlengine.moviedb.getMovieByname(name).GetMovieTexture();
	}

	[Fact]
	public void MoviePlateShowsTheMovieAndPlayWaitsForItsEnd()
	{
		Stage stage = new Stage(Open + "prop: openmovieplate(name=screen, moviename=m1, hsize=1.6, vsize=0.9)\n"
			+ "prop: openmovieplate(name=none, moviename=m9)\n", Data);
		stage.RunToEnd();
		// Assert.Same checks that the plate's material uses the very texture object held for m1.
		Assert.Same(Movie("m1"), tvmlengine.propdb.getPropByname("screen").GetComponentInChildren<MeshRenderer>().sharedMaterial.mainTexture);
		// A plate that names a movie never opened is not created.
		Assert.Null(tvmlengine.propdb.getPropByname("none"));
		Assert.Equal(1.5f, Movie("m1").duration, 3);
		stage.Engine.playScriptNoReset("movie: play(name=m1, wait=yes)\n");
		// A waiting play of the 1.5 s clip lasts about its length.
		Assert.InRange(stage.RunToEnd(), 1.5f, 1.65f);
		Assert.False(Movie("m1").isPlaying);
	}

	[Fact]
	public void PauseResumeAndStopReachTheTexture()
	{
		Stage stage = new Stage(Open + "movie: play(name=m1)\nmovie: pause(name=m1)\n", Data);
		stage.RunToEnd();
		Assert.False(Movie("m1").isPlaying);
		stage.Engine.playScriptNoReset("movie: resume(name=m1)\n");
		stage.RunToEnd();
		Assert.True(Movie("m1").isPlaying);
		stage.Engine.playScriptNoReset("movie: stop(name=m1)\n");
		stage.RunToEnd();
		Assert.False(Movie("m1").isPlaying);
	}

	[Fact]
	public void RepeatPlaysTheMovieThatManyTimes()
	{
		Stage stage = new Stage(Open, Data);
		stage.RunToEnd();
		stage.Engine.playScriptNoReset("movie: play(name=m1, repeat=2, wait=yes)\n");
		// Two repeats of the 1.5 s clip take about 3 s.
		Assert.InRange(stage.RunToEnd(), 3.0f, 3.2f);
	}

	[Fact]
	public void WebcamLinesDriveTheDeviceTextureOfTheirPlateOnly()
	{
		// The webcam plate names a device that does not exist, and pic is an image plate.
		Stage stage = new Stage("prop: openwebcamplate(name=cam, hsize=0.8, vsize=0.6, devicename=nosuch)\n"
			+ "prop: openimageplate(name=pic, filename=photo.png)\nwebcam: play(name=cam)\nwebcam: play(name=pic)\n", Data);
		stage.RunToEnd();
		WebCamTexture cam = (WebCamTexture)tvmlengine.propdb.getPropByname("cam").GetComponentInChildren<MeshRenderer>().sharedMaterial.mainTexture;
		// The plate takes the first available device instead.
		Assert.Equal(WebCamTexture.devices[0].name, cam.name);
		Assert.True(cam.isPlaying);
		// webcam: play on the image plate pic logs no error.
		Assert.Equal("", stage.Engine.getErrorMessage());
		stage.Engine.playScriptNoReset("webcam: pause(name=cam)\n");
		stage.RunToEnd();
		Assert.False(cam.isPlaying);
		stage.Engine.playScriptNoReset("webcam: resume(name=cam)\n");
		stage.RunToEnd();
		Assert.True(cam.isPlaying);
		stage.Engine.playScriptNoReset("webcam: stop(name=cam)\n");
		stage.RunToEnd();
		Assert.False(cam.isPlaying);
	}
}
